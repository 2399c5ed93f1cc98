/*
 * Static helpers: a nine-character identifier format check, uppercasing that strips common French
 * accents, opening a file with the system's handler, and web checks. isUrlResponding creates a
 * POST request and first passes it to bAppliqueProxy, which configures a proxy from epop.ini. It
 * then reports success once the request stream can be opened. It never reads a response.
 */
using System;
using System.IO;
using System.Windows.Forms;


namespace POP_MCO
{
	public class Utils
	{
		public Utils()
		{

		}

		/// <summary>
		/// Returns 0 when all nine characters are digits, with one exception: the second may be A
		/// or B in either case if the first is '2'. It returns 1 at the first other character and 2
		/// when the length is not nine. Examples: "2A1234567" gives 0, "3A1234567" gives 1, "12345"
		/// gives 2.
		/// </summary>
		public static int FinessFormat(string Finess)
		{
			int R;
			int i=0;

			
			if (Finess.Length==9)
			{
				for (R=0; R<Finess.Length;R++)
				{
					if(Char.IsDigit(Finess,R))
					{
						// Resetting to 0 is harmless, because any later invalid character sets 1
						// and breaks. The result therefore reflects the first failure.
						i=0;
					}
					else
					{
						
						if(R==1 && Char.IsLetter(Finess,1))
						{
							if(Char.ToUpper(Finess[1]).Equals('A'))
							{
								if(Finess[0].Equals('2'))
								{
									i=0;
									continue;
								}
							}
						
							if(Char.ToUpper(Finess[1]).Equals('B'))
							{
								if(Finess[0].Equals('2'))
								{
									i=0;
									continue;
								}
							}
						
							// A letter in position 1 that is not an allowed A or B combination
							// fails the same way as any other non-digit.
							i=1;
							break;
						}
						else
						{
							i=1;
							break;
						}
					}
				}
			}
			else
			{
				i=2;
			}
			
			return i;
		}
	
		/// <summary>
		/// Fonction permettant de metre tous les caractères en MAJUSCULE, y compris les accents
		/// </summary>
		/// <param name="sChaine"></param>
		/// <returns></returns>
		public static string sMajuscules(string sChaine)
		{
			string sReturn = "";
			// Listed lowercase accented letters map to their plain capital. Everything else,
			// including the grouped cases that fall through to default, goes through culture-aware
			// ToUpper and keeps its accent. For example, "été" gives "ETE" and "ñ" gives "Ñ".
			for(int i=0;i<sChaine.Length;i++)
			{
				switch(sChaine[i])
				{
					case 'à':sReturn += "A";break;
					case 'â':sReturn += "A";break;
					case 'ä':sReturn += "A";break;
					case 'é':sReturn += "E";break;
					case 'è':sReturn += "E";break;
					case 'ê':sReturn += "E";break;
					case 'ë':sReturn += "E";break;
					case 'ç':sReturn += "C";break;
					case 'î':sReturn += "I";break;
					case 'ï':sReturn += "I";break;
					case 'ù':sReturn += "U";break;
					case 'û':sReturn += "U";break;
					case 'ô':sReturn += "O";break;
					case 'á':
					case 'ã':
					case 'å':
					case 'æ':
					case 'ì':
					case 'í':
					case 'ð':
					case 'ñ':
					case 'ò':
					case 'ó':
					case 'ú':
					default:sReturn += sChaine[i].ToString().ToUpper();break; 
				}
			}
			return sReturn;

		}

		/// <summary>Ouvre le document avec le programme associé (xdg-open hors de Windows)</summary>
		public static void OuvreDocument(string sChemin)
		{
			// On Unix the path is quoted, its backslashes become slashes, and it is handed to
			// xdg-open. Elsewhere the path goes straight to Process.Start.
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdg-open", "\"" + sChemin.Replace('\\', '/') + "\"") { UseShellExecute = false });
			else
				System.Diagnostics.Process.Start(sChemin);
		}
	}

    public class WebUtils
    {
        public WebUtils()
        {

        }

        /// <summary>Proxy du fichier epop.ini appliqué à la requête (faux si ses paramètres sont erronés)</summary>
        public static bool bAppliqueProxy(System.Net.HttpWebRequest MyHWRequest, string sProxyLogin, string sProxyPwd)
        {
            // Lecture du fichier ini pour savoir si on doit passer par un proxy
            string chemin = System.Windows.Forms.Application.ExecutablePath.ToString();
            FileInfo chemin_rep = new FileInfo(chemin);
            chemin = chemin_rep.DirectoryName;
            // Without useproxy set to "1" the request is left untouched and the method returns
            // true.
            Ini.IniFile myIniFile = new Ini.IniFile(chemin + "\\epop.ini");

            if (myIniFile.IniReadValue("proxy", "useproxy").Trim() == "1")
            {
                string sProxyHost;
                int iProxyPort;
                System.Net.WebProxy myWebProxy;

                // A non-numeric port or an invalid host throws. The catch then returns false,
                // which makes isUrlResponding report failure before sending anything.
                try
                {
                    sProxyHost = myIniFile.IniReadValue("proxy", "host");
                    iProxyPort = System.Convert.ToInt32(myIniFile.IniReadValue("proxy", "port").Trim());
                    myWebProxy = new System.Net.WebProxy(sProxyHost, iProxyPort);

                    if (myIniFile.IniReadValue("proxy", "useproxyauth").Trim() == "1")
                    {
                        // The caller's login and password are attached only when useproxyauth is
                        // "1".
                        System.Net.NetworkCredential myCredential = new System.Net.NetworkCredential(sProxyLogin, sProxyPwd);
                        myWebProxy.Credentials = myCredential;
                    }

                    MyHWRequest.Proxy = myWebProxy;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool isUrlResponding(string sURL, string sProxyLogin, string sProxyPwd)
        {
            System.Net.HttpWebRequest MyHWRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(sURL);
            // -1 is Timeout.Infinite.
            MyHWRequest.Timeout = -1;    // On met un temps d'attente illimité

            if (!bAppliqueProxy(MyHWRequest, sProxyLogin, sProxyPwd)) return false;

            MyHWRequest.Method = "POST";
            // Dans le cas d'echos envoyés en X-WWW-FORM-URLENCODED
            MyHWRequest.ContentType = "application/x-www-form-urlencoded";
            System.IO.StreamWriter MyStreamWriter;
            try
            {
                // Opening the request stream is what makes the connection. Any failure here,
                // including through the proxy, returns false.
                MyStreamWriter = new System.IO.StreamWriter(MyHWRequest.GetRequestStream());
            }
            catch (Exception)
            {
                return false;
            }

            // The body is empty, so true means only that the connection was established; no HTTP
            // status is ever checked.
            MyStreamWriter.Close();
            MyHWRequest.Abort();    // On libère la connexion : sa réponse n'est pas attendue
            return true;


        }
    }
}
