// Replacement for ATIH's format checker ATIH.API.PP.UTILS.CCtrlFmtFic, which can't be had.
// It reads a format file (sys/fmt/...) whose lines are "libelle;longueur;type" (lines starting
// with '#' are comments), type N (digits), A (any text) or D (date JJMMAAAA within the period).
// Each line of the checked file must be as long as the fields together and each field of its type.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace ATIH.API.PP.UTILS
{
	public class CCtrlFmtFic
	{
		private struct tChamp { public string sLibelle; public int iLongueur; public char cType; };

		private ArrayList alChamps = new ArrayList();
		private int iLongueurLigne = 0;

		public CCtrlFmtFic(string sFormatFile)
		{
			foreach (string sLigne in File.ReadAllLines(sFormatFile, Encoding.Default))
			{
				if (sLigne.Trim() == "" || sLigne.StartsWith("#")) continue;
				string[] tParts = sLigne.Split(';');
				tChamp oChamp;
				oChamp.sLibelle = tParts[0].Trim();
				oChamp.iLongueur = Convert.ToInt32(tParts[1].Trim());
				oChamp.cType = Char.ToUpper(tParts[2].Trim()[0]);
				alChamps.Add(oChamp);
				iLongueurLigne += oChamp.iLongueur;
			}
		}

		/// <summary>Contrôle chaque ligne de sFile : lignes correctes dans sOutFile, erreurs dans sLogFile</summary>
		public void ValidFic(string sFile, string sDebut, string sFin, string sRefDir, string sLogFile, string sOutFile,
			ref int iLues, ref int iAcceptees, ref int iErronees)
		{
			DateTime dDebut = DateTime.ParseExact(sDebut, "ddMMyyyy", CultureInfo.InvariantCulture);
			DateTime dFin = DateTime.ParseExact(sFin, "ddMMyyyy", CultureInfo.InvariantCulture);
			iLues = 0; iAcceptees = 0; iErronees = 0;

			StreamWriter swLog = new StreamWriter(sLogFile, false, Encoding.Default);
			Encoding oOctets = Encoding.GetEncoding(28591); // un caractère par octet : les lignes gardées restent telles quelles
			StreamWriter swOut = new StreamWriter(sOutFile, false, oOctets);
			try
			{
				foreach (string sLigne in File.ReadAllLines(sFile, oOctets))
				{
					iLues++;
					string sErreur = sControleLigne(sLigne, dDebut, dFin);
					if (sErreur == "")
					{
						swOut.WriteLine(sLigne);
						iAcceptees++;
					}
					else
					{
						swLog.WriteLine("Ligne " + iLues + " : " + sErreur);
						iErronees++;
					}
				}
			}
			finally
			{
				swOut.Close();
				swLog.Close();
			}
		}

		private string sControleLigne(string sLigne, DateTime dDebut, DateTime dFin)
		{
			if (sLigne.Length != iLongueurLigne)
				return "longueur " + sLigne.Length + " au lieu de " + iLongueurLigne;
			int iPosition = 0;
			foreach (tChamp oChamp in alChamps)
			{
				string sValeur = sLigne.Substring(iPosition, oChamp.iLongueur);
				iPosition += oChamp.iLongueur;
				DateTime dDate;
				if (oChamp.cType == 'N')
				{
					foreach (char c in sValeur)
						if (!Char.IsDigit(c)) return oChamp.sLibelle + " non numérique [" + sValeur + "]";
				}
				else if (oChamp.cType == 'D')
				{
					if (!DateTime.TryParseExact(sValeur, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dDate))
						return oChamp.sLibelle + " date invalide [" + sValeur + "]";
					if (dDate < dDebut || dDate > dFin)
						return oChamp.sLibelle + " hors période [" + sValeur + "]";
				}
			}
			return "";
		}
	}
}
