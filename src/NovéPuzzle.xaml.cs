/*
 * Lets the player choose how many pieces a picture is cut into, keeping the grid close to the
 * picture's aspect ratio, and then plays, saves or discards that puzzle. The two numeric boxes
 * feed ZměnaHodnot, which derives the other side and the statistics labels and updates rozměry.
 * Mřížka then rebuilds every edge and its drawing from rozměry. The edge lists it fills are what
 * Hrát hands to the main window and what Uložit writes to a .rensanix XML file through the static
 * Xml method. VýběrObrázku is the entry point: it shows the picture picker and opens this window
 * once a picture is chosen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;
using System.Xml;

namespace Rensanix
{
    public partial class NovéPuzzle : Window
    {
        private BitmapImage obrázek;
        /// <summary>
        /// Grid size in pieces (columns as Width, rows as Height), always whole numbers after
        /// ZměnaHodnot rounds them.
        /// </summary>
        private Size rozměry;
        /// <summary>
        /// One inner list per interior horizontal line, top to bottom, each holding one edge per
        /// column; rebuilt by every call to Mřížka.
        /// </summary>
        private List<List<Hranice>> vodorovnéHranice;
        /// <summary>
        /// One inner list per interior vertical line, left to right, each holding one edge per row.
        /// </summary>
        private List<List<Hranice>> svisléHranice;

        public NovéPuzzle(BitmapImage obrázek)
        {
            InitializeComponent();
            this.obrázek = obrázek;
            zobrazeníObrázku.Source = this.obrázek;
            // Scales the box limits by the picture's aspect ratio so that neither side can be
            // pushed past its own limit. The longer side keeps its maximum and the shorter side
            // keeps its minimum.
            if (this.obrázek.Width > this.obrázek.Height)
            {
                výška.Maximum = (int)Math.Round((double)šířka.Maximum / this.obrázek.Width * this.obrázek.Height);
                šířka.Minimum = (int)Math.Round((double)výška.Minimum / this.obrázek.Height * this.obrázek.Width);
            }
            else
            {
                šířka.Maximum = (int)Math.Round((double)výška.Maximum / this.obrázek.Height * this.obrázek.Width);
                výška.Minimum = (int)Math.Round((double)šířka.Minimum / this.obrázek.Width * this.obrázek.Height);
            }
            // With no box given, the longer side's current value drives the first grid size; the
            // grid is then drawn once before the change handlers are attached.
            ZměnaHodnot(null);
            Mřížka();
            šířka.HodnotaZměněna += delegate(ČíselnýBox box)
            {
                // A change is acted on only when Označeno is set on the box, and the grid is
                // redrawn only when the size really changed.
                if (box.Označeno && ZměnaHodnot(šířka))
                    Mřížka();
            };
            výška.HodnotaZměněna += delegate(ČíselnýBox box)
            {
                if (box.Označeno && ZměnaHodnot(výška))
                    Mřížka();
            };
        }
        /// <summary>
        /// Takes the edited box's value, derives the other side from the picture's Width/Height
        /// ratio and writes it back into the other box. It refreshes the statistics labels and
        /// returns true only if rozměry differs from before.
        /// </summary>
        private bool ZměnaHodnot(ČíselnýBox box)
        {
            if (box == null)
            {
                if (obrázek.Width > obrázek.Height)
                    box = šířka;
                else
                    box = výška;
            }
            Size staré = rozměry;
            bool změněnaŠířky = false;
            bool změněnaVýšky = false;
            // The box is identified by its XAML Name, so renaming either control in the markup
            // would make this method do nothing.
            if (box.Name == "šířka")
            {
                změněnaVýšky = true;
                rozměry.Width = box.Hodnota;
                rozměry.Height = box.Hodnota / obrázek.Width * obrázek.Height;
            }
            else if (box.Name == "výška")
            {
                změněnaŠířky = true;
                rozměry.Height = box.Hodnota;
                rozměry.Width = Math.Round(box.Hodnota / obrázek.Height * obrázek.Width);
            }
            rozměry.Width = Math.Round(rozměry.Width);
            rozměry.Height = Math.Round(rozměry.Height);
            // The other box is written only when its value differs, so setting it does not raise a
            // change that is not needed.
            if (změněnaŠířky && (int)rozměry.Width != šířka.Hodnota)
                šířka.Hodnota = (int)rozměry.Width;
            if (změněnaVýšky && (int)rozměry.Height != výška.Hodnota)
                výška.Hodnota = (int)rozměry.Height;
            bool změna = staré != rozměry;
            if (změna)
            {
                dílků.Content = (rozměry.Width * rozměry.Height).ToString();
                // Picture pixels per piece. For example, an 800×600 picture cut 8×6 gives 480000 /
                // 48 = 10000, which the branches below show as "10 kpx/dílek".
                double pixDíl = (double)obrázek.PixelWidth * obrázek.PixelHeight / (rozměry.Width * rozměry.Height);
                if (pixDíl < 0.1)
                    kvalita.Content = Math.Round(1000 * pixDíl, 2) + " mpx/dílek";
                else if (pixDíl < 100)
                    kvalita.Content = Math.Round(pixDíl, 2) + " px/dílek";
                else if (pixDíl < 100000)
                    kvalita.Content = Math.Round(pixDíl / 1000.0, 2) + " kpx/dílek";
                else
                    kvalita.Content = Math.Round(pixDíl / 1000000.0, 2) + " Mpx/dílek";
                // Relative mismatch between the picture's shape and the grid's shape. For example,
                // a 1000×600 picture with width 7 gives 7 / 1000 × 600 = 4.2, rounded to 4 rows;
                // then (1000/600) / (7/4) ≈ 0.952 and |1 − 0.952| × 100 = 4.76 %.
                zkreslení.Content = Math.Abs(Math.Round((1 - ((double)obrázek.PixelWidth / obrázek.PixelHeight) / (rozměry.Width / rozměry.Height)) * 100, 2)) + " %";
            }
            return změna;
        }
        /// <summary>
        /// Lays out the picture and the edges at 100 units per piece, and replaces every edge with
        /// a new Hranice. For example, a 4×3 grid has 2 interior rows of 4 edges and 3 interior
        /// columns of 3 edges, so 17 figures are drawn.
        /// </summary>
        private void Mřížka()
        {
            hranice.Width = zobrazeníObrázku.Width = rozměry.Width * 100;
            hranice.Height = zobrazeníObrázku.Height = rozměry.Height * 100;
            List<List<PathFigure>> seznamFigur = new List<List<PathFigure>>();
            vodorovnéHranice = new List<List<Hranice>>();
            // Starts at 1 because the outer border has no edges; the line at i × 100 separates row
            // i−1 from row i.
            for (int i = 1; i < rozměry.Height; i++)
            {
                List<Hranice> hraniceŘádku = new List<Hranice>();
                for (int j = 0; j < rozměry.Width; j++)
                {
                    Hranice hranice = new Hranice();
                    hraniceŘádku.Add(hranice);
                    List<PathFigure> figura = new List<PathFigure>();
                    figura.Add(new PathFigure(new Point(j * 100, i * 100), hranice.PosunSvisle(i * 100).PosunVodorově(j * 100).Segmenty, false));
                    seznamFigur.Add(figura);
                }
                vodorovnéHranice.Add(hraniceŘádku);
            }
            svisléHranice = new List<List<Hranice>>();
            for (int i = 1; i < rozměry.Width; i++)
            {
                List<Hranice> hraniceSloupce = new List<Hranice>();
                for (int j = 0; j < rozměry.Height; j++)
                {
                    // Vertical edges use the same Hranice with its axes swapped, so that it runs
                    // down the line instead of across it.
                    Hranice hranice = new Hranice().PřevrátitOsy();
                    hraniceSloupce.Add(hranice);
                    List<PathFigure> figura = new List<PathFigure>();
                    figura.Add(new PathFigure(new Point(i * 100, j * 100), hranice.PosunSvisle(j * 100).PosunVodorově(i * 100).Segmenty, false));
                    seznamFigur.Add(figura);
                }
                svisléHranice.Add(hraniceSloupce);
            }
            // Old shapes are removed before the new ones are added, so a redraw never stacks over
            // a previous grid.
            hranice.Children.Clear();
            foreach (List<PathFigure> figura in seznamFigur)
            {
                System.Windows.Shapes.Path cesta = new System.Windows.Shapes.Path();
                cesta.Data = new PathGeometry(figura);
                cesta.Stroke = Brushes.White;
                cesta.StrokeThickness = 3;
                cesta.StrokeStartLineCap = PenLineCap.Round;
                cesta.StrokeEndLineCap = PenLineCap.Round;
                hranice.Children.Add(cesta);
            }
            // The black pass is added after the whole white pass. Every thinner black line
            // therefore sits on top of all the wider white ones, which leaves a white outline
            // around each edge.
            foreach (List<PathFigure> figura in seznamFigur)
            {
                System.Windows.Shapes.Path cesta = new System.Windows.Shapes.Path();
                cesta.Data = new PathGeometry(figura);
                cesta.Stroke = Brushes.Black;
                cesta.StrokeThickness = 2.5;
                cesta.StrokeStartLineCap = PenLineCap.Round;
                cesta.StrokeEndLineCap = PenLineCap.Round;
                hranice.Children.Add(cesta);
            }
        }
        /// <summary>
        /// Shows the picture picker as a modal dialog and opens the puzzle window only for a
        /// confirmed picture.
        /// </summary>
        public static void VýběrObrázku()
        {
            VýběrObrázku výběrObrázku = new VýběrObrázku();
            výběrObrázku.Owner = Application.Current.MainWindow;
            výběrObrázku.Návrat += delegate(bool ok, BitmapImage obrázek)
                {
                    if (ok)
                        výběrObrázku.Closed += delegate
                        {
                            NovéPuzzle novéPuzzle = new NovéPuzzle(obrázek);
                            novéPuzzle.Owner = Application.Current.MainWindow;
                            novéPuzzle.ShowDialog();
                        };
                };
            výběrObrázku.ShowDialog();
        }

        /// <summary>
        /// Passes the picture, both edge lists and the two options to the main window. An unset
        /// (null) checkbox counts as false.
        /// </summary>
        private void Hrát(object sender, RoutedEventArgs e)
        {
            HlavníOkno okno = (HlavníOkno)Application.Current.MainWindow;
            okno.NováHra(obrázek, vodorovnéHranice, svisléHranice,
                otáčení.IsChecked.HasValue ? otáčení.IsChecked.Value : false,
                náhled.IsChecked.HasValue ? náhled.IsChecked.Value : false);
            Close();
        }
        private void Zavřít(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void UložitKlik(object sender, RoutedEventArgs e)
        {
            Uložit();
        }
        /// <summary>
        /// Asks for a file name in a Puzzles folder under the current directory, creating that
        /// folder if it is missing. Any exception closes the writer, if it was opened, and shows
        /// one error box.
        /// </summary>
        private void Uložit()
        {
            XmlTextWriter xml = null;
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "Puzzle programu Rensanix (*.rensanix)|*.rensanix";
                dialog.Title = "Uložení puzzle";
                dialog.FileName = "Puzzle.rensanix";
                // The built-in overwrite prompt is turned off and replaced by the Yes/No/Cancel
                // question below.
                dialog.OverwritePrompt = false;
                string adresář = Environment.CurrentDirectory + "\\Puzzles";

                if (!Directory.Exists(adresář))
                    Directory.CreateDirectory(adresář);

                dialog.InitialDirectory = adresář;
                if (dialog.ShowDialog() == true)
                {
                    if (File.Exists(dialog.FileName))
                    {
                        MessageBoxResult odpoved = MessageBox.Show("Soubor již existuje, chcete jej přepsat?", "Soubor existuje", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (odpoved == MessageBoxResult.Cancel)
                            return;
                        // "No" reopens the dialog by calling this method again, so the user can
                        // choose another name.
                        if (odpoved == MessageBoxResult.No)
                        {
                            Uložit();
                            return;
                        }
                    }
                    xml = new XmlTextWriter(dialog.FileName, System.Text.Encoding.UTF8);
                    xml.Formatting = Formatting.Indented;
                    xml.WriteStartDocument();
                    bool otáčení = this.otáčení.IsChecked.HasValue ? this.otáčení.IsChecked.Value : false;
                    bool náhled = this.náhled.IsChecked.HasValue ? this.náhled.IsChecked.Value : false;
                    // The document start and end are written here, around Xml, which writes only
                    // the root element.
                    Xml(ref xml, svisléHranice, vodorovnéHranice, obrázek.UriSource, otáčení, náhled);
                    xml.WriteEndDocument();
                    xml.Close();
                }
            }
            catch
            {
                if (xml != null)
                    try { xml.Close(); } catch { }
                MessageBox.Show("Při ukládání nastala chyba", "Chyba", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Writes the root element: the two options, the picture file embedded as Base64, then the
        /// vertical edges as Columns and the horizontal edges as Rows. Each Hranice writes its own
        /// content. The caller owns the writer and must have started the document.
        /// </summary>
        public static void Xml(ref XmlTextWriter xml, List<List<Hranice>> svisléHranice, List<List<Hranice>> vodorovnéHranice, Uri obrázek, bool otáčení, bool náhled)
        {
            xml.WriteStartElement("Rensanix");
            xml.WriteAttributeString("version", "1.0");
            xml.WriteElementString("Rotating", otáčení ? "True" : "False");
            xml.WriteElementString("Preview", náhled ? "True" : "False");
            try
            {
                // The picture is read again from disk through the Uri's original string, so the
                // source file must still exist when saving.
                byte[] data = File.ReadAllBytes(obrázek.OriginalString);
                xml.WriteElementString("Image", Convert.ToBase64String(data));
            }
            catch (Exception ex)
            {
                MessageBox.Show(obrázek.AbsoluteUri + "\n" + ex.ToString());
                // After showing the Uri and the exception, the exception is rethrown, so a caller
                // such as Uložit also reports its own error.
                throw;
            }
            xml.WriteStartElement("Columns");
            foreach (List<Hranice> sloupce in svisléHranice)
            {
                xml.WriteStartElement("Column");
                foreach (Hranice hranice in sloupce)
                    hranice.Xml(ref xml);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
            xml.WriteStartElement("Rows");
            foreach (List<Hranice> řádky in vodorovnéHranice)
            {
                xml.WriteStartElement("Row");
                foreach (Hranice hranice in řádky)
                    hranice.Xml(ref xml);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
            xml.WriteEndElement();
        }
    }
}
