/*
 * Draws a chart of values copied from the chip once, in the constructor: the six standard points
 * are mapped from the 0..255 grey range into a plot rectangle and joined in index order, over a
 * grey grid and a dashed diagonal. Because OnPaint reads only these fields, the window does not
 * follow later changes to the chip. OnPaint works out the layout from ClientSize on every paint.
 * Every value goes through Punkt, which is the only place that holds the axis scaling.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace Dalnerel
{
    /// <summary>
    /// Standardkurve eines Datensatzes: gemessene Grauwerte der sechs Standards (Chip.StandardGrau,
    /// Index 5 ist der Hintergrund) über ihren Soll-Grauwerten (Ini.m_Gsoll, bei Autoimmun und
    /// Infektiologie Ini.m_Gsoll_Autoimmun). Die Verbindungslinie ist die stückweise lineare
    /// Korrekturfunktion aus Bio_Chip.Evaluate, die gestrichelte Diagonale der Idealfall.
    /// Beim 33er Chip sind die Standards 0 und 1 nur errechnet und werden hohl gezeichnet.
    /// In der Testversion stehen zusätzlich die Zahlenwerte und Steigungen daneben.
    /// </summary>
    public class StdKurve : Form
    {
        /// <summary>
        /// soll and ist are parallel arrays, and the point for index i is (soll[i], ist[i]); both
        /// must hold six entries because OnPaint loops to 6.
        /// </summary>
        private float[] soll = new float[6];
        private float[] ist = new float[6];
        /// <summary>
        /// Five slopes, one per gap between neighbouring points; the table labels slope i as
        /// S{i}{i+1}, e.g. S01 for the first.
        /// </summary>
        private float[] steigungen = new float[5];
        private bool chip33;
        private bool testVersion;

        public StdKurve(Bio_Chip chip, bool testVersion)
        {
            InitializeComponent();

            this.testVersion = testVersion;
            chip33 = chip.Is_Chip33;
            for (int i = 0; i < 6; i++)
            {
                if (chip.Is_AutoimmunOrInfectology)
                    soll[i] = Bio_Frame.Ini.m_Gsoll_Autoimmun[i];
                else
                    soll[i] = Bio_Frame.Ini.m_Gsoll[i];
                ist[i] = chip.StandardGrau(i);
            }
            for (int i = 0; i < 5; i++) steigungen[i] = chip.steigungen[i];

            // Die Position des Streifens auf der Platte steht im Titel.
            Text = "Standard curve - position " + chip.LfdNr;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Diagramm links, in der Testversion rechts daneben die Zahlen.
            int tabelle = testVersion ? 190 : 0;
            Rectangle r = new Rectangle(50, 25, ClientSize.Width - 70 - tabelle, ClientSize.Height - 65);
            // Below 50 px in either direction only the background is drawn; ResizeRedraw brings
            // the chart back once the window is enlarged.
            if (r.Width < 50 || r.Height < 50) return;

            // Achsen: Soll-Grauwert waagrecht, Ist-Grauwert senkrecht, jeweils 0 bis 255.
            g.DrawRectangle(Pens.Black, r);
            using (Pen raster = new Pen(Color.LightGray))
            {
                // Grid lines sit at 50, 100, 150, 200 and 250; passing w as both coordinates gives
                // the x of the vertical line and the y of the horizontal one.
                for (int w = 50; w < 255; w += 50)
                {
                    PointF p = Punkt(r, w, w);
                    g.DrawLine(raster, p.X, r.Top, p.X, r.Bottom);
                    g.DrawLine(raster, r.Left, p.Y, r.Right, p.Y);
                    g.DrawString(w.ToString(), Font, Brushes.Black, p.X - 10, r.Bottom + 3);
                    g.DrawString(w.ToString(), Font, Brushes.Black, r.Left - 30, p.Y - 7);
                }
            }
            g.DrawString("Gsoll", Font, Brushes.Black, r.Right - 35, r.Bottom + 18);
            g.DrawString("Gist", Font, Brushes.Black, 5, 5);

            using (Pen ideal = new Pen(Color.Gray))
            {
                ideal.DashStyle = DashStyle.Dash;
                g.DrawLine(ideal, Punkt(r, 0, 0), Punkt(r, 255, 255));
            }

            PointF[] kurve = new PointF[6];
            // DrawLines joins the points in index order, not sorted by target value, so the line
            // runs S1, S2, ... H.
            for (int i = 0; i < 6; i++) kurve[i] = Punkt(r, soll[i], ist[i]);
            using (Pen linie = new Pen(Color.Blue, 2))
                g.DrawLines(linie, kurve);

            for (int i = 0; i < 6; i++)
            {
                // 8x8 px marker centred on the point.
                RectangleF m = new RectangleF(kurve[i].X - 4, kurve[i].Y - 4, 8, 8);
                if (chip33 && i < 2)
                    g.DrawEllipse(Pens.Red, m);
                else
                    g.FillEllipse(Brushes.Red, m);
                g.DrawString(i < 5 ? "S" + (i + 1) : "H", Font, Brushes.Black, kurve[i].X + 5, kurve[i].Y - 15);
            }

            if (testVersion)
            {
                // r.Right is ClientSize.Width - 210, so the table starts 20 px to the right of the
                // plot.
                float x = ClientSize.Width - tabelle;
                float y = r.Top;
                g.DrawString(String.Format("    {0,7}  {1,7}", "Gsoll", "Gist"), Font, Brushes.Black, x, y);
                for (int i = 0; i < 6; i++)
                {
                    y += 16;
                    // "H " is padded to two characters so its columns line up with S1..S5; the
                    // monospaced form font keeps the F1 columns aligned.
                    g.DrawString((i < 5 ? "S" + (i + 1) : "H ") + String.Format("  {0,7:F1}  {1,7:F1}", soll[i], ist[i]), Font, Brushes.Black, x, y);
                }
                // Extra 24 px gap between the value rows and the slope rows.
                y += 24;
                for (int i = 0; i < 5; i++)
                {
                    y += 16;
                    g.DrawString(String.Format("S{0}{1}  {2:F3}", i, i + 1, steigungen[i]), Font, Brushes.Black, x, y);
                }
            }
        }

        // Grauwertpaar (Soll, Ist) in Pixel des Diagrammrechtecks.
        private PointF Punkt(Rectangle r, float gsoll, float gist)
        {
            // Linear scaling with the y axis flipped: for r = (50, 25, 570, 415), the pair (255,
            // 0) maps to (620, 440), the bottom right corner. Values outside 0..255 land outside
            // the frame and are not clipped.
            return new PointF(r.Left + gsoll * r.Width / 255f, r.Bottom - gist * r.Height / 255f);
        }


        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// DoubleBuffered avoids flicker when the window repaints, and ResizeRedraw repaints it on
        /// every resize; the constructor replaces the title set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // StdKurve
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.MinimizeBox = false;
            this.Name = "StdKurve";
            this.ResizeRedraw = true;
            this.Text = "Standard curve";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
