/*
 * WPF window code-behind whose constructor only loads its XAML-defined layout.
 */
using System.Windows;

namespace Rensanix
{
    /// <summary>
    /// Nápověda
    /// </summary>
    public partial class Nápověda : Window
    {
        public Nápověda()
        {
            InitializeComponent();
        }
    }
}
