/*
 * Code-behind for an about window whose buttons either open a fixed web address through
 * Process.Start or close the window.
 */
using System.Windows;
using System.Diagnostics;

namespace Rensanix
{
    /// <summary>
    /// O programu
    /// </summary>
    public partial class OProgramu : Window
    {
        public OProgramu()
        {
            InitializeComponent();
        }

        private void Odkaz(object sender, RoutedEventArgs e)
        {
            // zavolání odkazu
            string odkaz = "http://www.autor.example/hra";
            // The returned Process is discarded, so nothing waits on the started process.
            Process.Start(odkaz);
        }

        private void Zavřít(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
