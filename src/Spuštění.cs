/*
 * Entry point: deletes the non-read-only files in the temp rensanix folder and ignores any that
 * fail, switches the working directory to the executable's folder, seeds the shared random
 * generator and runs the main window.
 */
using System;
using System.IO;
using System.Windows;

namespace Rensanix
{
	class Spuštění : System.Windows.Application
	{
		public static Random náhoda;
		public static string cesta;

		[STAThread()]
		public static void Main()
		{
			var tempCesta = Path.GetTempPath() + "rensanix/";
			if (Directory.Exists(tempCesta))
			{
				var cestaInfo = new DirectoryInfo(tempCesta);
				foreach (var soubor in cestaInfo.GetFiles())
					try
					{
						if (!soubor.IsReadOnly)
							soubor.Delete();
					}
					catch
					{ }
			}

			var arg = Environment.GetCommandLineArgs();
			if (arg.Length >= 1)
			{
				string cesta = arg[0];
				if (cesta.Contains("\\"))
				{
					int posledni = cesta.LastIndexOf("\\") + 1;
					cesta = cesta.Substring(0, posledni);
					if (Directory.Exists(cesta))
						Environment.CurrentDirectory = cesta;
				}
			}

			// This must run before any Hranice is built, because its constructor reads this field.
			náhoda = new Random();
			var app = new Spuštění();
			app.Run(new HlavníOkno());
		}
	}
}
