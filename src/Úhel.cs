namespace Rensanix {
    /// <summary>
    /// Úhel v stupních v rozponu od 0 stupňů do 360 stupňů. Úhel se mění na rozsah pokud je hodnota mimo
    /// </summary>
    public struct Úhel {
		#pragma warning disable
        private double úhel;
		#pragma warning restore
        /// <summary>
        /// Sestaví úhel z daného úhlu
        /// </summary>
        public Úhel(double úhel){this.úhel=0;this.Hodnota=úhel;}
        /// <summary>
        /// Hodnota v stupních
        /// </summary>
        public double Hodnota{
        	get{return úhel;}
        	set{
				// C# % keeps the dividend's sign, so -30 gives -30 here and the shift below yields
				// 330.
				úhel=value%360;
				if(úhel<0)úhel+=360;
			}
        }
        /// <summary>
        /// Kontrojuje jestli je úhel v daném intervalu, kladný interval
        /// </summary>
        public bool VIntervalu(Úhel první,Úhel druhý){
			// Both ends are inclusive; equal ends match only that single angle.
			double hodnota=první;
			double konec=druhý;
			if(konec<hodnota)konec+=360;//Interval je za 0 stupnů, posunuje se konec o 360 stupnů dopředu
			// After the shift the interval can reach up to 720, so the angle is also tried one
			// turn later: 5 in 350..10 matches as 365.
			return hodnota<=this&&this<=konec||
			hodnota<=this+360&&this+360<=konec;
			//Úhel je vklídu kladný, protože záporné úhly jsou nepozorovatelné, tudíž přičtení 360 stupnů nezmění chod algoritmu
		}
        /// <summary>
        /// Převede na úhel
        /// </summary>
        public static implicit operator Úhel(double úhel){return new Úhel(úhel);}
        /// <summary>
        /// Převdedne na double
        /// </summary>
        public static implicit operator double(Úhel úhel){return úhel.Hodnota;}
        /// <summary>
        /// Převede na úhel
        /// </summary>
        public static implicit operator Úhel(int úhel){return new Úhel(úhel);}
        /// <summary>
        /// Převdedne na int
        /// </summary>
        public static explicit operator int(Úhel úhel){return (int)úhel.Hodnota;}
        /// <summary>
        /// Vrací hodnotu jako text
        /// </summary>
        public override string ToString(){return úhel.ToString();}
	}
}
