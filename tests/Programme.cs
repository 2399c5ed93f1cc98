using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using POP_MCO;

namespace Tests
{
	/// <summary>e-POP as a user starts it, in the test output folder, which is the program's folder.</summary>
	static class Programme
	{
		public static readonly string Dossier = Path.GetDirectoryName(Application.ExecutablePath);
		static readonly string ouverts = Path.Combine(Path.GetTempPath(), "epop-ouverts.txt");

		static Programme()
		{
			// The desktop's opener, xdg-open, is found first in a folder of the tests: it notes the documents.
			string dossier = Path.Combine(Path.GetTempPath(), "epop-opener");
			Directory.CreateDirectory(dossier);
			File.WriteAllText(Path.Combine(dossier, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + ouverts + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dossier, "xdg-open")).WaitForExit();
			// The folder is put first on PATH so this script is found before the desktop's own
			// opener.
			Environment.SetEnvironmentVariable("PATH", dossier + ":" + Environment.GetEnvironmentVariable("PATH"));
		}

		/// <summary>Runs a test's steps on a thread of their own, as Application.Exit ends its thread's next message loop.</summary>
		public static void Execute(Action etapes)
		{
			Exception erreur = null;
			// An exception on this thread would not reach the test runner, so it is kept here and
			// thrown again on the caller's thread, with the original as inner exception.
			Thread fil = new Thread(() => { try { etapes(); } catch (Exception e) { erreur = e; } });
			fil.SetApartmentState(ApartmentState.STA);
			fil.Start();
			// A modal window left unanswered blocks the thread forever, so the test fails after 30
			// seconds instead.
			if (!fil.Join(30000)) throw new TimeoutException("a window waits for an answer");
			if (erreur != null) throw new Exception(erreur.Message, erreur);
		}

		/// <summary>Starts e-POP; with neuf, from a clean folder: no epop.ini, no journal, no report.</summary>
		public static Interface_graphique Demarre(bool neuf = true)
		{
			if (neuf)
			{
				File.Delete(Path.Combine(Dossier, "epop.ini"));
				if (Directory.Exists(Path.Combine(Dossier, "log"))) Directory.Delete(Path.Combine(Dossier, "log"), true);
			}
			// Ouverts then counts only the documents opened since this start.
			File.Delete(ouverts);
			Interface_graphique f = new Interface_graphique();
			f.Show();
			Application.DoEvents();
			return f;
		}

		/// <summary>Starts e-POP with a Finess, year 2026 and "Trimestre 1" chosen.</summary>
		public static Interface_graphique DemarreAvecFiness()
		{
			Interface_graphique f = Demarre();
			Champ<TextBox>(f, "textBoxFiness").Text = "123456789";
			Champ<ComboBox>(f, "comboBox2").SelectedIndex = 0;
			Champ<ComboBox>(f, "comboBox1").SelectedIndex = 0;
			Interface_graphique.finess = "123456789";
			return f;
		}

		/// <summary>Starts e-POP with an RSA archive and a supplementary file, made in the folder, in its basket.</summary>
		public static Interface_graphique DemarreAvecDeuxFichiers(string dossier)
		{
			Interface_graphique f = DemarreAvecFiness();
			Ajoute(f, "RSA anonymisés", Donnees.ArchiveRsa(dossier));
			Ajoute(f, "Médicaments onéreux", Donnees.FichierMon(dossier, Donnees.LigneMon("15022026")));
			return f;
		}

		public static void Ferme(Interface_graphique f)
		{
			// The basket is static and outlives the form, so a later test would otherwise see
			// these files.
			Interface_graphique.getLePanier().VidePanier();
			f.Dispose();
		}

		/// <summary>What a "Traitement(s)" menu item does once its file is chosen (Mono's file dialog can't be driven here).</summary>
		public static Panier.tRetourPanier Ajoute(Interface_graphique f, string traitement, string fichier)
		{
			Traitements t = Champ<Traitements>(f, "OTraitements");
			Panier p = Interface_graphique.getLePanier();
			Panier.tRetourPanier trp = p.AjoutFichierPanier(fichier, t.sGetExtension(traitement), traitement, t.sGetType(traitement), "", t.sGetValidation(traitement));
			p.generePanierXML();
			f.affichePanier(p);
			return trp;
		}

		public static T Champ<T>(object o, string nom)
		{
			Type type = o.GetType();
			while (type.GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance) == null) type = type.BaseType;
			return (T)type.GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		public static void Clique(Form f, string bouton)
		{
			Champ<Button>(f, bouton).PerformClick();
		}

