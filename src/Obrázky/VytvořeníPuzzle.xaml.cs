/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Rensanix.Obrázky
{
    public partial class VytvořeníPuzzle : UserControl
    {
        public VytvořeníPuzzle()
        {
            InitializeComponent();
        }
    }
}
