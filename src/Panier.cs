/*
 * Keeps a basket of up to 50 files in a fixed array, where only the first nbFichiersPanier entries
 * are valid, and lets the user add, remove, save, reopen and export them. AjoutFichierPanier
 * checks capacity and duplicate labels, then sends entries with an empty type to AjoutFichierRSA,
 * which unpacks the zip and checks it against its manifest, and typed entries to
 * AjoutFichierFichsup, which validates the file with CCtrlFmtFic and zips the result.
 * bEnregistrePanier writes an XML index and packs everything, with a manifest, into one zip, and
 * bOuvrePanier unpacks it, verifies it and rebuilds the array. ExportPanier rechecks each stored
 * hash, repackages every entry through ChangFmtZip, saves a timestamped backup and prepends an
 * entry to the journal. All methods share the folder fields set in the constructor, and most of
 * them wipe and reuse the same tmp folders.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Text;
using UtilPOP;

namespace POP_MCO
{
	/// <summary>
	/// Mutable basket state: callers read the count through getNbFichiersPanier and the entries
	/// through getPanier, and each operation reports its outcome as a tRetourPanier value.
	/// </summary>
	public class Panier
	{
		/// <summary>
		/// Result codes returned by the basket operations; most failures are reported through these
		/// values plus a message box rather than by throwing.
		/// </summary>
		public enum tRetourPanier    { AjoutPanierOK, RetirePanierOK, EnregistrePanierOK, OuvrePanierOK,ErreurSignature, VidePanierOK, ErreurFormatFichier, ErreurManifesteAbsent, ErreurFichierAbsent,ErreurFichierErrone, PanierPlein, PanierVide,ErreurZipCorrompu,ErreurRepertoireTemporaire,ErreurRepertoireExport, ExportEpmsiOK, ExportEpmsiKO, GenereLogOK, AnnulationOperation, ErreurDoublon };
		/// <summary>
		/// One basket entry; sSignature is the file hash taken when the entry is added, and
		/// ExportPanier compares it with a fresh hash to detect later changes.
		/// </summary>
		public struct tPanier        { public string sFilePath; public string sLibelle; public string sType; public string sSignature; public string sDate; public string sExtension; public string sValidation; };

		/// <summary>
		/// Static, so every new Panier overwrites it with the executable's folder for all
		/// instances.
		/// </summary>
		private static string sPathApplication = "";
		/// <summary>
		/// Journal file kept under sDirLog; ExportPanier reads it and rewrites it with the new
		/// entry first.
		/// </summary>
		public static string sFileJournal = "journal.xml";
		
		/// <summary>
		/// Static and empty until the first Panier is constructed, which sets both folders under
		/// the executable's folder.
		/// </summary>
		public static string sDirLog = "";
		public static string sDirSauvegarde = "";
		
		private UtilPOP.ControlIntegrite OControlIntegrite = new UtilPOP.ControlIntegrite();
		private UtilPOP.GestionZip OGestionZip            = new UtilPOP.GestionZip();

		/// <summary>
		/// Name of the inner zip inside a saved basket; bOuvrePanier finds it by the
		/// sExtensionExport extension and then unpacks it by this name.
		/// </summary>
		private string sFileExport           = "export.zip";
		private string sExtensionExport      = "zip";
		private string sDirExport            = "";

		/// <summary>
		/// Manifest holding the hash of the inner zip; bOuvrePanier locates it by the
		/// sExtensionManifeste extension.
		/// </summary>
		private string sFileManifeste        = "manifeste.mnf";
		/// <summary>
		/// Produced by unpacking the inner file in AjoutFichierRSA; its first line is stored in
		/// Interface_graphique.sVerGenrsa.
		/// </summary>
		private string sFileSignatureGenrsa  = "ctlversion.sig";
		private string sExtensionManifeste   = "mnf";
		/// <summary>
		/// Scratch folders that several operations delete and recreate, so their contents never
		/// outlive the next call.
		/// </summary>
		private string sDirTmp               = "";
		private string sDirTmp2              = "";

		/// <summary>
		/// XML index stored inside the inner zip, with one fichier element per entry.
		/// </summary>
		private string sFilePanier           = "panier.xml";

		/// <summary>
		/// HTML report written by ExportPanier and overwritten on each export.
		/// </summary>
		private string sFileLog              = "log.html";

		/// <summary>
		/// Capacity of the basket; it is static because the array initializer below uses it.
		/// </summary>
		private static int iMaxElementsPanier= 50;

		private string sDirSys               = "";
		private string sDirWks               = "";

		/// <summary>
		/// Entries from nbFichiersPanier onward may still hold old values, because VidePanier only
		/// resets the count.
		/// </summary>
		public tPanier[] lePanier = new tPanier[iMaxElementsPanier];
		/// <summary>
		/// Number of valid entries, kept between 0 and iMaxElementsPanier; it is incremented only
		/// after an entry is fully filled.
		/// </summary>
		private int nbFichiersPanier = 0;

		public Panier()
		{
			//Le répertoire des dossiers sources et destination sont memorisés
			sPathApplication = System.Windows.Forms.Application.ExecutablePath.ToString();
			// Reduces the executable path to its folder, so that a path such as X:\app\pop.exe
			// becomes X:\app.
			System.IO.FileInfo ficInfo = new System.IO.FileInfo(sPathApplication);
			sPathApplication = ficInfo.DirectoryName;
			// Each folder ends with a backslash, so file names are appended directly without a
			// separator.
			sDirExport = sPathApplication+"\\export\\";
			sDirTmp = sPathApplication+"\\tmp\\";
			sDirTmp2 = sPathApplication+"\\tmp2\\";
			sDirSauvegarde = sPathApplication+"\\sauvegarde\\";
			sDirSys = sPathApplication+"\\sys\\";
			sDirLog = sPathApplication+"\\log\\";
			sDirWks = sPathApplication+"\\wks\\";
		}

		/// <summary>
		/// Returns the live array itself, so changes made by the caller alter the basket.
		/// </summary>
		public tPanier[] getPanier()
		{
			return lePanier;
		}

		/// <summary>
		/// Linear scan over the valid entries only, using exact, case-sensitive string equality on
		/// the label.
		/// </summary>
		public Boolean bDetecteDoublon(string sLibelle)
		{
			int i;
			for(i=0;i<nbFichiersPanier;i++)
			{
				if (this.lePanier[i].sLibelle == sLibelle) { return (true); }
			}

			return (false);
		}

		public int getNbFichiersPanier()
		{
			return (this.nbFichiersPanier);
		}

		/// <summary>Ajoute un fichier à la liste sur itération (précédé d'un test de doublon)</summary>
		public tRetourPanier AjoutFichierPanier(string sFilePath, string sExtensionFichier, string sTraitement, string sType, string sDate, string sValidation)
		{
			// The capacity test comes before any file work, so a full basket leaves the folders
			// untouched.
			if(iMaxElementsPanier <= nbFichiersPanier)
			{
				return (tRetourPanier.PanierPlein);
			}

			// Duplicates are detected by label (sTraitement, stored as sLibelle), not by file
			// path.
			if(bDetecteDoublon(sTraitement))
			{
				System.Windows.Forms.MessageBox.Show("Un fichier [" + sTraitement + "] se trouve déjà dans le panier. L'ajout de " + sFilePath + " est impossible");

				return (tRetourPanier.ErreurDoublon);
			}

			// An empty sType selects the zip-and-manifest path; any other value selects format
			// validation.
			if(sType=="")
				return (AjoutFichierRSA(sFilePath, sExtensionFichier, sTraitement, sType, sDate,sValidation));
			else
				return (AjoutFichierFichsup(sFilePath, sExtensionFichier,sTraitement, sType, sDate,sValidation));
		}

		/// <summary>Fonction de génération du fichier contenant l'ensemble du panier</summary>
		public void generePanierXML()
		{
			//On efface le fichier
			System.IO.File.Delete(sPathApplication+"\\log\\panier.xml");
			
			//On l'ouvre à nouveau 
			System.IO.StreamWriter swfichier = new StreamWriter(sPathApplication+"\\log\\panier.xml");
			
			//On ecrit la balise racine
			swfichier.WriteLine("<popmco>");
			

			// Only the valid entries are written; the label and path are escaped for XML, while
			// the date is written as it is.
			for(int i=0;i<nbFichiersPanier;i++)
			{
				//On ecrit la balise fichier
				swfichier.WriteLine("<fichier>");
				swfichier.WriteLine("\t<Traitement>"+System.Security.SecurityElement.Escape(this.lePanier[i].sLibelle)+"</Traitement>");
				swfichier.WriteLine("\t<Date>"+this.lePanier[i].sDate+"</Date>");
				swfichier.WriteLine("\t<Fichier>"+System.Security.SecurityElement.Escape(this.lePanier[i].sFilePath)+"</Fichier>");
				swfichier.WriteLine("</fichier>");
			}
			
			//On ferme la balise racine
			swfichier.WriteLine("</popmco>");
			
			//On ferme le fichier
			swfichier.Close();
		}

		public tRetourPanier AjoutFichierRSA(string sFilePath, string sExtensionFichier, string sTraitement, string sType, string sDate, string sValidation)
		{
			// Both files are expected at the top level of the unpacked zip in the tmp folder.
			string sManifesteAno = sDirTmp+"manifeste.mnf";
			string sFileAno      = sDirTmp+Interface_graphique.sFichierAno;

			// The tmp folder is cleared first so that files left by an earlier call cannot satisfy
			// the existence checks below.
			if(!OGestionZip.DeleteFolder(sDirTmp))
			{
				System.Windows.Forms.MessageBox.Show("Impossible de créer le dossier temporaire");
				return(tRetourPanier.ErreurRepertoireTemporaire);
			}
			// The input is a zip that must contain the sFichierAno file and its manifest.
			if(!OGestionZip.UnZipToFolder(sFilePath, sDirTmp))
			{
				System.Windows.Forms.MessageBox.Show("Le fichier est erroné");
				return(tRetourPanier.ErreurZipCorrompu);
			}

			if(!System.IO.File.Exists(sFileAno) || !System.IO.File.Exists(sManifesteAno))
			{
				System.Windows.Forms.MessageBox.Show("Le fichier est altéré et par conséquent inexploitable","e-POP");
				return (tRetourPanier.ErreurFichierErrone);
			}
			
			// The inner file must match its manifest before anything inside it is read.
			if(!OControlIntegrite.VerifieIntegrite(sFileAno, sManifesteAno))
			{
				System.Windows.Forms.MessageBox.Show("Le fichier est altéré et par conséquent inexploitable","e-POP");
				return (tRetourPanier.ErreurSignature);
			}
			
			// The inner file is itself a zip; unpacking it into the same folder yields the
			// ctlversion.sig read next.
			OGestionZip.UnZipToFolder(sFileAno, sDirTmp);

			// Only the first line is kept, in a static field, so the last entry added decides the
			// value.
			System.IO.StreamReader srVerGenrsa = new StreamReader(sDirTmp+sFileSignatureGenrsa);
			Interface_graphique.sVerGenrsa = srVerGenrsa.ReadLine();
			srVerGenrsa.Close();

			// An empty date means a new entry, stamped with the current time in the current
			// culture's format; a non-empty date comes from the caller.
			if(sDate == "")
				this.lePanier[nbFichiersPanier].sDate = System.DateTime.Now.ToString();
			else
				this.lePanier[nbFichiersPanier].sDate = sDate;

			this.lePanier[nbFichiersPanier].sFilePath = sFilePath;
			// The hash is taken on the original zip at sFilePath, which is the file ExportPanier
			// will hash again.
			this.lePanier[nbFichiersPanier].sSignature = OControlIntegrite.CalculHashFile(sFilePath);
			this.lePanier[nbFichiersPanier].sLibelle = sTraitement;
			this.lePanier[nbFichiersPanier].sType = sType;
			this.lePanier[nbFichiersPanier].sExtension = sExtensionFichier;
			this.lePanier[nbFichiersPanier].sValidation = sValidation;
			// The count goes up only after every field is set, so an early return leaves the
			// basket unchanged.
			nbFichiersPanier++;

			return (tRetourPanier.AjoutPanierOK);
		}

		public tRetourPanier AjoutFichierFichsup(string sFilePath, string sExtensionFichier,string sTraitement, string sType, string sDate, string sValidation)
		{
			// These three counters are filled through ref by ValidFic: lines read, lines accepted
			// and lines in error.
			int    iRap=0;
			int	   iTexteAccepte=0, iTexteErrone=0;
			string sFichierWks=null;
			string sDebut=null;
			string sFin="";

			if(!OGestionZip.CreateFolder(sDirWks)) return(tRetourPanier.ErreurRepertoireTemporaire);

            string sAnnee=Interface_graphique.getAnnee();
 			string sTrimestre=Interface_graphique.getTrimestre();
 			string sFiness=Interface_graphique.getFiness();

			// Period start in day-month-year form; a year of "2023" gives "01012023".
			sDebut="0101"+sAnnee;

			string sTrimestreNum="0";

			// The trimester label picks the period end and its number; "Trimestre 1 et 2" with
			// "2023" gives sFin "30062023" and number "2". An unmatched label leaves sFin as the
			// year alone and the number as "0".
			switch (sTrimestre)
			{
				case "Trimestre 1":
					sFin = "3103";
					sTrimestreNum="1";
					break;
				case "Trimestre 1 et 2":
					sFin = "3006";
					sTrimestreNum="2";
					break;
				case "Trimestre 1 2 et 3":
					sFin = "3009";
					sTrimestreNum="3";
					break;
				case "Trimestre 1 2 3 et 4":
					sFin = "3112";
					sTrimestreNum="4";
					break;			
			}
			sFin+= sAnnee;

            // Output name built as finess.year.number.extension, so year 2023, number 2 and
            // extension "ium" give "<finess>.2023.2.ium" in the wks folder.
            sFichierWks = sDirWks+sFiness+"."+sAnnee+"."+sTrimestreNum+"."+sExtensionFichier;

			try
			{
				// The validator is built from the format file named by sValidation in sys\fmt.
				ATIH.API.PP.UTILS.CCtrlFmtFic validFic= new ATIH.API.PP.UTILS.CCtrlFmtFic(sDirSys+"fmt\\"+sValidation);
				
				// ValidFic checks sFilePath against the period and the sys\ref folder, writes its
				// detail to fichsup.log.tmp, writes the accepted output to sFichierWks and returns
				// the counts through ref.
				validFic.ValidFic( sFilePath,sDebut,sFin,sDirSys+"ref\\",
									sDirLog+"fichsup.log.tmp",
									sFichierWks,ref iRap, ref iTexteAccepte,ref iTexteErrone);
				
				// The summary log is recreated on each call, the detail file is appended after the
				// header, and the result is opened for the user.
				System.IO.StreamWriter swLog = new System.IO.StreamWriter(sDirLog+"fichsup.log.txt", false, Encoding.Default);

				swLog.WriteLine("----------------------------------------------------------------");
				swLog.WriteLine("Validation fichier [" + sTraitement+ "]");
				swLog.WriteLine("DATE OPERATION : " + System.DateTime.Now.ToString());
				// The period is printed as dd/mm/year, taken from the first four characters of
				// sDebut and sFin.
				swLog.WriteLine("PERIODE EXERCICE : " + sTrimestre + " " + sAnnee + " (" + sDebut.Substring (0,2) +"/"+  sDebut.Substring (2,2) +"/" + sAnnee + " au " + sFin.Substring (0,2) +"/"+  sFin.Substring (2,2) +"/" + sAnnee + ")");
				swLog.WriteLine("NOM FICHIER : " + sFilePath);
				swLog.WriteLine("NB LIGNES LUES : " + iRap);
				swLog.WriteLine("NB LIGNES CORRECTES : " + iTexteAccepte);
				swLog.WriteLine("NB LIGNES ERRONEES : " + iTexteErrone);
				swLog.WriteLine("----------------------------------------------------------------");
			
				System.IO.StreamReader srLog = new System.IO.StreamReader(sDirLog+"fichsup.log.tmp", Encoding.Default);
				swLog.Write(srLog.ReadToEnd());
				swLog.Flush();
				srLog.Close();
				swLog.Close();

				Utils.OuvreDocument(sDirLog+"fichsup.log.txt");

				// A file is rejected only when no line was read or every line is in error; with
				// iRap=10 it is rejected at iTexteErrone=10 but accepted at 9. The log has already
				// been shown in either case.
				if(iRap==0 ||(iTexteErrone==iRap && iRap>0))
				{
					return(tRetourPanier.ErreurFichierErrone);
				}
			}
			catch(Exception e)
			{
				// Any exception from validation or from the log files is reported as
				// ErreurFichierAbsent.
				System.Windows.Forms.MessageBox.Show(e.Message);
				return(tRetourPanier.ErreurFichierAbsent);
			}
			
			string []files=new string[1];
			files[0]=sFichierWks;
			// The validated output is zipped alone, and the entry points to this zip, not to the
			// file the user chose.
			OGestionZip.ZipFolder(files, sFichierWks+".zip");
			// The hash covers the new zip, because that zip is the file later copied and checked
			// at export.
			string sSignature=OControlIntegrite.CalculHashFile(sFichierWks+".zip");


			if(sDate == "")
				this.lePanier[nbFichiersPanier].sDate = System.DateTime.Now.ToString();
			else
				this.lePanier[nbFichiersPanier].sDate = sDate;

			this.lePanier[nbFichiersPanier].sFilePath = sFichierWks+".zip";
			this.lePanier[nbFichiersPanier].sSignature = sSignature;
			this.lePanier[nbFichiersPanier].sLibelle = sTraitement;
			this.lePanier[nbFichiersPanier].sType = sType;
			this.lePanier[nbFichiersPanier].sExtension = sExtensionFichier;
			this.lePanier[nbFichiersPanier].sValidation = sValidation;
			nbFichiersPanier++;
			
			return (tRetourPanier.AjoutPanierOK);
		}

		/// <summary>
		/// Removing from an empty basket does nothing and still returns RetirePanierOK.
		/// </summary>
		public tRetourPanier RetireFichierPanier(int iNumeroFichier)
		{
			if(nbFichiersPanier>0)
			{
				if(nbFichiersPanier>1)
				{
					// Entries after iNumeroFichier move down one slot; with three entries,
					// removing index 0 copies [1] to [0] and [2] to [1].
					for(int i=iNumeroFichier;i<nbFichiersPanier-1;i++)
					{
						this.lePanier[i].sDate = this.lePanier[i+1].sDate;
						this.lePanier[i].sFilePath = this.lePanier[i+1].sFilePath;
						this.lePanier[i].sSignature = this.lePanier[i+1].sSignature;
						this.lePanier[i].sLibelle = this.lePanier[i+1].sLibelle;
						this.lePanier[i].sType = this.lePanier[i+1].sType;
						this.lePanier[i].sExtension = this.lePanier[i+1].sExtension;
						this.lePanier[i].sValidation = this.lePanier[i+1].sValidation;
					}
				}
				// The freed last slot is cleared before the count drops, so stale values do not
				// linger there.
				this.lePanier[nbFichiersPanier-1].sDate = "";
				this.lePanier[nbFichiersPanier-1].sFilePath = "";
				this.lePanier[nbFichiersPanier-1].sSignature = "";
				this.lePanier[nbFichiersPanier-1].sLibelle = "";
				this.lePanier[nbFichiersPanier-1].sType = "";
				this.lePanier[nbFichiersPanier-1].sExtension = "";
				this.lePanier[nbFichiersPanier-1].sValidation = "";
				nbFichiersPanier--;
			}

			return (tRetourPanier.RetirePanierOK);
		}

		public tRetourPanier VidePanier()
		{
			// Only the count is reset; the array contents remain until they are overwritten.
			nbFichiersPanier = 0;

			return (tRetourPanier.VidePanierOK);
		}

        public tRetourPanier bEnregistrePanier(string sFilePathPanier,string sFileOut)
		{
			// An empty basket is refused before any folder is touched.
			if(nbFichiersPanier==0) return(tRetourPanier.PanierVide);

			// Both scratch folders are wiped and recreated, so the zips contain only this call's
			// files.
			if(!OGestionZip.DeleteFolder(sDirTmp)) return(tRetourPanier.ErreurRepertoireTemporaire);
			if(!OGestionZip.DeleteFolder(sDirTmp2)) return(tRetourPanier.ErreurRepertoireTemporaire);

			if(!OGestionZip.CreateFolder(sDirTmp)) return(tRetourPanier.ErreurRepertoireTemporaire);
			if(!OGestionZip.CreateFolder(sDirTmp2)) return(tRetourPanier.ErreurRepertoireTemporaire);

			// The declared ISO-8859-1 encoding matches the one-byte-per-character buffer built
			// below.
			string xmlSource="<?xml version="+'"'+"1.0"+'"'+" encoding="+'"'+"ISO-8859-1"+'"'+" ?>\n<popmco version="+'"'+"1.9"+'"'+">\n";
			string xmlFin="</popmco>\n";
			string sContenu="";

			int i=0;
			string sFilePath = null;

			sContenu = xmlSource;

			// One slot for each entry plus one for panier.xml, which is appended last.
			string []ZIP_PanierENC=new string[nbFichiersPanier+1];
			try
			{
				i=0;
				while(i<this.nbFichiersPanier)
				{
					// Keeps the text after the last slash or backslash; if there is none,
					// LastIndexOfAny returns -1 and the whole path is kept.
					sFilePath=lePanier[i].sFilePath.Substring(lePanier[i].sFilePath.LastIndexOfAny(new char[] {'\\', '/'})+1);
					File.Copy(lePanier[i].sFilePath,sDirTmp+sFilePath,true);
					// The label and the file name are escaped; type, validation, extension and
					// signature are written as they are.
					sContenu+="<fichier>\n\t<libelle>"+ System.Security.SecurityElement.Escape(lePanier[i].sLibelle)+ "</libelle>\n\t" +
						"<nomfichier>"+System.Security.SecurityElement.Escape(sFilePath)+ "</nomfichier>\n\t" + 
						"<date>"+lePanier[i].sDate.ToString()+"</date>\n\t"+
						"<type>"+lePanier[i].sType + "</type>\n\t"+
						"<validation>"+lePanier[i].sValidation + "</validation>\n\t"+
						"<extension>" + lePanier[i].sExtension + "</extension>\n\t"+
						"<signature>"+lePanier[i].sSignature.ToString()+"</signature>\n" +
						"</fichier>\n";
					ZIP_PanierENC[i]=sDirTmp+sFilePath;
					i++;
				}
			}
			catch (Exception)
			{
				// i still indexes the entry whose copy failed, so the message names that file.
				System.Windows.Forms.MessageBox.Show("Le fichier " + lePanier[i].sFilePath + " est introuvable. L'enregistrement du panier a échoué.");
				return(tRetourPanier.ErreurFichierAbsent);
			}

			sContenu+=xmlFin;
			//Les caractères hors ISO-8859-1 sont écrits en références de caractères
			sContenu = System.Text.RegularExpressions.Regex.Replace(sContenu, @"[\uD800-\uDBFF][\uDC00-\uDFFF]|[^\u0000-\u00FF]", m => "&#" + char.ConvertToUtf32(m.Value, 0) + ";");

			// Each character is converted to one byte, which matches Latin-1 for values up to 255;
			// the regex above keeps Convert.ToByte from receiving anything larger.
			byte[] bXmlBuf=new byte[sContenu.Length];
			int j=0;
			foreach( char c in sContenu.ToCharArray() )
				bXmlBuf[j++]=System.Convert.ToByte(c);

			//On efface le fichier
			FileStream swoutput = new FileStream(sDirTmp+sFilePanier,FileMode.Create);
			swoutput.Close();

			//On l'ouvre à nouveau 
			swoutput = File.OpenWrite(sDirTmp+sFilePanier);
			swoutput.Write(bXmlBuf,0,sContenu.Length);
			swoutput.Close();
			ZIP_PanierENC[i++]=sDirTmp+sFilePanier;

			// The inner zip holds the copies and the XML, and the manifest hashes that zip. The
			// outer zip pairs them at sFilePathPanier+sFileOut, which are concatenated, so the
			// folder must end with a separator.
			OGestionZip.ZipFolder(ZIP_PanierENC, sDirTmp2 + sFileExport);
			OControlIntegrite.GenereManifeste(sDirTmp2+sFileExport, sDirTmp2+sFileManifeste);
			string []files=new string[2];
			files[0]=sDirTmp2+sFileExport;
			files[1]=sDirTmp2+sFileManifeste;
			OGestionZip.ZipFolder(files, sFilePathPanier+sFileOut);

			//On supprime les fichiers temporaires
			File.Delete(sDirTmp2+sFileExport);
			File.Delete(sDirTmp2+sFileManifeste);

			return (tRetourPanier.EnregistrePanierOK);
		}

		public tRetourPanier bOuvrePanier(string sFilePath)
		{
			// Counters filled by ValidFic when an entry with a validation format is checked again.
			int r=0,v=0,c=0;

			string[] filePath;
			string sFilePathPanier="";
			string sFilePathManifeste="";
			// The basket is emptied first, so any failure below leaves it empty.
			VidePanier();

			if(!OGestionZip.DeleteFolder(sDirTmp)) return(tRetourPanier.ErreurRepertoireTemporaire);
			if(!OGestionZip.DeleteFolder(sDirExport)) return(tRetourPanier.ErreurRepertoireExport);

			if(!OGestionZip.CreateFolder(sDirTmp)) return(tRetourPanier.ErreurRepertoireTemporaire);
			if(!OGestionZip.CreateFolder(sDirExport)) return(tRetourPanier.ErreurRepertoireExport);

			if(!System.IO.File.Exists(sFilePath)) 
			{
				System.Windows.Forms.MessageBox.Show("Le fichier " + sFilePath + " est absent");
				return (tRetourPanier.ErreurFichierErrone);
			}

			// The outer zip must contain one manifest file and one zip file.
			OGestionZip.UnZipToFolder(sFilePath, sDirTmp);

			try
			{
				// Only the first match of each extension is used; when none exist, filePath[0]
				// throws and the catch below reports an invalid basket.
				filePath = Directory.GetFiles(sDirTmp, "*." + sExtensionManifeste);

				sFilePathManifeste = filePath[0];
				filePath = Directory.GetFiles(sDirTmp, "*." + sExtensionExport); 	
				sFilePathPanier = filePath[0];
			}
			catch(Exception)
			{
				System.Windows.Forms.MessageBox.Show("Le fichier " + sFilePath + " n'est pas un fichier de panier valide");
				return (tRetourPanier.ErreurFichierErrone);
			}

			// The inner zip is checked against the manifest before any of its contents are used.
			if(!OControlIntegrite.VerifieIntegrite(sFilePathPanier, sFilePathManifeste)) 
			{
				System.Windows.Forms.MessageBox.Show("Le fichier " + sFilePath + " est corrompu");
				return (tRetourPanier.ErreurSignature);
			}

			OGestionZip.UnZipToFolder(sDirTmp+sFileExport, sDirExport);

			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(sDirExport+sFilePanier);
			// With no resolver set, the reader does not fetch external resources named in the XML.
			reader.XmlResolver = null;
			string sNomFichier="";
			string sExtFichier="";
			string sSignature="";
			string sLibelle="";
			string sType="";
			string sValidation="";
			// These values carry over from one fichier element to the next; an entry is committed
			// when its signature element is read, so signature must come last, as
			// bEnregistrePanier writes it.
			string sDate="";

			try
			{
				//Lecture du fichier XML
				while (reader.Read())
				{
					//Si c'est un élément libelle
					if (reader.Name == "libelle" && reader.NodeType == System.Xml.XmlNodeType.Element)
					{
						//On lit le suivant qui contient le nom du libellé
						reader.Read(); sLibelle =reader.Value;
					}
					//Si c'est un élément nomfichier
					if (reader.Name == "nomfichier" && reader.NodeType == System.Xml.XmlNodeType.Element)
					{
						//On lit le suivant qui contient le nom du fichier
						reader.Read(); sNomFichier =reader.Value;
					}
					//Si c'est un élément type
					if (reader.Name == "type" && reader.NodeType == System.Xml.XmlNodeType.Element)
					{
						//On lit le suivant qui contient le type de fichier
						reader.Read(); sType =reader.Value;
					}
					//Si c'est un élément validation
					if (reader.Name == "validation" && reader.NodeType == System.Xml.XmlNodeType.Element)
					{
						//On lit le suivant qui contient le validation
						reader.Read(); sValidation =reader.Value;
					}
					//Si c'est un élément date
					if (reader.Name == "date" && reader.NodeType == System.Xml.XmlNodeType.Element)
					{
						//On lit le suivant qui contient la date
						reader.Read(); sDate =reader.Value;
					}
					//Si c'est un élément extension
					if (reader.Name == "extension" && reader.NodeType == System.Xml.XmlNodeType.Element)
					{
						//On lit le suivant qui contient l'extension'
						reader.Read(); sExtFichier =reader.Value;
					}
					//Si c'est un élément signature
					if (reader.Name == "signature" && reader.NodeType == System.Xml.XmlNodeType.Element)
					{
						//On lit le suivant qui contient la signature
						reader.Read(); sSignature =reader.Value;

						// Rejects names that resolve outside their folders; a name such as "..\x"
						// leaves sDirExport and fails the check.
						if(!bDansRepertoire(sDirExport, sDirExport + sNomFichier) || !bDansRepertoire(sDirTmp, sDirTmp + "\\" + sNomFichier)
							|| (sValidation != "" && !bDansRepertoire(sDirSys + "fmt\\", sDirSys + "fmt\\" + sValidation)))
						{
							VidePanier();
							System.Windows.Forms.MessageBox.Show("L'importation a echoué, le fichier de panier est erroné");
							reader.Close();
							return (tRetourPanier.ErreurFichierErrone);
						}
						
                        // Entries with a validation format are checked again: the outer zip, the
                        // inner export.zip and the entry's zip are all unpacked into tmp.
                        if (sValidation != "")
						{
							OGestionZip.UnZipToFolder(sFilePath, sDirTmp);
							OGestionZip.UnZipToFolder(sDirTmp+"\\"+sFileExport, sDirTmp);
						
							string sAnnee       = Interface_graphique.getAnnee();
							string sTrimestre   = Interface_graphique.getTrimestre();

							// The period is derived from the trimester label in the same way as in
							// AjoutFichierFichsup.
							string sDebut       ="0101"+sAnnee;
							string sFin         ="";
						
							switch (sTrimestre)
							{
								case "Trimestre 1":
									sFin = "3103";
									break;
								case "Trimestre 1 et 2":
									sFin = "3006";
									break;
								case "Trimestre 1 2 et 3":
									sFin = "3009";
									break;
								case "Trimestre 1 2 3 et 4":
									sFin = "3112";
									break;			
							}
							sFin+= sAnnee;

							try
							{
								OGestionZip.UnZipToFolder(sDirTmp+"\\"+sNomFichier, sDirTmp);
                                ATIH.API.PP.UTILS.CCtrlFmtFic objCtrlFmtFic = new ATIH.API.PP.UTILS.CCtrlFmtFic(sDirSys+"fmt\\"+sValidation);
								// The file checked is the entry name with its last four characters
								// (".zip") removed; the output goes to autoimport.txt.
								objCtrlFmtFic.ValidFic(sDirTmp+"\\"+sNomFichier.Substring(0,sNomFichier.Length-4), sDebut, sFin, sDirSys+"ref\\", sDirLog+"fichsup.log.tmp", sDirTmp+"autoimport.txt", ref r, ref v, ref c);

								// Stricter than adding a file: a single erroneous line (c!=0) or
								// no line read rejects the whole basket.
								if(r==0 || c!=0)
								{
									VidePanier();
									System.Windows.Forms.MessageBox.Show("L'importation a echoué, le fichier " + sNomFichier + " est erroné");
									reader.Close();
									return (tRetourPanier.ErreurFichierErrone);
								}
							}
							catch(Exception e)
							{
								VidePanier();
								System.Windows.Forms.MessageBox.Show(e.Message);
								reader.Close();
								return(tRetourPanier.ErreurFichierAbsent);
							}
						}
						
						// The path points into the export folder, and the signature is taken from
						// the XML rather than recomputed.
						this.lePanier[nbFichiersPanier].sDate = sDate;
						this.lePanier[nbFichiersPanier].sFilePath = sDirExport + sNomFichier;
						this.lePanier[nbFichiersPanier].sSignature = sSignature;
						this.lePanier[nbFichiersPanier].sLibelle = sLibelle;
						this.lePanier[nbFichiersPanier].sType = sType;
						this.lePanier[nbFichiersPanier].sExtension = sExtFichier;
						this.lePanier[nbFichiersPanier].sValidation = sValidation;
						nbFichiersPanier++;
					}
				}
			}
			catch(Exception )
			{
				// Any reader or parsing exception empties the basket and reports
				// ErreurFichierErrone.
				VidePanier();
				System.Windows.Forms.MessageBox.Show("L'importation a echoué, le fichier de panier est erroné");
				reader.Close();
				return (tRetourPanier.ErreurFichierErrone);
			}
			reader.Close();
			return (tRetourPanier.OuvrePanierOK);
		}

		public tRetourPanier ExportPanier(string sFolder , string sVerPop)
		{
			string sFileOut;
			bool bSansErreur=true;

			var ficInfo = new FileInfo(Application.ExecutablePath);
			// Per-entry working folder next to the executable, created and deleted around each
			// ChangFmtZip call.
			string sTmpPath=ficInfo.DirectoryName+@"\temporaire";
			if(!OGestionZip.DeleteFolder(sDirTmp)) return(tRetourPanier.ErreurRepertoireTemporaire);
			if(!OGestionZip.CreateFolder(sDirTmp)) return(tRetourPanier.ErreurRepertoireTemporaire);

			int i;
			FileInfo fic;

			// The HTML report is overwritten on each export.
			System.IO.StreamWriter swLog = new StreamWriter(sDirLog+sFileLog, false, Encoding.Default);

			swLog.WriteLine("------------------------------------------<br>");
			swLog.WriteLine("      **** Exportation du panier ****<br>");
			
			swLog.WriteLine(Application.ProductName+" "+Interface_graphique.sTypePop.Trim()+"<br>");

            // The first pass only checks files: each missing or changed file is listed, and the
            // error header is written once, on the first failure.
            for(i = 0;i < nbFichiersPanier; i++) 
            {
				fic = new FileInfo(lePanier[i].sFilePath);
				if(!fic.Exists)
				{
					if(bSansErreur)
                    {
						swLog.WriteLine("DATE OPERATION : "+System.DateTime.Now.ToString()+"<br>");
						swLog.WriteLine("ATTENTION ERREURS BLOQUANTES DETECTEES<br>");
						swLog.WriteLine("------------------------------------------<br>");
						swLog.WriteLine("Liste des fichiers en erreurs :<br>");
					}
					bSansErreur=false;
					swLog.WriteLine("["+lePanier[i].sLibelle +"]<br>");
					swLog.WriteLine("Le fichier "+sFolder+"pop."+fic.Name+" est introuvable.<br>");
				}
                else if(lePanier[i].sSignature!=OControlIntegrite.CalculHashFile(lePanier[i].sFilePath))
				{
					if(bSansErreur)
                    {
						swLog.WriteLine("DATE OPERATION : "+System.DateTime.Now.ToString()+"<br>");
						swLog.WriteLine("ATTENTION ERREURS BLOQUANTES DETECTEES<br>");
						swLog.WriteLine("------------------------------------------<br>");
						swLog.WriteLine("Liste des fichiers en erreurs :<br>");
					}
					bSansErreur=false;
					swLog.WriteLine("["+lePanier[i].sLibelle +"]<br>");
					swLog.WriteLine("Le fichier "+sFolder+"pop."+fic.Name+" a été modifié depuis sa mise dans le panier.<br>");
				}
			}
			// Files are repackaged only if every entry passed the first pass.
			if(bSansErreur)
			{
				swLog.WriteLine("DATE OPERATION : "+System.DateTime.Now.ToString()+"<br>");
				swLog.WriteLine("NB FICHIERS EXPORTES : "+nbFichiersPanier+"<br>");
				swLog.WriteLine("------------------------------------------<br>");

				for(i = 0;i < nbFichiersPanier; i++) 
                {
				    fic = new FileInfo(lePanier[i].sFilePath);
					OGestionZip.CreateFolder(sTmpPath);
					// The first nonconforming entry ends the export; files already copied to
					// sFolder stay there.
					if(!ChangFmtZip(sVerPop, lePanier[i], sTmpPath,out sFileOut)) 
                    {
                        swLog.WriteLine("<br>Le fichier "+lePanier[i].sFilePath+" est non conforme. Il est donc impossible de l'exporter.<br>");
                        swLog.Close();
                        return(tRetourPanier.ErreurFormatFichier);
                    }
                    // The copy takes the entry's name plus ".pop.zip", so "x.zip" becomes
                    // "x.zip.pop.zip".
                    File.Copy(sFileOut, sFolder+fic.Name+".pop.zip",true);
                    OGestionZip.DeleteFolder(sTmpPath);

                    swLog.WriteLine("[" + lePanier[i].sLibelle + "]<br>");
                    swLog.WriteLine("    ===> "+sFolder+fic.Name+".pop.zip<br>");
				}
			}
			swLog.Close();

			if(bSansErreur) //pas d'erreur => MAJ fichier journal
			{
				string sFilePanier2save;
                // Backup name made of a two-digit day and month, a four-digit year and two-digit
                // hour, minute and second, followed by ".zip".
                sFilePanier2save = (DateTime.Now.Day.ToString()).PadLeft(2, '0') + (DateTime.Now.Month.ToString()).PadLeft(2, '0')
                                             + (DateTime.Now.Year.ToString()).PadLeft(4, '0') + (DateTime.Now.Hour.ToString()).PadLeft(2, '0')
                                             + (DateTime.Now.Minute.ToString()).PadLeft(2, '0') + ((DateTime.Now.Second.ToString()).PadLeft(2, '0')) + ".zip";
				// The exported basket is saved into the sauvegarde folder under the timestamped
				// name.
				bEnregistrePanier(sDirSauvegarde, sFilePanier2save);
			
                // The journal must already exist, or the StreamReader constructor throws.
                StreamReader srJournal = new StreamReader(sDirLog+sFileJournal);
                string sXml = srJournal.ReadToEnd();
				srJournal.Close();
                // Removes the first 12 characters, the length of the "<journalpop>" tag written
                // below, so the new entry comes first under a single root.
                sXml = sXml.Substring(12, sXml.Length - 12);

                string sXmlExport;
				sXmlExport = string.Concat("<journalpop>\n<journal>\n<Date>", DateTime.Now.ToString(), "</Date>\n")
                                   + "<Tache>Export e-POP</Tache>\n"
                                   + "<Nb_fichiers>" + nbFichiersPanier.ToString() + "</Nb_fichiers>\n"
                                   + "<Types_fichiers>";
                
                for (i = 0;i < nbFichiersPanier; i++)
				    sXmlExport = string.Concat(sXmlExport, lePanier[i].sExtension, " ");
				sXmlExport += "</Types_fichiers>\n";
				sXmlExport = string.Concat(sXmlExport,"<Fichier>",sDirSauvegarde, sFilePanier2save, "</Fichier>\n</journal>");

				StreamWriter swJournalExport = new StreamWriter(sDirLog+sFileJournal);
				swJournalExport.Write(sXmlExport);// nouvelle session d'exportation 
                swJournalExport.Write(sXml);      // copie de l'ancien contenu à la suite
                swJournalExport.Close();

				return (tRetourPanier.ExportEpmsiOK);
			}
			return (tRetourPanier.ExportEpmsiKO);
		}

        /// <summary>
        /// monPanier is a struct passed by value, so changing its sFilePath here does not touch the
        /// basket array.
        /// </summary>
        public bool ChangFmtZip(string sVerPop, tPanier monPanier, string sPath, out string sResFile)
        {
            sResFile = "";
            // For an untyped entry the zip is unpacked into sPath, and its sFichierAno file
            // becomes the file to repackage.
            if (monPanier.sType == "")
            {
                OGestionZip.UnZipToFolder(monPanier.sFilePath, sPath);
                monPanier.sFilePath = sPath + @"\" + Interface_graphique.sFichierAno;
            }
            
            var fFicPanier = new FileInfo(monPanier.sFilePath);

            FileInfo fFicMan, fFicNew;
            ArrayList al;
            string[] otherfiles;
            string[] select_files;
            string[] files;
            string[] filePath;

            string sTmpPath= sPath+@"\"+"temporaire";

            if (fFicPanier.Exists)
            {
                // The scratch folder is created whether or not the delete succeeded, then filled
                // by unpacking the entry.
                if (OGestionZip.DeleteFolder(sTmpPath))
                    OGestionZip.CreateFolder(sTmpPath);
                else
                    OGestionZip.CreateFolder(sTmpPath);

                if (!OGestionZip.UnZipToFolder(monPanier.sFilePath, sTmpPath))
                    return false;
            }

            // Appends the version line, once for untyped entries and twice for typed ones.
            StreamWriter swTmp = new StreamWriter(sTmpPath + @"\ctlversion.sig", true, Encoding.Default);
            swTmp.WriteLine(sVerPop);
            if (monPanier.sType != "") swTmp.WriteLine(sVerPop);
            swTmp.Close();

            // Optional patterns: when they match no file, or several, they are skipped instead of
            // failing.
            select_files = new string[6] { "*.ium", "*.med", "*.dmip", "*.enq", "*.fact", "*.ctl" };

            // The extension decides which patterns must be packed; an unknown extension makes the
            // method return false.
            switch ( monPanier.sExtension )
            {
                case "ano-rsa-udm":
                files=new string[7] {"*.sig", "*.ano", "*.rsa",
                                            "*.ium", "*.med", "*.dmip", "*.enq"};
                break;
                case "ano-rapss":
                files=new string[4] {"*.sig", "*.ano", "*.rapss", "*.ctl"};
                break;
                case "ano-rsa-fact-rsfa":
                files=new string[5] {"*.sig", "*.ano", "*.rsa",
                                                "*.rsfa", "*.fact"};
                break;
                case "ano-rha-sha":
                files=new string[5] {"*.sig", "*.ano", "*.rha",
                                            "*.sha", "*.ctl"};
                break;
                case "cnx-ngap":
                files=new string[2] {"*.sig", "*.cnx-ngap"};
                break;
                case "urg-ngap":
                files=new string[2] {"*.sig", "*.urg-ngap"};
                break;
                case "mon":
                files=new string[2] {"*.sig", "*.mon"};
                break;
                case "atu":
                files=new string[2] {"*.sig", "*.atu"};
                break;
                case "ftn":
                files=new string[2] {"*.sig", "*.ftn"};
                break;
                case "ivg":
                files=new string[2] {"*.sig", "*.ivg"};
                break;
                case "dmi":
                files=new string[2] {"*.sig", "*.dmi"};
                break;
                case "ffm":
                files=new string[2] {"*.sig", "*.ffm"};
                break;
                case "pro":
                files=new string[2] {"*.sig", "*.pro"};
                break;
                case "dial-before":
                files=new string[2] {"*.sig", "*.dial-before"};
                break;
                case "dial-after":
                files=new string[2] {"*.sig", "*.dial-after"};
                break;
                case "ccam-mnt-cnx":
                files=new string[2] {"*.sig", "*.ccam-mnt-cnx"};
                break;
                case "ccam-mnt-urg":
                files=new string[2] {"*.sig", "*.ccam-mnt-urg"};
                break;
                case "cnx-ccam":
                files=new string[2] {"*.sig", "*.cnx-ccam"};
                break;
                case "urg-ccam":
                files=new string[2] {"*.sig", "*.urg-ccam"};
                break;
                default:
                return false;
            }

            int filecount=0;
            string[] filesinput=new string[files.Length];

        	// A pattern counts only when it matches exactly one file; a required pattern matching
        	// zero files, or several, aborts the method.
        	for(int i=0; i<files.Length; i++)
            {
                filePath=Directory.GetFiles(sTmpPath, files[i]);
                if ( filePath.Length == 1 )
                { 
                    filesinput[filecount] = filePath[0];
                    filecount += 1;
                } 
                else if (is_element(files[i], select_files) == false)
                {
                    System.Windows.Forms.MessageBox.Show("Fichier corrompu, il ne peut être enregistré dans le panier!", "Avertissement",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            al = new ArrayList();
            // Everything after the first file (the *.sig match) is sorted, so the manifest lists
            // the signature first and then the rest in sorted order.
            for (int p = 1; p < filecount; p++)
                al.Add(filesinput[p]);
            
            al.Sort();
            for (int p = 0; p < al.Count; p++)
                filesinput[p + 1] = al[p].ToString();

            // One hash per line, written in the same order as the files.
            System.IO.StreamWriter sw = new StreamWriter(sTmpPath+"\\manifeste.mnf",true, Encoding.Default);
            for (int p = 0; p < filecount; p++)
                sw.WriteLine(OControlIntegrite.CalculHashFile(filesinput[p]));
            sw.Close();

            otherfiles = new string[filesinput.Length + 1];
            for (int p = 0; p < filesinput.Length; p++)
                otherfiles[p] = filesinput[p];
            // The manifest is always placed in the last slot of the list passed to the zip.
            otherfiles[otherfiles.Length - 1] = sTmpPath + "\\manifeste.mnf";

            // The new zip takes the source file's name, is built in the scratch folder and then
            // replaces any file of that name in sPath.
            fFicNew = new FileInfo(sTmpPath + "\\" + fFicPanier.Name);
            if (!OGestionZip.ZipFolder(otherfiles, fFicNew.FullName))
                return false;

            fFicMan = new FileInfo(sPath + @"\" + fFicPanier.Name);
            if (fFicMan.Exists)
                fFicMan.Delete();
            File.Copy(fFicNew.FullName, fFicMan.FullName);
            sResFile = fFicMan.FullName;

            // Suppression du répertoire temporaire
            OGestionZip.DeleteFolder(sTmpPath);
            return true;
        }

        /// <summary>
        /// Compares full paths; the base gets a trailing separator so a folder "...\export" does
        /// not accept "...\exportX". The prefix match ignores case.
        /// </summary>
        private static bool bDansRepertoire(string sBase, string sChemin)
        {
            string sBaseComplet = Path.GetFullPath(sBase);
            if (!sBaseComplet.EndsWith(Path.DirectorySeparatorChar.ToString())) sBaseComplet += Path.DirectorySeparatorChar;
            return Path.GetFullPath(sChemin).StartsWith(sBaseComplet, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Exact, case-sensitive match of sChaine against each element; an empty array gives false.
        /// </summary>
        public bool is_element(string sChaine , string [] sTableau )
        {
        	int i;
        	for ( i = 0; i < sTableau.Length; i++)
        		if ( sChaine == sTableau[i] ) return true;

        	return false;
        }
		
	}
	
}
