using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using POP_MCO;
using Xunit;

namespace Tests
{
	/// <summary>Add, remove, empty, save and open a basket through the main window.</summary>
	public class PanierTests
	{
		const string Rsa = "RSA anonymisés", Mon = "Médicaments onéreux";

		[Fact]
		public void UneArchiveRsaAjouteeParLeMenuEstAfficheeDansLePanier()
		{
			string archive = Donnees.ArchiveRsa(Donnees.NouveauDossier());
			Programme.Execute(() =>
			{
				using (Dialogues d = new Dialogues(Dialogues.Fichier(archive)))
				{
					Interface_graphique f = Programme.DemarreAvecFiness();
					Programme.Menu(f, Rsa);
					Assert.Empty(d.Messages);
					Assert.Equal(1, Programme.LignesAffichees(f));
					Panier.tPanier fichier = Interface_graphique.getLePanier().getPanier()[0];
					Assert.Equal(archive, fichier.sFilePath);
					Assert.Equal("ano-rsa-udm", fichier.sExtension);
					// Read from ctlversion.sig inside ano.zip, without the trailing newline.
					Assert.Equal("GENRSA 11.1.0.0", Interface_graphique.getVerGenrsa());
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void UnFichierComplementaireNeGardeQueSesLignesCorrectesEtSonRapportEstOuvert()
		{
			// Four lines for year 2026, period 1: 15022026 is in the period, 15082026 falls
			// outside it, 3102202X is no date, and "trop court" has 10 characters instead of 54.
			// Only the first is kept.
			string fichier = Donnees.FichierMon(Donnees.NouveauDossier(),
				Donnees.LigneMon("15022026"), Donnees.LigneMon("15082026"), Donnees.LigneMon("3102202X"), "trop court");
			Programme.Execute(() =>
			{
				using (Dialogues d = new Dialogues(Dialogues.Fichier(fichier)))
				{
					Interface_graphique f = Programme.DemarreAvecFiness();
					Programme.Menu(f, Mon);
					Assert.Empty(d.Messages);
					Assert.Equal(1, Programme.LignesAffichees(f));
					// Kept lines are written to wks as Finess.year.period.mon and zipped beside
					// it; the basket holds the zip.
					Assert.Equal(Programme.Dossier + "\\wks\\123456789.2026.1.mon.zip", Interface_graphique.getLePanier().getPanier()[0].sFilePath);
					// Exactly the kept line, in ASCII, with the platform line end.
					Assert.Equal(System.Text.Encoding.ASCII.GetBytes(Donnees.LigneMon("15022026") + Environment.NewLine),
						File.ReadAllBytes(Programme.Fichier("wks", "123456789.2026.1.mon")));
					string rapport = File.ReadAllText(Programme.Fichier("log", "fichsup.log.txt"));
					Assert.Contains("NB LIGNES LUES : 4", rapport);
					Assert.Contains("NB LIGNES CORRECTES : 1", rapport);
					Assert.Contains("NB LIGNES ERRONEES : 3", rapport);
					Assert.Contains("Ligne 2 : Date de debut du sejour hors période [15082026]", rapport);
					Assert.Contains("Ligne 3 : Date de debut du sejour date invalide [3102202X]", rapport);
					Assert.Contains("Ligne 4 : longueur 10 au lieu de 54", rapport);
					Assert.Equal(new[] { Programme.Fichier("log", "fichsup.log.txt") }, Programme.Ouverts(1));
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void LesAjoutsRefusesNeChangentPasLePanier()
		{
			string dossier = Donnees.NouveauDossier();
			string archive = Donnees.ArchiveRsa(dossier);
			string fausse = Donnees.ArchiveRsa(Donnees.NouveauDossier(), manifesteFaux: true);
			string sansLigneCorrecte = Donnees.FichierMon(dossier, Donnees.LigneMon("15082026"));
			Programme.Execute(() =>
			{
				// Ok, Ok answer the two Finess errors; the file pick then offers epop.cfg from the
				// install folder, which is refused.
				using (Dialogues d = new Dialogues(Dialogues.Ok, Dialogues.Ok, Dialogues.Fichier(Programme.Fichier("epop.cfg"))))
				{
					Interface_graphique f = Programme.Demarre();
					// Eight characters are refused; 2A34567X9 is refused too, while 2a3456789 is
					// accepted.
					Programme.Champ<TextBox>(f, "textBoxFiness").Text = "12345678";
					Programme.Menu(f, Rsa);
					Assert.Equal("Numéro Finess incorrect", d.Tous);
					Programme.Champ<TextBox>(f, "textBoxFiness").Text = "2A34567X9";
					Programme.Menu(f, Rsa);
					Assert.Equal("Numéro Finess incorrect | Numéro Finess incorrect", d.Tous);
					Programme.Champ<TextBox>(f, "textBoxFiness").Text = "2a3456789";
					Programme.Champ<ComboBox>(f, "comboBox1").SelectedIndex = 0;
					// Focus goes into and out of the Finess field; afterwards getFiness gives it
					// upper-cased.
					Programme.Champ<Control>(f, "textBoxFiness").Focus();
					Programme.Champ<Control>(f, "comboBox2").Focus();
					Assert.Equal("2A3456789", Interface_graphique.getFiness());
					Programme.Menu(f, Rsa);
					// Ajoute returns the basket's code: a wrong manifest, a file without a correct
					// line, a text file given as an RSA archive, then the same archive twice. Only
					// the one accepted add remains.
					Assert.Equal(Panier.tRetourPanier.ErreurSignature, Programme.Ajoute(f, Rsa, fausse));
					Assert.Equal(Panier.tRetourPanier.ErreurFichierErrone, Programme.Ajoute(f, Mon, sansLigneCorrecte));
					Assert.Equal(Panier.tRetourPanier.ErreurZipCorrompu, Programme.Ajoute(f, Rsa, sansLigneCorrecte));
					Assert.Equal(Panier.tRetourPanier.AjoutPanierOK, Programme.Ajoute(f, Rsa, archive));
					Assert.Equal(Panier.tRetourPanier.ErreurDoublon, Programme.Ajoute(f, Rsa, archive));
					Assert.Equal(new[] { "Numéro Finess incorrect", "Numéro Finess incorrect", "Vous ne pouvez pas ajouter ce fichier depuis ce répertoire",
						"Le fichier est altéré et par conséquent inexploitable", "Le fichier est erroné",
						"Un fichier [" + Rsa + "] se trouve déjà dans le panier. L'ajout de " + archive + " est impossible" }, d.Messages);
					Assert.Equal(1, Interface_graphique.getLePanier().getNbFichiersPanier());
					Assert.Equal(1, Programme.LignesAffichees(f));
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void EnleverEtViderDemandentConfirmation()
		{
			string dossier = Donnees.NouveauDossier();
			Programme.Execute(() =>
			{
				// For each button the first answer is Annule, which changes nothing, and the
				// second is Ok.
				using (Dialogues d = new Dialogues(Dialogues.Annule, Dialogues.Ok, Dialogues.Annule, Dialogues.Ok))
				{
					Interface_graphique f = Programme.DemarreAvecDeuxFichiers(dossier);
					Assert.Equal(2, Programme.LignesAffichees(f));
					// Row 1 is the supplementary file; removing it leaves the RSA archive at index
					// 0.
					Programme.Champ<DataGrid>(f, "dataGrid1").CurrentRowIndex = 1;
					Programme.Clique(f, "buttonEnleveFichier");
					Assert.Equal(2, Interface_graphique.getLePanier().getNbFichiersPanier());
					Programme.Clique(f, "buttonEnleveFichier");
					Assert.Equal(1, Programme.LignesAffichees(f));
					Assert.Equal(Rsa, Interface_graphique.getLePanier().getPanier()[0].sLibelle);
					Programme.Clique(f, "buttonVidePanier");
					Assert.Equal(1, Interface_graphique.getLePanier().getNbFichiersPanier());
					Programme.Clique(f, "buttonVidePanier");
					Assert.Equal(0, Interface_graphique.getLePanier().getNbFichiersPanier());
					Assert.Equal(0, Programme.LignesAffichees(f));
					Assert.Equal(new[] { "Vous allez enlever un fichier. Etes vous sûr de vouloir continuer ?",
						"Vous allez enlever un fichier. Etes vous sûr de vouloir continuer ?",
						"Vous allez effacer le panier. Etes vous sûr de vouloir continuer ?",
						"Vous allez effacer le panier. Etes vous sûr de vouloir continuer ?" }, d.Messages);
					// An RSA archive added where a supplementary file stood before the basket was emptied: the basket saves and reopens.
					Panier p = Interface_graphique.getLePanier();
					Programme.Ajoute(f, Mon, Donnees.FichierMon(dossier, Donnees.LigneMon("15022026")));
					p.VidePanier();
					Programme.Ajoute(f, Rsa, Path.Combine(dossier, "123456789.2026.1.rsa.zip"));
					p.bEnregistrePanier(dossier + "/", "vide.panier.zip");
					Assert.Equal(Panier.tRetourPanier.OuvrePanierOK, p.bOuvrePanier(Path.Combine(dossier, "vide.panier.zip")));
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void UnPanierEnregistreSeRouvreAvecSesFichiers()
		{
			string dossier = Donnees.NouveauDossier();
			string panier = Path.Combine(dossier, "123456789.2026.1.panier.zip");
			Programme.Execute(() =>
			{
				// Answers in order: Ok on the empty basket; install folder, then Ok on the
				// refusal; dossier, then Ok on success; Ok on the open confirmation; then the
				// basket file.
				using (Dialogues d = new Dialogues(Dialogues.Ok, Dialogues.Dossier(Programme.Dossier), Dialogues.Ok,
					Dialogues.Dossier(dossier), Dialogues.Ok, Dialogues.Ok, Dialogues.Fichier(panier)))
				{
					Interface_graphique f = Programme.DemarreAvecFiness();
					Programme.Menu(f, "Enregistrer le panier");
					Programme.Ferme(f);
					f = Programme.DemarreAvecDeuxFichiers(dossier);
					Programme.Menu(f, "Enregistrer le panier");
					Assert.False(File.Exists(Path.Combine(Programme.Dossier, "123456789.2026.1.panier.zip")));
					Programme.Menu(f, "Enregistrer le panier");
					Assert.True(File.Exists(panier));
					Programme.Menu(f, "Ouvrir un panier");
					Assert.Equal(2, Programme.LignesAffichees(f));
					Panier.tPanier[] fichiers = Interface_graphique.getLePanier().getPanier();
					Assert.Equal(new[] { Rsa, Mon }, fichiers.Take(2).Select(p => p.sLibelle));
					// Reopened files point into the install folder's export subfolder, not the
					// folder they were added from.
					Assert.Equal(Programme.Dossier + "\\export\\123456789.2026.1.rsa.zip", fichiers[0].sFilePath);
					Assert.Equal("mon.fmt", fichiers[1].sValidation);
					Assert.Equal(new[] { "Le panier est vide, vous ne pouvez pas l'enregistrer",
						"Vous ne pouvez pas enregistrer le panier dans le répertoire d'installation",
						"Le panier a été enregistré avec succès dans " + dossier + "\\",
						"Ouvrir un panier vous fera perdre le panier courant. Etes vous sûr de vouloir continuer ?",
						"L'import du panier " + panier + " a réussi" }, d.Messages);
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void UnPanierModifieOuEtrangerEstRefuse()
		{
			string dossier = Donnees.NouveauDossier();
			string panier = Path.Combine(dossier, "123456789.2026.1.panier.zip");
			Programme.Execute(() =>
			{
				using (Dialogues d = new Dialogues())
				{
					Interface_graphique f = Programme.DemarreAvecFiness();
					Panier p = Interface_graphique.getLePanier();
					p.AjoutFichierPanier(Donnees.ArchiveRsa(dossier), "ano-rsa-udm", Rsa, "", "", "");
					p.bEnregistrePanier(dossier + "/", "123456789.2026.1.panier.zip");
					// Replaces export.zip with another file of the same name, so the basket no
					// longer matches its signature.
					using (ZipArchive zip = ZipFile.Open(panier, ZipArchiveMode.Update))
					{
						zip.GetEntry("export.zip").Delete();
						zip.CreateEntryFromFile(Programme.Fichier("epop.cfg"), "export.zip");
					}
					Assert.Equal(Panier.tRetourPanier.ErreurSignature, p.bOuvrePanier(panier));
					Assert.Equal(Panier.tRetourPanier.ErreurFichierErrone, p.bOuvrePanier(Programme.Fichier("epop.cfg")));
					// The basket held one file before saving; it holds none after the refused
					// opens.
					Assert.Equal(0, p.getNbFichiersPanier());
					Assert.Equal(new[] { "Le fichier " + panier + " est corrompu",
						"Le fichier " + Programme.Fichier("epop.cfg") + " n'est pas un fichier de panier valide" }, d.Messages);
					Programme.Ferme(f);
				}
			});
		}
	}
}
