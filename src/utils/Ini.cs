using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Ini
{
	/// <summary>Lecture et écriture d'un fichier .ini ([section] puis cle=valeur)</summary>
	public class IniFile
	{
		private string path;

		public IniFile(string INIPath)
		{
			path = INIPath;
		}

		/// <summary>Ecrit la valeur de la clé dans la section (créées si absentes)</summary>
		public void IniWriteValue(string Section, string Key, string Value)
		{
			ArrayList lignes = new ArrayList();
			if (File.Exists(path)) lignes.AddRange(File.ReadAllLines(path, Encoding.Default));
			int iSection = -1;
			int iFin = lignes.Count;
			for (int i = 0; i < lignes.Count; i++)
			{
				string ligne = ((string)lignes[i]).Trim();
				if (ligne.StartsWith("["))
				{
					if (iSection >= 0) { iFin = i; break; }
					if (String.Compare(ligne, "[" + Section + "]", true) == 0) iSection = i;
				}
				else if (iSection >= 0 && sCle(ligne) != null && String.Compare(sCle(ligne), Key, true) == 0)
				{
					lignes[i] = Key + "=" + Value;
					File.WriteAllLines(path, (string[])lignes.ToArray(typeof(string)), Encoding.Default);
					return;
				}
			}
			if (iSection < 0)
			{
				lignes.Add("[" + Section + "]");
				iFin = lignes.Count;
			}
			lignes.Insert(iFin, Key + "=" + Value);
			File.WriteAllLines(path, (string[])lignes.ToArray(typeof(string)), Encoding.Default);
		}

		/// <summary>Lit la valeur de la clé dans la section ("" si absente)</summary>
		public string IniReadValue(string Section, string Key)
		{
			if (!File.Exists(path)) return "";
			bool bDansSection = false;
			foreach (string l in File.ReadAllLines(path, Encoding.Default))
			{
				string ligne = l.Trim();
				if (ligne.StartsWith("["))
					bDansSection = String.Compare(ligne, "[" + Section + "]", true) == 0;
				else if (bDansSection && sCle(ligne) != null && String.Compare(sCle(ligne), Key, true) == 0)
					return ligne.Substring(ligne.IndexOf('=') + 1).Trim();
			}
			return "";
		}

		private static string sCle(string ligne)
		{
			int i = ligne.IndexOf('=');
			return i < 0 ? null : ligne.Substring(0, i).Trim();
		}
	}
}
