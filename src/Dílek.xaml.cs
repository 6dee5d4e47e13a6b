/*
 * Each instance of this control shows one 100×100 cell of a grid laid over a bitmap, cut out along
 * a closed outline built from four edge parts. The control spans the whole bitmap, clips it to the
 * outline and shifts itself on the parent Canvas so the cell lands where wanted. The four edge
 * paths are also drawn as separate strokes that change colour on hover and turn gray once a
 * neighbour is joined. The static Hranice method produces the four clockwise parts the constructor
 * expects. Pieces in spojené form a graph whose connected group Sousední finds, and highlighting
 * spreads through that group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Rensanix
{
    /// <summary>
    /// Interaction logic for Dílek.xaml
    /// </summary>
    public partial class Dílek : UserControl
    {
        /// <summary>
        /// Column and row of this cell in the image grid; every pixel offset in the class is this
        /// times 100.
        /// </summary>
        Point poziceObrázek;
        /// <summary>
        /// Canvas point where the cell's top-left corner should appear, as last passed to
        /// Přesunout.
        /// </summary>
        Point pozicePlocha;
        /// <summary>
        /// Whole image size in grid cells, scaled by 100 for the image element.
        /// </summary>
        Size velikostPlátna;
        Úhel úhel;

        /// <summary>
        /// Pieces directly joined to this one; AktualizovatOkraj always adds links in both
        /// directions, so the relation stays symmetric.
        /// </summary>
        public List<Dílek> spojené = new List<Dílek>();

        public enum Okraje
        {
            //směr po hodinové ručičce
            Horní,
            Vpravo,
            Dole,
            Vlevo
        }

        /// <summary>
        /// Each element of části is either one PathSegment or a sequence of them, in clockwise
        /// order starting with the top edge. Any other type adds no segments but still uses up an
        /// edge slot.
        /// </summary>
        public Dílek(Point poziceObrázek, Point pozicePlocha, Úhel úhel, BitmapImage obrázek, Size velikostPlátna, params object[] části)
        {
            InitializeComponent();
            this.poziceObrázek = poziceObrázek;
            this.pozicePlocha = pozicePlocha;
            this.velikostPlátna = velikostPlátna;
            this.úhel = úhel;

            PathSegmentCollection segmentyObrysu = new PathSegmentCollection();

            int segment = 0;
            foreach (object část in části) {
                List<PathSegment> segmentyOkraje = new List<PathSegment>();

                if (část is PathSegment)
                {
                    segmentyObrysu.Add((PathSegment)část);
                    segmentyOkraje.Add((PathSegment)část);
                }
                else if (část is IEnumerable<PathSegment>)
                {
                    foreach (PathSegment segmentČásti in ((IEnumerable<PathSegment>)část))
                    {
                        segmentyObrysu.Add(segmentČásti);
                        segmentyOkraje.Add(segmentČásti);
                    }
                }

                // The counter advances for every element, so part 1 goes to the top path, 2 right,
                // 3 bottom and 4 left. Parts after the fourth only extend the outline.
                segment++;
                Path okraj = null;
                Point prvniSegmentOkraje = new Point();
                // Each edge path starts at the corner where the previous edge ended: top-left,
                // top-right, bottom-right, bottom-left. For cell (2,1) the right edge starts at
                // (300,100).
                switch (segment)
                {
                    case 1:
                        okraj = nahoře;
                        prvniSegmentOkraje = new Point(this.poziceObrázek.X * 100, this.poziceObrázek.Y * 100);
                        break;
                    case 2:
                        okraj = vpravo;
                        prvniSegmentOkraje = new Point(this.poziceObrázek.X * 100 + 100, this.poziceObrázek.Y * 100);
                        break;
                    case 3:
                        okraj = dole;
                        prvniSegmentOkraje = new Point(this.poziceObrázek.X * 100 + 100, this.poziceObrázek.Y * 100 + 100);
                        break;
                    case 4:
                        okraj = vlevo;
                        prvniSegmentOkraje = new Point(this.poziceObrázek.X * 100, this.poziceObrázek.Y * 100 + 100);
                        break;
                }
                if (okraj != null)
                {
                    PathFigureCollection figuryOkraje = new PathFigureCollection();
                    // Edge figures stay open so only that side is stroked.
                    figuryOkraje.Add(new PathFigure(prvniSegmentOkraje, segmentyOkraje, false));
                    okraj.Data = new PathGeometry(figuryOkraje);
                }
            }

            PathFigureCollection figuryObrysu = new PathFigureCollection();
            // The outline starts at the cell's top-left in full-image coordinates and is closed,
            // so all four parts must chain corner to corner back to that point.
            figuryObrysu.Add(new PathFigure(new Point(poziceObrázek.X * 100, poziceObrázek.Y * 100), segmentyObrysu, true));

            this.obrázek.Source = obrázek;
            // The image is drawn at full size so the clip, in image coordinates, selects the right
            // region without any offset.
            this.obrázek.Width = this.velikostPlátna.Width * 100;
            this.obrázek.Height = this.velikostPlátna.Height * 100;
            this.obrázek.Clip = new PathGeometry(figuryObrysu);

            pozadí.Data = new PathGeometry(figuryObrysu);

            // Move and rotate run after the geometry is set, because both depend on poziceObrázek.
            Přesunout(pozicePlocha);
            Otočit(úhel);

            MouseEnter += delegate(object sender, MouseEventArgs e) { Označit(); };
            MouseLeave += delegate(object sender, MouseEventArgs e) { Odznačit(); };

        }

        /// <summary>
        /// Non-gray edges turn blue unless four links exist. With ostatní true, each other piece in
        /// the group is highlighted with ostatní false, which stops the spread from recursing back.
        /// </summary>
        public void Označit(bool ostatní = true, List<Dílek> sousední = null)
        {
            if (spojené.Count < 4)
            {
                if (nahoře.Stroke != Brushes.Gray) nahoře.Stroke = Brushes.Blue;
                if (vpravo.Stroke != Brushes.Gray) vpravo.Stroke = Brushes.Blue;
                if (dole.Stroke != Brushes.Gray) dole.Stroke = Brushes.Blue;
                if (vlevo.Stroke != Brushes.Gray) vlevo.Stroke = Brushes.Blue;
            }
            if (ostatní)
            {
                if (sousední == null) sousední = Sousední(false);
                foreach (Dílek d in sousední)
                {
                    if (this != d) d.Označit(false);
                }
            }
        }

        /// <summary>
        /// Mirror of Označit, but it asks for the group including this piece, so the loop skips
        /// this by reference.
        /// </summary>
        public void Odznačit(bool ostatní = true, List<Dílek> sousední = null)
        {
            if (spojené.Count < 4)
            {
                if (nahoře.Stroke != Brushes.Gray) nahoře.Stroke = Brushes.Black;
                if (vpravo.Stroke != Brushes.Gray) vpravo.Stroke = Brushes.Black;
                if (dole.Stroke != Brushes.Gray) dole.Stroke = Brushes.Black;
                if (vlevo.Stroke != Brushes.Gray) vlevo.Stroke = Brushes.Black;
            }
            if (ostatní)
            {
                if (sousední == null) sousední = Sousední(true);
                foreach (Dílek d in sousední)
                {
                    if (d != this) d.Odznačit(false);
                }
            }
        }
      
        /// <summary>
        /// Links this piece to candidates from sousední that occupy the grid cell across a
        /// still-unjoined edge, then grays each edge whose grid neighbour is now linked. By default
        /// the candidates are the pieces already reachable through spojené. Only image-grid cells
        /// are compared, not canvas positions or angles.
        /// </summary>
        public void AktualizovatOkraj(List<Dílek> sousední = null)
        {
            if (sousední == null) sousední = Sousední();

            if (spojené.Count < 4)
            {
                if (nahoře.Stroke != Brushes.Gray)
                {
                    // Pieces are matched by exact Point equality of their grid cells, here the
                    // cell one row up.
                    Dílek vedlejší = sousední.Find(delegate(Dílek d) { return d.PoziceObrázek == new Point(PoziceObrázek.X, PoziceObrázek.Y - 1); });
                    // Skips an absent neighbour or one already linked, so a piece is never added
                    // twice.
                    if (!spojené.Contains(vedlejší) && vedlejší != null)
                    {
                        spojené.Add(vedlejší);
                        vedlejší.spojené.Add(this);
                    }
                }
                if (vpravo.Stroke != Brushes.Gray)
                {
                    Dílek vedlejší = sousední.Find(delegate(Dílek d) { return d.PoziceObrázek == new Point(PoziceObrázek.X + 1, PoziceObrázek.Y); });
                    if (!spojené.Contains(vedlejší) && vedlejší != null)
                    {
                        spojené.Add(vedlejší);
                        vedlejší.spojené.Add(this);
                    }
                }
                if (dole.Stroke != Brushes.Gray)
                {
                    Dílek vedlejší = sousední.Find(delegate(Dílek d) { return d.PoziceObrázek == new Point(PoziceObrázek.X, PoziceObrázek.Y + 1); });
                    if (!spojené.Contains(vedlejší) && vedlejší != null)
                    {
                        spojené.Add(vedlejší);
                        vedlejší.spojené.Add(this);
                    }
                }
                if (vlevo.Stroke != Brushes.Gray)
                {
                    Dílek vedlejší = sousední.Find(delegate(Dílek d) { return d.PoziceObrázek == new Point(PoziceObrázek.X - 1, PoziceObrázek.Y); });
                    if (!spojené.Contains(vedlejší) && vedlejší != null)
                    {
                        spojené.Add(vedlejší);
                        vedlejší.spojené.Add(this);
                    }
                }
            }

            // The gray-marking pass runs even when four links exist. Gray strokes also stop
            // Označit, Odznačit and the linking pass above from touching that edge again.
            if (nahoře.Stroke != Brushes.Gray && spojené.Find(delegate(Dílek d) { return d.PoziceObrázek == new Point(PoziceObrázek.X, PoziceObrázek.Y - 1); }) != null)
            {
                nahoře.Stroke = Brushes.Gray;
                nahoře.StrokeThickness = 0.8;
            }
            if (vpravo.Stroke != Brushes.Gray && spojené.Find(delegate(Dílek d) { return d.PoziceObrázek == new Point(PoziceObrázek.X + 1, PoziceObrázek.Y); }) != null)
            {
                vpravo.Stroke = Brushes.Gray;
                vpravo.StrokeThickness = 0.8;
            }
            if (dole.Stroke != Brushes.Gray && spojené.Find(delegate(Dílek d) { return d.PoziceObrázek == new Point(PoziceObrázek.X, PoziceObrázek.Y + 1); }) != null)
            {
                dole.Stroke = Brushes.Gray;
                dole.StrokeThickness = 0.8;
            }
            if (vlevo.Stroke != Brushes.Gray && spojené.Find(delegate(Dílek d) { return d.PoziceObrázek == new Point(PoziceObrázek.X - 1, PoziceObrázek.Y); }) != null)
            {
                vlevo.Stroke = Brushes.Gray;
                vlevo.StrokeThickness = 0.8;
            }
        }

        public Point PoziceObrázek
        {
            get
            {
                return poziceObrázek;
            }
        }

        /// <summary>
        /// Because the control spans the whole image, its Left is offset back by the cell's
        /// position. For column 2 and a target X of 350, Left becomes 150.
        /// </summary>
        public void Přesunout(Point pozice, bool mimoPlátno = false)
        {
            pozicePlocha = pozice;

            Canvas.SetLeft(this, pozicePlocha.X - poziceObrázek.X * 100);
            Canvas.SetTop(this, pozicePlocha.Y - poziceObrázek.Y * 100);
        }

        /// <summary>
        /// Breadth-first walk over spojené from this piece, returning its whole connected group.
        /// With tento false, this piece is neither added nor enqueued again. A piece with no links
        /// yields just itself, or an empty list.
        /// </summary>
        public List<Dílek> Sousední(bool tento = true)
        {
            List<Dílek> všechny = new List<Dílek>();
            Queue<Dílek> zpracovat = new Queue<Dílek>();
            zpracovat.Enqueue(this);
            while (zpracovat.Count != 0)
            {
                Dílek d = zpracovat.Dequeue();
                foreach (Dílek sousední in d.spojené)
                {
                    // Checking both lists keeps each piece from being queued twice in cyclic
                    // groups.
                    if (!všechny.Contains(sousední) && !zpracovat.Contains(sousední) && (tento || sousední != this))
                    {
                        zpracovat.Enqueue(sousední);
                    }
                }
                if (tento || d != this) všechny.Add(d);
            }
            return všechny;
        }

        public Point PoziceNaPlátně
        {
            get
            {
                // Inverse of Přesunout: gives the canvas point of the cell's unrotated top-left
                // corner.
                return new Point(Canvas.GetLeft(this) + poziceObrázek.X * 100, Canvas.GetTop(this) + poziceObrázek.Y * 100);
            }
        }

        public void Otočit(Úhel úhel)
        {
            this.úhel = úhel;
            // Rotation pivots on the cell centre, not the control's origin. Úhel is handed
            // straight to RotateTransform as degrees.
            this.RenderTransform = new RotateTransform(this.úhel, (50 + poziceObrázek.X *100), (50 + poziceObrázek.Y * 100));
        }

        public Úhel Úhel
        {
            get
            {
                return úhel;
            }
        }

        /// <summary>
        /// Gives the canvas point of an edge midpoint after rotation. The local midpoint is rotated
        /// about the cell centre (50,50) and then offset by PoziceNaPlátně.
        /// </summary>
        public Point SouřadniceOkraje(Okraje okraj)
        {
            Point souřadnice = new Point();
            switch (okraj)
            {
                case Dílek.Okraje.Horní:
                    souřadnice = new Point(50, 0);
                    break;
                case Dílek.Okraje.Vlevo:
                    souřadnice = new Point(0, 50);
                    break;
                case Dílek.Okraje.Dole:
                    souřadnice = new Point(50, 100);
                    break;
                case Dílek.Okraje.Vpravo:
                    souřadnice = new Point(100, 50);
                    break;
            }
            double sinAlfa = Math.Sin(this.Úhel / 180 * Math.PI);
            double cosAlfa = Math.Cos(this.Úhel / 180 * Math.PI);
            // Worked example at 90°: the top midpoint (50,0) has dx 0 and dy -50. This gives x =
            // 50 + 50 = 100 and y = 50, so a rotated top edge sits at the right side.
            return new Point(PoziceNaPlátně.X + 50 + (souřadnice.X - 50) * cosAlfa - (souřadnice.Y - 50) * sinAlfa, PoziceNaPlátně.Y + 50 + (souřadnice.Y - 50) * cosAlfa + (souřadnice.X - 50) * sinAlfa);
        }

        public Point SouřadniceVedlejšího(Okraje okraj)
        {
            switch (okraj)
            {
                case Dílek.Okraje.Horní:
                    return new Point(PoziceObrázek.X, PoziceObrázek.Y - 1);
                case Dílek.Okraje.Vlevo:
                    return new Point(PoziceObrázek.X - 1, PoziceObrázek.Y);
                case Dílek.Okraje.Dole:
                    return new Point(PoziceObrázek.X , PoziceObrázek.Y + 1);
                case Dílek.Okraje.Vpravo:
                    return new Point(PoziceObrázek.X + 1, PoziceObrázek.Y);
            }
            // An unnamed enum value yields the origin (0,0).
            return new Point();
        }

        /// <summary>
        /// Maps each edge to the one facing it on the neighbouring cell; an unnamed enum value
        /// throws.
        /// </summary>
        public static Okraje OpakOkraje(Okraje okraj)
        {
            switch (okraj)
            {
                case Dílek.Okraje.Horní:
                    return Dílek.Okraje.Dole;
                case Dílek.Okraje.Vlevo:
                    return Dílek.Okraje.Vpravo;
                case Dílek.Okraje.Dole:
                    return Dílek.Okraje.Horní;
                case Dílek.Okraje.Vpravo:
                    return Dílek.Okraje.Vlevo;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Vrací čtyři první segmenty určené danými hranicemi
        /// </summary>
        /// <returns>Vrací hranice ve směru hodinových ručiček (nahoře, vpravo, dole, vlevo)</returns>
        public static object[] Hranice(Point poziceObrázek, List<List<Hranice>> svisléHranice, List<List<Hranice>> vodorovnéHranice)
        {
            // Sides on the image border become straight LineSegments ending at the next clockwise
            // corner. Inner sides use the shared boundaries: vertical ones indexed [column][row],
            // horizontal ones [row][column].
            object[] hranice = new object[4];
            int sloupec = (int)poziceObrázek.X;
            int řádek = (int)poziceObrázek.Y;

            if (řádek == 0)
            {
                hranice[0] = new LineSegment(new Point(sloupec * 100 + 100, řádek * 100 ), true);
            }
            else
            {
                // The boundary below the previous row serves as this cell's top, used as stored.
                hranice[0] = vodorovnéHranice[řádek - 1][sloupec].Segmenty;
            }

            // The right side is straight when sloupec equals svisléHranice.Count, so that list
            // holds one entry per column that has a neighbour to its right.
            if (sloupec == svisléHranice.Count)
            {
                hranice[1] = new LineSegment(new Point(sloupec * 100 + 100, řádek * 100 + 100), true);
            }
            else
            {
                hranice[1] = svisléHranice[sloupec][řádek].Segmenty;
            }

            if (řádek == vodorovnéHranice.Count)
            {
                hranice[2] = new LineSegment(new Point(sloupec * 100, řádek * 100 + 100), true);
            }
            else
            {
                // Bottom and left take the Klon().Převrátit() form of a boundary, while top and
                // right use the stored form. This matches the clockwise walk, since the same
                // boundary is one cell's bottom and the next cell's top.
                hranice[2] = vodorovnéHranice[řádek][sloupec].Klon().Převrátit().Segmenty;
            }

            if (sloupec == 0)
            {
                hranice[3] = new LineSegment(new Point(sloupec * 100, řádek * 100), true);
            }
            else
            {
                // For cell (1,0) the left side comes from svisléHranice[0][0], the boundary that
                // cell (0,0) uses unchanged as its right side.
                hranice[3] = svisléHranice[sloupec - 1][řádek].Klon().Převrátit().Segmenty;
            }

            return hranice;
        }
    }
}
