/*
 * Holds the texts of one language, each kind in its own dictionary keyed by token, plus a table of
 * Kit objects keyed by kit token. Loading code fills a block through the Add methods. Readers
 * fetch whole dictionaries through the Get methods, which hand out the live dictionaries rather
 * than copies. A kit must be created with AddKit before AddAllergen, AddDASShort, AddDASShort2 or
 * AddColor touch it, because those methods look the kit up and write to it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalnerel
{
    public class Bio_Ini_Sprachblock
    {
        /// <summary>
        /// Each text dictionary is filled by its matching Add method. Dictionary.Add throws
        /// ArgumentException when the same token is added twice, so a token may appear only once
        /// per kind of text in one language.
        /// </summary>
        private Dictionary<String, String> commands;
        private Dictionary<String, String> formTexts;
        private Dictionary<String, String> listTexts;
        private Dictionary<String, String> qualTexts;
        private Dictionary<String, String> printTexts;
        private Dictionary<String, String> erklaerTexts;
        private Dictionary<String, String> erklaerTextsAutoImmun;
        private Dictionary<String, String> erklaerTextsInfectology;
        private Dictionary<String, String> kommentarTextsInfectology;
        private Dictionary<String, String> kalibTexts;
        private Dictionary<String, String> tuerkMixErklaerTexts;
        private Dictionary<String, String> mixTexts;
        private Dictionary<String, char> ascii2UniCharacters;
        private Dictionary<String, String> welcomeTexts;
        private Dictionary<String, String> meldungen;
        private Dictionary<String, String> msgBoxTexte;
        /// <summary>
        /// Unlike the text dictionaries, this table tolerates repeated tokens: AddKit keeps the
        /// first entry and ignores later ones.
        /// </summary>
        private Dictionary<String, Kit> kits;




        public String language { get; set; }
        public String languageFull { get; set; }

        /// <summary>
        /// Chains to the two-argument constructor with an empty full name, so languageFull is not
        /// null when a block is built this way.
        /// </summary>
        public Bio_Ini_Sprachblock(String language) : this(language, String.Empty)
        {

        }
        /// <summary>
        /// Every dictionary starts empty, so a block accepts Add calls right after construction.
        /// </summary>
        public Bio_Ini_Sprachblock(String language, String languageFull)
        {
            this.language = language;
            this.languageFull = languageFull;
            commands = new Dictionary<string, string>();
            formTexts = new Dictionary<string, string>();
            listTexts = new Dictionary<string, string>();
            qualTexts = new Dictionary<string, string>();
            printTexts = new Dictionary<string, string>();
            erklaerTexts = new Dictionary<string, string>();
            erklaerTextsAutoImmun = new Dictionary<string, string>();
            erklaerTextsInfectology = new Dictionary<string, string>();
            kommentarTextsInfectology = new Dictionary<string, string>();
            kalibTexts = new Dictionary<string, string>();
            tuerkMixErklaerTexts = new Dictionary<string, string>();
            mixTexts = new Dictionary<string, string>();
            ascii2UniCharacters = new Dictionary<string, char>();
            welcomeTexts = new Dictionary<string, string>();
            meldungen = new Dictionary<string, string>();
            msgBoxTexte = new Dictionary<string, string>();
            kits = new Dictionary< string, Kit>();
        }

        /// <summary>
        /// A duplicate token throws ArgumentException from Dictionary.Add, and a null token throws
        /// ArgumentNullException. The same holds for each Add method below that writes a text
        /// dictionary.
        /// </summary>
        public void AddCommand(String token, String value)
        {
            commands.Add(token, value);
        }

        public void AddFormText(String token, String value)
        {
            formTexts.Add(token, value);
        }

        public void AddListText(String token, String value)
        {
            listTexts.Add(token, value);
        }

        public void AddQualText(String token, String value)
        {
            qualTexts.Add(token, value);
        }

        public void AddPrintText(String token, String value)
        {
            printTexts.Add(token, value);
        }

        public void AddErklaerText(String token, String value)
        {
            erklaerTexts.Add(token, value);
        }

        public void AddErklaerTextAutoImmun(String token, String value)
        {
            erklaerTextsAutoImmun.Add(token, value);
        }

        public void AddErklaerTextInfectology(String token, String value)
        {
            erklaerTextsInfectology.Add(token, value);
        }

        public void AddKommentarTextInfectology(String token, String value)
        {
            kommentarTextsInfectology.Add(token, value);
        }

        public void AddKalibText(String token, String value)
        {
            kalibTexts.Add(token, value);
        }

        public void AddTuerkMixErklaerText(String token, String value)
        {
            tuerkMixErklaerTexts.Add(token, value);
        }

        public void AddMixTexts(String token, String value)
        {
            mixTexts.Add(token, value);
        }

        /// <summary>
        /// Maps a token to a single char instead of a string. The duplicate-token rule of the text
        /// dictionaries applies here too.
        /// </summary>
        public void AddAscii2UniCharacter(String token, char value)
        {
            ascii2UniCharacters.Add(token, value);
        }

        public void AddWelcomeText(String token, String value)
        {
            welcomeTexts.Add(token, value);
        }


        public void AddMeldung(String token, String value)
        {
            meldungen.Add(token, value);
        }
        public void AddMsgBox(String token, String value)
        {
            msgBoxTexte.Add(token, value);
        }

        /// <summary>
        /// If AddKit has not created this kit, GetKit returns null and the access to AllergeneNeu
        /// throws NullReferenceException.
        /// </summary>
        public void AddAllergen(string kit, string token, String value)
        {
            Kit existingKit = GetKit(kit);
            existingKit.AllergeneNeu.Add(token, value);
        }

        public void AddKit(String token, String value)
        {
            // A repeated token is ignored, so the first description wins. For example,
            // AddKit("K","A") followed by AddKit("K","B") leaves Bezeichnung as "A".
            if (!kits.ContainsKey(token))
            {
                Kit newKit = new Kit();
                newKit.Bezeichnung = value;
                // key is set to the same token the dictionary uses, and this is the value GetKit
                // compares against.
                newKit.key = token;
                kits.Add(token, newKit);
            }
        }

        public List<Kit> GetAllKitsAsList()
        {
            // ToList builds a new list, so kits added or removed later do not change a list that
            // was already returned. The Kit objects in the list are still the ones held by this
            // block.
            return kits.Values.ToList();

        }

        public Dictionary<string, Kit> GetAllKits()
        {
            // Returns the internal dictionary itself, so any changes a caller makes to it change
            // this block's kits.
            return kits;
   

        }

        public Kit GetKit(string token)
        {
            // Walks a fresh list of all kits and compares each kit's key with token instead of
            // indexing the dictionary. It returns the first kit that matches.
            foreach (Kit kit in GetAllKitsAsList())
            {
                if (kit.key == token)
                    return kit;
            }

            // The result is null when no kit has this key. AddAllergen, AddDASShort, AddDASShort2
            // and AddColor use the result directly, so in that case they throw
            // NullReferenceException.
            return null;
        }

		public void AddDASShort(String kit, String value)
		{
			Kit existingKit = GetKit(kit);

			existingKit.DAS_short = value;
		}

		public void AddDASShort2(String kit, String value)
		{
			Kit existingKit = GetKit(kit);

			existingKit.DAS_short2 = value;
		}

		public void AddColor(String kit, int value)
		{
			Kit existingKit = GetKit(kit);

			// The int is stored as given, and no range is checked here.
			existingKit.Farbe = value;
		}

        // Lesezugriffe für Bio_Ini: jeweils das Wörterbuch einer Textart, Schlüssel ist das Token.
        public Dictionary<String, String> GetCommands() { return commands; }
        /// <summary>
        /// Like the line above, each of these getters returns the live dictionary, so edits made by
        /// a caller show up in this block.
        /// </summary>
        public Dictionary<String, String> GetFormTexts() { return formTexts; }
        public Dictionary<String, String> GetListTexts() { return listTexts; }
        public Dictionary<String, String> GetQualTexts() { return qualTexts; }
        public Dictionary<String, String> GetPrintTexts() { return printTexts; }
        public Dictionary<String, String> GetErklaerTexts() { return erklaerTexts; }
        public Dictionary<String, String> GetErklaerTextsAutoImmun() { return erklaerTextsAutoImmun; }
        public Dictionary<String, String> GetErklaerTextsInfectology() { return erklaerTextsInfectology; }
        public Dictionary<String, String> GetKommentarTextsInfectology() { return kommentarTextsInfectology; }
        public Dictionary<String, String> GetKalibTexts() { return kalibTexts; }
        public Dictionary<String, String> GetMixTexts() { return mixTexts; }
        public Dictionary<String, char> GetAscii2UniCharacters() { return ascii2UniCharacters; }
        public Dictionary<String, String> GetMeldungen() { return meldungen; }
        public Dictionary<String, String> GetMsgBoxTexte() { return msgBoxTexte; }
    }
}
