/*
 * Collects the language blocks of the INI data. Registering a language abbreviation with its full
 * name creates an empty Bio_Ini_Sprachblock for it. Every later Add call names a language and
 * forwards the token and value to that language's block. A language must be registered through
 * AddLanguageAbbreviation before any texts or kits are added for it, and a kit must be added
 * before its allergens, short names or colour. After the kits are loaded,
 * UpdateAllKitsWithEnglishDescription copies each kit description from the "en-" block into
 * BezeichnungEnglisch of the kit with the same key in every language.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalnerel
{
    public class Bio_Ini_Sprachbloecke
    {
        /// <summary>
        /// Keyed by language abbreviation. Only AddLanguageAbbreviation fills it, together with
        /// allLanguages and allLanguageAbbreviations, so the three collections stay in step.
        /// </summary>
        private Dictionary<String, Bio_Ini_Sprachblock> allLanguageBlocks;
        /// <summary>
        /// Keeps registration order, which is the order that GetAllLanguages reports and that
        /// UpdateAllKitsWithEnglishDescription walks. It is also the membership check in every Add
        /// method.
        /// </summary>
        private List<string> allLanguages;
        private Dictionary<String, String> allLanguageAbbreviations;


        public Bio_Ini_Sprachbloecke()
        {
            allLanguageBlocks = new Dictionary<string, Bio_Ini_Sprachblock>();
            allLanguages = new List<string>();
            allLanguageAbbreviations = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns the registered block or null. TryGetValue sets the out variable to null when the
        /// key is missing, so the block created on the first line is never the one returned.
        /// </summary>
        private Bio_Ini_Sprachblock getLanguageBlock(String language)
        {
            Bio_Ini_Sprachblock languageBlock = new Bio_Ini_Sprachblock(language);
            bool test = allLanguageBlocks.TryGetValue(language, out languageBlock);

            return languageBlock;
        }

        private void errorInINIFile()
        {
        }

        /// <summary>
        /// Lesezugriff für Bio_Ini: der Block einer Sprache, null für eine nicht registrierte.
        /// </summary>
        public Bio_Ini_Sprachblock GetSprachblock(String language)
        {
            return getLanguageBlock(language);
        }

        /// <summary>
        /// Die registrierten Sprachkürzel in der Reihenfolge ihrer Registrierung.
        /// </summary>
        public List<string> GetAllLanguages()
        {
            // Hands out the internal list, so a caller that adds to it changes the set the Add
            // methods check without creating a block.
            return allLanguages;
        }

        public void AddLanguageAbbreviation(String language, String languageFull)
        {
            // A repeated registration is ignored, so the first full name and the existing block
            // with its texts are kept. For example, registering "xx" with "A" and then with "B"
            // keeps "A".
            if (allLanguages.Contains(language))
                return;
            // This line runs only for a new language, so this Add cannot hit a duplicate key.
            allLanguageAbbreviations.Add(language, languageFull);
            Bio_Ini_Sprachblock languageBlock = new Bio_Ini_Sprachblock(language, languageFull);
            allLanguageBlocks.Add(language, languageBlock);
            allLanguages.Add(language);
        }

        /// <summary>
        /// For an unregistered language, the check only calls errorInINIFile and then continues.
        /// getLanguageBlock returns null, and the call on languageBlock throws
        /// NullReferenceException. Every forwarding method below follows this pattern.
        /// </summary>
        public void AddCommand(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            // A duplicate token within one language throws from the block's dictionary. The same
            // token in another language is allowed, because each language has its own block.
            languageBlock.AddCommand(token, value);
        }

        public void AddFormText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddFormText(token, value);
        }

        public void AddListText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddListText(token, value);
        }

        public void AddQualText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddQualText(token, value);
        }

        public void AddPrintText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddPrintText(token, value);
        }

        public void AddErklaerText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddErklaerText(token, value);
        }

        public void AddErklaerAutoImmunText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddErklaerTextAutoImmun(token, value);
        }

        public void AddErklaerTextInfectology(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddErklaerTextInfectology(token, value);
        }

        public void AddKommentarTextInfectology(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddKommentarTextInfectology(token, value);
        }

        public void AddKalibText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddKalibText(token, value);
        }

        public void AddTuerkMixErklaerText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddTuerkMixErklaerText(token, value);
        }

        public void AddMixTexts(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddMixTexts(token, value);
        }

        public void AddAscii2UniCharacter(String language, String token, char value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddAscii2UniCharacter(token, value);
        }

        public void AddWelcomeText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddWelcomeText(token, value);
        }

        public void AddMeldung(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddMeldung(token, value);
        }
        public void AddMsgBoxText(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddMsgBox(token, value);
        }

        /// <summary>
        /// The kit must already have been added for this language with AddKit. The allergen is
        /// stored only in this language's kit.
        /// </summary>
        public void AddAllergenText(String language, String kit, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddAllergen(kit, token, value);
        }

        /// <summary>
        /// Kits are per language: the same token added under two languages creates two separate Kit
        /// objects, which UpdateAllKitsWithEnglishDescription later links by key.
        /// </summary>
        public void AddKit(String language, String token, String value)
        {
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            languageBlock.AddKit(token, value);
        }

        /// <summary>
        /// Returns null when this language's block has no kit with that key, because the Kit
        /// created above is replaced by the block's result.
        /// </summary>
        public Kit GetKit(string language, String token)
        {
            Kit kit = new Kit();
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);
            kit = languageBlock.GetKit(token);
            return kit;
        }

		public void AddDASShort(string language, String token, String value)
		{
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);

			languageBlock.AddDASShort(token, value);
		}

		public void AddDASShort2(string language, String token, String value)
		{
            if (!allLanguages.Contains(language))
                errorInINIFile();
            Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);

			languageBlock.AddDASShort2(token, value);
		}

		public void AddColor(string language, String token, int value)
		{
			if (!allLanguages.Contains(language))
				errorInINIFile();
			Bio_Ini_Sprachblock languageBlock = getLanguageBlock(language);

			languageBlock.AddColor(token, value);
		}

        /// <summary>
        /// Kits added after this call get no English name unless the method runs again.
        /// </summary>
        public void UpdateAllKitsWithEnglishDescription()
        {
            // The "en-" block is walked as well, so its own kits get their own Bezeichnung as
            // BezeichnungEnglisch.
            foreach (string language in allLanguages)
            {
                Bio_Ini_Sprachblock languageBlockSource = getLanguageBlock(language);
                // If "en-" is not registered, this value is null, and the GetKit call below throws
                // NullReferenceException as soon as any language has a kit.
                Bio_Ini_Sprachblock languageBlockEnglish = getLanguageBlock("en-");

                List<Kit> allKitsSource = languageBlockSource.GetAllKitsAsList();

                foreach (Kit kit in allKitsSource)
                {
                    String key = kit.key;
                    Kit kitEnglish = languageBlockEnglish.GetKit(key);
                    // A kit with no same-key counterpart in "en-" keeps whatever
                    // BezeichnungEnglisch it already had. For example, kit "K1" in "xx" and in
                    // "en-" with Bezeichnung "Y" gives the "xx" kit the BezeichnungEnglisch "Y".
                    if (kitEnglish != null)
                    {
                        String englishName = kitEnglish.Bezeichnung;
                        kit.BezeichnungEnglisch = englishName;
                    }
                }
            }
        }

    }
}
