/*
 * Picks a picture from a path or URI that is typed in, chosen with a file dialog or dropped on the
 * text box. The picture is checked by loading it as a BitmapImage. The choice is reported through
 * the Návrat event: OK and Cancel raise it and then clear it, so the Closed handler raises a false
 * result only when the window is closed in some other way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;

namespace Rensanix
{
    public partial class VýběrObrázku : Window
    {
        public delegate void DelegátNávratu(bool ok, BitmapImage obrázek);
        public event DelegátNávratu Návrat;
        private BitmapImage obrázek;

        public VýběrObrázku()
        {
            InitializeComponent();
            // Each exit raises Návrat once, because Ok and Storno set it to null before closing.
            this.Closed += delegate(object sender, EventArgs e)
            {
                if (Návrat != null)
                    Návrat(false, null);
            };
        }
        private void Zkontrolovat()
        {
            try
            {
                // A text that cannot be made into a Uri, or a picture that fails to load, lands in
                // the catch and leaves obrázek null.
                BitmapImage obrázek = new BitmapImage(new Uri(adresa.Text));
                // A picture that is still downloading is treated as a failure, because its size
                // would not yet be known.
                if (obrázek.IsDownloading)
                    throw new Exception();
                this.obrázek = obrázek;
            }
            catch
            {
                MessageBox.Show("Nepodařilo se otevřít obrázek", "Chyba", MessageBoxButton.OK, MessageBoxImage.Error);
                obrázek = null;
            }
        }
        private void Ok(object sender, RoutedEventArgs e)
        {
            // The text is checked again at OK, since it may have been typed after a browse; the
            // window stays open if the check fails.
            Zkontrolovat();
            if (obrázek != null)
            {
                if (Návrat != null)
                    Návrat(true, obrázek);
                Návrat = null;
                Close();
            }
        }
        private void Storno(object sender, RoutedEventArgs e)
        {
            if (Návrat != null)
                Návrat(false, null);
            Návrat = null;
            Close();
        }
        private void Procházet(object sender, RoutedEventArgs e)
        {
            OpenFileDialog otevíráníObrazku = new OpenFileDialog();
            otevíráníObrazku.Filter = "Obrázky (*.png;*.jpg;*.jpeg;*.gif)|*.png;*.jpg;*.jpeg;*.gif|Všechny soubory (*.*)|*.*";
            otevíráníObrazku.Title = "Výběr obrázku";
            if (otevíráníObrazku.ShowDialog() == true)
            {
                adresa.Text = otevíráníObrazku.FileName;
                Zkontrolovat();
            }
        }
        private void ZměnaTextu(object sender, TextChangedEventArgs e)
        {
            ok.IsEnabled = adresa.Text != "";
        }
    }
    /// <summary>
    /// Text box that accepts files dropped from the shell and puts the dropped file's path into its
    /// text.
    /// </summary>
    class TextBoxSoubor : TextBox
    {
        //Note: For File drop, we need to override OnDragOver, not just handling PreviewDragOver event!
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Link;
        }
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // When several files are dropped, only the first path is used.
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
                this.Text = paths[0];
            }
        }
    }
}
