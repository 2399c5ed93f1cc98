/*
 * A window that binds the "journal" table of log\journal.xml, found next to the executable, to a
 * read-only grid. Opening an entry loads that row's Fichier into the shared basket. The user is
 * asked to confirm first if the current basket is not empty. Closing the window makes the calling
 * interface visible again.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace POP_MCO
{
	/// <summary>Liste des exports et envois du journal ; rouvre le panier sauvegardé d'une entrée</summary>
	public class Journal : Form
	{
		private DataGrid dataGridJournal;
		private Button buttonOuvrir;
		private Button buttonFermer;
		private DataSet dataSetJournal = new DataSet();
		private Interface_graphique OInterface;

		public Journal(Interface_graphique oInterface)
		{
			OInterface = oInterface;
			InitializeComponent();
			FileInfo fic = new FileInfo(Application.ExecutablePath);
			dataSetJournal.ReadXml(fic.DirectoryName + "\\log\\journal.xml");
			dataGridJournal.DataSource = dataSetJournal;
			dataGridJournal.DataMember = "journal";
			Show();
		}

		private void InitializeComponent()
		{
			this.dataGridJournal = new System.Windows.Forms.DataGrid();
			this.buttonOuvrir = new System.Windows.Forms.Button();
			this.buttonFermer = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridJournal)).BeginInit();
			this.SuspendLayout();
			this.dataGridJournal.AllowSorting = false;
			this.dataGridJournal.CaptionText = "Journal";
			this.dataGridJournal.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
			this.dataGridJournal.CaptionForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGridJournal.HeaderBackColor = System.Drawing.Color.MidnightBlue;
			this.dataGridJournal.HeaderForeColor = System.Drawing.Color.WhiteSmoke;
			this.dataGridJournal.Location = new System.Drawing.Point(8, 8);
			this.dataGridJournal.Name = "dataGridJournal";
			this.dataGridJournal.ReadOnly = true;
			this.dataGridJournal.Size = new System.Drawing.Size(560, 240);
			this.buttonOuvrir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOuvrir.ForeColor = System.Drawing.Color.Navy;
			this.buttonOuvrir.Location = new System.Drawing.Point(360, 256);
			this.buttonOuvrir.Name = "buttonOuvrir";
			this.buttonOuvrir.Size = new System.Drawing.Size(112, 23);
			this.buttonOuvrir.Text = "Ouvrir le panier";
			this.buttonOuvrir.Click += new System.EventHandler(this.buttonOuvrir_Click);
			this.buttonFermer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonFermer.ForeColor = System.Drawing.Color.Navy;
			this.buttonFermer.Location = new System.Drawing.Point(480, 256);
			this.buttonFermer.Name = "buttonFermer";
			this.buttonFermer.Size = new System.Drawing.Size(88, 23);
			this.buttonFermer.Text = "Fermer";
			this.buttonFermer.Click += new System.EventHandler(this.buttonFermer_Click);
			this.ClientSize = new System.Drawing.Size(576, 288);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
								this.dataGridJournal,
								this.buttonOuvrir,
								this.buttonFermer});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Journal e-POP";
			this.Closed += new System.EventHandler(this.Journal_Closed);
			((System.ComponentModel.ISupportInitialize)(this.dataGridJournal)).EndInit();
			this.ResumeLayout(false);
		}

		private void buttonOuvrir_Click(object sender, System.EventArgs e)
		{
			// The index is -1 when no row is current. Sorting is turned off, so grid rows match
			// table rows.
			int selected_row = dataGridJournal.CurrentRowIndex;
			if (selected_row < 0) return;
			string sFichier = dataSetJournal.Tables["journal"].Rows[selected_row]["Fichier"].ToString().Trim();
			Panier OPanier = Interface_graphique.getLePanier();
			if (OPanier.getNbFichiersPanier() != 0)
			{
				if (!Interface_graphique.afficheDialogue("Ouvrir un panier vous fera perdre le panier courant. Etes vous sûr de vouloir continuer ?")) return;
			}
			// The basket is regenerated and redisplayed even if opening fails, but the window
			// closes only on success.
			Panier.tRetourPanier trp = OPanier.bOuvrePanier(sFichier);
			OPanier.generePanierXML();
			OInterface.affichePanier(OPanier);
			if (trp == Panier.tRetourPanier.OuvrePanierOK)
			{
				MessageBox.Show("L'import du panier " + sFichier + " a réussi", "e-POP");
				Close();
			}
		}

		private void buttonFermer_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void Journal_Closed(object sender, System.EventArgs e)
		{
			OInterface.Visible = true;
		}
	}
}
