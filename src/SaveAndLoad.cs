using System;
using System.IO;
using Xamarin.Forms;

[assembly: Dependency(typeof(LanbeVik.SaveAndLoad))]
namespace LanbeVik
{
	/// <summary>
	/// Arquivos de texto na pasta pessoal do app; um arquivo que não existe é lido como vazio
	/// </summary>
	public class SaveAndLoad : ISaveAndLoad
	{
		public void SaveText(String filename, String text)
		{
			File.WriteAllText(Caminho(filename), text ?? "");
		}

		public String LoadText(String filename)
		{
			var caminho = Caminho(filename);
			if (!File.Exists(caminho))
				return "";

			return File.ReadAllText(caminho);
		}

		static String Caminho(String filename)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), filename);
		}
	}
}
