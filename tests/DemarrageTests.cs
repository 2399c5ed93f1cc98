/*
 * Tests e-POP's start and quit. Each test runs its steps through Programme.Execute on a thread of
 * their own, with a Dialogues object answering the modal windows and keeping their texts. They
 * check the menus, lists and title after a clean start, and that a changed system format file
 * stops the start. They also check that a basket named under [export] nomfic in epop.ini is opened
 * and the key cleared, and that settings chosen in one run come back in the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ini;
using POP_MCO;
using Xunit;

namespace Tests
{
	/// <summary>Start (settings, signature, traitements, journal), auto-import and quit.</summary>
	public class DemarrageTests
	{
		[Fact]
		public void LeDemarrageChargeLesParametresEtListeLesTraitements()
		{
			Programme.Execute(() =>
			{
				using (Dialogues d = new Dialogues())
				{
					Interface_graphique f = Programme.Demarre();
					// The menu must have exactly these two top items, in this order; item 1 is the
					// one whose subitems are checked next.
					Assert.Equal(new[] { "Panier", "Traitement(s)" }, f.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
					Assert.Equal(new[] { "RSA anonymisés", "Médicaments onéreux", "Dispositifs médicaux implantables" },
						f.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Select(m => m.Text));
					Assert.Equal(new[] { "2026", "2027", "2028" }, Programme.Champ<ComboBox>(f, "comboBox2").Items.Cast<string>());
					Assert.Equal(new[] { "Trimestre 1", "Trimestre 1 et 2", "Trimestre 1 2 et 3", "Trimestre 1 2 3 et 4" },
						Programme.Champ<ComboBox>(f, "comboBox1").Items.Cast<string>());
					Assert.Equal("e-POP MCO 2026", f.Text);
					Assert.Equal("ano.zip", Interface_graphique.sFichierAno);
					Assert.Equal("http://127.0.0.1:8765/", Interface_graphique.urlePMSI);
					// Demarre() with its default neuf deletes the log folder first, so this file
					// existing means the start itself wrote it.
					Assert.True(File.Exists(Programme.Fichier("log", "journal.xml")));
					Assert.True(f.Visible);
					// No message box may appear on a clean start.
					Assert.Empty(d.Messages);
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void UnFichierSystemeModifieApresSignatureArreteLeDemarrage()
		{
			string fmt = Programme.Fichier("sys", "fmt", "dmi.fmt");
			string original = File.ReadAllText(fmt);
			try
			{
				// Appending a field changes dmi.fmt's content and therefore its MD5, so the start
				// is expected to refuse with the corruption message.
				File.AppendAllText(fmt, "Champ ajoute;1;A\n");
				Programme.Execute(() =>
				{
					using (Dialogues d = new Dialogues())
					{
						// Mono's X11 driver throws while the window it was making is closed by Application.Exit
						Assert.Throws<NullReferenceException>(() => Programme.Demarre());
						// Tous joins the texts with " | ", so equality with one sentence also
						// proves that exactly one message box was shown.
						Assert.Equal("Erreur de configuration : les fichiers systèmes sont corrompus.", d.Tous);
						Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible);
					}
				});
			}
			finally
			{
				// The original text is put back even when the test fails, so later tests start
				// with the file as it was.
				File.WriteAllText(fmt, original);
			}
		}

		[Fact]
		public void LePanierNommeDansEpopIniEstOuvertAuDemarragePuisLaCleEffacee()
		{
			string dossier = Donnees.NouveauDossier();
			string panier = Path.Combine(dossier, "123456789.2026.1.panier.zip");
			Programme.Execute(() =>
			{
				using (new Dialogues())
				{
					Interface_graphique f = Programme.DemarreAvecFiness();
					Panier p = Interface_graphique.getLePanier();
					p.AjoutFichierPanier(Donnees.ArchiveRsa(dossier), "ano-rsa-udm", "RSA anonymisés", "", "", "");
					// The basket is saved as dossier + "/" + that name, which is the path built
					// above and written into epop.ini below.
					p.bEnregistrePanier(dossier + "/", "123456789.2026.1.panier.zip");
					Programme.Ferme(f);
				}
				// IniWriteValue appends the [export] section at the end of epop.ini if it is
				// missing, and Demarre(false) keeps the file.
				IniFile ini = new IniFile(Programme.Fichier("epop.ini"));
				ini.IniWriteValue("export", "nomfic", panier);
				using (Dialogues d = new Dialogues())
				{
					Interface_graphique f = Programme.Demarre(false);
					Assert.Equal(1, Programme.LignesAffichees(f));
					Assert.Equal("RSA anonymisés", Interface_graphique.getLePanier().getPanier()[0].sLibelle);
					// IniReadValue gives "" both for a missing key and for an empty value, so
					// either way of clearing passes.
					Assert.Equal("", ini.IniReadValue("export", "nomfic"));
					Assert.Empty(d.Messages);
					Programme.Ferme(f);
				}
			});
		}

		[Fact]
		public void QuitterDemandeConfirmationAvecUnPanierEtLesParametresReviennentAuDemarrageSuivant()
		{
			string dossier = Donnees.NouveauDossier();
			Programme.Execute(() =>
			{
				// The first modal window, the quit confirmation, is answered Cancel, so the form
				// must stay visible.
				using (Dialogues d = new Dialogues(Dialogues.Annule))
				{
					Interface_graphique f = Programme.DemarreAvecFiness();
					// Index 1 of the years list is "2027" and index 2 of the periods is "Trimestre
					// 1 2 et 3", which the second run expects.
					Programme.Champ<ComboBox>(f, "comboBox2").SelectedIndex = 1;
					Programme.Champ<ComboBox>(f, "comboBox1").SelectedIndex = 2;
					Programme.Champ<CheckBox>(f, "cbProxy").Checked = true;
					Assert.True(Programme.Champ<GroupBox>(f, "gbProxy").Enabled);
					Programme.Champ<TextBox>(f, "tbProxyAdress").Text = "proxy.local";
					Programme.Champ<TextBox>(f, "tbProxyPort").Text = "3128";
					Interface_graphique.getLePanier().AjoutFichierPanier(Donnees.ArchiveRsa(dossier), "ano-rsa-udm", "RSA anonymisés", "", "", "");
					Programme.Clique(f, "buttonQuitter");
					Assert.Equal("Voulez vous quitter ? Le panier sera perdu s'il n'a pas été enregistré.", d.Tous);
					Assert.True(f.Visible);
					Programme.Ferme(f);
				}
			});
			Programme.Execute(() =>
			{
				using (Dialogues d = new Dialogues())
				{
					// Without neuf, epop.ini from the first run is kept, and that file is where
					// the settings are expected to come back from.
					Interface_graphique f = Programme.Demarre(false);
					Assert.Equal("123456789", Programme.Champ<TextBox>(f, "textBoxFiness").Text);
					Assert.Equal("2027", Interface_graphique.getAnnee());
					Assert.Equal("Trimestre 1 2 et 3", Interface_graphique.getTrimestre());
					Assert.True(Programme.Champ<CheckBox>(f, "cbProxy").Checked);
					Assert.Equal("proxy.local", Programme.Champ<TextBox>(f, "tbProxyAdress").Text);
					Assert.Equal("3128", Programme.Champ<TextBox>(f, "tbProxyPort").Text);
					Assert.False(Programme.Champ<GroupBox>(f, "gbProxyAuth").Enabled);
					// The basket is empty in this run, so quitting is expected to ask nothing.
					Programme.Clique(f, "buttonQuitter");
					Assert.Empty(d.Messages);
					f.Dispose();
				}
			});
		}
	}
}
