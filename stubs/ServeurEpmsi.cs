// Stand-in for the e-PMSI platform, which can't be had: a small HTTP server on 127.0.0.1.
// POST / answers (e-POP checks that e-PMSI responds); checkEpopUpload.do answers "OK" only for
// the login and password it was started with; epopUpload.do stores the posted file in its folder
// and answers with what it received.
// Start: mono ServeurEpmsi.exe <port> <login> <password> <folder>
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ServeurEpmsi
{
	public class ServeurEpmsi
	{
		private HttpListener oEcoute = new HttpListener();
		private string sLogin, sPasswd, sDossier;

		public ServeurEpmsi(int iPort, string sLogin, string sPasswd, string sDossier)
		{
			this.sLogin = sLogin;
			this.sPasswd = sPasswd;
			this.sDossier = sDossier;
			Directory.CreateDirectory(sDossier);
			oEcoute.Prefixes.Add("http://127.0.0.1:" + iPort + "/");
		}

		public static void Main(string[] args)
		{
			ServeurEpmsi oServeur = new ServeurEpmsi(Convert.ToInt32(args[0]), args[1], args[2], args[3]);
			oServeur.Demarre();
			Console.WriteLine("e-PMSI (stand-in) : http://127.0.0.1:" + args[0] + "/, fichiers dans " + args[3]);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Demarre()
		{
			oEcoute.Start();
			new Thread(Ecoute) { IsBackground = true }.Start();
		}

		public void Arrete()
		{
			oEcoute.Close();
		}

		private void Ecoute()
		{
			while (true)
			{
				HttpListenerContext oContexte;
				try { oContexte = oEcoute.GetContext(); }
				catch (Exception) { return; }
				string sReponse;
				try { sReponse = sTraite(oContexte.Request); }
				catch (Exception e) { sReponse = "Erreur : " + e.Message; }
				byte[] tReponse = Encoding.Default.GetBytes(sReponse);
				oContexte.Response.ContentType = "text/html";
				oContexte.Response.ContentLength64 = tReponse.Length;
				oContexte.Response.OutputStream.Write(tReponse, 0, tReponse.Length);
				oContexte.Response.Close();
			}
		}

		private string sTraite(HttpListenerRequest oRequete)
		{
			string sPage = oRequete.Url.AbsolutePath;
			if (!sPage.EndsWith(".do")) return "e-PMSI";
			Hashtable htChamps = htLitFormulaire(oRequete);
			if ((string)htChamps["id"] != sLogin || (string)htChamps["passwd"] != sPasswd)
				return "Identifiant ou mot de passe incorrect";
			if (sPage.EndsWith("/checkEpopUpload.do")) return "OK";
			if (!sPage.EndsWith("/epopUpload.do")) return "Page inconnue : " + sPage;
			string sNom = (string)htChamps["theFile.filename"];
			if (sNom == null) return "Aucun fichier recu";
			byte[] tFichier = Encoding.GetEncoding(28591).GetBytes((string)htChamps["theFile"]);
			File.WriteAllBytes(Path.Combine(sDossier, Path.GetFileName(sNom)), tFichier);
			return "Fichier recu : " + sNom + " (" + tFichier.Length + " octets), type " + htChamps["archiveType"]
				+ ", annee " + htChamps["year"] + ", periode " + htChamps["trimestre"];
		}

		// Champs d'un formulaire multipart/form-data : nom -> valeur ; pour un fichier, nom.filename -> son nom
		// et nom -> son contenu octet pour caractère (ISO-8859-1)
		private static Hashtable htLitFormulaire(HttpListenerRequest oRequete)
		{
			Hashtable htChamps = new Hashtable();
			string sType = oRequete.ContentType ?? "";
			int iFrontiere = sType.IndexOf("boundary=");
			if (iFrontiere < 0) return htChamps;
			MemoryStream ms = new MemoryStream();
			oRequete.InputStream.CopyTo(ms);
			Encoding oLatin1 = Encoding.GetEncoding(28591);
			string sCorps = oLatin1.GetString(ms.ToArray());
			string[] tParties = sCorps.Split(new string[] { "--" + sType.Substring(iFrontiere + 9).Trim('"') }, StringSplitOptions.None);
			foreach (string sPartie in tParties)
			{
				int iFinEntete = sPartie.IndexOf("\r\n\r\n");
				if (iFinEntete < 0) continue;
				string sEntete = sPartie.Substring(0, iFinEntete);
				string sValeur = sPartie.Substring(iFinEntete + 4);
				if (sValeur.EndsWith("\r\n")) sValeur = sValeur.Substring(0, sValeur.Length - 2);
				string sNom = sAttribut(sEntete, "name");
				string sNomFichier = sAttribut(sEntete, "filename");
				if (sNomFichier != null)
				{
					htChamps[sNom + ".filename"] = sNomFichier;
					htChamps[sNom] = sValeur;
				}
				else
					htChamps[sNom] = Encoding.Default.GetString(oLatin1.GetBytes(sValeur));
			}
			return htChamps;
		}

		private static string sAttribut(string sEntete, string sNom)
		{
			int i = sEntete.IndexOf(" " + sNom + "=\"");
			if (i < 0) return null;
			i += sNom.Length + 3;
			return sEntete.Substring(i, sEntete.IndexOf('"', i) - i);
		}
	}
}
