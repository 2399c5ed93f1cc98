/*
 * Builds a multipart/form-data request from named fields, kept in the order they were added. Each
 * field is either a text value or a whole file. Submit encodes all of them into an in-memory body
 * and posts it with HttpWebRequest. Fields are kept until Clear is called, because Submit does not
 * empty the list.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;

namespace POP_MCO
{
	/// <summary>Formulaire envoyé à e-PMSI en multipart/form-data (champs et fichier)</summary>
	public class FormClient
	{
		private ArrayList alChamps = new ArrayList();

		public void Clear()
		{
			alChamps.Clear();
		}

		public void Add(string sNom, string sValeur)
		{
			alChamps.Add(new DictionaryEntry(sNom, sValeur));
		}

		public void Add(string sNom, FileInfo oFichier)
		{
			alChamps.Add(new DictionaryEntry(sNom, oFichier));
		}

		/// <summary>Poste le formulaire à l'adresse, par le proxy du fichier epop.ini s'il y en a un</summary>
		public HttpWebResponse Submit(string sUrl, string sProxyLogin, string sProxyPwd)
		{
			HttpWebRequest MyHWRequest = (HttpWebRequest)WebRequest.Create(sUrl);
			WebUtils.bAppliqueProxy(MyHWRequest, sProxyLogin, sProxyPwd);
			// The boundary comes from the current tick count in hexadecimal. For example, 255
			// ticks gives "----------epopff".
			string sFrontiere = "----------epop" + DateTime.Now.Ticks.ToString("x");
			MyHWRequest.Method = "POST";
			MyHWRequest.ContentType = "multipart/form-data; boundary=" + sFrontiere;

			MemoryStream msCorps = new MemoryStream();
			foreach (DictionaryEntry oChamp in alChamps)
			{
				// The result is null for text fields, and that choice decides both the filename
				// header and the body source.
				FileInfo oFichier = oChamp.Value as FileInfo;
				string sEntete = "--" + sFrontiere + "\r\nContent-Disposition: form-data; name=\"" + oChamp.Key + "\"";
				if (oFichier != null)
					sEntete += "; filename=\"" + oFichier.Name + "\"\r\nContent-Type: application/octet-stream";
				sEntete += "\r\n\r\n";
				Ecrit(msCorps, Encoding.Default.GetBytes(sEntete));
				// Each file is read fully into memory, so large files grow the buffered body by
				// their whole size.
				Ecrit(msCorps, oFichier != null ? File.ReadAllBytes(oFichier.FullName) : Encoding.Default.GetBytes((string)oChamp.Value));
				Ecrit(msCorps, Encoding.Default.GetBytes("\r\n"));
			}
			// The closing boundary needs the trailing "--" so the server knows the last part has
			// ended.
			Ecrit(msCorps, Encoding.Default.GetBytes("--" + sFrontiere + "--\r\n"));

			// Buffering the body first gives its exact length, which must be set before
			// GetRequestStream is called.
			MyHWRequest.ContentLength = msCorps.Length;
			Stream sRequete = MyHWRequest.GetRequestStream();
			msCorps.WriteTo(sRequete);
			sRequete.Close();
			return (HttpWebResponse)MyHWRequest.GetResponse();
		}

		private static void Ecrit(Stream s, byte[] tOctets)
		{
			s.Write(tOctets, 0, tOctets.Length);
		}
	}
}
