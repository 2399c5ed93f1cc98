/*
 * Tests sending the basket to e-PMSI. Envoie starts e-POP with two files and fills the login
 * "etab" and the given password. It then optionally starts ServeurEpmsi on urlePMSI's port,
 * accepting "etab" and "secret", clicks buttonEpmsi and returns the message-box texts. The tests
 * then check the folder the server stored files in and the report log.html.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using POP_MCO;
using Xunit;

namespace Tests
{
	/// <summary>Envoi e-PMSI, against the e-PMSI stand-in of stubs/ on the port of epop.cfg's urlePMSI.</summary>
	public class EpmsiTests
	{
		static string[] Envoie(string motDePasse, bool serveur, string recus)
		{
			string dossier = Donnees.NouveauDossier();
			// Filled inside the test's thread before Dialogues is disposed, then returned after
			// Execute has joined that thread.
			string[] messages = null;
			Programme.Execute(() =>
			{
				using (Dialogues d = new Dialogues())
				{
					Interface_graphique f = Programme.DemarreAvecDeuxFichiers(dossier);
					Programme.Champ<TextBox>(f, "textBoxLogin").Text = "etab";
					Programme.Champ<TextBox>(f, "textBoxPasswd").Text = motDePasse;
					// When serveur is false the server is built but never started, so nothing
					// listens on the port.
					ServeurEpmsi.ServeurEpmsi epmsi = new ServeurEpmsi.ServeurEpmsi(new Uri(Interface_graphique.urlePMSI).Port, "etab", "secret", recus);
					if (serveur) epmsi.Demarre();
					try { Programme.Clique(f, "buttonEpmsi"); }
					finally { if (serveur) epmsi.Arrete(); }
					messages = d.Messages.ToArray();
					// Ouverts waits up to 100 × 50 ms = 5 s for three opened documents; the report
					// must be the last.
					Assert.Equal(Programme.Fichier("log", "log.html"), Programme.Ouverts(3).Last());
					Programme.Ferme(f);
				}
			});
			return messages;
		}

		[Fact]
		public void LEnvoiDeposeChaqueFichierEtEcritLeRapportLaSauvegardeEtLeJournal()
		{
			string recus = Donnees.NouveauDossier();
			Assert.Equal(new[] { "Le panier a été envoyé à e-PMSI, consultez le rapport d'envoi" }, Envoie("secret", true, recus));
			// The server stores each posted file under its own name, so two files mean one upload
			// per basket entry.
			Assert.Equal(2, Directory.GetFiles(recus).Length);
			string rapport = File.ReadAllText(Programme.Fichier("log", "log.html"));
			// The report is expected to carry the server's answer, "Fichier recu : name (n
			// octets), type …, annee …, periode …".
			Assert.Contains("), type ano-rsa-udm, annee 2026, periode 1", rapport);
			Assert.Contains("Fichier recu : 123456789.2026.1.mon.zip (", rapport);
			string journal = File.ReadAllText(Programme.Fichier("log", "journal.xml"));
			Assert.Contains("<Tache>Envoi e-PMSI</Tache>\n<Nb_fichiers>2</Nb_fichiers>", journal);
			// Element 1 of the split is the text between the first <Fichier> and </Fichier>, the
			// path of the backup that was written.
			Assert.True(File.Exists(journal.Split(new[] { "<Fichier>", "</Fichier>" }, StringSplitOptions.None)[1]));
		}

		[Fact]
		public void UnMauvaisMotDePasseEstRefuseParEpmsiEtRienNEstDepose()
		{
			string recus = Donnees.NouveauDossier();
			// "faux" is not "secret", so the server answers with its refusal and writes nothing.
			Envoie("faux", true, recus);
			Assert.Empty(Directory.GetFiles(recus));
			Assert.Contains("Impossible d'envoyer le fichier<br>Identifiant ou mot de passe incorrect", File.ReadAllText(Programme.Fichier("log", "log.html")));
		}

		[Fact]
		public void UnServeurArreteEstSignaleDansLeRapport()
		{
			Envoie("secret", false, Donnees.NouveauDossier());
			Assert.Contains("L'application e-PMSI ne repond pas", File.ReadAllText(Programme.Fichier("log", "log.html")));
		}
	}
}
