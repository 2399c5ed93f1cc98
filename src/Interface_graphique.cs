    /*
     * Runs the main window of a desktop tool that gathers data files into a basket held by Panier,
     * then either exports that basket to a folder or uploads each file to the e-PMSI server
     * through HTTP forms. On load it reads epop.cfg, checks that every listed file exists and that
     * a version computed over them matches the stored signature, reads sys\pop_config.xml into
     * static fields that drive the period and year lists and the colours, restores saved settings
     * from epop.ini and builds a processing menu from Traitements. Each change to the basket
     * follows the same order: call Panier, let generePanierXML rewrite log\panier.xml, then let
     * affichePanier reload the grid from that file. The static fields and getters expose the
     * chosen year, period, FINESS, server URL, configuration file list and basket to other
     * classes. An upload writes log\log.html as a report, saves a timestamped backup zip and puts
     * a new entry at the head of log\journal.xml.
     */
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using Ini;
    using UtilPOP;

namespace POP_MCO
{
public class        Interface_graphique : Form
{
    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private Button buttonEpmsi;
    private Button buttonEnleveFichier;
    private Button buttonVidePanier;
    private MenuItem menuItem1;
    private MenuItem menuItem2;
    private MenuItem menuItem3;
    private MenuItem menuItem4;
    private Button button1;

    private Explorateur OExplorateur;
    private Traitements OTraitements;
    /// <summary>
    /// Created in the Load handler only after every configuration check passes, so it is null
    /// before that or when startup aborts; the Closing handler tests for that.
    /// </summary>
    static public Panier OPanier;
    private Journal OJournal;
    /// <summary>
    /// Variable nécessaire au concepteur.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private ComboBox comboBox1;
    private ComboBox comboBox2;
    /// <summary>
    /// Filled from the version attribute of epop.cfg and shown in the window title.
    /// </summary>
    static public string sTypePop = "";
    /// <summary>
    /// Year text of the item chosen in comboBox2; it goes into the upload form and into the saved
    /// basket file name.
    /// </summary>
    static public string annee = "";
    /// <summary>
    /// Holds the label text of the chosen period, not its number; uploads and file names use
    /// comboBox1.SelectedIndex + 1 instead.
    /// </summary>
    static public string trimestre = "";
    /// <summary>
    /// Set only after Utils.FinessFormat returns 0 for the text box, and stored in upper case.
    /// </summary>
    static public string finess = "";
    static public string sVerPop = "";
    static public string sVerFichsup = "";
    /// <summary>
    /// Sent as SignVerProd for basket entries whose sType is empty.
    /// </summary>
    static public string sVerGenrsa = "";

    /// <summary>
    /// Base address read from epop.cfg; page names such as checkEpopUpload.do are appended with no
    /// separator, so the value has to end with one.
    /// </summary>
    static public string urlePMSI = "";
    static public string sFichierAno = "";
    /// <summary>
    /// Number of months in one period, read from pop_config.xml; the Load handler lists 12 /
    /// iPeriod periods, so 3 gives four entries and 0 makes that division throw.
    /// </summary>
    static public int iPeriod = 0;
    /// <summary>
    /// Prefix text for each period label built in the Load handler.
    /// </summary>
    static public string sPeriodLib = "";
    /// <summary>
    /// Background colour as three byte values separated by semicolons, applied to the form in the
    /// Load handler.
    /// </summary>
    static public string sBackGround = "";
    /// <summary>
    /// Colour in the same three-value form, applied to the upload area and the controls that sit on
    /// it.
    /// </summary>
    static public string sEpmsiBackground = "";
    /// <summary>
    /// Colour in the same three-value form, applied to the proxy group box.
    /// </summary>
    static public string sProxyBackground = "";
    /// <summary>
    /// Upload area code from pop_config.xml; it picks how the period number is sent: ssr, mco and
    /// had are handled, and any other value sends fixed text.
    /// </summary>
    static public string sChampPmsi = "";
    /// <summary>
    /// First year offered; the Load handler lists it and the two years after it.
    /// </summary>
    static public string sAnnee = "";

    /// <summary>
    /// Absolute paths of the configuration files, built from the executable folder plus the text of
    /// each fichier element; the array length comes from the nb_files attribute.
    /// </summary>
    static public string[] tListFilesConfig;
    private Label label1;
    /// <summary>
    /// Folder of the executable, set in the constructor; isThePathCorrect refuses any path that
    /// starts with it.
    /// </summary>
    private string sPathApplication = "";
    /// <summary>
    /// Path of the XML journal that the Journal menu reads and that exportPanier rewrites.
    /// </summary>
    private string sPathJournal = "";
    private MenuItem menuItem7;
    private DataGrid dataGrid1;
    private PictureBox pictureBox1;
    private PictureBox pictureBox2;
    private Button buttonQuitter;
    private TextBox textBoxLogin;
    private TextBox textBoxPasswd;
    private RichTextBox richTextBoxComment;
    private TextBox textBoxFiness;
    private Label label5;
    private Button buttonRapport;
    private CheckBox cbProxy;
    private Label label7;
    private Label label8;
    private TextBox tbProxyAdress;
    private GroupBox gbProxy;
    private CheckBox cbProxyAuth;
    private GroupBox gbProxyAuth;
    private Label label9;
    private Label label10;
    private TextBox tbProxyLogin;
    private TextBox tbProxyPwd;
    private TextBox tbProxyPort;
    private Label lblLogin;
    private Label lblMdp;
    private Label lblComment;
    private Label lblEpmsi;
    private AxXceedZipLib.AxXceedZip axXceedZip1;
    private Label label6;

    /// <summary>
    /// Filled by affichePanier from log\panier.xml and bound to dataGrid1.
    /// </summary>
    private System.Data.DataSet dataSet1 = new System.Data.DataSet();

    /// <summary>
    /// These static getters let other classes read the current selection without a form instance;
    /// each returns the value last stored, which is an empty string until set.
    /// </summary>
    static public string getAnnee()
    {
        return annee;
    }

    static public string getTrimestre()
    {
        return trimestre;
    }

    static public string getFiness()
    {
        return finess;
    }

    static public string getVerPop()
    {
        return sVerPop;
    }

    static public string getVerFichsup()
    {
        return sVerFichsup;
    }

    static public string getVerGenrsa()
    {
        return sVerGenrsa;
    }

    static public string geturlePMSI()
    {
        return urlePMSI;
    }

    /// <summary>
    /// Returns null until the Load handler has read epop.cfg.
    /// </summary>
    static public string[] gettListFilesConfig()
    {
        return tListFilesConfig;
    }

    public Interface_graphique()
    {
        //
        // Requis pour la prise en charge du Concepteur Windows Forms
        //
        InitializeComponent();
        // Turns the full path of the executable into its folder, for example C:\App\e-POP.exe
        // becomes C:\App, so that log files resolve next to the program.
        sPathApplication = Application.ExecutablePath;
        FileInfo fic = new FileInfo(sPathApplication);
        sPathApplication = fic.DirectoryName;
        sPathJournal = sPathApplication + "\\log\\journal.xml";
    }

    /// <summary>
    /// Nettoyage des ressources utilisées.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Only managed components are released here when called with disposing true; the base
        // class handles the controls.
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #region Code généré par le Concepteur Windows Form

