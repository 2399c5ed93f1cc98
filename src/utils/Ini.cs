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
			ArrayList lignes = new ArrayList(sLignes());
			int iFin;
			int iCle = iTrouveCle(lignes, Section, Key, out iFin);
			if (iCle >= 0)
				lignes[iCle] = Key + "=" + Value;
			else
			{
				if (iFin < 0)
				{
					lignes.Add("[" + Section + "]");
					iFin = lignes.Count;
				}
				lignes.Insert(iFin, Key + "=" + Value);
			}
			File.WriteAllLines(path, (string[])lignes.ToArray(typeof(string)), Encoding.Default);
		}

		/// <summary>Lit la valeur de la clé dans la section ("" si absente)</summary>
		public string IniReadValue(string Section, string Key)
		{
			ArrayList lignes = new ArrayList(sLignes());
			int iFin;
			int iCle = iTrouveCle(lignes, Section, Key, out iFin);
			if (iCle < 0) return "";
			string ligne = (string)lignes[iCle];
			return ligne.Substring(ligne.IndexOf('=') + 1).Trim();
		}

		private string[] sLignes()
		{
			return File.Exists(path) ? File.ReadAllLines(path, Encoding.Default) : new string[0];
		}

		/// <summary>Ligne de la clé dans la section (-1 si absente) ; iFin : fin de la section (-1 si absente)</summary>
		private static int iTrouveCle(ArrayList lignes, string Section, string Key, out int iFin)
		{
			iFin = -1;
			for (int i = 0; i < lignes.Count; i++)
			{
				string ligne = ((string)lignes[i]).Trim();
				if (ligne.StartsWith("["))
				{
					if (iFin >= 0) return -1;
					if (String.Compare(ligne, "[" + Section + "]", true) == 0) iFin = i + 1;
				}
				else if (iFin >= 0)
				{
					if (sCle(ligne) != null && String.Compare(sCle(ligne), Key, true) == 0) return i;
					iFin = i + 1;
				}
			}
			return -1;
		}

		private static string sCle(string ligne)
		{
			int i = ligne.IndexOf('=');
			return i < 0 ? null : ligne.Substring(0, i).Trim();
		}
	}
}
