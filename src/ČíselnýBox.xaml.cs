/*
 * Integer spin box. Typed text is reduced to digits with an optional leading minus and clamped to
 * Minimum–Maximum, and the buttons step by one. Aktualizace writes the value back and raises
 * HodnotaZměněna.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rensanix
{
	public partial class ČíselnýBox : UserControl
	{
		public delegate void Delegát(ČíselnýBox box);
		public event Delegát HodnotaZměněna;

		private int číslo;
		private int minimum;
		private int maximum;

		public ČíselnýBox()
		{
			InitializeComponent();
			číslo = 0;
			minimum = 0;
			maximum = 0;
			// Minimum is set while maximum is still 0, and the value 0 stays within both bounds.
			Minimum = int.MinValue;
			Maximum = int.MaxValue;
			Hodnota = 0;

			box.TextChanged += delegate(object sender, TextChangedEventArgs e) { ZměnaTextu(); };
			Loaded += delegate(object sender, RoutedEventArgs e) { if (ActualHeight < box.ActualHeight)MinHeight = box.ActualHeight; };
			// Each button takes half the height less one unit, and the text box leaves 21 units
			// for them.
			SizeChanged += delegate(object sender, SizeChangedEventArgs e) { if (IsLoaded) { nahoru.Height = dolu.Height = (ActualHeight - 1) / 2; box.Width = ActualWidth - 21; } };
			LostFocus += delegate(object sender, RoutedEventArgs e) { Aktualizace(); };
			nahoru.Click += delegate(object sender, RoutedEventArgs e) { Hodnota += 1; box.Focus(); box.SelectAll(); };
			dolu.Click += delegate(object sender, RoutedEventArgs e) { Hodnota -= 1; box.Focus(); box.SelectAll(); };
			box.PreviewKeyDown += delegate(object sender, KeyEventArgs e) { if (e.Key == Key.Return) Aktualizace(); };
			Aktualizace();
		}
		public int Hodnota
		{
			get { return číslo; }
			set { číslo = value; ČísloDoMezí(); Aktualizace();  }
		}
		public int Minimum
		{
			get { return minimum; }
			set { minimum = value; ČísloDoMezí(); Aktualizace(); }
		}
		public int Maximum
		{
			get { return maximum; }
			set { maximum = value; ČísloDoMezí(); Aktualizace(); }
		}
		private void ČísloDoMezí()
		{
			if (číslo < minimum)
				číslo = minimum;
			else if (číslo > maximum)
				číslo = maximum;
		}
		/// <summary>
		/// Keeps at most 11 digits (i runs 0–10), so long.Parse cannot overflow. A minus counts
		/// only as the first character: "-12a3" gives -123 before clamping. The text is not
		/// rewritten until Enter, focus loss or a button press.
		/// </summary>
		private void ZměnaTextu()
		{
			string text = "";
			int i = 0;
			foreach (char c in box.Text)
			{
				if (c >= '0' && c <= '9' && i <= 10)
				{
					text += c;
					i++;
				}
			}
			if (text.Length == 0)
				text = "0";
			long num = long.Parse(text);
			if (box.Text.StartsWith("-"))
				num = -num;
			if (num > maximum)
				num = maximum;
			else if (num < minimum)
				num = minimum;
			číslo = (int)num;
			ČísloDoMezí();
		}
		public void Aktualizace()
		{
			box.Text = číslo.ToString();
			box.SelectAll();
			// Raised on every refresh, including a focus loss with no change.
			if (HodnotaZměněna != null)
				HodnotaZměněna(this);
		}
		public bool Označeno
		{
			get { return box.IsFocused || nahoru.IsFocused || dolu.IsFocused; }
		}
	}
}
