/*
 * A WPF control that runs one jigsaw game. It builds pieces from a picture and two boundary grids,
 * or restores saved pieces. The left button drags a joined group of pieces and the right button
 * turns it, and on release matching neighbours snap together. Zoom comes from a slider, Ctrl
 * shortcuts and Ctrl+wheel, and the game state can be saved to XML. Chytit sets the grab fields,
 * Posouvání reads them while the mouse moves, and Pustit uses and then clears them. The shared
 * zIndex counter keeps the most recently touched group on top.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Rensanix {
	/// <summary>
	/// Uživatelské ovládání obsahující jednu hru.
	/// </summary>
	public partial class Hra : UserControl {
		#region Základní proměnné
		/// <summary>
		/// Uložený obrázek.
		/// </summary>
		private BitmapImage obrázek;
		/// <summary>
		/// Vodorovné hranice.
		/// </summary>
		private List<List<Hranice>> vodorovnéHranice;
		/// <summary>
		/// Svislé hranice.
		/// </summary>
		private List<List<Hranice>> svisléHranice;
		/// <summary>
		/// Jestli je možné dílky otáčet.
		/// </summary>
		private bool možnostOtáčení;
		/// <summary>
		/// Jestli je možné zobrazit náhled obrázku.
		/// </summary>
		private bool možnostNáhledu;
		/// <summary>
		/// Nejvyšší index aktuálně použitý.
		/// </summary>
		private int zIndex;
		/// <summary>
		/// Uchopený dílek.
		/// </summary>
		private Dílek chycený;
		/// <summary>
		/// Seznam uchopených dílků.
		/// </summary>
		private List<Dílek> chycené;
		/// <summary>
		/// Pozice zachycení.
		/// </summary>
		private Point? poziceChycení;
		/// <summary>
		/// Úhel uchopeného dílku na začátku uchopení.
		/// </summary>
		private Úhel? původníÚhel;
		/// <summary>
		/// Pokud je true, uživatel posouvá dílkem.
		/// </summary>
		private bool přesouvání;
		/// <summary>
		/// Pokud je true, uživatel dílek otáčí.
		/// </summary>
		private bool otáčení;
		/// <summary>
		/// Koeficient zvětšení.
		/// </summary>
		private double zvětšení;
		/// <summary>
		/// Pokud je true, je aktuálně zobrazen náhled.
		/// </summary>
		private bool zobrazenNáhled;
		/// <summary>
		/// Okno náhledu.
		/// </summary>
		private Window náhled; 
		#endregion


		/// <summary>
		/// Adresa hry
		/// </summary>
		public string Adresa { get; set; }
		/// <summary>
		/// Vytvoří nový objekt hry podle zadaných parametrů.
		/// </summary>
		/// <param name="obrázek">Obrázek, ze kterého je hra vytvořena.</param>
		/// <param name="vodorovnéHranice">Ohraničení mezi pootáčenými dílky ve vodorovném směru.</param>
		/// <param name="svisléHranice">Ohraničení mezi pootáčenými dílky ve svislém směru.</param>
		/// <param name="otáčení">Pokud je true, dílky je možné otáčet.</param>
		/// <param name="náhled">Pokud je true, je možné zobrazit náhled obrázku.</param>
		/// <param name="dílky">Pokud jsou zadány, jsou načteny z nich.</param>
		/// <param name="zIndex">Pokud jsou zadány dílky, nastaví nejvyšší z-index, jinak nastaví úvodní z-index. úvodní z-index je 1.</param>
		/// <param name="zvětšení">Úvodní hodnota přiblížení.</param>
		public Hra(BitmapImage obrázek, IEnumerable<IEnumerable<Hranice>> vodorovnéHranice, IEnumerable<IEnumerable<Hranice>> svisléHranice, bool otáčení, bool náhled, IEnumerable<Dílek> dílky = null, int zIndex = 1, double zvětšení = 1.0, Point? posunuto = null, string adresa = "") : base() {
			// InitializeComponent must run first, because the named XAML elements used below
			// (přiblížení, posuvníky, plocha, zvětšovač) are created by it.
			InitializeComponent();


			zobrazenNáhled = false;
			možnostOtáčení = otáčení;
			možnostNáhledu = náhled;
			this.obrázek = obrázek;
			Adresa = adresa;
			přesouvání = false;
			this.otáčení = false;
			this.zIndex = zIndex;
			// The boundary sequences are turned into lists so that Count and indexing work. There
			// are svisléHranice.Count + 1 columns and vodorovnéHranice.Count + 1 rows, so 3
			// vertical and 2 horizontal boundaries give 4 x 3 pieces.
			this.vodorovnéHranice = new List<List<Hranice>>();
			foreach (IEnumerable<Hranice> h in vodorovnéHranice) {
				this.vodorovnéHranice.Add(h.ToList());
			}
			this.svisléHranice = new List<List<Hranice>>();
			foreach (IEnumerable<Hranice> h in svisléHranice) {
				this.svisléHranice.Add(h.ToList());
			}


			// Every slider change goes through Přiblížení with recentring on, so the keyboard and
			// wheel shortcuts only have to change the slider value.
			přiblížení.ValueChanged += (sender, e) => { Přiblížení(přiblížení.Value); };
			// Ctrl+NumPad0 resets the zoom to 1, and Ctrl+Add or Ctrl+Subtract change it in steps
			// of 0.1.
			KeyEventHandler klávesyPřiblížení = (sender, e) => {
				if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
					if (e.Key == Key.NumPad0) {
						přiblížení.Value = 1.0;
					} else if (e.Key == Key.Add) {
						přiblížení.Value += 0.1;
					} else if (e.Key == Key.Subtract) {
						přiblížení.Value -= 0.1;
					}
				}
			};
			// The key handler sits on the main window's PreviewKeyUp so it reacts wherever focus
			// is in the window. It is removed on Unloaded so an unloaded game stops handling keys.
			Loaded += (sender, e) => { Application.Current.MainWindow.PreviewKeyUp += klávesyPřiblížení; };
			Unloaded += (sender, e) => { Application.Current.MainWindow.PreviewKeyUp -= klávesyPřiblížení; };
			// The first layout uses factor 1 without scrolling, because the viewport is not
			// measured yet. The real starting zoom is applied later in the Loaded handler.
			Přiblížení(1.0, false);
			rozměry.Content = (this.svisléHranice.Count + 1).ToString() + " x " + (this.vodorovnéHranice.Count + 1).ToString();
			SpočítatZbývající();

			ZobrazitNáhled();


			// Work that needs measured sizes (ActualWidth, ViewportWidth) has to wait until the
			// control is loaded.
			Loaded += (sender, e) => {
				if (posunuto == null) {
					// With no saved scroll position, the view is centred with an offset of
					// (content size − viewport size) / 2.
					posuvníky.ScrollToHorizontalOffset((zvětšovač.ActualWidth - posuvníky.ViewportWidth) / 2);
					posuvníky.ScrollToVerticalOffset((zvětšovač.ActualHeight - posuvníky.ViewportHeight) / 2);
				}
				if (dílky == null) {
					// The scatter rectangle is the visible area in canvas units, found by dividing
					// by the zoom ratio zvětšovač/plocha. The far corner is pulled back by 100
					// units so that a piece stays inside. For example, with ratio 1, an actual
					// width of 2000 and a viewport of 800, X runs from 600 to 1300.
					Point pozicePřidávání1 = new Point((zvětšovač.ActualWidth - posuvníky.ViewportWidth) / 2 / (zvětšovač.Width / plocha.Width), (zvětšovač.ActualHeight - posuvníky.ViewportHeight) / 2 / (zvětšovač.Height / plocha.Height));
					Point pozicePřidávání2 = new Point(((zvětšovač.ActualWidth + posuvníky.ViewportWidth) / 2 - zvětšovač.Width / plocha.Width * 100) / (zvětšovač.Width / plocha.Width), ((zvětšovač.ActualHeight + posuvníky.ViewportHeight) / 2 - zvětšovač.Height / plocha.Height * 100) / (zvětšovač.Height / plocha.Height));
					Random r = new Random();

					for (int x = 0; x <= this.svisléHranice.Count; x++) {
						for (int y = 0; y <= this.vodorovnéHranice.Count; y++) {
							// Random.Next takes only integers, so bounds are multiplied by 1000
							// and results divided by 1000 to keep three decimals. A random angle
							// from 0 to 359 is used only when turning is allowed.
							Dílek dílek = new Dílek(new Point(x, y), new Point(r.Next((int)(pozicePřidávání1.X * 1000), (int)(pozicePřidávání2.X * 1000)) / 1000.0, r.Next((int)(pozicePřidávání1.Y * 1000), (int)(pozicePřidávání2.Y * 1000)) / 1000.0), možnostOtáčení ? r.Next(360) : 0, obrázek, new Size(this.svisléHranice.Count + 1, this.vodorovnéHranice.Count + 1), Dílek.Hranice(new Point(x, y), this.svisléHranice, this.vodorovnéHranice));
							// Random z-indices below 10000 shuffle the stacking. zIndex is then
							// set to 10000, so any group grabbed later rises above every scattered
							// piece.
							Panel.SetZIndex(dílek, r.Next(10000));
							plocha.Children.Add(dílek);

							this.zIndex = 10000;
						}
					}
				} else {
					foreach (Dílek dílek in dílky) {
						plocha.Children.Add(dílek);
					}
				}
				// Each child gets the handlers. LostMouseCapture also goes to Posouvání, which
				// only acts while a move or turn is in progress.
				foreach (UIElement element in plocha.Children) {
					element.MouseDown += Chytit;
					element.MouseMove += Posouvání;
					element.LostMouseCapture += Posouvání;
				}
				// The piece holds mouse capture, so its MouseUp bubbles up to the canvas, which
				// ends every grab in one place.
				plocha.MouseUp += Pustit;
				SpočítatZbývající();
				this.zvětšení = zvětšení;
				// The saved zoom is applied through the slider, which calls Přiblížení. Saved
				// scroll offsets are restored afterwards so the zoom's recentring does not replace
				// them.
				přiblížení.Value = zvětšení;
				if (posunuto != null) {
					posuvníky.ScrollToHorizontalOffset(posunuto.Value.X);
					posuvníky.ScrollToVerticalOffset(posunuto.Value.Y);
				}
			};

			// Focus goes back to the main window, where the keyboard shortcuts are handled.
			Application.Current.MainWindow.Focus();
		}
		/// <summary>
		/// Zobrazí okno s náhledem na obrázek.
		/// </summary>
		public void ZobrazitNáhled() {
			// When preview is not allowed nothing happens, and zobrazenNáhled stays false.
			if (možnostNáhledu) {
				Image image = new Image();
				image.Source = obrázek;


				Window náhled = new Window();
				náhled.Content = image;
				náhled.Title = "Náhled";
				// A grid with more columns than rows fixes the width at 200 and lets the height
				// follow the image; otherwise the height is fixed at 200.
				if (svisléHranice.Count > vodorovnéHranice.Count) {
					náhled.Width = 200;
					náhled.SizeToContent = SizeToContent.Height;
				} else {
					náhled.Height = 200;
					náhled.SizeToContent = SizeToContent.Width;
				}
				náhled.UseLayoutRounding = true;
				náhled.WindowStyle = WindowStyle.ToolWindow;
				náhled.Owner = Application.Current.MainWindow;
				náhled.ShowInTaskbar = false;
				// The main window's screen origin plus 10 and 30 places the preview near its
				// top-left corner.
				Point okraj = Application.Current.MainWindow.PointToScreen(new Point());
				náhled.Left = okraj.X + 10;
				náhled.Top = okraj.Y + 30;
				// Closing the preview clears the flag and the reference, so ZobrazenNáhled and
				// ZavřítNáhled report correctly and a new preview can be opened.
				náhled.Closed += (sender, e) => {
					Application.Current.MainWindow.Activate();
					zobrazenNáhled = false;
					this.náhled = null;
				};
				// Keys pressed in the preview go to the main window's handler, so shortcuts still
				// work while the preview has focus.
				náhled.PreviewKeyDown += (sender, e) => {
					((HlavníOkno)Application.Current.MainWindow).ZmáčknutaKlávesa(sender, e);
				};
				náhled.ShowActivated = false;
				náhled.Show();

				this.náhled = náhled;
				zobrazenNáhled = true;
			}
		}
		/// <summary>
		/// Vyvolá se, pokud je otočené kolečko myši.
		/// </summary>
		protected override void OnPreviewMouseWheel(MouseWheelEventArgs e) {
			// Ctrl+wheel zooms instead of scrolling. One notch with Delta 120 adds 0.12, and
			// Handled stops the scroll viewer from also scrolling.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
				přiblížení.Value += (double)e.Delta / 1000;
				e.Handled = true;
			}
		}
		/// <summary>
		/// Uchopení dílku.
		/// </summary>
		private void Chytit(object sender, MouseEventArgs e) {
			chycený = (Dílek)sender;
			// The left button moves; the right button turns only when turning is allowed.
			if (e.LeftButton == MouseButtonState.Pressed || možnostOtáčení && e.RightButton == MouseButtonState.Pressed) {
				// Capturing the mouse keeps move events coming when the pointer leaves the piece.
				// If capture fails, no grab starts.
				if (chycený.CaptureMouse()) {
					if (e.LeftButton == MouseButtonState.Pressed) {
						přesouvání = true;
						poziceChycení = e.GetPosition(plocha);
					} else if (možnostOtáčení && e.RightButton == MouseButtonState.Pressed) {
						otáčení = true;
						// The pivot is the piece's canvas position plus 50, 50, which is the
						// middle of the 100-unit cell used in the layout maths.
						poziceChycení = new Point(chycený.PoziceNaPlátně.X + 50, chycený.PoziceNaPlátně.Y + 50);
						původníÚhel = chycený.Úhel;
						// The pointer's current angle around the pivot is subtracted, using the
						// same Atan and +180 rule as Posouvání, so turning starts from the piece's
						// present angle without a jump. For a piece at 30° with the pointer
						// straight to its right, the result is 30 − 0 − 180 = −150. Posouvání then
						// gives 0 + 180 − 150 = 30.
						double deltaAlfa = (int)Math.Round(Math.Atan((e.GetPosition(plocha).Y - poziceChycení.Value.Y) / (e.GetPosition(plocha).X - poziceChycení.Value.X)) / Math.PI * 180);
						původníÚhel -= (Úhel)deltaAlfa;
						if (e.GetPosition(plocha).X >= poziceChycení.Value.X) {
							původníÚhel -= 180;
						}
						původníÚhel %= 360;
					}
					// The whole joined group is grabbed. It is raised to one shared z-index, and
					// the counter is then bumped.
					chycené = chycený.Sousední(true);
					foreach (Dílek dílek in chycené) {
						Panel.SetZIndex(dílek, zIndex);
					}
					zIndex++;
				}
			}
		}
		/// <summary>
		/// Puštění dílku.
		/// </summary>
		private void Pustit(object sender, MouseEventArgs e) {
			if (přesouvání || otáčení) {
				chycený.ReleaseMouseCapture();

				Dílek.Okraje[] okraje = {Dílek.Okraje.Horní, Dílek.Okraje.Vpravo, Dílek.Okraje.Dole, Dílek.Okraje.Vlevo};
				foreach (Dílek dílek in chycené) {
					foreach (Dílek otestovaný in plocha.Children) {
						// Each pair is checked on all four sides, skipping pieces already joined
						// directly.
						if (dílek != otestovaný && !dílek.spojené.Contains(otestovaný)) {
							foreach (Dílek.Okraje okraj in okraje) {
								Point okrajOtestovaného = otestovaný.SouřadniceOkraje(Dílek.OpakOkraje(okraj));
								Point okrajDílku = dílek.SouřadniceOkraje(okraj);
								// A piece is a candidate only if it is the picture neighbour of
								// dílek on that side.
								if (otestovaný.PoziceObrázek == dílek.SouřadniceVedlejšího(okraj)) {
									double deltaÚhel = 16;
									// The pieces snap when their angles differ by at most 16° and
									// the matching edge points are within 30 canvas units of each
									// other.
									if (dílek.Úhel.VIntervalu(otestovaný.Úhel - deltaÚhel, otestovaný.Úhel + deltaÚhel) && Math.Sqrt(Math.Pow(okrajOtestovaného.X - okrajDílku.X, 2) + Math.Pow(okrajOtestovaného.Y - okrajDílku.Y, 2)) <= 30) {
										// The join is stored on both pieces, so Sousední can walk
										// it from either side.
										otestovaný.spojené.Add(dílek);
										dílek.spojené.Add(otestovaný);

										// The merged group takes otestovaný's angle. Each piece
										// sits at its grid offset times 100, turned by that angle.
										// At 0°, the piece one column to the right goes to X +
										// 100. At 90°, it goes to Y + 100 with X unchanged.
										List<Dílek> sousední = dílek.Sousední(true);
										double sinus = Math.Sin(otestovaný.Úhel / 180 * Math.PI);
										double kosinus = Math.Cos(otestovaný.Úhel / 180 * Math.PI);
										foreach (Dílek d in sousední) {
											d.Otočit(otestovaný.Úhel);
											d.Přesunout(new Point(otestovaný.PoziceNaPlátně.X + (d.PoziceObrázek.X - otestovaný.PoziceObrázek.X) * kosinus * 100 - (d.PoziceObrázek.Y - otestovaný.PoziceObrázek.Y) * sinus * 100, otestovaný.PoziceNaPlátně.Y + (d.PoziceObrázek.Y - otestovaný.PoziceObrázek.Y) * kosinus * 100 + (d.PoziceObrázek.X - otestovaný.PoziceObrázek.X) * sinus * 100), false);
											d.AktualizovatOkraj(sousední);
											d.Označit(true, sousední);

											Panel.SetZIndex(d, zIndex);
										}
										zIndex++;
									}
								}
							}
						}
					}
				}
				// The remaining count is recomputed, because joins may have merged groups.
				SpočítatZbývající();
			}
			// The grab state is cleared even when no grab was active, so the next press starts
			// fresh.
			přesouvání = false;
			otáčení = false;

			chycený = null;
			chycené = null;
			poziceChycení = null;
			původníÚhel = null;
		}
		/// <summary>
		/// Přesunutí dílku.
		/// </summary>
		private void Posouvání(object sender, MouseEventArgs e) {
			if (přesouvání || otáčení) {
				Point pozice = e.GetPosition(plocha);
				if (přesouvání) {
					// The pointer is clamped to the canvas so a group cannot follow it past the
					// edges.
					if (pozice.X < 0) {
						pozice.X = 0;
					}
					if (pozice.X > plocha.Width) {
						pozice.X = plocha.Width;
					}
					if (pozice.Y < 0) {
						pozice.Y = 0;
					}
					if (pozice.Y > plocha.Height) {
						pozice.Y = plocha.Height;
					}
					
					// Each move shifts the group by the change since the last event, then stores
					// the new point as the reference for the next change.
					foreach (Dílek dílek in chycené) {
						dílek.Přesunout(new Point(dílek.PoziceNaPlátně.X + pozice.X - poziceChycení.Value.X, dílek.PoziceNaPlátně.Y + pozice.Y - poziceChycení.Value.Y), false);
					}
					poziceChycení = pozice;
				} else if (otáčení) {
					// Atan only covers −90° to 90°, so 180 is added when the pointer is right of
					// the pivot to cover the full circle. The grab offset from Chytit is then
					// added.
					Úhel úhel = (int)Math.Round(Math.Atan((pozice.Y - poziceChycení.Value.Y) / (pozice.X - poziceChycení.Value.X)) / Math.PI * 180);
					if (pozice.X >= poziceChycení.Value.X) {
						úhel += 180;
					}
					úhel += (double)původníÚhel;
					double sinus = Math.Sin(úhel / 180 * Math.PI);
					double kosinus = Math.Cos(úhel / 180 * Math.PI);
					// The grabbed piece turns in place, and the others are placed around it with
					// the same rotation formula used for snapping.
					foreach (Dílek dílek in chycené) {
						dílek.Otočit(úhel);
						if (dílek != chycený) {
							dílek.Přesunout(new Point(chycený.PoziceNaPlátně.X + (dílek.PoziceObrázek.X - chycený.PoziceObrázek.X) * kosinus * 100 - (dílek.PoziceObrázek.Y - chycený.PoziceObrázek.Y) * sinus * 100, chycený.PoziceNaPlátně.Y + (dílek.PoziceObrázek.Y - chycený.PoziceObrázek.Y) * kosinus * 100 + (dílek.PoziceObrázek.X - chycený.PoziceObrázek.X) * sinus * 100), false);
						}
					}
				}
			}
		}
		/// <summary>
		/// Změní velikost plátna.
		/// </summary>
		private void Přiblížení(double koeficient, bool posouvat = true) {
			double scrollX = 0;
			double scrollY = 0;
			if (posouvat) {
				// This is the canvas point at the middle of the viewport before the zoom changes.
				scrollX = posuvníky.ContentHorizontalOffset + posuvníky.ViewportWidth / 2;
				scrollY = posuvníky.ContentVerticalOffset + posuvníky.ViewportHeight / 2;
			}
			// The slider value is cubed: 0.5 gives 0.125 and 2 gives 8. This gives finer control
			// near small zooms.
			koeficient = koeficient * koeficient * koeficient;
			zvětšovač.Width = plocha.Width * koeficient;
			zvětšovač.Height = plocha.Height * koeficient;
			if (posouvat) {
				// The old centre is scaled by the new factor over the old one, then half the
				// viewport is subtracted, so the same canvas point stays centred. A centre of 500
				// at factor 1 moved to factor 8 becomes 4000 − viewport/2.
				posuvníky.ScrollToHorizontalOffset(scrollX * koeficient / zvětšení - posuvníky.ViewportWidth / 2);
				posuvníky.ScrollToVerticalOffset(scrollY * koeficient / zvětšení - posuvníky.ViewportHeight / 2);
			}
			// The cubed factor is stored and used as the old factor in the next call.
			zvětšení = koeficient;
		}
		/// <summary>
		/// Jestli je zobrazený náhled.
		/// </summary>
		public bool ZobrazenNáhled {
			get {
				return zobrazenNáhled;
			}
		}
		/// <summary>
		/// Zavře zobrazený náhled.
		/// </summary>
		public void ZavřítNáhled() {
			if (zobrazenNáhled) {
				// Close fires the Closed handler, which resets the flag and the reference.
				náhled.Close();
			}
		}
		/// <summary>
		/// Spočítá zbývající (nesvázané) dílky.
		/// </summary>
		private int SpočítatZbývající() {
			// This counts joined groups minus one. Each piece not yet seen starts a group, and the
			// whole group is marked as seen. A solved puzzle gives 0, four loose pieces give 3,
			// and an empty canvas gives −1.
			int zbývá = -1;
			List<Dílek> orámování = new List<Dílek>();
			foreach (Dílek dílek in plocha.Children) {
				if (!orámování.Contains(dílek)) {
					zbývá++;
					orámování = orámování.Concat(dílek.Sousední(true)).ToList();
				}
			}
			this.zbývá.Content = zbývá.ToString();
			return zbývá;
		}
		/// <summary>
		/// Uloží stav hry.
		/// </summary>
		/// <param name="jako">Pokud je true, uloží soubor stisknutím dialogu. Pokud je nastaveno false, uloží se soubor včetně přepisu na adresu, kterou obsahuje parametr Adresa.</param>
		public bool Uložit(bool jako = true) {
			// An empty or missing address forces the dialog, even for a quick save.
			if (Adresa == "" || !System.IO.File.Exists(Adresa)) {
				jako = true;
			}
			XmlTextWriter writer = null;
			try {
				SaveFileDialog dialog = null;
				if (jako) {
					dialog = new SaveFileDialog();
					dialog.Filter = "Uložené hry programu Rensanix (*.viczlesav)|*.viczlesav";
					dialog.Title = "Uložení hry";
					dialog.FileName = "Hra.viczlesav";
					// The dialog's own overwrite prompt is off. The Yes/No/Cancel prompt below
					// handles overwriting instead: No opens the dialog again, and Cancel stops the
					// save.
					dialog.OverwritePrompt = false;
					// The default folder is SaveGames under the current directory, created if it
					// does not exist.
					string dok = System.Environment.CurrentDirectory + "\\SaveGames";
					if (!System.IO.Directory.Exists(dok)) {
						System.IO.Directory.CreateDirectory(dok);
					}
					dialog.InitialDirectory = dok;
				}

				// A quick save (jako false) skips the dialog and writes straight to Adresa.
				if (!jako || dialog.ShowDialog() == true) {
					if (jako && System.IO.File.Exists(dialog.FileName)) {
						MessageBoxResult odpověď = MessageBox.Show("Soubor již existuje, chcete jej přepsat?", "Soubor existuje", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
						if (odpověď == MessageBoxResult.Cancel) {
							return false;
						} else if (odpověď == MessageBoxResult.No) {
							return Uložit(true);
						}
					}

					string adresa = "";
					if (jako) {
						adresa = dialog.FileName;
						// After a successful dialog, Adresa takes the chosen path, so later quick
						// saves reuse it.
						Adresa = adresa;
					} else {
						adresa = Adresa;
					}
					writer = new XmlTextWriter(adresa, System.Text.Encoding.UTF8);
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					writer.WriteStartElement("RensanixSave");

					writer.WriteAttributeString("version", "1.0");
					// The puzzle setup is written by NovéPuzzle.Xml before the state elements that
					// follow it.
					NovéPuzzle.Xml(ref writer, svisléHranice, vodorovnéHranice, obrázek.UriSource, možnostOtáčení, možnostNáhledu);
					writer.WriteElementString("ZIndex", zIndex.ToString());
					// Doubles are written with the invariant culture, so the decimal separator
					// does not depend on the system language.
					writer.WriteElementString("Zoom", přiblížení.Value.ToString(CultureInfo.InvariantCulture));
					writer.WriteStartElement("Scroll");
					writer.WriteAttributeString("X", posuvníky.HorizontalOffset.ToString(CultureInfo.InvariantCulture));
					writer.WriteAttributeString("Y", posuvníky.VerticalOffset.ToString(CultureInfo.InvariantCulture));
					writer.WriteEndElement();
					// Each piece is stored with its picture cell, canvas position, angle and
					// z-index. Its direct joins are stored as the picture cells of the joined
					// pieces.
					writer.WriteStartElement("Parts");
					foreach (UIElement element in plocha.Children) {
						if (element is Dílek) {
							Dílek dílek = (Dílek)element;
							writer.WriteStartElement("Part");
							writer.WriteAttributeString("imageX", dílek.PoziceObrázek.X.ToString());
							writer.WriteAttributeString("imageY", dílek.PoziceObrázek.Y.ToString());
							writer.WriteAttributeString("positionX", dílek.PoziceNaPlátně.X.ToString(CultureInfo.InvariantCulture));
							writer.WriteAttributeString("positionY", dílek.PoziceNaPlátně.Y.ToString(CultureInfo.InvariantCulture));
							writer.WriteAttributeString("angle", dílek.Úhel.ToString());
							writer.WriteAttributeString("zIndex", Panel.GetZIndex(dílek).ToString());
							writer.WriteStartElement("Binding");
							foreach (Dílek ve in dílek.spojené) {
								writer.WriteStartElement("BindPart");
								writer.WriteAttributeString("imageX", ve.PoziceObrázek.X.ToString());
								writer.WriteAttributeString("imageY", ve.PoziceObrázek.Y.ToString());
								writer.WriteEndElement();
							}
							writer.WriteEndElement();
							writer.WriteEndElement();
						}
					}
					writer.WriteEndElement();

					writer.WriteEndElement();
					writer.WriteEndDocument();
					writer.Close();
					return true;
				} else {
					return false;
				}
			} catch {
				if (writer != null) {
					try { writer.Close(); } catch { }
				}
				MessageBox.Show("Nepodařilo se uložit hru", "Chyba", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			return false;
		}
		/// <summary>
		/// Ukončí hru.
		/// </summary>
		/// <returns>Pokud se hra opravdu ukončila, nebo se neukončila totálně. Pokud ne, vrátí false.</returns>
		public bool Ukončit() {
			bool zavři = true;
			// The question is asked only while more than one group is left; a solved puzzle closes
			// at once. Cancel keeps the game, Yes closes only if the save succeeds, and No closes
			// it.
			if (SpočítatZbývající() != 0) {
				MessageBoxResult odpověď = MessageBox.Show("Chcete uložit rozehranou hru?", "Uložit", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
				if (odpověď == MessageBoxResult.Cancel) {
					zavři = false;
				} else if (odpověď == MessageBoxResult.Yes) {
					zavři = Uložit();
				}
			}
			return zavři;
		}
		/// <summary>
		/// Je možný náhled.
		/// </summary>
		public bool MožnostNáhledu {
			get {
				return možnostNáhledu;
			}
		}
		/// <summary>
		/// Dolní panel.
		/// </summary>
		public bool DolníPanel {
			get {
				// The panel counts as visible when its row height is not zero. Setting it to false
				// collapses the row, and setting it to true sizes the row to its content.
				return dolníPanel.Height != new GridLength(0);
			}
			set {
				if (value) {
					dolníPanel.Height = GridLength.Auto;
				} else {
					dolníPanel.Height = new GridLength(0);
				}
			}
		}
	}
}
