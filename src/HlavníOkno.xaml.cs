/*
 * Main window code that hosts at most one puzzle game (Hra) as the child of vykreslení and routes
 * menu clicks and keyboard shortcuts to shared handlers. Načíst reads a puzzle or saved-game XML
 * file, writes the embedded image to a temp file, rebuilds the boundary lists and, for saves, the
 * pieces with their links, then passes everything to NováHra, which replaces the hosted game.
 * Before a game is replaced or the window closes, the current game's Ukončit is asked first, and a
 * false result stops the action. AktualizovatMenu enables and checks menu items to match the
 * hosted game.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;

namespace Rensanix {
    
    
    public partial class HlavníOkno : Window {
        
        /// <summary>
        /// Sestaví hlavní okno
        /// </summary>
        public HlavníOkno() {
            InitializeComponent();
            this.Closing+=(object sender, CancelEventArgs e)=>{
				// When Ukončit returns false, closing is cancelled and the game stays open; with
				// no hosted game the window closes without asking.
				if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra&&!((Hra)this.vykreslení.Child).Ukončit()){e.Cancel=true;}
			};
            this.PreviewKeyDown += new KeyEventHandler(ZmáčknutaKlávesa);
            this.Loaded+=(object sender, RoutedEventArgs e)=>{
				// Element 0 of GetCommandLineArgs is the program itself, so element 1 is the first
				// file passed on the command line.
				var arguments=Environment.GetCommandLineArgs();
				// The file is loaded as a saved game so a save also restores its pieces; a plain
				// puzzle file still loads because Načíst accepts both root elements.
				if(arguments.Length>=2&&File.Exists(arguments[1]))Načíst(true,arguments[1]);
			};
        }
        /// <summary>
        /// Zpracuje stisknutí kláves
        /// </summary>
        public void ZmáčknutaKlávesa(object sender, KeyEventArgs e) {
			// Ctrl combinations are checked first, so any key pressed with Ctrl never reaches the
			// F1/F2 branch.
			if(Keyboard.IsKeyDown(Key.LeftCtrl)||Keyboard.IsKeyDown(Key.RightCtrl)){
				switch(e.Key){
					case Key.N:OtevřítPuzzle(sender,e);break;
					case Key.O:NačístHru(sender,e);break;
					case Key.S:
						// Shift turns Ctrl+S into "save as", which asks for a new location.
						if(Keyboard.IsKeyDown(Key.LeftShift)||Keyboard.IsKeyDown(Key.RightShift))UložitHruJako(sender,e);
						else UložitHru(sender,e);
					break;
					case Key.C:KlikNovéPuzzle(sender,e);break;
					case Key.P:ZobrazitNáhled(sender,e);break;
					case Key.B:ZobrazitDolníPanel(sender,e);break;
				}
			}
			else if(Keyboard.IsKeyDown(Key.LeftAlt)&&e.Key==Key.F4){
				// Alt+F4 goes through Close, so the Closing handler still lets the game ask about
				// saving.
				Zavřít(sender,e);
			}
			else{
				switch(e.Key){
					case Key.F1:ZobrazitNápovědu(sender,e);break;
					case Key.F2:ZobrazitOProgramu(sender,e);break;
				}
			}
		}
        /// <summary>
        /// Otevře okno na vytvoření nového puzzle, pokud je rozehraná jiná hra, zeptá se jestli se má uložit
        /// </summary>
        private void KlikNovéPuzzle(object sender, EventArgs e) {
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra&&!((Hra)this.vykreslení.Child).Ukončit()) return;//Uživatel stiskl tlačítko zrušit
			NovéPuzzle.VýběrObrázku();
		}
        
        /// <summary>
        /// Vytvoří novou hru s daným obrázkem a s danými hranicemi
        /// </summary>
        public void NováHra(BitmapImage obrázek,IEnumerable<IEnumerable<Hranice>> vodorovnéHranice,IEnumerable<IEnumerable<Hranice>> svisléHranice,bool otáčení,bool náhled,IEnumerable<Dílek> dílky=null,int zIndex=1,double zvětšení=1,Point? posunuto=null,string adresa=""){
			// The outgoing game's preview is closed while a reference to that game still exists;
			// once the child is replaced, this class holds no way to reach it.
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra){
				var hra=(Hra)this.vykreslení.Child;
				if(hra.ZobrazenNáhled)hra.ZavřítNáhled();
			}
			// The default arguments describe a fresh game: no pieces, z-index 1, zoom 1, no scroll
			// offset and no file address.
			this.vykreslení.Child=new Hra(obrázek,vodorovnéHranice,svisléHranice,otáčení,náhled,dílky,zIndex,zvětšení,posunuto,adresa);
		}
        /// <summary>
        /// Menu state is recomputed from the hosted game, so it stays correct after loads, toggles
        /// and game changes.
        /// </summary>
        private void AktualizovatMenu(object sender, EventArgs e) {
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra){
				var hra=(Hra)this.vykreslení.Child;
				this.uložitHru.IsEnabled=true;
				this.uložitHruJako.IsEnabled=true;
				// Preview is only offered when the game allows it; otherwise it is shown disabled
				// and unchecked.
				if(hra.MožnostNáhledu){
					this.náhled.IsEnabled=true;
					this.náhled.IsChecked=hra.ZobrazenNáhled;
				}else{this.náhled.IsEnabled=false;this.náhled.IsChecked=false;}
				this.dolníPanel.IsEnabled=true;
				this.dolníPanel.IsChecked=hra.DolníPanel;
			}else{
				this.uložitHru.IsEnabled=false;
				this.uložitHruJako.IsEnabled=false;
				this.náhled.IsEnabled=false;
				this.náhled.IsChecked=false;
				this.dolníPanel.IsEnabled=false;
				this.dolníPanel.IsChecked=false;
			}
		}
        /// <summary>
        /// Zobrazí nebo skryje náhled u rozehrané hry
        /// </summary>
        private void ZobrazitNáhled(object sender, EventArgs e) {
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra){
				var hra=(Hra)this.vykreslení.Child;
				// The menu check mark is set together with the preview state so both stay in step.
				if(hra.ZobrazenNáhled){hra.ZavřítNáhled();náhled.IsChecked=false;}
				else {hra.ZobrazitNáhled();náhled.IsChecked=true;}
			}
		}
        /// <summary>
        /// Zvýrazní položku úvodní nabídky při najetí myší
        /// </summary>
        private void HlavníMenuNajetí(object sender, MouseEventArgs e) {
            // The first Rectangle among the canvas children serves as the highlight mask; only
            // that one is changed.
            var canvas=(Canvas)sender;
            foreach(object item in canvas.Children){
                if(item is Rectangle){
                    var maska=(Rectangle)item;
                    maska.Opacity=1;
                    break;
                }
            }
        }
        /// <summary>
        /// Zruší zvýraznění položky úvodní nabídky při odjetí myší
        /// </summary>
        private void HlavníMenuOdjetí(object sender, MouseEventArgs e) {
            var canvas=(Canvas)sender;
            foreach(object item in canvas.Children){
                if(item is Rectangle){
                    var maska=(Rectangle)item;
                    maska.Opacity=0;
                    break;
                }
            }
        }
        /// <summary>
        /// Otevře okno na načtení puzzle
        /// </summary>
        private void OtevřítPuzzle(object sender, EventArgs e) {
			Načíst(false,"");
		}
        /// <summary>
        /// Otevře okno na načtení uložené hry
        /// </summary>
        private void NačístHru(object sender, EventArgs e) {
			Načíst(true,"");
		}
        /// <summary>
        /// Otevře okno do kterého uživatel zadá cestu k souboru .rensanix s daty k puzzlu nebo .viczlesav s daty k uložené hře
        /// </summary>
        private void Načíst(bool rozehraná,string cesta="") {
			//Pokud je rozehraná hra, zeptá se uživatele, jestli ji chce uložit
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra&&!((Hra)this.vykreslení.Child).Ukončit()) return;//Uživatel stiskl tlačítko zrušit
			//Systémový dialog na otevření souboru
            bool přetaženo=cesta!=""&&File.Exists(cesta);
            // The dialog is only created when no existing path was given; later code reads
            // dialog.FileName only in that case.
            OpenFileDialog dialog=null;
            if(!přetaženo){
				dialog=new OpenFileDialog();
				string Puzzle="Puzzle programu Rensanix (*.rensanix)|*.rensanix";
				string UloženáHra="Uložené hry programu Rensanix (*.viczlesav)|*.viczlesav";
				// The first filter is the one selected by default, so saves are listed first when
				// loading a game and puzzles first otherwise.
				dialog.Filter=rozehraná?UloženáHra+"|"+Puzzle:Puzzle+"|"+UloženáHra;
				dialog.Title=rozehraná?"Načíst hru":"Otevřít puzzle";
				//Získání cesty do adresáře se soubory pro zahájení hry, v závislosti na tom jestli se načítá puzzle nebo hra
				var initialDirectory="";
				if(rozehraná){
					// The folder is relative to the current directory and is created if missing,
					// so the dialog always opens in an existing folder.
					initialDirectory=Environment.CurrentDirectory+"\\SaveGames";
					if(!Directory.Exists(initialDirectory))Directory.CreateDirectory(initialDirectory);
				}else{
					initialDirectory=Environment.CurrentDirectory+"\\Puzzles";
					if(!Directory.Exists(initialDirectory))Directory.CreateDirectory(initialDirectory);
				}
				dialog.InitialDirectory=initialDirectory;
				// Cancelling the dialog returns without loading anything.
				if(dialog.ShowDialog()!=true)return;
			}
			try{
				var doc=new XmlDocument();
				// With no resolver, external DTDs or entities named in the file are not fetched
				// while loading.
				doc.XmlResolver=null;
				doc.Load(přetaženo?cesta:dialog.FileName);
				// The exception jumps to the catch block, which reports the file as unreadable.
				if(doc.DocumentElement.Name!="Rensanix"&&doc.DocumentElement.Name!="RensanixSave")throw new Exception();
				var root="Rensanix";
				// A save nests the full puzzle definition inside RensanixSave, so the same
				// relative paths read image, flags and boundaries from either format.
				if(doc.DocumentElement.Name=="RensanixSave")root="RensanixSave/Rensanix";
				string base64=doc.SelectSingleNode(root+"/Image").InnerText;
				byte[] bytes=Convert.FromBase64String(base64);
				int i=0;
				var path=System.IO.Path.GetTempPath()+"rensanix/";
				if(!Directory.Exists(path))Directory.CreateDirectory(path);
				// Picks the first unused name, e.g. with img1.dat and img2.dat present the image
				// is written to img3.dat.
				do{i++;path=System.IO.Path.GetTempPath()+"rensanix/img"+i.ToString()+".dat";}while(File.Exists(path));
				File.WriteAllBytes(path,bytes);
				// The image is loaded from the temp file written just above.
				var image=new BitmapImage(new Uri(path));
				// Only the exact text "True" enables an option; any other value leaves it off.
				bool otáčení=doc.SelectSingleNode(root+"/Rotating").InnerText=="True";
				bool náhled=doc.SelectSingleNode(root+"/Preview").InnerText=="True";
				var svislé=new List<List<Hranice>>();
				// Each Column element becomes one list of vertical boundary segments; child nodes
				// with other names are skipped.
				foreach(XmlNode node in doc.SelectSingleNode(root+"/Columns").ChildNodes){
					if(node.Name=="Column"){
						svislé.Add(new List<Hranice>());
						foreach(XmlNode child in node.ChildNodes){
							if(child.Name=="Segment")svislé.Last().Add(Hranice.ZXml(child.ChildNodes));
						}
					}
				}
				var vodorovné=new List<List<Hranice>>();
				foreach(XmlNode node in doc.SelectSingleNode(root+"/Rows").ChildNodes){
					if(node.Name=="Row"){
						vodorovné.Add(new List<Hranice>());
						foreach(XmlNode child in node.ChildNodes){
							if(child.Name=="Segment")vodorovné.Last().Add(Hranice.ZXml(child.ChildNodes));
						}
					}
				}
				List<Dílek> díly=null;
				int zIndex=1;
				double zvětšení=1;
				Point? posunuto=null;
				string adresa="";
				// Pieces and view state are restored only when loading as a game from a save;
				// opening a save as a puzzle starts a fresh game from its puzzle part.
				if(rozehraná&&doc.DocumentElement.Name=="RensanixSave"){
					díly=new List<Dílek>();
					var bindingData=new List<KeyValuePair<Point,Dílek>>();
					foreach(XmlNode node in doc.SelectSingleNode("RensanixSave/Parts").ChildNodes){
			    	    if(node.Name=="Part"){
							// The grid size is one more than the number of boundary lines in each
							// direction, e.g. 3 Column and 2 Row elements give a 4 by 3 grid.
							var díl=new Dílek(
								//Pozice obrázku
								new Point(double.Parse(node.Attributes["imageX"].Value),double.Parse(node.Attributes["imageY"].Value)),
								//Pozice
								new Point(double.Parse(node.Attributes["positionX"].Value.Replace(",","."),CultureInfo.InvariantCulture),double.Parse(node.Attributes["positionY"].Value.Replace(",","."),CultureInfo.InvariantCulture)),
								//Úhel
								double.Parse(node.Attributes["angle"].Value),
								image,
								//Velikost puzzle
								new Size(svislé.Count+1,vodorovné.Count+1),
								//Hranice
								Dílek.Hranice(new Point(double.Parse(node.Attributes["imageX"].Value),double.Parse(node.Attributes["imageY"].Value)),svislé,vodorovné));
							Panel.SetZIndex(díl,int.Parse(node.Attributes["zIndex"].Value));
							// Links name other pieces by image position, and those pieces may not
							// exist yet, so the pairs are gathered and resolved after all parts
							// are read.
							foreach(XmlNode child in node.SelectSingleNode("Binding").ChildNodes){
								if(child.Name=="BindPart"){
									bindingData.Add(new KeyValuePair<Point,Dílek>(
										new Point(double.Parse(child.Attributes["imageX"].Value),double.Parse(child.Attributes["imageY"].Value)),
										díl
									));
								}
							}
							díly.Add(díl);
						}
					}
					foreach(var data in bindingData){
			    		// A piece is identified by its image position, the coordinate it was built
			    		// with from imageX and imageY.
			    		var díl=díly.Find(d=>d.PoziceObrázek==data.Key);
			    		// Each BindPart adds the referenced piece only to the list of the piece
			    		// whose Binding contained it.
			    		data.Value.spojené.Add(díl);
					}
			    	// Edges are refreshed only after every link is in place.
			    	foreach(var díl in díly) díl.AktualizovatOkraj(null);
			    	zIndex=int.Parse(doc.SelectSingleNode("RensanixSave/ZIndex").InnerText);
			    	// Zoom and scroll accept both comma and dot as the decimal separator by
			    	// turning commas into dots and parsing with the invariant culture.
			    	zvětšení=double.Parse(doc.SelectSingleNode("RensanixSave/Zoom").InnerText.Replace(",","."),CultureInfo.InvariantCulture);
			    	posunuto=new Point(
			    		double.Parse(doc.SelectSingleNode("RensanixSave/Scroll").Attributes["X"].Value.Replace(",","."),CultureInfo.InvariantCulture),
			    		double.Parse(doc.SelectSingleNode("RensanixSave/Scroll").Attributes["Y"].Value.Replace(",","."),CultureInfo.InvariantCulture)
			    		);
			    	// The file path is kept only for saved games; a puzzle opens with an empty
			    	// address.
			    	adresa=přetaženo?cesta:dialog.FileName;
				}
				// NováHra is the last step, so any failure before it (a missing node, bad base64,
				// a parse error) leaves the current display unchanged and only shows the error
				// message.
				NováHra(image,vodorovné,svislé,otáčení,náhled,díly,zIndex,zvětšení,posunuto,adresa);
			}catch{MessageBox.Show("Nepodařilo se načíst puzzle","Chyba",MessageBoxButton.OK,MessageBoxImage.Hand);}
		}
        /// <summary>
        /// Uloží rozehranou hru
        /// </summary>
        private void UložitHru(object sender,EventArgs e){
			// false saves normally, while UložitHruJako passes true for "save as".
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra)((Hra)this.vykreslení.Child).Uložit(false);
		}
        /// <summary>
        /// Uloží rozehranou hru jinam
        /// </summary>
        private void UložitHruJako(object sender,EventArgs e){
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra)((Hra)this.vykreslení.Child).Uložit(true);
		}
        /// <summary>
        /// Zobrazí nebo skryje dolní panel
        /// </summary>
        private void ZobrazitDolníPanel(object sender, EventArgs e) {
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra){
				var hra=(Hra)this.vykreslení.Child;
				// Toggles the panel, then copies the resulting state to the menu check mark.
				hra.DolníPanel=!hra.DolníPanel;
				dolníPanel.IsChecked=hra.DolníPanel;
			}
		}
        /// <summary>
        /// Zobrazí okno s informace o programu
        /// </summary>
        private void ZobrazitOProgramu(object sender, EventArgs e) {
			(new OProgramu(){Owner=this}).ShowDialog();
		}
        /// <summary>
        /// Zavře okno
        /// </summary>
        private void Zavřít(object sender, EventArgs e) {
			this.Close();
		}
        /// <summary>
        /// Holds the single open help window, or null when none is open.
        /// </summary>
        private Nápověda nápověda;
        /// <summary>
        /// Zobrazí okno s nápovědou F1
        /// </summary>
        private void ZobrazitNápovědu(object sender, RoutedEventArgs e) {
			if(nápověda==null){
				nápověda=new Nápověda();
				nápověda.Owner=this;
				// Clearing the field on close lets the next F1 create a new window.
				nápověda.Closed+=(object sender2, EventArgs e2)=>{nápověda=null;};
				nápověda.Show();
			}else{
				// An already open help window is brought forward instead of opening a second one.
				nápověda.Activate();
			}
		}
    }
}
