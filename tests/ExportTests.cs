/*
 * Tests Export POP (button1), the Rapport button and the Journal window. They check the pop.zip
 * written for each basket entry, with the manifest and signature inside it. They also check that a
 * file changed after it was added blocks the export, and that the journal lists an export and can
 * reopen its saved basket. Finally, they check that an empty or broken journal is reported.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using POP_MCO;
using UtilPOP;
using Xunit;

namespace Tests
{
	/// <summary>Export POP, Rapport and the Journal window.</summary>
	public class ExportTests
	{
		[Fact]
		public void LExportEcritUnPopZipParFichierAvecSonManifesteLeRapportLaSauvegardeEtLeJournal()
		{
			string dossier = Donnees.NouveauDossier();
			string sortie = Donnees.NouveauDossier();
			Programme.Execute(() =>
			{
				// The answers are taken in order: the program folder for the first export, Ok on
				// its refusal, then sortie for the second export, then Ok on its success message.
				using (Dialogues d = new Dialogues(Dialogues.Dossier(Programme.Dossier), Dialogues.Ok, Dialogues.Dossier(sortie), Dialogues.Ok))
				{
					Interface_graphique f = Programme.DemarreAvecDeuxFichiers(dossier);
					Programme.Clique(f, "button1");
					Programme.Clique(f, "button1");
					Assert.Equal(new[] { "Vous ne pouvez pas exporter le panier dans le répertoire d'installation",
						"L'export du panier a réussi dans " + sortie + "\\" }, d.Messages);
					// Each export is named after its basket file plus ".pop.zip", sorted here so
					// the order of GetFiles does not matter.
					Assert.Equal(new[] { "123456789.2026.1.mon.zip.pop.zip", "123456789.2026.1.rsa.zip.pop.zip" },
						Directory.GetFiles(sortie).Select(Path.GetFileName).OrderBy(n => n));
					ControlIntegrite ci = new ControlIntegrite();
					foreach (string pop in Directory.GetFiles(sortie))
					{
						string contenu = Donnees.NouveauDossier();
						ZipFile.ExtractToDirectory(pop, contenu);
						// ctlversion.sig's key "" sorts before every path, so the manifest is
						// expected to list its MD5 first, then the other files' MD5 in ordinal
						// path order.
						string[] fichiers = Directory.GetFiles(contenu).Where(n => !n.EndsWith(".mnf")).OrderBy(n => n.EndsWith(".sig") ? "" : n, StringComparer.Ordinal).ToArray();
						Assert.Equal(fichiers.Select(ci.CalculHashFile), File.ReadAllLines(Path.Combine(contenu, "manifeste.mnf")));
						// CalculVersion hashes the five files' hex MD5s joined in this order, so a
						// change to any of them or a change of order gives another value.
						Assert.Equal(ci.CalculVersion(new[] { Programme.Fichier("e-POP.exe"), Programme.Fichier("epop.cfg"),
							Programme.Fichier("sys", "pop_config.xml"), Programme.Fichier("sys", "fmt", "mon.fmt"), Programme.Fichier("sys", "fmt", "dmi.fmt") }),
							File.ReadAllLines(Path.Combine(contenu, "ctlversion.sig")).Last());
					}
					Assert.Contains("NB FICHIERS EXPORTES : 2", File.ReadAllText(Programme.Fichier("log", "log.html")));
					Assert.Equal(Programme.Fichier("log", "log.html"), Programme.Ouverts(2).Last());
					string journal = File.ReadAllText(Programme.Fichier("log", "journal.xml"));
					// The file types are expected space-separated, with a trailing space.
					Assert.Contains("<Tache>Export e-POP</Tache>\n<Nb_fichiers>2</Nb_fichiers>\n<Types_fichiers>ano-rsa-udm mon </Types_fichiers>", journal);
					string sauvegarde = journal.Split(new[] { "<Fichier>", "</Fichier>" }, StringSplitOptions.None)[1];
					Assert.True(File.Exists(sauvegarde));
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void UnFichierModifieDepuisSonAjoutBloqueLExport()
		{
			string dossier = Donnees.NouveauDossier();
			string sortie = Donnees.NouveauDossier();
			Programme.Execute(() =>
			{
				// A single folder window and a single message are expected, because the export
				// stops before writing.
				using (Dialogues d = new Dialogues(Dialogues.Dossier(sortie), Dialogues.Ok))
				{
					Interface_graphique f = Programme.DemarreAvecDeuxFichiers(dossier);
					// Appending after the file was added changes its MD5 from the one taken when
					// it was put in the basket.
					File.AppendAllText(Path.Combine(dossier, "123456789.2026.1.rsa.zip"), "modifie");
					Programme.Clique(f, "button1");
					Assert.Equal(new[] { "Impossible d'exporter le panier, consultez le rapport" }, d.Messages);
					string rapport = File.ReadAllText(Programme.Fichier("log", "log.html"));
					Assert.Contains("ATTENTION ERREURS BLOQUANTES DETECTEES", rapport);
					Assert.Contains("123456789.2026.1.rsa.zip a été modifié depuis sa mise dans le panier.", rapport);
					Assert.Empty(Directory.GetFiles(sortie));
					// A blocked export must add no <journal> entry.
					Assert.DoesNotContain("<journal>", File.ReadAllText(Programme.Fichier("log", "journal.xml")));
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void LeJournalListeLesExportsCacheLaFenetreEtRouvreUnPanierSauvegarde()
		{
			string dossier = Donnees.NouveauDossier();
			Programme.Execute(() =>
			{
				using (Dialogues d = new Dialogues(Dialogues.Dossier(Donnees.NouveauDossier())))
				{
					Interface_graphique f = Programme.DemarreAvecDeuxFichiers(dossier);
					Programme.Clique(f, "button1");
					// Emptying the basket makes the two rows after Ouvrir come only from the saved
					// basket.
					Interface_graphique.getLePanier().VidePanier();
					Programme.Menu(f, "Journal");
					Journal journal = Application.OpenForms.OfType<Journal>().Single();
					// The main window is expected to be hidden while the Journal window is open.
					Assert.False(f.Visible);
					System.Data.DataTable lignes = Programme.Champ<System.Data.DataSet>(journal, "dataSetJournal").Tables["journal"];
					Assert.Equal(1, lignes.Rows.Count);
					Assert.Equal("Export e-POP", lignes.Rows[0]["Tache"]);
					Programme.Clique(journal, "buttonOuvrir");
					Assert.True(journal.IsDisposed || !journal.Visible);
					Assert.True(f.Visible);
					Assert.Equal(2, Programme.LignesAffichees(f));
					Assert.Equal(2, Interface_graphique.getLePanier().getNbFichiersPanier());
					// The last message must start with the import text followed by the backup
					// folder's path.
					Assert.StartsWith("L'import du panier " + Panier.sDirSauvegarde, d.Messages.Last());
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void UnJournalVideOuErroneEstSignale()
		{
			Programme.Execute(() =>
			{
				using (Dialogues d = new Dialogues())
				{
					Interface_graphique f = Programme.DemarreAvecFiness();
					// On a fresh start the journal holds no export, which gives the first expected
					// message.
					Programme.Menu(f, "Journal");
					// A <journalpop> that is never closed is expected to be replaced by an empty
					// journal at the next opening.
					File.WriteAllText(Programme.Fichier("log", "journal.xml"), "<journalpop>\n<journal><Fichier>x</Fichier>\n");
					Programme.Menu(f, "Journal");
					// Removing "\r" lets the comparison pass whatever line endings are written.
					Assert.Equal("<journalpop>\n</journalpop>\n", File.ReadAllText(Programme.Fichier("log", "journal.xml")).Replace("\r", ""));
					Assert.Equal(new[] { "Le journal ne contient pas de données", "Fichier journal erronné : un nouveau journal a été crée" }, d.Messages);
					Assert.True(f.Visible);
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void LeRapportOuvreLog()
		{
			Programme.Execute(() =>
			{
				// No Dialogues here, so any modal window would block the thread until Execute's 30
				// s timeout.
				Interface_graphique f = Programme.DemarreAvecFiness();
				Programme.Clique(f, "buttonRapport");
				File.WriteAllText(Programme.Fichier("log", "log.html"), "<html></html>");
				Programme.Clique(f, "buttonRapport");
				// Ouverts returns every line, so one element means only the second click, made
				// after log.html exists, handed it to the opener.
				Assert.Equal(new[] { Programme.Fichier("log", "log.html") }, Programme.Ouverts(1));
				Programme.Ferme(f);
			});
		}
	}
}