		/// <summary>Clicks Panier's item or Traitement(s)'s item of that text.</summary>
		public static void Menu(Interface_graphique f, string texte)
		{
			foreach (MenuItem menu in f.Menu.MenuItems)
				foreach (MenuItem item in menu.MenuItems)
					if (item.Text == texte) { item.PerformClick(); return; }
			throw new ArgumentException(texte);
		}

		/// <summary>Rows shown in the basket's grid.</summary>
		public static int LignesAffichees(Interface_graphique f)
		{
			System.Data.DataSet ds = Champ<System.Data.DataSet>(f, "dataSet1");
			// The "fichier" table only exists once the basket holds a file.
			return ds.Tables.Contains("fichier") ? ds.Tables["fichier"].Rows.Count : 0;
		}

		/// <summary>Documents handed to the desktop's opener since the start (waits a little for them).</summary>
		public static string[] Ouverts(int attendus)
		{
			// This waits at most 100 × 50 ms = 5 s. Afterwards it returns whatever lines are
			// there, even if there are fewer than expected.
			for (int i = 0; i < 100 && (!File.Exists(ouverts) || File.ReadAllLines(ouverts).Length < attendus); i++) Thread.Sleep(50);
			return File.Exists(ouverts) ? File.ReadAllLines(ouverts) : new string[0];
		}

		public static string Fichier(params string[] chemin)
		{
			return Path.Combine(Dossier, Path.Combine(chemin));
		}
	}

	/// <summary>Answers, in order, the modal windows the program opens (then OK), and keeps the texts of its message boxes.</summary>
	class Dialogues : IDisposable
	{
		public readonly List<string> Messages = new List<string>();
		readonly Queue<Action<Form>> reponses;
		readonly System.Windows.Forms.Timer minuteur = new System.Windows.Forms.Timer();
		readonly List<Form> vues = new List<Form>();

		public static readonly Action<Form> Ok = f => f.DialogResult = DialogResult.OK;
		public static readonly Action<Form> Annule = f => f.DialogResult = DialogResult.Cancel;

		/// <summary>Types the file's path in Mono's file dialog and clicks Open, again until the dialog has read its folder and closes.</summary>
		public static Action<Form> Fichier(string chemin)
		{
			return f =>
			{
				object dialogue = Programme.Champ<object>(f, "owner");
				System.Windows.Forms.Timer essai = new System.Windows.Forms.Timer { Interval = 300 };
				essai.Tick += delegate
				{
					Programme.Champ<ComboBox>(dialogue, "fileNameComboBox").Text = chemin;
					Programme.Champ<Button>(dialogue, "openSaveButton").PerformClick();
					// Typing is retried every 300 ms until the dialog accepts the path.
					if (f.DialogResult == DialogResult.OK) essai.Dispose();
				};
				essai.Start();
			};
		}

		/// <summary>Types the folder in the Explorateur and clicks OK.</summary>
		public static Action<Form> Dossier(string chemin)
		{
			return f =>
			{
				f.Controls.Find("textBoxChemin", true)[0].Text = chemin;
				((Button)f.Controls.Find("buttonOK", true)[0]).PerformClick();
			};
		}

		public Dialogues(params Action<Form>[] reponses)
		{
			this.reponses = new Queue<Action<Form>>(reponses);
			minuteur.Interval = 50;
			minuteur.Tick += delegate { Repond(); };
			minuteur.Start();
		}

		void Repond()
		{
			// Closed windows are forgotten, so the list stays short and a window shown again is
			// answered again.
			vues.RemoveAll(f => !f.Visible);
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
			{
				// Only visible modal windows that have not yet been answered are handled.
				if (!f.Visible || !f.Modal || vues.Contains(f)) continue;
				vues.Add(f);
				// Only message boxes have this field, so other forms add no text.
				FieldInfo texte = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (texte != null) Messages.Add((string)texte.GetValue(f));
								// BeginInvoke runs the answer once the window's own modal loop is
								// running, not inside this tick. When the queue is empty, the
								// window gets OK.
								f.BeginInvoke(reponses.Count > 0 ? reponses.Dequeue() : Ok, f);
				// Only one window is answered per tick. A window that opens from that answer is
				// handled on a later tick.
				return;
			}
		}

		public string Tous { get { return string.Join(" | ", Messages.ToArray()); } }

		public void Dispose()
		{
			// Without this, the timer would keep answering later tests' windows.
			minuteur.Stop();
			minuteur.Dispose();
		}
	}
}
