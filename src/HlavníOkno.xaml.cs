using System;
using System.Linq;

namespace Rensanix {
    
    
    public partial class HlavníOkno : global::System.Windows.Window {
        
        /// <summary>
        /// Sestaví hlavní okno
        /// </summary>
        public HlavníOkno() {
            InitializeComponent();
            this.Closing+=(object sender, global::System.ComponentModel.CancelEventArgs e)=>{
				if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra&&!((Hra)this.vykreslení.Child).Ukončit()){e.Cancel=true;}
			};
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(ZmáčknutaKlávesa);
            this.Loaded+=(object sender, global::System.Windows.RoutedEventArgs e)=>{
				var arguments=Environment.GetCommandLineArgs();
				if(arguments.Length>=2&&System.IO.File.Exists(arguments[1]))Načíst(true,arguments[1]);
			};
        }
        /// <summary>
        /// Zpracuje stisknutí kláves
        /// </summary>
        public void ZmáčknutaKlávesa(object sender, System.Windows.Input.KeyEventArgs e) {
			if(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl)||System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl)){
				switch(e.Key){
					case System.Windows.Input.Key.N:OtevřítPuzzle(sender,e);break;
					case System.Windows.Input.Key.O:NačístHru(sender,e);break;
					case System.Windows.Input.Key.S:
						if(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)||System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))UložitHruJako(sender,e);
						else UložitHru(sender,e);
					break;
					case System.Windows.Input.Key.C:KlikNovéPuzzle(sender,e);break;
					case System.Windows.Input.Key.P:ZobrazitNáhled(sender,e);break;
					case System.Windows.Input.Key.B:ZobrazitDolníPanel(sender,e);break;
				}
			}
			else if(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt)&&e.Key==System.Windows.Input.Key.F4){
				Zavřít(sender,e);
			}
			else{
				switch(e.Key){
					case System.Windows.Input.Key.F1:ZobrazitNápovědu(sender,e);break;
					case System.Windows.Input.Key.F2:ZobrazitOProgramu(sender,e);break;
				}
			}
		}
        /// <summary>
        /// Otevře okno na vytvoření nového puzzle, pokud je rozehraná jiná hra, zeptá se jestli se má uložit
        /// </summary>
        private void KlikNovéPuzzle(object sender, System.EventArgs e) {
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra&&!((Hra)this.vykreslení.Child).Ukončit()) return;//Uživatel stiskl tlačítko zrušit
			NovéPuzzle.VýběrObrázku();
		}
        
        /// <summary>
        /// Vytvoří novou hru s daným obrázkem a s danými hranicemi
        /// </summary>
        public void NováHra(System.Windows.Media.Imaging.BitmapImage obrázek,System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<Hranice>> vodorovnéHranice,System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<Hranice>> svisléHranice,bool otáčení,bool náhled,System.Collections.Generic.IEnumerable<Dílek> dílky=null,int zIndex=1,double zvětšení=1,System.Windows.Point? posunuto=null,string adresa=""){
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra){
				var hra=(Hra)this.vykreslení.Child;
				if(hra.ZobrazenNáhled)hra.ZavřítNáhled();
			}
			this.vykreslení.Child=new Hra(obrázek,vodorovnéHranice,svisléHranice,otáčení,náhled,dílky,zIndex,zvětšení,posunuto,adresa);
		}
        private void AktualizovatMenu(object sender, System.EventArgs e) {
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra){
				var hra=(Hra)this.vykreslení.Child;
				this.uložitHru.IsEnabled=true;
				this.uložitHruJako.IsEnabled=true;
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
        private void ZobrazitNáhled(object sender, System.EventArgs e) {
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra){
				var hra=(Hra)this.vykreslení.Child;
				if(hra.ZobrazenNáhled){hra.ZavřítNáhled();náhled.IsChecked=false;}
				else {hra.ZobrazitNáhled();náhled.IsChecked=true;}
			}
		}
        /// <summary>
        /// Zvýrazní položku úvodní nabídky při najetí myší
        /// </summary>
        private void HlavníMenuNajetí(object sender, System.Windows.Input.MouseEventArgs e) {
            var canvas=(System.Windows.Controls.Canvas)sender;
            foreach(object item in canvas.Children){
                if(item is System.Windows.Shapes.Rectangle){
                    var maska=(System.Windows.Shapes.Rectangle)item;
                    maska.Opacity=1;
                    break;
                }
            }
        }
        /// <summary>
        /// Zruší zvýraznění položky úvodní nabídky při odjetí myší
        /// </summary>
        private void HlavníMenuOdjetí(object sender, System.Windows.Input.MouseEventArgs e) {
            var canvas=(System.Windows.Controls.Canvas)sender;
            foreach(object item in canvas.Children){
                if(item is System.Windows.Shapes.Rectangle){
                    var maska=(System.Windows.Shapes.Rectangle)item;
                    maska.Opacity=0;
                    break;
                }
            }
        }
        /// <summary>
        /// Otevře okno na načtení puzzle
        /// </summary>
        private void OtevřítPuzzle(object sender, System.EventArgs e) {
			Načíst(false,"");
		}
        /// <summary>
        /// Otevře okno na načtení uložené hry
        /// </summary>
        private void NačístHru(object sender, System.EventArgs e) {
			Načíst(true,"");
		}
        /// <summary>
        /// Otevře okno do kterého uživatel zadá cestu k souboru .rensanix s daty k puzzlu nebo .viczlesav s daty k uložené hře
        /// </summary>
        private void Načíst(bool rozehraná,string cesta="") {
			//Pokud je rozehraná hra, zeptá se uživatele, jestli ji chce uložit
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra&&!((Hra)this.vykreslení.Child).Ukončit()) return;//Uživatel stiskl tlačítko zrušit
			//Systémový dialog na otevření souboru
            bool přetaženo=cesta!=""&&System.IO.File.Exists(cesta);
            Microsoft.Win32.OpenFileDialog dialog=null;
            if(!přetaženo){
				dialog=new Microsoft.Win32.OpenFileDialog();
				string Puzzle="Puzzle programu Rensanix (*.rensanix)|*.rensanix";
				string UloženáHra="Uložené hry programu Rensanix (*.viczlesav)|*.viczlesav";
				dialog.Filter=rozehraná?UloženáHra+"|"+Puzzle:Puzzle+"|"+UloženáHra;
				dialog.Title=rozehraná?"Načíst hru":"Otevřít puzzle";
				//Získání cesty do adresáře se soubory pro zahájení hry, v závislosti na tom jestli se načítá puzzle nebo hra
				var initialDirectory="";
				if(rozehraná){
					initialDirectory=Environment.CurrentDirectory+"\\SaveGames";
					if(!System.IO.Directory.Exists(initialDirectory))System.IO.Directory.CreateDirectory(initialDirectory);
				}else{
					initialDirectory=Environment.CurrentDirectory+"\\Puzzles";
					if(!System.IO.Directory.Exists(initialDirectory))System.IO.Directory.CreateDirectory(initialDirectory);
				}
				dialog.InitialDirectory=initialDirectory;
				if(dialog.ShowDialog()!=true)return;
			}
			try{
				var doc=new System.Xml.XmlDocument();
				doc.XmlResolver=null;
				doc.Load(přetaženo?cesta:dialog.FileName);
				if(doc.DocumentElement.Name!="Rensanix"&&doc.DocumentElement.Name!="RensanixSave")throw new Exception();
				var root="Rensanix";
				if(doc.DocumentElement.Name=="RensanixSave")root="RensanixSave/Rensanix";
				string base64=doc.SelectSingleNode(root+"/Image").InnerText;
				byte[] bytes=System.Convert.FromBase64String(base64);
				int i=0;
				var path=System.IO.Path.GetTempPath()+"rensanix/";
				if(!System.IO.Directory.Exists(path))System.IO.Directory.CreateDirectory(path);
				do{i++;path=System.IO.Path.GetTempPath()+"rensanix/img"+i.ToString()+".dat";}while(System.IO.File.Exists(path));
				System.IO.File.WriteAllBytes(path,bytes);
				var image=new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
				bool otáčení=doc.SelectSingleNode(root+"/Rotating").InnerText=="True";
				bool náhled=doc.SelectSingleNode(root+"/Preview").InnerText=="True";
				var svislé=new System.Collections.Generic.List<System.Collections.Generic.List<Hranice>>();
				foreach(System.Xml.XmlNode node in doc.SelectSingleNode(root+"/Columns").ChildNodes){
					if(node.Name=="Column"){
						svislé.Add(new System.Collections.Generic.List<Hranice>());
						foreach(System.Xml.XmlNode child in node.ChildNodes){
							if(child.Name=="Segment")svislé.Last().Add(Hranice.ZXml(child.ChildNodes));
						}
					}
				}
				var vodorovné=new System.Collections.Generic.List<System.Collections.Generic.List<Hranice>>();
				foreach(System.Xml.XmlNode node in doc.SelectSingleNode(root+"/Rows").ChildNodes){
					if(node.Name=="Row"){
						vodorovné.Add(new System.Collections.Generic.List<Hranice>());
						foreach(System.Xml.XmlNode child in node.ChildNodes){
							if(child.Name=="Segment")vodorovné.Last().Add(Hranice.ZXml(child.ChildNodes));
						}
					}
				}
				System.Collections.Generic.List<Dílek> díly=null;
				int zIndex=1;
				double zvětšení=1;
				System.Nullable<System.Windows.Point> posunuto=null;
				string adresa="";
				if(rozehraná&&doc.DocumentElement.Name=="RensanixSave"){
					díly=new System.Collections.Generic.List<Dílek>();
					var bindingData=new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Windows.Point,Dílek>>();
					foreach(System.Xml.XmlNode node in doc.SelectSingleNode("RensanixSave/Parts").ChildNodes){
			    	    if(node.Name=="Part"){
							var díl=new Dílek(
								//Pozice obrázku
								new System.Windows.Point(double.Parse(node.Attributes["imageX"].Value),double.Parse(node.Attributes["imageY"].Value)),
								//Pozice
								new System.Windows.Point(double.Parse(node.Attributes["positionX"].Value),double.Parse(node.Attributes["positionY"].Value)),
								//Úhel
								double.Parse(node.Attributes["angle"].Value),
								image,
								//Velikost puzzle
								new System.Windows.Size(svislé.Count+1,vodorovné.Count+1),
								//Hranice
								Dílek.Hranice(new System.Windows.Point(double.Parse(node.Attributes["imageX"].Value),double.Parse(node.Attributes["imageY"].Value)),svislé,vodorovné));
							System.Windows.Controls.Panel.SetZIndex(díl,int.Parse(node.Attributes["zIndex"].Value));
							foreach(System.Xml.XmlNode child in node.SelectSingleNode("Binding").ChildNodes){
								if(child.Name=="BindPart"){
									bindingData.Add(new System.Collections.Generic.KeyValuePair<System.Windows.Point,Dílek>(
										new System.Windows.Point(double.Parse(child.Attributes["imageX"].Value),double.Parse(child.Attributes["imageY"].Value)),
										díl
									));
								}
							}
							díly.Add(díl);
						}
					}
					foreach(var data in bindingData){
			    		var díl=díly.Find(d=>d.PoziceObrázek==data.Key);
			    		data.Value.spojené.Add(díl);
					}
			    	foreach(var díl in díly) díl.AktualizovatOkraj(null);
			    	zIndex=int.Parse(doc.SelectSingleNode("RensanixSave/ZIndex").InnerText);
			    	zvětšení=double.Parse(doc.SelectSingleNode("RensanixSave/Zoom").InnerText);
			    	posunuto=new System.Windows.Point(
			    		double.Parse(doc.SelectSingleNode("RensanixSave/Scroll").Attributes["X"].Value),
			    		double.Parse(doc.SelectSingleNode("RensanixSave/Scroll").Attributes["Y"].Value)
			    		);
			    	adresa=přetaženo?cesta:dialog.FileName;
				}
				NováHra(image,vodorovné,svislé,otáčení,náhled,díly,zIndex,zvětšení,posunuto,adresa);
			}catch{System.Windows.MessageBox.Show("Nepodařilo se načíst puzzle","Chyba",System.Windows.MessageBoxButton.OK,System.Windows.MessageBoxImage.Hand);}
		}
        /// <summary>
        /// Uloží rozehranou hru
        /// </summary>
        private void UložitHru(object sender,System.EventArgs e){
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra)((Hra)this.vykreslení.Child).Uložit(false);
		}
        /// <summary>
        /// Uloží rozehranou hru jinam
        /// </summary>
        private void UložitHruJako(object sender,System.EventArgs e){
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra)((Hra)this.vykreslení.Child).Uložit(true);
		}
        /// <summary>
        /// Zobrazí nebo skryje dolní panel
        /// </summary>
        private void ZobrazitDolníPanel(object sender, System.EventArgs e) {
			if(this.vykreslení.Child!=null&&this.vykreslení.Child is Hra){
				var hra=(Hra)this.vykreslení.Child;
				hra.DolníPanel=!hra.DolníPanel;
				dolníPanel.IsChecked=hra.DolníPanel;
			}
		}
        /// <summary>
        /// Zobrazí okno s informace o programu
        /// </summary>
        private void ZobrazitOProgramu(object sender, System.EventArgs e) {
			(new OProgramu(){Owner=this}).ShowDialog();
		}
        /// <summary>
        /// Zavře okno
        /// </summary>
        private void Zavřít(object sender, System.EventArgs e) {
			this.Close();
		}
        private Nápověda nápověda;
        /// <summary>
        /// Zobrazí okno s nápovědou F1
        /// </summary>
        private void ZobrazitNápovědu(object sender, System.Windows.RoutedEventArgs e) {
			if(nápověda==null){
				nápověda=new Nápověda();
				nápověda.Owner=this;
				nápověda.Closed+=(object sender2, System.EventArgs e2)=>{nápověda=null;};
				nápověda.Show();
			}else{
				nápověda.Activate();
			}
		}
    }
}