    /// <summary>
    /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
    /// le contenu de cette méthode avec l'éditeur de code.
    /// </summary>
    private void InitializeComponent()
    {
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Interface_graphique));
		this.mainMenu1 = new System.Windows.Forms.MainMenu();
		this.menuItem1 = new System.Windows.Forms.MenuItem();
		this.menuItem2 = new System.Windows.Forms.MenuItem();
		this.menuItem3 = new System.Windows.Forms.MenuItem();
		this.menuItem7 = new System.Windows.Forms.MenuItem();
		this.menuItem4 = new System.Windows.Forms.MenuItem();
		this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
		this.buttonEpmsi = new System.Windows.Forms.Button();
		this.buttonEnleveFichier = new System.Windows.Forms.Button();
		this.buttonVidePanier = new System.Windows.Forms.Button();
		this.button1 = new System.Windows.Forms.Button();
		this.comboBox1 = new System.Windows.Forms.ComboBox();
		this.comboBox2 = new System.Windows.Forms.ComboBox();
		this.label1 = new System.Windows.Forms.Label();
		this.dataSet1 = new System.Data.DataSet();
		this.dataGrid1 = new System.Windows.Forms.DataGrid();
		this.pictureBox1 = new System.Windows.Forms.PictureBox();
		this.pictureBox2 = new System.Windows.Forms.PictureBox();
		this.buttonQuitter = new System.Windows.Forms.Button();
		this.textBoxLogin = new System.Windows.Forms.TextBox();
		this.textBoxPasswd = new System.Windows.Forms.TextBox();
		this.lblLogin = new System.Windows.Forms.Label();
		this.lblMdp = new System.Windows.Forms.Label();
		this.richTextBoxComment = new System.Windows.Forms.RichTextBox();
		this.lblComment = new System.Windows.Forms.Label();
		this.lblEpmsi = new System.Windows.Forms.Label();
		this.textBoxFiness = new System.Windows.Forms.TextBox();
		this.label5 = new System.Windows.Forms.Label();
		this.label6 = new System.Windows.Forms.Label();
		this.buttonRapport = new System.Windows.Forms.Button();
		this.gbProxy = new System.Windows.Forms.GroupBox();
		this.gbProxyAuth = new System.Windows.Forms.GroupBox();
		this.tbProxyPwd = new System.Windows.Forms.TextBox();
		this.tbProxyLogin = new System.Windows.Forms.TextBox();
		this.label10 = new System.Windows.Forms.Label();
		this.label9 = new System.Windows.Forms.Label();
		this.cbProxyAuth = new System.Windows.Forms.CheckBox();
		this.label8 = new System.Windows.Forms.Label();
		this.label7 = new System.Windows.Forms.Label();
		this.tbProxyPort = new System.Windows.Forms.TextBox();
		this.tbProxyAdress = new System.Windows.Forms.TextBox();
		this.cbProxy = new System.Windows.Forms.CheckBox();
		this.axXceedZip1 = new AxXceedZipLib.AxXceedZip();
		((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
		this.gbProxy.SuspendLayout();
		this.gbProxyAuth.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.axXceedZip1)).BeginInit();
		this.SuspendLayout();
		// 
		// mainMenu1
		// 
		this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
							this.menuItem1});
		// 
		// menuItem1
		// 
		this.menuItem1.Index = 0;
		this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
							this.menuItem2,
							this.menuItem3,
							this.menuItem7,
							this.menuItem4});
		this.menuItem1.Text = "Panier";
		// 
		// menuItem2
		// 
		this.menuItem2.Index = 0;
		this.menuItem2.Text = "Ouvrir un panier";
		this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
		// 
		// menuItem3
		// 
		this.menuItem3.Index = 1;
		this.menuItem3.Text = "Enregistrer le panier";
		this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
		// 
		// menuItem7
		// 
		this.menuItem7.Index = 2;
		this.menuItem7.Text = "Journal";
		this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
		// 
		// menuItem4
		// 
		this.menuItem4.Index = 3;
		this.menuItem4.Text = "Quitter";
		this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
		// 
		// buttonEpmsi
		// 
		this.buttonEpmsi.BackColor = System.Drawing.Color.Transparent;
		this.buttonEpmsi.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.buttonEpmsi.ForeColor = System.Drawing.Color.Navy;
		this.buttonEpmsi.Location = new System.Drawing.Point(376, 361);
		this.buttonEpmsi.Name = "buttonEpmsi";
		this.buttonEpmsi.Size = new System.Drawing.Size(88, 23);
		this.buttonEpmsi.TabIndex = 5;
		this.buttonEpmsi.Text = "Envoi e-PMSI";
		this.buttonEpmsi.Click += new System.EventHandler(this.buttonEpmsi_Click);
		// 
		// buttonEnleveFichier
		// 
		this.buttonEnleveFichier.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.buttonEnleveFichier.ForeColor = System.Drawing.Color.Navy;
		this.buttonEnleveFichier.Location = new System.Drawing.Point(481, 88);
		this.buttonEnleveFichier.Name = "buttonEnleveFichier";
		this.buttonEnleveFichier.Size = new System.Drawing.Size(88, 23);
		this.buttonEnleveFichier.TabIndex = 6;
		this.buttonEnleveFichier.Text = "Enlever";
		this.buttonEnleveFichier.Click += new System.EventHandler(this.button2_Click);
		// 
		// buttonVidePanier
		// 
		this.buttonVidePanier.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.buttonVidePanier.ForeColor = System.Drawing.Color.Navy;
		this.buttonVidePanier.Location = new System.Drawing.Point(481, 159);
		this.buttonVidePanier.Name = "buttonVidePanier";
		this.buttonVidePanier.Size = new System.Drawing.Size(88, 23);
		this.buttonVidePanier.TabIndex = 7;
		this.buttonVidePanier.Text = "Vider panier";
		this.buttonVidePanier.Click += new System.EventHandler(this.button1_Click);
		// 
		// button1
		// 
		this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.button1.ForeColor = System.Drawing.Color.Navy;
		this.button1.Location = new System.Drawing.Point(480, 296);
		this.button1.Name = "button1";
		this.button1.Size = new System.Drawing.Size(88, 23);
		this.button1.TabIndex = 8;
		this.button1.Text = "Export POP";
		this.button1.Click += new System.EventHandler(this.button1_Click_1);
		// 
		// comboBox1
		// 
		this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBox1.Location = new System.Drawing.Point(182, 40);
		this.comboBox1.Name = "comboBox1";
		this.comboBox1.Size = new System.Drawing.Size(226, 21);
		this.comboBox1.TabIndex = 2;
		this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
		// 
		// comboBox2
		// 
		this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBox2.Location = new System.Drawing.Point(312, 8);
		this.comboBox2.Name = "comboBox2";
		this.comboBox2.Size = new System.Drawing.Size(96, 21);
		this.comboBox2.TabIndex = 1;
		this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.ForeColor = System.Drawing.Color.Navy;
		this.label1.Location = new System.Drawing.Point(120, 44);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(49, 16);
		this.label1.TabIndex = 14;
		this.label1.Text = "Période :";
		// 
		// dataSet1
		// 
		this.dataSet1.DataSetName = "NewDataSet";
		this.dataSet1.Locale = new System.Globalization.CultureInfo("en-US");
		// 
		// dataGrid1
		// 
		this.dataGrid1.AllowSorting = false;
		this.dataGrid1.AlternatingBackColor = System.Drawing.Color.Lavender;
		this.dataGrid1.BackColor = System.Drawing.Color.WhiteSmoke;
		this.dataGrid1.BackgroundColor = System.Drawing.Color.LightGray;
		this.dataGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.dataGrid1.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
		this.dataGrid1.CaptionForeColor = System.Drawing.Color.MidnightBlue;
		this.dataGrid1.CaptionText = "Panier";
		this.dataGrid1.DataMember = "";
		this.dataGrid1.FlatMode = true;
		this.dataGrid1.Font = new System.Drawing.Font("Tahoma", 8F);
		this.dataGrid1.ForeColor = System.Drawing.Color.MidnightBlue;
		this.dataGrid1.GridLineColor = System.Drawing.Color.Gainsboro;
		this.dataGrid1.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
		this.dataGrid1.HeaderBackColor = System.Drawing.Color.MidnightBlue;
		this.dataGrid1.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
		this.dataGrid1.HeaderForeColor = System.Drawing.Color.WhiteSmoke;
		this.dataGrid1.LinkColor = System.Drawing.Color.Teal;
		this.dataGrid1.Location = new System.Drawing.Point(8, 70);
		this.dataGrid1.Name = "dataGrid1";
		this.dataGrid1.ParentRowsBackColor = System.Drawing.Color.Gainsboro;
		this.dataGrid1.ParentRowsForeColor = System.Drawing.Color.MidnightBlue;
		this.dataGrid1.ReadOnly = true;
		this.dataGrid1.SelectionBackColor = System.Drawing.Color.CadetBlue;
		this.dataGrid1.SelectionForeColor = System.Drawing.Color.WhiteSmoke;
		this.dataGrid1.Size = new System.Drawing.Size(464, 112);
		this.dataGrid1.TabIndex = 16;
		// 
		// pictureBox1
		// 
		this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
		this.pictureBox1.Location = new System.Drawing.Point(488, 8);
		this.pictureBox1.Name = "pictureBox1";
		this.pictureBox1.Size = new System.Drawing.Size(80, 72);
		this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		this.pictureBox1.TabIndex = 17;
		this.pictureBox1.TabStop = false;
		// 
		// pictureBox2
		// 
		this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
		this.pictureBox2.Location = new System.Drawing.Point(16, 8);
		this.pictureBox2.Name = "pictureBox2";
		this.pictureBox2.Size = new System.Drawing.Size(88, 56);
		this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		this.pictureBox2.TabIndex = 18;
		this.pictureBox2.TabStop = false;
		// 
		// buttonQuitter
		// 
		this.buttonQuitter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.buttonQuitter.ForeColor = System.Drawing.Color.Navy;
		this.buttonQuitter.Location = new System.Drawing.Point(480, 364);
		this.buttonQuitter.Name = "buttonQuitter";
		this.buttonQuitter.Size = new System.Drawing.Size(88, 23);
		this.buttonQuitter.TabIndex = 9;
		this.buttonQuitter.Text = "Quitter";
		this.buttonQuitter.Click += new System.EventHandler(this.buttonQuitter_Click);
		// 
		// textBoxLogin
		// 
		this.textBoxLogin.Location = new System.Drawing.Point(96, 191);
		this.textBoxLogin.Name = "textBoxLogin";
		this.textBoxLogin.Size = new System.Drawing.Size(88, 20);
		this.textBoxLogin.TabIndex = 3;
		this.textBoxLogin.Text = "";
		// 
		// textBoxPasswd
		// 
		this.textBoxPasswd.Location = new System.Drawing.Point(96, 215);
		this.textBoxPasswd.Name = "textBoxPasswd";
		this.textBoxPasswd.PasswordChar = '*';
		this.textBoxPasswd.Size = new System.Drawing.Size(88, 20);
		this.textBoxPasswd.TabIndex = 4;
		this.textBoxPasswd.Text = "";
		// 
		// lblLogin
		// 
		this.lblLogin.AutoSize = true;
		this.lblLogin.BackColor = System.Drawing.Color.Transparent;
		this.lblLogin.ForeColor = System.Drawing.Color.Navy;
		this.lblLogin.Location = new System.Drawing.Point(56, 195);
		this.lblLogin.Name = "lblLogin";
		this.lblLogin.Size = new System.Drawing.Size(38, 16);
		this.lblLogin.TabIndex = 24;
		this.lblLogin.Text = "Login :";
		// 
		// lblMdp
		// 
		this.lblMdp.AutoSize = true;
		this.lblMdp.BackColor = System.Drawing.Color.Transparent;
		this.lblMdp.ForeColor = System.Drawing.Color.Navy;
		this.lblMdp.Location = new System.Drawing.Point(16, 219);
		this.lblMdp.Name = "lblMdp";
		this.lblMdp.Size = new System.Drawing.Size(78, 16);
		this.lblMdp.TabIndex = 25;
		this.lblMdp.Text = "Mot de passe :";
		// 
		// richTextBoxComment
		// 
		this.richTextBoxComment.Location = new System.Drawing.Point(280, 207);
		this.richTextBoxComment.Name = "richTextBoxComment";
		this.richTextBoxComment.Size = new System.Drawing.Size(184, 145);
		this.richTextBoxComment.TabIndex = 26;
		this.richTextBoxComment.Text = "";
		// 
		// lblComment
		// 
		this.lblComment.BackColor = System.Drawing.Color.Transparent;
		this.lblComment.ForeColor = System.Drawing.Color.Navy;
		this.lblComment.Location = new System.Drawing.Point(300, 190);
		this.lblComment.Name = "lblComment";
		this.lblComment.Size = new System.Drawing.Size(144, 16);
		this.lblComment.TabIndex = 27;
		this.lblComment.Text = "Commentaires (facultatif)";
		// 
		// lblEpmsi
		// 
		this.lblEpmsi.BackColor = System.Drawing.Color.PowderBlue;
		this.lblEpmsi.Location = new System.Drawing.Point(8, 187);
		this.lblEpmsi.Name = "lblEpmsi";
		this.lblEpmsi.Size = new System.Drawing.Size(464, 205);
		this.lblEpmsi.TabIndex = 28;
		// 
		// textBoxFiness
		// 
		this.textBoxFiness.Location = new System.Drawing.Point(182, 8);
		this.textBoxFiness.MaxLength = 9;
		this.textBoxFiness.Name = "textBoxFiness";
		this.textBoxFiness.Size = new System.Drawing.Size(68, 20);
		this.textBoxFiness.TabIndex = 0;
		this.textBoxFiness.Text = "";
		this.textBoxFiness.Leave += new System.EventHandler(this.textBoxFiness_Leave);
		// 
		// label5
		// 
		this.label5.AutoSize = true;
		this.label5.ForeColor = System.Drawing.Color.Navy;
		this.label5.Location = new System.Drawing.Point(125, 12);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(44, 16);
		this.label5.TabIndex = 30;
		this.label5.Text = "Finess :";
		// 
		// label6
		// 
		this.label6.AutoSize = true;
		this.label6.ForeColor = System.Drawing.Color.Navy;
		this.label6.Location = new System.Drawing.Point(264, 12);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(43, 16);
		this.label6.TabIndex = 31;
		this.label6.Text = "Année :";
		// 
		// buttonRapport
		// 
		this.buttonRapport.BackColor = System.Drawing.Color.Transparent;
		this.buttonRapport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.buttonRapport.ForeColor = System.Drawing.Color.Navy;
		this.buttonRapport.Location = new System.Drawing.Point(280, 361);
		this.buttonRapport.Name = "buttonRapport";
		this.buttonRapport.Size = new System.Drawing.Size(88, 23);
		this.buttonRapport.TabIndex = 32;
		this.buttonRapport.Text = "Rapport";
		this.buttonRapport.Click += new System.EventHandler(this.buttonRapport_Click);
		// 
		// gbProxy
		// 
		this.gbProxy.BackColor = System.Drawing.Color.LightCyan;
		this.gbProxy.Controls.AddRange(new System.Windows.Forms.Control[] {
							this.gbProxyAuth,
							this.cbProxyAuth,
							this.label8,
							this.label7,
							this.tbProxyPort,
							this.tbProxyAdress});
		this.gbProxy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.gbProxy.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.gbProxy.ForeColor = System.Drawing.Color.Navy;
		this.gbProxy.Location = new System.Drawing.Point(16, 256);
		this.gbProxy.Name = "gbProxy";
		this.gbProxy.Size = new System.Drawing.Size(256, 128);
		this.gbProxy.TabIndex = 33;
		this.gbProxy.TabStop = false;
		this.gbProxy.Text = "Serveur proxy";
		// 
		// gbProxyAuth
		// 
		this.gbProxyAuth.Controls.AddRange(new System.Windows.Forms.Control[] {
							this.tbProxyPwd,
							this.tbProxyLogin,
							this.label10,
							this.label9});
		this.gbProxyAuth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.gbProxyAuth.Location = new System.Drawing.Point(8, 58);
		this.gbProxyAuth.Name = "gbProxyAuth";
		this.gbProxyAuth.Size = new System.Drawing.Size(200, 62);
		this.gbProxyAuth.TabIndex = 38;
		this.gbProxyAuth.TabStop = false;
		// 
		// tbProxyPwd
		// 
		this.tbProxyPwd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.tbProxyPwd.Location = new System.Drawing.Point(86, 36);
		this.tbProxyPwd.Name = "tbProxyPwd";
		this.tbProxyPwd.PasswordChar = '*';
		this.tbProxyPwd.TabIndex = 40;
		this.tbProxyPwd.Text = "";
		// 
		// tbProxyLogin
		// 
		this.tbProxyLogin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.tbProxyLogin.Location = new System.Drawing.Point(86, 11);
		this.tbProxyLogin.Name = "tbProxyLogin";
		this.tbProxyLogin.TabIndex = 39;
		this.tbProxyLogin.Text = "";
		// 
		// label10
		// 
		this.label10.AutoSize = true;
		this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.label10.ForeColor = System.Drawing.Color.Navy;
		this.label10.Location = new System.Drawing.Point(7, 40);
		this.label10.Name = "label10";
		this.label10.Size = new System.Drawing.Size(78, 16);
		this.label10.TabIndex = 38;
		this.label10.Text = "Mot de passe :";
		// 
		// label9
		// 
		this.label9.AutoSize = true;
		this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.label9.ForeColor = System.Drawing.Color.Navy;
		this.label9.Location = new System.Drawing.Point(47, 15);
		this.label9.Name = "label9";
		this.label9.Size = new System.Drawing.Size(38, 16);
		this.label9.TabIndex = 37;
		this.label9.Text = "Login :";
		// 
		// cbProxyAuth
		// 
		this.cbProxyAuth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.cbProxyAuth.ForeColor = System.Drawing.Color.Navy;
		this.cbProxyAuth.Location = new System.Drawing.Point(8, 38);
		this.cbProxyAuth.Name = "cbProxyAuth";
		this.cbProxyAuth.Size = new System.Drawing.Size(224, 24);
		this.cbProxyAuth.TabIndex = 35;
		this.cbProxyAuth.Text = "Nécessite une authentification";
		this.cbProxyAuth.CheckedChanged += new System.EventHandler(this.cbProxyAuth_CheckedChanged);
		// 
		// label8
		// 
		this.label8.AutoSize = true;
		this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.label8.Location = new System.Drawing.Point(164, 21);
		this.label8.Name = "label8";
		this.label8.Size = new System.Drawing.Size(31, 16);
		this.label8.TabIndex = 5;
		this.label8.Text = "Port :";
		// 
		// label7
		// 
		this.label7.AutoSize = true;
		this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.label7.Location = new System.Drawing.Point(8, 21);
		this.label7.Name = "label7";
		this.label7.Size = new System.Drawing.Size(52, 16);
		this.label7.TabIndex = 4;
		this.label7.Text = "Adresse :";
		// 
		// tbProxyPort
		// 
		this.tbProxyPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.tbProxyPort.Location = new System.Drawing.Point(200, 17);
		this.tbProxyPort.Name = "tbProxyPort";
		this.tbProxyPort.Size = new System.Drawing.Size(48, 20);
		this.tbProxyPort.TabIndex = 1;
		this.tbProxyPort.Text = "";
		// 
		// tbProxyAdress
		// 
		this.tbProxyAdress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.tbProxyAdress.Location = new System.Drawing.Point(60, 17);
		this.tbProxyAdress.Name = "tbProxyAdress";
		this.tbProxyAdress.TabIndex = 0;
		this.tbProxyAdress.Text = "";
		// 
		// cbProxy
		// 
		this.cbProxy.BackColor = System.Drawing.Color.Transparent;
		this.cbProxy.ForeColor = System.Drawing.Color.Navy;
		this.cbProxy.Location = new System.Drawing.Point(16, 240);
		this.cbProxy.Name = "cbProxy";
		this.cbProxy.Size = new System.Drawing.Size(224, 14);
		this.cbProxy.TabIndex = 34;
		this.cbProxy.Text = "Utiliser un serveur proxy";
		this.cbProxy.CheckedChanged += new System.EventHandler(this.cbProxy_CheckedChanged);
		// 
		// axXceedZip1
		// 
		this.axXceedZip1.Enabled = true;
		this.axXceedZip1.Location = new System.Drawing.Point(520, 248);
		this.axXceedZip1.Name = "axXceedZip1";
		this.axXceedZip1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axXceedZip1.OcxState")));
		this.axXceedZip1.Size = new System.Drawing.Size(32, 32);
		this.axXceedZip1.TabIndex = 35;
		// 
		// Interface_graphique
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.BackColor = System.Drawing.Color.LightSkyBlue;
		this.ClientSize = new System.Drawing.Size(578, 395);
		this.Controls.AddRange(new System.Windows.Forms.Control[] {
							this.axXceedZip1,
							this.cbProxy,
							this.gbProxy,
							this.buttonRapport,
							this.label6,
							this.label5,
							this.lblMdp,
							this.lblLogin,
							this.label1,
							this.textBoxFiness,
							this.lblComment,
							this.richTextBoxComment,
							this.textBoxPasswd,
							this.textBoxLogin,
							this.buttonQuitter,
							this.pictureBox2,
							this.pictureBox1,
							this.dataGrid1,
							this.comboBox2,
							this.comboBox1,
							this.button1,
							this.buttonVidePanier,
							this.buttonEnleveFichier,
							this.buttonEpmsi,
							this.lblEpmsi});
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MaximizeBox = false;
		this.Menu = this.mainMenu1;
		this.Name = "Interface_graphique";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Closing += new System.ComponentModel.CancelEventHandler(this.Interface_graphique_Closing);
		this.Load += new System.EventHandler(this.Interface_graphique_Load);
		((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
		this.gbProxy.ResumeLayout(false);
		this.gbProxyAuth.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.axXceedZip1)).EndInit();
		this.ResumeLayout(false);

	}
    #endregion

    /// <summary>
    /// Le point d'entrée principal de l'application.
    /// </summary>
    [STAThread]
    static void Main()
    {
        bool bPremiereInstance;
        string sNomMutex = "UNE CHAINE QUELCONQUE ET UNIQUE D'E-POP";
        // The named mutex is requested with initial ownership; bPremiereInstance comes back false
        // when another process already holds that name.
        System.Threading.Mutex monMutex = new System.Threading.Mutex(true, sNomMutex, out bPremiereInstance);
        // A second copy of the program just returns without showing a window; the first copy
        // releases the mutex once its message loop ends.
        if (bPremiereInstance)
        {
            Application.Run(new Interface_graphique());
            monMutex.ReleaseMutex();
        }
        return;
    }

    /// <summary>
    /// Reads the saved settings back into the controls; it has to run after the Load handler has
    /// filled both combo boxes, because it restores stored list indexes.
    /// </summary>
    private void restaurerParam()
    {
        string nom_appli = Application.ExecutablePath.ToString();
        FileInfo fic = new FileInfo(nom_appli);
        nom_appli = fic.DirectoryName;
        IniFile ini = new IniFile(nom_appli + @"\epop.ini");
        textBoxFiness.Text = ini.IniReadValue("parametre", "finess");
        try
        {
            // The year is stored as a list index, not as a year; a missing or non-numeric value,
            // or an index past the end of the list, throws and falls back to the first item.
            comboBox2.SelectedIndex = Convert.ToInt32(ini.IniReadValue("parametre", "annee").Trim());
        }
        catch
        {
            comboBox2.SelectedIndex = 0;
        }
        try
        {
            // The period is restored the same way as the year, with the first item as the
            // fallback.
            comboBox1.SelectedIndex = Convert.ToInt32(ini.IniReadValue("parametre", "trimestre").Trim());
        }
        catch
        {
            comboBox1.SelectedIndex = 0;
        }
        tbProxyAdress.Text = ini.IniReadValue("proxy", "host").Trim();
        tbProxyPort.Text = ini.IniReadValue("proxy", "port").Trim();
        // Only the exact text "1" turns the option on; any other value, including a missing key,
        // leaves it off.
        cbProxy.Checked = (ini.IniReadValue("proxy", "useproxy").Trim() == "1");
        // Setting Enabled here as well covers the case where Checked keeps its value, since
        // CheckedChanged only fires on an actual change.
        gbProxy.Enabled = cbProxy.Checked;
        cbProxyAuth.Checked = (ini.IniReadValue("proxy", "useproxyauth").Trim() == "1");
        gbProxyAuth.Enabled = cbProxyAuth.Checked;
    }
    /// <summary>
    /// Writes the current FINESS, year index, period index and proxy options to epop.ini next to
    /// the executable; the proxy login and password are not written.
    /// </summary>
    private void sauverParam()
    {
        string nom_appli = Application.ExecutablePath.ToString();
        FileInfo fic = new FileInfo(nom_appli);
        nom_appli = fic.DirectoryName;
        IniFile ini = new IniFile(nom_appli + @"\epop.ini");
        ini.IniWriteValue("parametre", "finess", textBoxFiness.Text.Trim());
        ini.IniWriteValue("parametre", "annee", comboBox2.SelectedIndex.ToString());
        ini.IniWriteValue("parametre", "trimestre", comboBox1.SelectedIndex.ToString());
        if (cbProxy.Checked) ini.IniWriteValue("proxy", "useproxy", "1");
        else ini.IniWriteValue("proxy", "useproxy", "0");
        ini.IniWriteValue("proxy", "host", tbProxyAdress.Text.Trim());
        ini.IniWriteValue("proxy", "port", tbProxyPort.Text.Trim());
        if (cbProxyAuth.Checked) ini.IniWriteValue("proxy", "useproxyauth", "1");
        else ini.IniWriteValue("proxy", "useproxyauth", "0");
    }

    /// <summary>
    /// Adds a top-level menu with one entry per processing label from Traitements; the Load handler
    /// calls it after creating OTraitements, which it needs.
    /// </summary>
    private void doMenuTraitements()
    {
        MenuItem oMenu;

        int i = 0; // Création du menu des traitements
        string[] tLibelles = OTraitements.sGetLibelles();
        // Slot 0 of chargeMenu stays empty and entries 1 to n-1 hold the labels, so three labels
        // give n = 4 and items 1, 2 and 3 built from labels 0, 1 and 2.
        int n = tLibelles.Length + 1;
        MenuItem[] chargeMenu = new MenuItem[n];
        oMenu = new MenuItem();
        oMenu.Text = "Traitement(s)";
        oMenu.Click += new EventHandler(menuAjoutFichier_Click);
        for (i = 1; i < n; i++)
        {
            // The handler receives the clicked item and uses its Text as the key for the
            // extension, type and validation lookups in Traitements.
            chargeMenu[i] = new MenuItem(tLibelles[i - 1], new EventHandler(this.menuAjoutFichier_Click));
            oMenu.MenuItems.Add(chargeMenu[i]);
        }
        mainMenu1.MenuItems.Add(oMenu);
    }

    /// <summary>
    /// Clears the grid and dataset, then reloads from log\panier.xml only when the basket has
    /// files; an empty basket leaves an empty grid, and callers run generePanierXML first so the
    /// file matches the basket.
    /// </summary>
    public void affichePanier(Panier OPanier)
    {
        dataGrid1.DataSource = null;
        dataSet1.Clear();
        if (OPanier.getNbFichiersPanier() > 0)
        {
            dataSet1.ReadXml(sPathApplication + "\\log\\panier.xml");
            dataGrid1.DataSource = dataSet1;
            // Binds the grid to the table formed by the fichier elements of panier.xml.
            dataGrid1.DataMember = "fichier";
        }
    }
    /// <summary>
    /// Adds one file to the basket for the processing chosen in the menu; the FINESS must be valid
    /// first, because it is captured here into the static field.
    /// </summary>
    private void menuAjoutFichier_Click(object sender, System.EventArgs e)
    {
        // FinessFormat returns 0 for a valid number; any other value stops the add and puts the
        // focus back in the FINESS box.
        if (Utils.FinessFormat(textBoxFiness.Text) != 0)
        {
            MessageBox.Show("Numéro Finess incorrect", "e-POP");
            textBoxFiness.Select();
            return;
        }
        textBoxFiness.Text = textBoxFiness.Text.ToUpper();
        finess = textBoxFiness.Text;
        try
        {
            MenuItem sel_item = (MenuItem)sender;
            openFileDialog1.InitialDirectory = ".";
            // Labels the file filter with the processing name while still accepting any extension.
            openFileDialog1.Filter = "Fichier " + sel_item.Text + "(*.*)|*.*";
            if (DialogResult.OK == openFileDialog1.ShowDialog())
            {
                string path_fichier = openFileDialog1.FileName;
                path_fichier = Path.GetDirectoryName(path_fichier);
                // Files picked from inside the program folder or any folder below it are refused.
                if (!isThePathCorrect(path_fichier))
                {
                    MessageBox.Show("Vous ne pouvez pas ajouter ce fichier depuis ce répertoire", "e-POP");
                    return;
                }
                Panier.tRetourPanier trp = OPanier.AjoutFichierPanier(openFileDialog1.FileName,
                            OTraitements.sGetExtension(sel_item.Text), sel_item.Text,
                            OTraitements.sGetType(sel_item.Text), "", OTraitements.sGetValidation(sel_item.Text));
                // The XML file and the grid are refreshed only when Panier reports AjoutPanierOK;
                // any other result leaves the display as it was.
                if (trp == Panier.tRetourPanier.AjoutPanierOK)  // Ajout OK
                {
                    OPanier.generePanierXML();
                    affichePanier(OPanier);
                }
            }
        }
        catch (Exception e1)
        {
            // Any exception raised while picking or adding the file is shown as a message instead
            // of escaping the handler.
            MessageBox.Show(e1.Message, "e-POP");
        }
    }

    /// <summary>
    /// Asks for confirmation with OK and Cancel buttons; returns true only when OK is chosen.
    /// </summary>
    public static bool afficheDialogue(string sMessage)
    {
        DialogResult dresult = MessageBox.Show(sMessage, "ATTENTION !", MessageBoxButtons.OKCancel);
        if (dresult == DialogResult.OK)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Empties the basket after confirmation; with an empty basket it returns at once without
    /// asking.
    /// </summary>
    private void button1_Click(object sender, System.EventArgs e)
    {
        if (OPanier.getNbFichiersPanier() == 0) return;
        if (afficheDialogue("Vous allez effacer le panier. Etes vous sûr de vouloir continuer ?"))
        {
            OPanier.VidePanier();
            OPanier.generePanierXML();
            affichePanier(OPanier);
        }
    }
    /// <summary>
    /// Saves the basket as a zip in a folder chosen by the user; an empty basket is refused before
    /// the folder dialog opens.
    /// </summary>
    private void menuItem3_Click(object sender, System.EventArgs e)
    {
        if (OPanier.getNbFichiersPanier() == 0)
        {
            MessageBox.Show("Le panier est vide, vous ne pouvez pas l'enregistrer", "e-POP");
            return;
        }
        DialogResult dialogResult1 = OExplorateur.ShowDialog();
        switch (dialogResult1)
        {
            case DialogResult.OK:
                string strExportFilePath = OExplorateur.sGetChemin() + "\\";
                // Appending a separator and cutting at the last one gives the chosen path without
                // its trailing separator: D:\out becomes D:\out\ and then D:\out again, so it can
                // be checked against the program folder.
                strExportFilePath = strExportFilePath.Substring(0, strExportFilePath.LastIndexOf("\\"));
                if (!isThePathCorrect(strExportFilePath))
                {
                    MessageBox.Show("Vous ne pouvez pas enregistrer le panier dans le répertoire d'installation", "e-POP");
                    return;
                }
                // Period number is the list index plus one, so the second period gives 2.
                string sTrimestreNum = Convert.ToString(comboBox1.SelectedIndex + 1);
                // The file is named FINESS.year.period.panier.zip, so with period index 1 the name
                // ends in .2.panier.zip.
                Panier.tRetourPanier trp = OPanier.bEnregistrePanier(OExplorateur.sGetChemin() + "\\", finess + "." + annee + "." + sTrimestreNum + ".panier.zip");
                if (trp == Panier.tRetourPanier.EnregistrePanierOK) // Enregistrement OK
                {
                    MessageBox.Show("Le panier a été enregistré avec succès dans " + OExplorateur.sGetChemin() + "\\", "e-POP");
                }
                return;

            // Cancel only hides the folder dialog and saves nothing.
            case DialogResult.Cancel:
                OExplorateur.Hide();
                return;
        }
    }

    /// <summary>
    /// Replaces the current basket with one read from a file, after confirmation when the current
    /// one is not empty.
    /// </summary>
    private void menuItem2_Click(object sender, System.EventArgs e)
    {
        //Ouvre un panier
        if (OPanier.getNbFichiersPanier() != 0)
        {
            if (!afficheDialogue("Ouvrir un panier vous fera perdre le panier courant. Etes vous sûr de vouloir continuer ?")) return;
        }
        openFileDialog1.InitialDirectory = ".";
        openFileDialog1.Filter = "Fichier panier (*.*)|*.*";
        if (DialogResult.OK == openFileDialog1.ShowDialog())
        {
            Panier.tRetourPanier trp = OPanier.bOuvrePanier(openFileDialog1.FileName);
            // The XML file and grid are refreshed whatever bOuvrePanier returned, so the display
            // shows whatever state Panier is left in; the success message appears only on
            // OuvrePanierOK.
            OPanier.generePanierXML();
            affichePanier(OPanier);
            if (trp == Panier.tRetourPanier.OuvrePanierOK)
            {
                MessageBox.Show("L'import du panier " + openFileDialog1.FileName + " a réussi", "e-POP");
            }
        }
    }

    /// <summary>
    /// Removes the selected grid row from the basket; CurrentRowIndex is -1 when no row is
    /// selected.
    /// </summary>
    private void button2_Click(object sender, System.EventArgs e)
    {
        //Retire la ligne selectionnee dans le DataGrid et met a jour le dataset
        int selected_row = dataGrid1.CurrentRowIndex;
        if (selected_row != -1)
        {
            if (afficheDialogue("Vous allez enlever un fichier. Etes vous sûr de vouloir continuer ?"))
            {
                // The grid index is passed straight to Panier, which works because sorting is
                // turned off on the grid and its rows follow the order of panier.xml.
                OPanier.RetireFichierPanier(selected_row);
                OPanier.generePanierXML();
                affichePanier(OPanier);
                // Moves the selection back to the first row once the grid has been reloaded.
                dataGrid1.CurrentRowIndex = 0;
            }
        }
    }


    /// <summary>
    /// Opens the last HTML report only when it exists; otherwise the click does nothing.
    /// </summary>
    private void buttonRapport_Click(object sender, System.EventArgs e)
    {
        if (File.Exists(sPathApplication + "\\log\\log.html"))
        {
            Utils.OuvreDocument(sPathApplication + "\\log\\log.html");
        }
    }

    /// <summary>
    /// Exports the basket to a folder rather than uploading it.
    /// </summary>
    private void button1_Click_1(object sender, System.EventArgs e)
    {
        exportPanier(false);
    }

    private void buttonEpmsi_Click(object sender, System.EventArgs e)
    {
        // Settings are saved before the upload starts, so they persist even if the upload fails
        // partway.
        sauverParam();
        Cursor.Current = Cursors.AppStarting;
        exportPanier(true);
        Cursor.Current = Cursors.Default;
    }
    /// <summary>
    /// Runs either the folder export or the upload to e-PMSI for the whole basket; both branches
    /// first compute a version string over the program files.
    /// </summary>
    private void exportPanier(bool bEpmsi)
    {
        if (OPanier.getNbFichiersPanier() == 0)
        {
            MessageBox.Show("Le panier est vide, vous ne pouvez pas l'exporter", "e-POP");
            return;
        }

        ControlIntegrite CI = new ControlIntegrite();
        // Two extra slots hold the executable and epop.cfg ahead of the configuration files, so
        // three configuration files give an array of five paths.
        string[] pathAControler = new string[tListFilesConfig.Length + 2];

        pathAControler[0] = sPathApplication + "\\e-POP.exe";
        pathAControler[1] = sPathApplication + "\\epop.cfg";
        for (int i = 0; i < tListFilesConfig.Length; i++)
        {
            pathAControler[i+2] = tListFilesConfig[i];
        }

        // sVers is passed to ExportPanier on export, and on upload it is sent as SignVerProd and
        // used to rewrite each zip.
        String sVers = CI.CalculVersion(pathAControler);

        if (!bEpmsi)
        {
            DialogResult dialogResult1 = OExplorateur.ShowDialog();
            switch (dialogResult1)
            {
                case DialogResult.OK:
                    string strExportFilePath = OExplorateur.sGetChemin() + "\\";
                    strExportFilePath = strExportFilePath.Substring(0, strExportFilePath.LastIndexOf("\\"));
                    // Exporting into the program folder or any folder below it is refused.
                    if (!isThePathCorrect(strExportFilePath))
                    {
                        MessageBox.Show("Vous ne pouvez pas exporter le panier dans le répertoire d'installation", "e-POP");
                        return;
                    }
                    Panier.tRetourPanier trp;
                    trp = OPanier.ExportPanier(OExplorateur.sGetChemin() + "\\", sVers);

                    // ExportPanier reports success with ExportEpmsiOK; any other value shows a
                    // failure message and points to the report.
                    if (trp != Panier.tRetourPanier.ExportEpmsiOK) // Export non OK
                    {
                        MessageBox.Show("Impossible d'exporter le panier, consultez le rapport", "e-POP");
                        return;
                    }
                    MessageBox.Show("L'export du panier a réussi dans " + OExplorateur.sGetChemin() + "\\", "e-POP");
                    Utils.OuvreDocument(sPathApplication + "\\log\\log.html");
                    return;
                case DialogResult.Cancel:
                    OExplorateur.Hide();
                    return;
            }
        }
        if (bEpmsi)
        {
            // The report is overwritten at each upload, not appended to, and written in the system
            // default encoding.
            StreamWriter log = new StreamWriter(sPathApplication + "\\log\\log.html", false, System.Text.Encoding.Default);
            log.WriteLine("<html>");
            log.WriteLine("<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\"><title>Rapport d'envoi e-PMSI</title></head><body>");
            // When the server does not answer, the report records that and is opened, and nothing
            // is sent.
            if (!WebUtils.isUrlResponding(urlePMSI, tbProxyLogin.Text, tbProxyPwd.Text))
            {
                log.WriteLine("--------------------------------------<br>");
                log.WriteLine(" Rapport d'envoi e-PMSI<br>");
                log.WriteLine(" Date d'envoi : " + DateTime.Now.ToString() + "<br>");
                log.WriteLine(" L'application e-PMSI ne repond pas, vos fichiers n'ont pas pu etre transmis<br>");
                log.WriteLine("--------------------------------------<br><br></html>");
                log.WriteLine("</body></html>");
                log.Close();
                Utils.OuvreDocument(sPathApplication + "\\log\\log.html");
                return;
            }
            log.WriteLine("--------------------------------------<br>");
            log.WriteLine(" Rapport d'envoi e-PMSI<br>");
            log.WriteLine(" Date d'envoi : " + DateTime.Now.ToString() + "<br>");
            log.WriteLine(" Naviguer sur e-PMSI : <a href=" + urlePMSI + "accueil.jsp> e-PMSI</a><br>");
            log.WriteLine("--------------------------------------<br><br>");

            // Each file takes two requests: a check sent to checkEpopUpload.do, then, only when
            // that check answers exactly OK, the upload to epopUpload.do.
            Panier.tPanier[] tp = OPanier.getPanier();
            FormClient oForm = new FormClient();
            for (int i = 0; i < OPanier.getNbFichiersPanier(); i++)
            {
                log.WriteLine("Fichier : " + tp[i].sFilePath + "<br>");
                try
                {
                    // The same form object is reused for every file, so it is cleared first to
                    // drop the fields added for the previous one.
                    oForm.Clear();
                    oForm.Add("id", textBoxLogin.Text);
                    oForm.Add("passwd", textBoxPasswd.Text);
                    oForm.Add("champPmsi", sChampPmsi);
                    oForm.Add("year", annee);
                    // Period number by upload area: ssr doubles index plus one, so the first two
                    // periods send 2 and 4, while mco and had send index plus one, so 1 and 2.
                    if (sChampPmsi == "ssr")
                        oForm.Add("trimestre", Convert.ToString((comboBox1.SelectedIndex + 1) * 2));
                    else if (sChampPmsi == "mco")
                        oForm.Add("trimestre", Convert.ToString((comboBox1.SelectedIndex + 1) ));
                    else if (sChampPmsi == "had")
                        oForm.Add("trimestre", Convert.ToString((comboBox1.SelectedIndex + 1)));
                    else
                        oForm.Add("trimestre", "trimestre non défini");
                    oForm.Add("applicationType", "mat2a");
                    oForm.Add("archiveType", tp[i].sExtension);
                    System.Net.HttpWebResponse resp = oForm.Submit(urlePMSI+"checkEpopUpload.do", tbProxyLogin.Text, tbProxyPwd.Text);
                    System.IO.Stream respStr = resp.GetResponseStream();
                    byte[] respBuf = new byte[512];
                    // The reply is read in chunks of up to 512 bytes, each decoded with the
                    // default encoding and joined, until Read returns 0.
                    int count = respStr.Read(respBuf, 0, 512);
                    string rReponse = "";
                    while (count > 0)
                    {
                        rReponse += System.Text.Encoding.Default.GetString(respBuf, 0, count);
                        count = respStr.Read(respBuf, 0, 512);
                    }
                    resp.Close();
                    respStr.Close();
                    // The check fields stay in the form, so the upload sends them again along with
                    // the comment, signature, version and file added below.
                    if (rReponse.Trim() == "OK")
                    {
                        oForm.Add("comment", Utils.sMajuscules(richTextBoxComment.Text));
                        oForm.Add("securityCheck", tp[i].sSignature);
                        string newFilePath;
                        FileInfo fic;
                        // Entries with a non-empty sType get the computed version sVers; entries
                        // with an empty sType get sVerGenrsa, and both are rewritten into the tmp
                        // folder by ChangFmtZip.
                        if (tp[i].sType != "") // si fichier d'anonmystion, ajout de la version adequate
                        {
                            oForm.Add("SignVerProd", sVers);
                            if (!OPanier.ChangFmtZip(sVers, tp[i], sPathApplication + "\\tmp\\", out newFilePath))
                            {
                                log.WriteLine("<br>Le fichier " + tp[i].sFilePath + "est non conforme. Il est donc impossible de l'envoyer.<br>");
                            }
                            fic = new FileInfo(newFilePath);
                        }
                        else
                        {
                            oForm.Add("SignVerProd", sVerGenrsa);
                            if (!OPanier.ChangFmtZip(sVers, tp[i], sPathApplication + "\\tmp\\", out newFilePath))
                            {
                                log.WriteLine("<br>Le fichier " + tp[i].sFilePath + "est non conforme. Il est donc impossible de l'envoyer.<br>");
                            }
                            fic = new FileInfo(newFilePath);
                        }
                        // When the rewritten file is missing, the report notes it and the upload
                        // request is still sent without a theFile field.
                        if (fic.Exists)
                        {
                            oForm.Add("theFile", fic);
                        }
                        else
                        {
                            log.WriteLine("<br>Le fichier " + tp[i].sFilePath + "est absent. Il est donc impossible de l'envoyer.<br>");
                        }
                        resp = oForm.Submit(urlePMSI+"epopUpload.do", tbProxyLogin.Text, tbProxyPwd.Text);
                        respStr = resp.GetResponseStream();
                        respBuf = new byte[512];
                        count = respStr.Read(respBuf, 0, 512);
                        while (count > 0)
                        {
                            // The server reply is written into the HTML report as received, one
                            // chunk per line.
                            log.WriteLine(System.Text.Encoding.Default.GetString(respBuf, 0, count));
                            count = respStr.Read(respBuf, 0, 512);
                        }
                        resp.Close();
                        respStr.Close();
                        log.WriteLine("<br>");
                    }
                    else
                    {
                        log.WriteLine("<br>Impossible d'envoyer le fichier<br>" + rReponse + "<br>");
                    }
                }
                catch (Exception ex)
                {
                    // An exception is recorded for the current file only, and the loop goes on
                    // with the next file.
                    log.WriteLine("Erreur : problème de connexion à e-PMSI :<br>" + ex.ToString() + "<br>");
                    log.WriteLine("</body></html>");
                }
                log.WriteLine("--------------------------------------<br><br>");
            }
            log.WriteLine("</body></html>");
            log.Close();
            MessageBox.Show("Le panier a été envoyé à e-PMSI, consultez le rapport d'envoi", "e-POP");
            Utils.OuvreDocument(sPathApplication + "\\log\\log.html");
            // Generation de l'archive de sauvegarde
            String sZip = "";

            // Backup name is day, month, four-digit year, hour, minute and second, each
            // zero-padded: day 3 of month 7 at 9:05:01 gives 0307, then the year, then 090501.zip.
            sZip = DateTime.Now.Day.ToString().PadLeft(2, '0') +
                DateTime.Now.Month.ToString().PadLeft(2, '0') +
                DateTime.Now.Year.ToString().PadLeft(4, '0') +
                DateTime.Now.Hour.ToString().PadLeft(2, '0') +
                DateTime.Now.Minute.ToString().PadLeft(2, '0') +
                DateTime.Now.Second.ToString().PadLeft(2, '0') +
                ".zip";
            // The backup is saved for the whole basket whatever happened to each file.
            OPanier.bEnregistrePanier(Panier.sDirSauvegarde, sZip);
            // MAJ du journal
            StreamReader fichierJournal = new StreamReader(Panier.sDirLog + Panier.sFileJournal);
            string str = fichierJournal.ReadToEnd();
            fichierJournal.Close();
            // Drops the first 12 characters, which is the length of the opening <journalpop> tag,
            // so a new entry can be written just after a fresh opening tag; this expects the file
            // to start with that tag, as it does when the Load handler or the Journal menu creates
            // it.
            str = str.Substring(12, str.Length - 12);
            string XMLlog = "<journalpop>\n<journal>\n" + "<Date>" + DateTime.Now.ToString() + "</Date>\n";
            XMLlog += "<Tache>Envoi e-PMSI</Tache>\n";
            XMLlog += "<Nb_fichiers>" + OPanier.getNbFichiersPanier().ToString() + "</Nb_fichiers>\n";
            XMLlog += "<Types_fichiers>";
            for (int i = 0; i < OPanier.getNbFichiersPanier(); i++)
            {
                XMLlog += tp[i].sExtension + " ";
            }
            XMLlog += "</Types_fichiers>\n";
            XMLlog += "<Fichier>" + Panier.sDirSauvegarde + sZip + "</Fichier>\n</journal>";
            // The new entry is written first and the old content after it, so the newest entry
            // comes first in the journal.
            StreamWriter fjournal = new StreamWriter(Panier.sDirLog + Panier.sFileJournal);
            fjournal.Write(XMLlog);
            fjournal.Write(str);
            fjournal.Close();
        }
        return;
    }


    /// <summary>
    /// Checks the installation, loads both configuration files, sets up the lists and colours,
    /// restores settings, and only then creates the explorer, processing and basket objects.
    /// </summary>
    private void Interface_graphique_Load(object sender, System.EventArgs e)   ////Formulaire Principal
    {
        bool bStart = true;
        string nom_appli = Application.ExecutablePath.ToString();
        FileInfo fic = new FileInfo(nom_appli);
        nom_appli = fic.DirectoryName;
        // Without epop.cfg the window is hidden and the application exits before any other setup.
        if (!System.IO.File.Exists(nom_appli + "\\epop.cfg"))
        {
            Visible = false;
            bStart = false;
            MessageBox.Show("Erreur de configuration : fichier epop.cfg absent", "e-POP");
            Application.Exit();
            return;
        }
        if (!Directory.Exists(nom_appli + "\\log\\")) Directory.CreateDirectory(nom_appli + "\\log\\");
        if (!Directory.Exists(nom_appli + "\\sauvegarde\\")) Directory.CreateDirectory(nom_appli + "\\sauvegarde\\");
        if (!Directory.Exists(nom_appli + "\\export\\")) Directory.CreateDirectory(nom_appli + "\\export\\");
        // The wks folder is emptied at each start by deleting it with its contents and creating it
        // again.
        if (!Directory.Exists(nom_appli + "\\wks\\")) Directory.CreateDirectory(nom_appli + "\\wks\\");
        else
        {
            Directory.Delete(nom_appli + "\\wks\\", true);
            Directory.CreateDirectory(nom_appli + "\\wks\\");
        }
        // Chargement de la configuration
        int nbFichier = 0;
        int iIndex = 0;
        string hTable = "";
        // First pass: only the attributes of the epop element are read; a read error is swallowed
        // and leaves earlier values in place.
        XmlTextReader oTextReader = new XmlTextReader(nom_appli + "\\epop.cfg");
        try
        {
            while (oTextReader.Read())
            {
                if (oTextReader.Name == "epop" && oTextReader.NodeType == XmlNodeType.Element)
                {
                    nbFichier = Convert.ToInt32(oTextReader.GetAttribute("nb_files"));
                    hTable = oTextReader.GetAttribute("signature");
                    sTypePop = oTextReader.GetAttribute("version");
                    urlePMSI = oTextReader.GetAttribute("urlePMSI");

                }
            }
        }
        catch (Exception)
        {
        }
        oTextReader.Close();
        // A second pass is needed because the array size is known only after nb_files has been
        // read.
        tListFilesConfig = new string[nbFichier];
        string unPath = "";
        oTextReader = new XmlTextReader(nom_appli + "\\epop.cfg");
        try
        {
            while (oTextReader.Read())
            {
                if (oTextReader.Name == "fichier" && oTextReader.NodeType == XmlNodeType.Element)
                {
                    // Read moves onto the text inside the element; that text is added straight
                    // after the program folder, so it has to start with a separator.
                    oTextReader.Read(); // lecture du noeud
                    unPath = nom_appli + oTextReader.Value.Trim();
                    // More fichier elements than nb_files raise an index error here, which the
                    // catch below swallows, ending the read.
                    tListFilesConfig[iIndex] = unPath;
                    iIndex = iIndex + 1;
                }
            }
        }
        catch (Exception)
        {
        }
        oTextReader.Close();
        // Every listed configuration file has to exist, or startup stops with a message naming the
        // first missing one.
        for (int i = 0; i < tListFilesConfig.Length; i++)
        {
            if (!System.IO.File.Exists(tListFilesConfig[i]))
            {
                Visible = false;
                bStart = false;
                MessageBox.Show("Erreur de configuration : fichier " + tListFilesConfig[i] + " absent", "e-POP");
                Application.Exit();
                return;
            }
        }
        ControlIntegrite CI = new ControlIntegrite();
        // The version is computed over the configuration files only, unlike the export check that
        // adds the executable and epop.cfg, and it must equal the signature attribute.
        string tVers = CI.CalculVersion(tListFilesConfig);
        if (tVers != hTable)
        {
            Visible = false;
            bStart = false;
            MessageBox.Show("Erreur de configuration : les fichiers systèmes sont corrompus.", "e-POP");
            Application.Exit();
            return;
        }

        // Each known element of pop_config.xml fills one static field from its text content.
        XmlTextReader xmlr = new XmlTextReader(nom_appli + "\\sys\\pop_config.xml");
        try
        {
            while (xmlr.Read())
            {
                if (xmlr.Name == "fichier_ano" && xmlr.NodeType == XmlNodeType.Element)
                {
                    xmlr.Read(); // lecture du noeud
                    sFichierAno = xmlr.Value.Trim();
                }
                if (xmlr.Name == "periodeLib" && xmlr.NodeType == XmlNodeType.Element)
                {
                    xmlr.Read(); // lecture du noeud
                    sPeriodLib = xmlr.Value.Trim();
                }
                if (xmlr.Name == "periode" && xmlr.NodeType == XmlNodeType.Element)
                {
                    xmlr.Read(); // lecture du noeud
                    iPeriod = Convert.ToInt32(xmlr.Value.Trim());
                }
                if (xmlr.Name == "background" && xmlr.NodeType == XmlNodeType.Element)
                {
                    xmlr.Read(); // lecture du noeud
                    sBackGround = xmlr.Value.Trim();
                }
                if (xmlr.Name == "epmsibackground" && xmlr.NodeType == XmlNodeType.Element)
                {
                    xmlr.Read(); // lecture du noeud
                    sEpmsiBackground = xmlr.Value.Trim();
                }
                if (xmlr.Name == "proxybackground" && xmlr.NodeType == XmlNodeType.Element)
                {
                    xmlr.Read(); // lecture du noeud
                    sProxyBackground = xmlr.Value.Trim();
                }
                if (xmlr.Name == "champpmsi" && xmlr.NodeType == XmlNodeType.Element)
                {
                    xmlr.Read(); // lecture du noeud
                    sChampPmsi = xmlr.Value.Trim();
                }
                if (xmlr.Name == "annee" && xmlr.NodeType == XmlNodeType.Element)
                {
                    xmlr.Read(); // lecture du noeud
                    sAnnee = xmlr.Value.Trim();
                    comboBox2.Items.Add(sAnnee);
                    // The year list holds the configured year and the next two, so a stored year
                    // index from 0 to 2 is valid.
                    comboBox2.Items.Add((Convert.ToInt32(sAnnee)+1).ToString());
                    comboBox2.Items.Add((Convert.ToInt32(sAnnee)+2).ToString());

                }
            }
        }
        catch
        {
            // Any read or number error shows one message; fields that were already read keep their
            // values.
            MessageBox.Show("Problème dans les fichiers de configuration");
            xmlr.Close();
        }

        xmlr.Close();

        string inProgress = sPeriodLib;
        string final = "";
        // Labels add up: with prefix P and iPeriod 3 the list reads P 1, P 1 et 2, P 1 2 et 3, P 1
        // 2 3 et 4, because final keeps the numbers joined by spaces and inProgress adds et before
        // the newest one.
        for (int i = 1; i <= 12 / iPeriod; i++)
        {
            
            if (i == 1)
            {
                inProgress += (" " + i);
                final=inProgress;
            }
            else 
            {
                inProgress = final+ " et " + i;
                final += (" " + i);
            }
            comboBox1.Items.Add(inProgress);
        }
        string[] tRetour = sBackGround.Split(';');
        // Each colour string is split on semicolons into red, green and blue; a part above 255 or
        // not a number makes Convert.ToByte throw, and nothing here catches it.
        this.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));
        tRetour = sEpmsiBackground.Split(';');
        lblEpmsi.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));
        lblLogin.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));
        lblMdp.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));
        cbProxy.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));
        lblComment.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));
        buttonRapport.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));
        buttonEpmsi.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));
        tRetour = sProxyBackground.Split(';');
        gbProxy.BackColor = Color.FromArgb(Convert.ToByte(tRetour[0]), Convert.ToByte(tRetour[1]), Convert.ToByte(tRetour[2]));

        // Restored after both combo boxes are filled, so the saved indexes point at existing
        // items.
        restaurerParam();

        if (bStart)
        {
            Text = Application.ProductName + " " + sTypePop.Trim();
            // A missing journal is created with only its root element, which keeps the
            // 12-character opening tag that exportPanier strips.
            if (!File.Exists(sPathJournal))
            {
                StreamWriter fichierJournal = new StreamWriter(sPathJournal);
                fichierJournal.WriteLine("<journalpop>");
                fichierJournal.WriteLine("</journalpop>");
                fichierJournal.Close();
            }
            OExplorateur = new Explorateur();
            OTraitements = new Traitements();  // Instanciation de l'objet Traitements
            OPanier = new Panier();
            doMenuTraitements();
            // A basket named in the ini export key is opened automatically; the finally block then
            // clears that key, so the import happens once for each value written there.
            try
            {
                AutoImpPanier();
            }
            finally
            {
                IniFile ini = new IniFile(nom_appli + @"\epop.ini");
                ini.IniWriteValue("export", "nomfic", "");
            }
        }

    }
    /// <summary>
    /// Returns null until the Load handler has created the basket.
    /// </summary>
    static public Panier getLePanier()
    {
        return OPanier;
    }

    private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Stores the label text of the chosen period with spaces trimmed.
        trimestre = comboBox1.Items[comboBox1.SelectedIndex].ToString().Trim();
    }

    private void comboBox2_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Stores the chosen year as text, read into the annee field.
        annee = comboBox2.Items[comboBox2.SelectedIndex].ToString();
    }
    /// <summary>
    /// Counts the Fichier elements in the journal; a journal that cannot be parsed is replaced by
    /// an empty one and a message is shown.
    /// </summary>
    private void menuItem7_Click(object sender, System.EventArgs e)
    {
        string nom_appli = Application.ExecutablePath.ToString();
        FileInfo fic = new FileInfo(nom_appli);
        nom_appli = fic.DirectoryName;
        XmlTextReader oTextReader = new XmlTextReader(nom_appli + "\\log\\journal.xml");
        int nbFichierJournal = 0;
        try
        {
            while (oTextReader.Read())
            {
                if (oTextReader.Name == "Fichier" && oTextReader.NodeType == XmlNodeType.Element)
                {
                    oTextReader.Read();
                    nbFichierJournal = nbFichierJournal + 1;
                }
            }
        }
        catch (Exception)
        {
            oTextReader.Close();
            System.IO.File.Delete(sPathJournal);
            StreamWriter fichierJournal = new StreamWriter(sPathJournal);
            fichierJournal.WriteLine("<journalpop>");
            fichierJournal.WriteLine("</journalpop>");
            fichierJournal.Close();
            MessageBox.Show("Fichier journal erronné : un nouveau journal a été crée", "e-POP");
            return;
        }
        oTextReader.Close();
        // Only a journal with at least one entry hides this window and opens the Journal form,
        // which receives this form and takes its background colour.
        if (nbFichierJournal > 0)
        {
            Visible = false;
            OJournal = new Journal(this);
            OJournal.BackColor = this.BackColor;
            return;
        }
        MessageBox.Show("Le journal ne contient pas de données", "e-POP");
    }

    /// <summary>
    /// Exits after confirmation whether or not the basket is empty.
    /// </summary>
    private void menuItem4_Click(object sender, System.EventArgs e)
    {
        if (afficheDialogue("Voulez vous quitter ? Le panier sera perdu s'il n'a pas été enregistré."))
        {
            Application.Exit();
        }
    }

    /// <summary>
    /// Saves settings and asks for confirmation only when the basket still holds files.
    /// </summary>
    private void buttonQuitter_Click(object sender, System.EventArgs e)
    {
        sauverParam();
        if (OPanier.getNbFichiersPanier() != 0)
        {
            if (afficheDialogue("Voulez vous quitter ? Le panier sera perdu s'il n'a pas été enregistré."))
            {
                Application.Exit();
            }
            return;
        }
        Application.Exit();
        return;
    }

    /// <summary>
    /// Saves settings on every close attempt and cancels the close when the user refuses to lose a
    /// non-empty basket; OPanier is null when startup stopped before creating it.
    /// </summary>
    private void Interface_graphique_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        sauverParam();
        if (OPanier != null && OPanier.getNbFichiersPanier() != 0)
        {
            if (!afficheDialogue("Voulez vous quitter ? Le panier sera perdu s'il n'a pas été enregistré."))
            {
                e.Cancel = true;
            }
            return;
        }
        return;
    }

    /// <summary>
    /// Checks the FINESS when the box loses focus, in the same way as adding a file; on failure it
    /// selects the box again and keeps the old static value.
    /// </summary>
    private void textBoxFiness_Leave(object sender, System.EventArgs e)
    {
        if (Utils.FinessFormat(textBoxFiness.Text) != 0)
        {
            MessageBox.Show("Numéro Finess incorrect", "e-POP");
            textBoxFiness.Select();
            return;
        }
        textBoxFiness.Text = textBoxFiness.Text.ToUpper();
        finess = textBoxFiness.Text;
    }

    private void cbProxy_CheckedChanged(object sender, System.EventArgs e)
    {
        gbProxy.Enabled = cbProxy.Checked;
    }

    private void cbProxyAuth_CheckedChanged(object sender, System.EventArgs e)
    {
        gbProxyAuth.Enabled = cbProxyAuth.Checked;
    }

    /// <summary>
    /// Returns false for any path whose text starts with the program folder, which also covers its
    /// subfolders; being a plain prefix test, C:\App2 is refused when the program folder is C:\App.
    /// </summary>
    private bool isThePathCorrect(string sFilePath)
    {
        if (sFilePath.StartsWith(sPathApplication))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true only when the file named by the export key in epop.ini exists and Panier opens
    /// it with OuvrePanierOK; any exception, such as one raised for an empty or invalid path,
    /// returns false.
    /// </summary>
    public bool AutoImpPanier()
    {
        string nom_appli = Application.ExecutablePath.ToString();
        FileInfo fic = new FileInfo(nom_appli);
        nom_appli = fic.DirectoryName;
        IniFile ini = new IniFile(nom_appli + @"\epop.ini");
        try
        {
            FileInfo f = new FileInfo(ini.IniReadValue("export", "nomfic"));
            if (f.Exists)
            {
                Panier.tRetourPanier trp = OPanier.bOuvrePanier(f.FullName);
                if (trp == Panier.tRetourPanier.OuvrePanierOK)
                {
                    OPanier.generePanierXML();
                    affichePanier(OPanier);
                    return true;
                }
                return false;
            }
            return false;
        }
        catch
        {
            return false;
        }
    }
}

}
