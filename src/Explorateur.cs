/*
 * A modal dialog where the user types a folder path or picks one with the folder browser. OK
 * closes the dialog only when that folder exists, and Annuler returns Cancel. The caller then
 * reads the trimmed path through sGetChemin.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace POP_MCO
{
	/// <summary>Choix du dossier où enregistrer ou exporter le panier</summary>
	public class Explorateur : Form
	{
		private Label labelChemin;
		private TextBox textBoxChemin;
		private Button buttonParcourir;
		private Button buttonOK;
		private Button buttonAnnuler;

		public Explorateur()
		{
			InitializeComponent();
		}

		public string sGetChemin()
		{
			return textBoxChemin.Text.Trim();
		}

		private void InitializeComponent()
		{
			this.labelChemin = new System.Windows.Forms.Label();
			this.textBoxChemin = new System.Windows.Forms.TextBox();
			this.buttonParcourir = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonAnnuler = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.labelChemin.AutoSize = true;
			this.labelChemin.ForeColor = System.Drawing.Color.Navy;
			this.labelChemin.Location = new System.Drawing.Point(8, 12);
			this.labelChemin.Text = "Dossier :";
			this.textBoxChemin.Location = new System.Drawing.Point(64, 8);
			this.textBoxChemin.Size = new System.Drawing.Size(280, 20);
			this.textBoxChemin.Name = "textBoxChemin";
			this.buttonParcourir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonParcourir.ForeColor = System.Drawing.Color.Navy;
			this.buttonParcourir.Location = new System.Drawing.Point(352, 7);
			this.buttonParcourir.Size = new System.Drawing.Size(88, 23);
			this.buttonParcourir.Text = "Parcourir...";
			this.buttonParcourir.Click += new System.EventHandler(this.buttonParcourir_Click);
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOK.ForeColor = System.Drawing.Color.Navy;
			this.buttonOK.Location = new System.Drawing.Point(256, 40);
			this.buttonOK.Size = new System.Drawing.Size(88, 23);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.buttonAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonAnnuler.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonAnnuler.ForeColor = System.Drawing.Color.Navy;
			this.buttonAnnuler.Location = new System.Drawing.Point(352, 40);
			this.buttonAnnuler.Size = new System.Drawing.Size(88, 23);
			this.buttonAnnuler.Text = "Annuler";
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonAnnuler;
			this.BackColor = System.Drawing.Color.LightSkyBlue;
			this.ClientSize = new System.Drawing.Size(448, 72);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
								this.labelChemin,
								this.textBoxChemin,
								this.buttonParcourir,
								this.buttonOK,
								this.buttonAnnuler});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Choisissez un dossier";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void buttonParcourir_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog oDialogue = new FolderBrowserDialog();
			// Opens the browser at the folder already typed, so browsing starts from the current
			// choice.
			oDialogue.SelectedPath = textBoxChemin.Text;
			if (oDialogue.ShowDialog() == DialogResult.OK) textBoxChemin.Text = oDialogue.SelectedPath;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// When the folder is missing, DialogResult stays unset, so the dialog stays open for
			// another try.
			if (!Directory.Exists(sGetChemin()))
			{
				MessageBox.Show("Le dossier " + sGetChemin() + " n'existe pas", "e-POP");
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
