/*
 * Draws one chip's autoimmune result section onto a PDF page. It builds a two-row header with a
 * logo and a logarithmic class scale, then one row per strip from index 8 up to the kit's strip
 * count, then a legend box for classes 0 to 4, and finally a comment box with a signature line.
 * Column edges are worked out once from the two passed rectangles and reused by every later block.
 * The helper rectangle RchHilfstxt is moved step by step down the page, so each block depends on
 * where the previous one left it. Rows are laid out twice: the first pass prints the names and
 * sets the table's bottom, then the frame and grey grade column are drawn, and a second pass at
 * the same positions draws grades, values and bars on top.
 */
using System;


using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace Dalnerel
{
public partial class Bio_DataSet
{
// *************************************
 private void PrintSchleifeAutoimmun(Bio_Chip aktchip, XGraphics pg, XRect ergebnisrahmen, XRect druckrahmen)
// *************************************
 {
  // A negative TestKit means no kit entry is read: the row count falls back to 33, no names are
  // printed, and each row gets no grade and no bar, though its value text is still printed.
  int Kit = aktchip.TestKit;

  string kurzbez = string.Empty;
  if (Kit>=0) kurzbez = Bio_Frame.Ini.m_Kits[Kit].Bezeichnung.Substring(0,3);

  // *** einzeiliger Abstand fuer die Schleifenausgabe

  double zeilenhoehe      = 4.8 *  mmhoehe;

  // *** Grenzen innerhalb des Balkendiagramms bestimmen

  double x1 = 0.30;
  double sehrklein = 0.15;

  // Ergebnisbalken_links is 2 mm inside the frame and Ergebnisbalken_rechts is the page centre,
  // where the bar area starts. einfteil starts two thirds of the way across, einspalte one third
  // from there to the centre, then einfteil is pulled left so the grade column is 5/4 as wide.
  // With 40 and 300: einfteil 213, einspalte 242, then 242 - 29*5/4 = 206.
  int Ergebnisbalken_links = (int)(ergebnisrahmen.Left+(int)(2.0*mmbreite));
  int Ergebnisbalken_rechts= (int)((druckrahmen.Left+druckrahmen.Right)/2);
  int einfteil=(2*Ergebnisbalken_rechts + Ergebnisbalken_links ) /3;
  int einspalte=(2*einfteil + Ergebnisbalken_rechts )/3;
  einfteil=einspalte-(einspalte-einfteil)*5/4;

  XRect RchHilfstxt;

  // ********* oberste Zeile :  Kit
  RchHilfstxt=new XRect();
  RchHilfstxt.Y = ergebnisrahmen.Top+1;
  RchHilfstxt.Height = (int)(5.0*mmhoehe);
  RchHilfstxt.X = Ergebnisbalken_links;
  RchHilfstxt.Width = einfteil- ergebnisrahmen.Left;
  // The Formtext[19] title is laid out in a doubled height, which is halved again right after
  // because the later header rows build on the single height.
  RchHilfstxt.Height = RchHilfstxt.Height * 2;
  pg.DrawString(Bio_Frame.Ini.m_Formtext[19], pfettfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  RchHilfstxt.Height = RchHilfstxt.Height / 2;


// *************************************
//  Die nun eingefuegte Grafik beruecksichtigt das korrekte Seitenverhaeltnis
// *************************************
  System.Drawing.Bitmap Logobild = null;
  // Any failure while loading or drawing the logo is swallowed so the rest of the page still
  // prints; the bitmap, if created, is disposed after the try block.
  try
  { Logobild = new System.Drawing.Bitmap(Dalnerel.Properties.Resources.Logo_autoimmune);
    
    // XRect is a struct, so this copies the header rectangle and leaves RchHilfstxt untouched. The
    // logo box is 25 by 25 units ending 20 units left of einfteil; a wider image shrinks the
    // height to keep its aspect ratio, e.g. a 200x100 bitmap gives ratio 2 and a 25x12 box.
    XRect RchLogo = RchHilfstxt;
    RchLogo.X = einfteil -25 -20;
    RchLogo.Y += 2;
    RchLogo.Height = (int)25.0;
    RchLogo.Width = (int)25.0;
    double seitenverhaeltnis= (double)Logobild.Width/(double)Logobild.Height;
    if (RchLogo.Width/RchLogo.Height<seitenverhaeltnis)
     { RchLogo.Height = (int)(RchLogo.Width / seitenverhaeltnis); }
    // The logo is drawn only when Is_EuroBio is false.
    if (!aktchip.Is_EuroBio) pg.DrawImage(XBild(Logobild), RchLogo);
   }
  catch
  { }
  if (Logobild != null) Logobild.Dispose();
// *************************************
//  Ende Logo
// *************************************


  XBrush hellgrau = XPinsel(new System.Drawing.SolidBrush(System.Drawing.Color.LightGray));
  // Grey header background from the grade column to the frame's right edge, 2 units taller than
  // the header text box.
  pg.DrawRectangle(hellgrau, einfteil, ergebnisrahmen.Top, ergebnisrahmen.Right-einfteil, RchHilfstxt.Height+2);


  // ********* oberste Zeile :  Kit
  RchHilfstxt.X = einfteil;
  // The Formtext[20] heading starts at the grade column and may run 40 units past einspalte into
  // the value column.
  RchHilfstxt.Width = (einspalte-einfteil+40);
  pg.DrawString(Bio_Frame.Ini.m_Formtext[20], pfettfont, XBrushes.Black, RchHilfstxt, LinksObenbuendig);



  // ************ Skala
  int allergieabstand   = (int)(ergebnisrahmen.Right-Ergebnisbalken_rechts);

  // Log scale from x1 = 0.3 at the page centre to 100 at the right edge: centre +
  // allergieabstand*log10(v/0.3)/log10(100/0.3). Since log10(1) is 0, aus_plot equals
  // Ergebnisbalken_rechts. With allergieabstand 260: 0.8 gives 43, 4.5 gives 121, 10 gives 156.
  // The bars use the same formula, so their ends meet these boundaries.
  int aus_plot  = Ergebnisbalken_rechts+(int)(allergieabstand*Math.Log10(0.3/x1)/Math.Log10(100.0/x1));
  int mit_plot  = Ergebnisbalken_rechts+(int)(allergieabstand*Math.Log10(0.8/x1)/Math.Log10(100.0/x1));
  int stark_plot= Ergebnisbalken_rechts+(int)(allergieabstand*Math.Log10(4.5/x1)/Math.Log10(100.0/x1));
  int extrem_plot=Ergebnisbalken_rechts+(int)(allergieabstand*Math.Log10(10.0/x1)/Math.Log10(100.0/x1));

  // Grading thresholds; they are separate literals from the scale values above and the legend
  // range texts, so all three must be kept equal.
  double xaus = 0.30;
  double xmit = 0.80;
  double xstark = 4.50;
  double xextrem = 10.0;
  // Class numbers 1 to 4 are centred in the band from one boundary (plus 1 mm) to the next; class
  // 4 runs to the frame's right edge.
  RchHilfstxt.X = aus_plot + (int)mmbreite;
  RchHilfstxt.Width = mit_plot - RchHilfstxt.Left;
  pg.DrawString("1", pkleinfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  RchHilfstxt.X = mit_plot + (int)mmbreite;
  RchHilfstxt.Width = stark_plot - RchHilfstxt.Left;
  pg.DrawString("2", pkleinfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  RchHilfstxt.X = stark_plot + (int)mmbreite;
  RchHilfstxt.Width = extrem_plot - RchHilfstxt.Left;
  pg.DrawString("3", pkleinfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  RchHilfstxt.X = extrem_plot + (int)mmbreite;
  RchHilfstxt.Width = ergebnisrahmen.Right - RchHilfstxt.Left;
  pg.DrawString("4", pkleinfettfont, XBrushes.Black, RchHilfstxt, Zentriert);

  // Second header row, one line plus 1 mm lower, with the unit label in the value column: kits 30
  // and 33 print IgA, kit 9999 prints IgM, every other kit IgG. The legend head repeats this
  // choice.
  RchHilfstxt.Y += (int)zeilenhoehe + (int)mmhoehe;
  RchHilfstxt.Height = (int)(5.0 * mmhoehe);
  RchHilfstxt.X = einspalte;
  RchHilfstxt.Width =   Ergebnisbalken_rechts - einspalte;
  if (aktchip.TestKit==30 || aktchip.TestKit==33)
   pg.DrawString("IgA [kU/l]", pfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  else if (aktchip.TestKit==9999)
   pg.DrawString("IgM [kU/l]", pfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  else pg.DrawString("IgG [kU/l]", pfettfont, XBrushes.Black, RchHilfstxt, Zentriert);

  RchHilfstxt.X = Ergebnisbalken_rechts + (int)mmbreite;
  RchHilfstxt.Width = ergebnisrahmen.Right - RchHilfstxt.Left;

  // kopfzeileOben is the top of this second header row; grey fills the grade column here and a
  // rule runs from einspalte to the right edge.
  int kopfzeileOben = (int)RchHilfstxt.Top - 1;
  pg.DrawRectangle(hellgrau, einfteil, kopfzeileOben, einspalte-einfteil, RchHilfstxt.Bottom-kopfzeileOben);
  pg.DrawLine(Stift, einspalte,  kopfzeileOben, ergebnisrahmen.Right, kopfzeileOben);

  // Scale numbers are printed 1 mm lower with the same bottom; the shift is undone once they are
  // drawn.
  RchHilfstxt.Y += mmhoehe;
  RchHilfstxt.Height -= mmhoehe;
  // ******** SKALA Ueberschrift
  RchHilfstxt.X =aus_plot-(int)(2.2*mmbreite);
  RchHilfstxt.Width = ergebnisrahmen.Right - RchHilfstxt.Left;
  pg.DrawString("0.3", pkleinfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  RchHilfstxt.X = mit_plot - (int)(2.2 * mmbreite);
  RchHilfstxt.Width = ergebnisrahmen.Right - RchHilfstxt.Left;
  pg.DrawString("0.8", pkleinfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  RchHilfstxt.X = stark_plot - (int)(2.1 * mmbreite);
  RchHilfstxt.Width = ergebnisrahmen.Right - RchHilfstxt.Left;
  pg.DrawString("4.5", pkleinfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  RchHilfstxt.X = extrem_plot - (int)(3.6 * mmbreite);
  RchHilfstxt.Width = ergebnisrahmen.Right - RchHilfstxt.Left;
  pg.DrawString("10.0", pkleinfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  pg.DrawString("100", pkleinfont, XBrushes.Black, RchHilfstxt, Rechtsbuendig);




  RchHilfstxt.Y -= mmhoehe;
  RchHilfstxt.Height += mmhoehe;
  // oberzeile is the header bottom; two rules 0.5 mm apart form a double line, and the rectangle
  // grows by the same 0.5 mm so the first row starts below the second rule.
  int oberzeile=(int)RchHilfstxt.Bottom;
  pg.DrawLine(Stift,  ergebnisrahmen.Left, RchHilfstxt.Bottom, ergebnisrahmen.Right, RchHilfstxt.Bottom);

  RchHilfstxt.Height += (int)(0.5 * mmhoehe);
  oberzeile += (int)(0.5 * mmhoehe);
  pg.DrawLine(Stift, ergebnisrahmen.Left, oberzeile, ergebnisrahmen.Right, oberzeile);


  // *************************************
  //  Zeilenweise Ausgabe der Testparameter : 0. Zeile beginnend
  //  es folgen die weiteren Zeilen
  // *************************************

  int unterzeile = oberzeile;
  int unterhalbeZeile = (int)RchHilfstxt.Bottom;
  // Rows cover strip indices 8 to StreifenMax - 1, so the kit's Allergen array needs at least
  // StreifenMax entries; a count of 8 or less draws no rows.
  int StreifenMax = 33;
  if (Kit>=0) StreifenMax = Bio_Frame.Ini.m_Kits[Kit].Streifenzahl;

  for (int zeilenzaehler = 8 ; zeilenzaehler < StreifenMax ; zeilenzaehler++)
  {// ***** Zeilen
   // Each row starts 1 unit below the previous bottom, so rows advance by (int)zeilenhoehe + 1.
   RchHilfstxt.Y =  RchHilfstxt.Bottom+1;
   RchHilfstxt.Height = (int)zeilenhoehe;
   RchHilfstxt.X = Ergebnisbalken_links;
   RchHilfstxt.Width = ergebnisrahmen.Right - Ergebnisbalken_links;
   if (Kit>=0)
     pg.DrawString(Bio_Frame.Ini.m_Kits[Kit].Allergen[zeilenzaehler], pstdfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  }

  // ************ Rahmen um die Testnamen
  ergebnisrahmen.Height  = (RchHilfstxt.Bottom - ergebnisrahmen.Top);
  // ergebnisrahmen now ends at the last row's bottom, and only inside this method since it is a
  // struct parameter; this grey band behind the grade column uses that bottom, and the second pass
  // draws the grades over it.
  pg.DrawRectangle(hellgrau, einfteil ,  unterzeile, einspalte-einfteil, ergebnisrahmen.Bottom  - unterzeile);
  pg.DrawLine(Stift, ergebnisrahmen.Left,ergebnisrahmen.Top,ergebnisrahmen.Left,ergebnisrahmen.Bottom);
  pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
  pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);
  pg.DrawLine(Stift, ergebnisrahmen.Right, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
  pg.DrawLine(Stift, einfteil, ergebnisrahmen.Top, einfteil, ergebnisrahmen.Bottom);

  pg.DrawLine(Stift, einspalte,  kopfzeileOben, einspalte, ergebnisrahmen.Bottom);
  // The centre line and the four class boundaries are drawn in two pieces each, leaving out the
  // band between kopfzeileOben and unterzeile where the unit label and scale numbers sit.
  pg.DrawLine(Stift, Ergebnisbalken_rechts, ergebnisrahmen.Top,Ergebnisbalken_rechts, kopfzeileOben);
  pg.DrawLine(Stift, Ergebnisbalken_rechts, unterzeile,Ergebnisbalken_rechts, ergebnisrahmen.Bottom);

  pg.DrawLine(Stift, aus_plot, ergebnisrahmen.Top,aus_plot, kopfzeileOben);
  pg.DrawLine(Stift, aus_plot, unterzeile,aus_plot, ergebnisrahmen.Bottom);
  pg.DrawLine(Stift, mit_plot, ergebnisrahmen.Top, mit_plot, kopfzeileOben);
  pg.DrawLine(Stift, mit_plot, unterzeile, mit_plot, ergebnisrahmen.Bottom);
  pg.DrawLine(Stift, stark_plot, ergebnisrahmen.Top, stark_plot, kopfzeileOben);
  pg.DrawLine(Stift, stark_plot, unterzeile, stark_plot, ergebnisrahmen.Bottom);
  pg.DrawLine(Stift, extrem_plot, ergebnisrahmen.Top, extrem_plot, kopfzeileOben);
  pg.DrawLine(Stift, extrem_plot, unterzeile, extrem_plot, ergebnisrahmen.Bottom);

    // Starting one line above oberzeile with height zeilenhoehe puts the bottom at oberzeile, so
    // this pass steps through the same row positions as the name pass.
    RchHilfstxt.Y = (oberzeile - (int)zeilenhoehe);
    string wertText =string.Empty;
    RchHilfstxt.Height = (int)zeilenhoehe;

    // loop number of tests
    for (int zeilenzaehler = 8 ; zeilenzaehler < StreifenMax ; zeilenzaehler++)
    {
      RchHilfstxt.Y =  RchHilfstxt.Bottom+1;
      RchHilfstxt.Height = (int)zeilenhoehe;
      RchHilfstxt.X = einfteil;
      RchHilfstxt.Width = einspalte-einfteil;

      double uwert = aktchip.GetUwert(zeilenzaehler);

      string graduWert = "0";
      System.Drawing.Color Schattierfarbe=System.Drawing.Color.DarkRed;

      // The ifs cascade and the last matching threshold wins: 0.5 gives grade 1, 5.0 gives 3, 12
      // gives 4; values below 0.3, and NaN, keep grade 0 and no darkening.
      double dunkelgrad = 0; 
      if (uwert >= xaus)
       {  graduWert = "1"; dunkelgrad = 0.1; }
      if (uwert >= xmit) 
       {  graduWert = "2"; dunkelgrad = 0.2; }
      if (uwert >= xstark)
       {  graduWert = "3"; dunkelgrad = 0.3; }
      if (uwert >= xextrem)
       {  graduWert = "4"; dunkelgrad = 0.5; }
      // Each channel starts at 240 and darkens by (255 - DarkRed channel) * dunkelgrad, with 256
      // on green. DarkRed is (139, 0, 0), so grade 4 gives (240-58, 240-128, 240-127) = (182, 112,
      // 113) and grade 0 stays (240, 240, 240). Math.Max keeps every channel at least 1.
      Schattierfarbe =System.Drawing.Color.FromArgb(Math.Max(1,240-(int)((255-Schattierfarbe.R)*dunkelgrad)),Math.Max(1,240-(int)((256-Schattierfarbe.G)*dunkelgrad)),Math.Max(1,240-(int)((255-Schattierfarbe.B)*dunkelgrad)));

      System.Drawing.SolidBrush schattierpinsel = new System.Drawing.SolidBrush(Schattierfarbe);

      // ***** Zeilen
      string illtext=string.Empty;
      if (Kit>=0) illtext = Bio_Frame.Ini.m_Kits[Kit].Allergen[zeilenzaehler];

      // A row whose name is null or empty gets no grade and no bar, but its value text is still
      // printed.
      bool istleer = string.IsNullOrEmpty(illtext);
      if (!istleer)
          pg.DrawString(graduWert, pstdfont, XBrushes.Black, RchHilfstxt, Zentriert);
      RchHilfstxt.X = einspalte;
      RchHilfstxt.Width =  Ergebnisbalken_rechts - einspalte;
      // The value text uses the left three fifths of the value column, right-aligned. Above 100 it
      // is the fixed text >100, matching the bar's cap.
      if (uwert >100)
      { // Wertebereich Zeile 2, hier kann kein Balkendiagramm dargestellt werden  /  formatierte Ausgabe als String
        wertText = ">100 ";
        RchHilfstxt.Width = 3 * RchHilfstxt.Width / 5;
        pg.DrawString(wertText, pstdfont, XBrushes.Black, RchHilfstxt, Rechtsbuendig);

      }
      else if (uwert > 10.0)
      { wertText = string.Format("{0:D}", (int)( uwert +0.4 ));
        // Values from just over 10 up to 100 are printed as integers after adding 0.4, so 10.6
        // gives 11 while 10.5 gives 10.
        RchHilfstxt.Width = 3 * RchHilfstxt.Width / 5;
        pg.DrawString(wertText, pstdfont, XBrushes.Black, RchHilfstxt, Rechtsbuendig);
      }
      else
      {

        // Up to 10: above 1 one decimal (3.14 gives 3.1), below sehrklein the text <0.15,
        // otherwise two decimals (0.5 gives 0.50).
        if (uwert > 1.0) wertText = string.Format("{0:F1}", uwert);
        else if (uwert < sehrklein) wertText = "<"+sehrklein.ToString("0.00");
        else wertText = string.Format("{0:F2}", uwert);

        // The culture may produce a comma as the decimal separator. The text is split at the
        // separator and rebuilt with a dot, so the report always shows a dot. A NaN value is
        // formatted without a separator and printed as it is.
        int trennstelle = wertText.IndexOf('.');
        if (trennstelle < 0) trennstelle = wertText.IndexOf(',');
        if (trennstelle >= 0)
        {
          string vorkomma = wertText.Substring(0, trennstelle);

          wertText = vorkomma + "." + wertText.Substring(trennstelle + 1);
        }
        RchHilfstxt.Width = 3 * RchHilfstxt.Width / 5;
        pg.DrawString(wertText, pstdfont, XBrushes.Black, RchHilfstxt, Rechtsbuendig);
      }
    // A rule 0.5 mm above each row's bottom spans the name, grade and value columns on every row
    // except the last, which meets the frame's bottom line.
    if (zeilenzaehler != StreifenMax - 1)
        pg.DrawLine(Stift, ergebnisrahmen.Left, RchHilfstxt.Bottom - (int)(0.5 * mmhoehe), Ergebnisbalken_rechts, RchHilfstxt.Bottom - (int)(0.5 * mmhoehe));

      if (!istleer)
      {
        // Balkenedgrenzenwert
        if (uwert>100.0) uwert=100.0;
        if (uwert<=x1) uwert=x1;

        // The value is clamped to 0.3..100 and mapped like the scale: 4.5 gives log10(15) = 1.176,
        // and with allergieabstand 260 the width is 260*1.176/2.523 = 121, ending on stark_plot.
        // Values at or below 0.3 become 0 and draw no bar.
        uwert = Math.Log10(uwert/x1);

        XRect RchBalkens = RchHilfstxt;
        // The bar starts at the centre line, 0.5 mm below the row top and 2 mm shorter than the
        // row, clear of the row rules.
        RchBalkens.Y += (int)(0.5 * mmhoehe);
        RchBalkens.Height -= (int)(2.0 * mmhoehe);
        RchBalkens.X = Ergebnisbalken_rechts;
        RchBalkens.Width = (int)(allergieabstand*uwert/Math.Log10(100.0/x1));

        // The outline is drawn a second time shifted one unit right and down, giving a heavier
        // edge.
        if (uwert>0.0)
          { pg.DrawRectangle(XPinsel(schattierpinsel), RchBalkens);
            pg.DrawRectangle(Stift, RchBalkens);
            RchBalkens.Y++;RchBalkens.X++;
            pg.DrawRectangle(Stift, RchBalkens);
          }
      } // Ende Ausgabe Balkendgramm
      // Each row creates its own brush, disposed here at the end of the row.
      schattierpinsel.Dispose();
   } // Ende Schleife Zeilen

// *************************************
//  Drucken des Ergebnisrahmens
// *************************************
  double verthub = 20;
  double ulinie = ergebnisrahmen.Bottom;
  // Legend box 20 units below the table, full print width and 70 units tall, split into four rows
  // of 17.5: a grey header row and three content rows.
  XRect RchErgebnisse = new XRect(druckrahmen.Left, ulinie+verthub, druckrahmen.Width, 70);
  double divide = (druckrahmen.Left + druckrahmen.Right) / 2;
  RchHilfstxt.X = RchErgebnisse.Left;
  RchHilfstxt.Width = RchErgebnisse.Width/2;

  // Each legend half has three columns: class up to 18 % of the half, range up to 44 %,
  // explanation after. With width 500 the half is 250, so x0st is left+45 and x1st left+110,
  // repeated at +250 (295, 360); divide is the page centre.
  int  x0st = (int)(RchErgebnisse.Left + (int)(RchErgebnisse.Width/2*0.18));
  int  x1st = (int)(RchErgebnisse.Left + (int)(RchErgebnisse.Width/2*0.44));
  int  x2st = x0st+(int)(RchErgebnisse.Width/2);
  int  x3st = x1st+(int)(RchErgebnisse.Width/2);

  pg.DrawRectangle(hellgrau, RchErgebnisse.Left, RchErgebnisse.Top, RchErgebnisse.Width, RchErgebnisse.Height/4);
  pg.DrawRectangle(Stift, RchErgebnisse);
  pg.DrawLine(Stift_duenn, x0st, RchErgebnisse.Top, x0st, RchErgebnisse.Bottom);
  pg.DrawLine(Stift_duenn, x1st, RchErgebnisse.Top, x1st, RchErgebnisse.Bottom);
  pg.DrawLine(Stift_duenn, x2st, RchErgebnisse.Top, x2st, RchErgebnisse.Bottom);
  pg.DrawLine(Stift_duenn, x3st, RchErgebnisse.Top, x3st, RchErgebnisse.Bottom);
  pg.DrawLine(Stift_duenn, divide, RchErgebnisse.Top, divide, RchErgebnisse.Bottom);


  RchHilfstxt.Y = RchErgebnisse.Top;
  RchHilfstxt.Height = RchErgebnisse.Height / 4;
  RchHilfstxt.X = RchErgebnisse.Left ;
  RchHilfstxt.Width = x0st- RchHilfstxt.Left;
  pg.DrawString(Bio_Frame.Ini.m_Formtext[20], perklfettfont, XBrushes.Black, RchHilfstxt, Zentriert);

  RchHilfstxt.X = x0st;
  RchHilfstxt.Width = x1st- RchHilfstxt.Left;
  if (aktchip.TestKit==30 || aktchip.TestKit==33)
   pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgA [kU/l]", perklfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  else if (aktchip.TestKit==9999)
   pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgM [kU/l]", perklfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  else pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgG [kU/l]", perklfettfont, XBrushes.Black, RchHilfstxt, Zentriert);

  // Explanation headings are nudged 2 units right and down; Y is restored right after so the row
  // steps below start from the header.
  RchHilfstxt.X = x1st +2;
  RchHilfstxt.Y += 2;
  RchHilfstxt.Width = divide - x1st;
  pg.DrawString(Bio_Frame.Ini.m_Printtext[3], perklfettfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  RchHilfstxt.Y -= 2;
  RchHilfstxt.X = divide;
  RchHilfstxt.Width = x2st- RchHilfstxt.Left;
  pg.DrawString(Bio_Frame.Ini.m_Formtext[20], perklfettfont, XBrushes.Black, RchHilfstxt, Zentriert);

  RchHilfstxt.X = x2st;
  RchHilfstxt.Width = x3st- RchHilfstxt.Left;
  if (aktchip.TestKit == 30 || aktchip.TestKit == 33)
    pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgA [kU/l]", perklfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  else if (aktchip.TestKit == 9999)
   pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgM [kU/l]", perklfettfont, XBrushes.Black, RchHilfstxt, Zentriert);
  else pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgG [kU/l]", perklfettfont, XBrushes.Black, RchHilfstxt, Zentriert);

  RchHilfstxt.X = x3st +2;
  RchHilfstxt.Y += 2;
  RchHilfstxt.Width = RchErgebnisse.Right-x3st;
  pg.DrawString(Bio_Frame.Ini.m_Printtext[3], perklfettfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  RchHilfstxt.Y -= 2;

  // The left half lists classes 0 to 2. Each pass first rules a line under the current rectangle,
  // the header row on the first pass, then moves to content row Linienzaehler+1; with height 17.5
  // that rectangle's bottom is the next rule.
  for (int Linienzaehler = 0; Linienzaehler < 3; Linienzaehler++)
  {pg.DrawLine(Stift_duenn, RchErgebnisse.Left, RchHilfstxt.Bottom, RchErgebnisse.Right, RchHilfstxt.Bottom);

   RchHilfstxt.Y = RchErgebnisse.Top + (Linienzaehler+1) * RchErgebnisse.Height/4;
   RchHilfstxt.X = RchErgebnisse.Left ;
   RchHilfstxt.Width = x0st- RchHilfstxt.Left;
    pg.DrawString(string.Format("{0:D}",Linienzaehler), perklfont, XBrushes.Black, RchHilfstxt, Zentriert);
   RchHilfstxt.X = x0st;
   RchHilfstxt.Width = x1st- RchHilfstxt.Left;
   // Range texts repeat the grading thresholds 0.3, 0.8 and 4.5 used in the table.
   if (Linienzaehler==0) pg.DrawString("<0.30", perklfont, XBrushes.Black, RchHilfstxt, Zentriert);
   else if (Linienzaehler==1) pg.DrawString("0.30 - <0.80", perklfont, XBrushes.Black, RchHilfstxt, Zentriert);
   else pg.DrawString("0.80 - <4.50", perklfont, XBrushes.Black, RchHilfstxt, Zentriert);
   RchHilfstxt.X = x1st +2;

   RchHilfstxt.Width = divide - x1st;
   RchHilfstxt.Y += 2;
   // Explanation texts longer than 38 characters are cut to fit the column; m_ErklaertextAutoimmun
   // needs entries for indices 0 to 4.
   if (Bio_Frame.Ini.m_ErklaertextAutoimmun[Linienzaehler].Length > 38)
        pg.DrawString(Bio_Frame.Ini.m_ErklaertextAutoimmun[Linienzaehler].Substring(0,38), perklfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
   else pg.DrawString(Bio_Frame.Ini.m_ErklaertextAutoimmun[Linienzaehler], perklfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
   RchHilfstxt.Y -= 2;
  }

  for (int Liniennzaehler = 3; Liniennzaehler < 5; Liniennzaehler++)
  {

   // The right half lists classes 3 and 4 in content rows 1 and 2, so its third row stays empty.
   RchHilfstxt.Y = RchErgebnisse.Top + (Liniennzaehler-2) * RchErgebnisse.Height/4;
   RchHilfstxt.X = divide;
   RchHilfstxt.Width = x2st - RchHilfstxt.Left;
   pg.DrawString(String.Format("{0:D}", Liniennzaehler), perklfont, XBrushes.Black, RchHilfstxt, Zentriert);

   RchHilfstxt.X = x2st;
   RchHilfstxt.Width = x3st- RchHilfstxt.Left;
   if (Liniennzaehler == 3) pg.DrawString("4.50 - <10", perklfont, XBrushes.Black, RchHilfstxt, Zentriert);
   else pg.DrawString(" >= 10", perklfont, XBrushes.Black, RchHilfstxt, Zentriert);

   RchHilfstxt.X = x3st +2;
   RchHilfstxt.Width = RchErgebnisse.Right - x3st;
   RchHilfstxt.Y += 2;
   if (Bio_Frame.Ini.m_ErklaertextAutoimmun[Liniennzaehler].Length > 38)
       pg.DrawString(Bio_Frame.Ini.m_ErklaertextAutoimmun[Liniennzaehler].Substring(0, 38), perklfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
   else pg.DrawString(Bio_Frame.Ini.m_ErklaertextAutoimmun[Liniennzaehler], perklfont, XBrushes.Black, RchHilfstxt, Linksbuendig);

   RchHilfstxt.Y -= 2;
  }

// *************************************
//  Drucken des Kommentarrahmens
// *************************************

  XRect RchKommentar = new XRect(druckrahmen.Left, RchErgebnisse.Bottom + verthub, druckrahmen.Width, 0);
  // The comment box fills the space from 20 units below the legend down to the print frame's
  // bottom.
  RchKommentar.Height = druckrahmen.Bottom - RchKommentar.Y;
  RchHilfstxt.Y = RchKommentar.Y;
  RchHilfstxt.X = RchKommentar.Left;
  RchHilfstxt.Width = RchKommentar.Width;
  // Without a chip comment, Printtext[7] is printed in the rectangle's current height of one
  // legend row; a comment gets the whole box, aligned top left.
  if (string.IsNullOrEmpty(aktchip.Comment.Text))
  {
    pg.DrawString(Bio_Frame.Ini.m_Printtext[7], pgrossfont, XBrushes.Black, RchHilfstxt, Linksbuendig);
  }
  else
  {
    RchHilfstxt.Height = RchKommentar.Height;
    pg.DrawString(aktchip.Comment.Text, pgrossfont, XBrushes.Black, RchHilfstxt, LinksObenbuendig);
  }

  pg.DrawRectangle(Stift, RchKommentar);


// *************************************
//  Arzt  (kein Rahmen)
// *************************************

  RchHilfstxt.Y = RchKommentar.Bottom - 3 * (int)zeilenhoehe;
  // The signature label sits in the right half, inside the comment box, three lines above its
  // bottom; the doctor's name, when set, goes in parentheses on the last line.
  RchHilfstxt.Height = (int)(1.5 * zeilenhoehe);
  RchHilfstxt.X = divide;
  RchHilfstxt.Width = RchKommentar.Right - divide;
  pg.DrawString(Bio_Frame.Ini.m_Printtext[4], pstdfont, XBrushes.Black, RchHilfstxt, Linksbuendig);

  if (!string.IsNullOrEmpty(Bio_Frame.Ini.m_Arzt))
  {
    RchHilfstxt.Y = RchKommentar.Bottom - (int)zeilenhoehe;
    RchHilfstxt.Height = (int)zeilenhoehe;
    pg.DrawString("( " + Bio_Frame.Ini.m_Arzt + " )", pstdfont, XBrushes.Black, RchHilfstxt, Zentriert);
  }

 }  // Ende Print autoimmun
}

}
