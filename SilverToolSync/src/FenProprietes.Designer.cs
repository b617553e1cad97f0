namespace SilverToolSync
{
    partial class FenProprietes
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.edtCodePoste = new System.Windows.Forms.TextBox();
            this.edtUrlSilvertoolPoste = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.edtDirSilvertool = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnAnnuler = new System.Windows.Forms.Button();
            this.edtMpProprietes = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.edtUrlSilvertoolServeur = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radAccesWebservice = new System.Windows.Forms.RadioButton();
            this.radAccesDirectBDD = new System.Windows.Forms.RadioButton();
            this.cacForcerMajSources = new System.Windows.Forms.CheckBox();
            this.cacForcerMajSysteme = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.TabAccesDirectBDD = new System.Windows.Forms.TabPage();
            this.lblMaxTailleFluxServeurPoste = new System.Windows.Forms.Label();
            this.lblMaxTailleFluxPosteServeur = new System.Windows.Forms.Label();
            this.edtMaxTailleFluxServeurPoste = new System.Windows.Forms.TextBox();
            this.edtMaxTailleFluxPosteServeur = new System.Windows.Forms.TextBox();
            this.tabAccesWebservices = new System.Windows.Forms.TabPage();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.edtMaxTailleFluxWebservicesMAJ = new System.Windows.Forms.TextBox();
            this.edtMaxTailleFluxWebservicesExtraction = new System.Windows.Forms.TextBox();
            this.panelAccesDirectBdd = new System.Windows.Forms.Panel();
            this.label21 = new System.Windows.Forms.Label();
            this.edtPortServeurWS = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.edtAdresseIpServeurWS = new System.Windows.Forms.TextBox();
            this.edtNomBddServeur = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.edtAdresseIpServeur = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.edtMpServeur = new System.Windows.Forms.TextBox();
            this.edtPortPoste = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.edtUserServeur = new System.Windows.Forms.TextBox();
            this.edtUserPoste = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.edtMpPoste = new System.Windows.Forms.TextBox();
            this.edtPortServeur = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.edtNomBddPoste = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.edtAdresseIpPoste = new System.Windows.Forms.TextBox();
            this.cacForcerMajSilvertoolSync = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.TabAccesDirectBDD.SuspendLayout();
            this.tabAccesWebservices.SuspendLayout();
            this.panelAccesDirectBdd.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(92, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Code poste :";
            // 
            // edtCodePoste
            // 
            this.edtCodePoste.Location = new System.Drawing.Point(160, 6);
            this.edtCodePoste.Name = "edtCodePoste";
            this.edtCodePoste.Size = new System.Drawing.Size(474, 20);
            this.edtCodePoste.TabIndex = 0;
            // 
            // edtUrlSilvertoolPoste
            // 
            this.edtUrlSilvertoolPoste.Location = new System.Drawing.Point(160, 28);
            this.edtUrlSilvertoolPoste.Name = "edtUrlSilvertoolPoste";
            this.edtUrlSilvertoolPoste.Size = new System.Drawing.Size(474, 20);
            this.edtUrlSilvertoolPoste.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(57, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(101, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Url Silvertool poste :";
            // 
            // edtDirSilvertool
            // 
            this.edtDirSilvertool.Location = new System.Drawing.Point(160, 51);
            this.edtDirSilvertool.Name = "edtDirSilvertool";
            this.edtDirSilvertool.Size = new System.Drawing.Size(474, 20);
            this.edtDirSilvertool.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(21, 54);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(137, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Répertoire Silvertool poste :";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(431, 590);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(102, 29);
            this.btnOk.TabIndex = 10;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnAnnuler
            // 
            this.btnAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAnnuler.Location = new System.Drawing.Point(550, 590);
            this.btnAnnuler.Name = "btnAnnuler";
            this.btnAnnuler.Size = new System.Drawing.Size(102, 29);
            this.btnAnnuler.TabIndex = 11;
            this.btnAnnuler.Text = "Annuler";
            this.btnAnnuler.UseVisualStyleBackColor = true;
            // 
            // edtMpProprietes
            // 
            this.edtMpProprietes.Location = new System.Drawing.Point(160, 97);
            this.edtMpProprietes.Name = "edtMpProprietes";
            this.edtMpProprietes.PasswordChar = '*';
            this.edtMpProprietes.Size = new System.Drawing.Size(474, 20);
            this.edtMpProprietes.TabIndex = 4;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(11, 94);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(145, 29);
            this.label12.TabIndex = 23;
            this.label12.Text = "Mot de passe d'accès aux propriétés de Silvertool-Sync :";
            // 
            // edtUrlSilvertoolServeur
            // 
            this.edtUrlSilvertoolServeur.Location = new System.Drawing.Point(160, 74);
            this.edtUrlSilvertoolServeur.Name = "edtUrlSilvertoolServeur";
            this.edtUrlSilvertoolServeur.Size = new System.Drawing.Size(474, 20);
            this.edtUrlSilvertoolServeur.TabIndex = 3;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(47, 77);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(110, 13);
            this.label20.TabIndex = 44;
            this.label20.Text = "Url Silvertool serveur :";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radAccesWebservice);
            this.groupBox1.Controls.Add(this.radAccesDirectBDD);
            this.groupBox1.Location = new System.Drawing.Point(165, 124);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(453, 40);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Mode de synchronisation par défaut";
            // 
            // radAccesWebservice
            // 
            this.radAccesWebservice.AutoSize = true;
            this.radAccesWebservice.Location = new System.Drawing.Point(235, 16);
            this.radAccesWebservice.Name = "radAccesWebservice";
            this.radAccesWebservice.Size = new System.Drawing.Size(187, 17);
            this.radAccesWebservice.TabIndex = 1;
            this.radAccesWebservice.TabStop = true;
            this.radAccesWebservice.Text = "Accès à la BDD par Web services";
            this.radAccesWebservice.UseVisualStyleBackColor = true;
            // 
            // radAccesDirectBDD
            // 
            this.radAccesDirectBDD.AutoSize = true;
            this.radAccesDirectBDD.Location = new System.Drawing.Point(38, 17);
            this.radAccesDirectBDD.Name = "radAccesDirectBDD";
            this.radAccesDirectBDD.Size = new System.Drawing.Size(130, 17);
            this.radAccesDirectBDD.TabIndex = 0;
            this.radAccesDirectBDD.TabStop = true;
            this.radAccesDirectBDD.Text = "Accès direct à la BDD";
            this.radAccesDirectBDD.UseVisualStyleBackColor = true;
            // 
            // cacForcerMajSources
            // 
            this.cacForcerMajSources.AutoSize = true;
            this.cacForcerMajSources.Location = new System.Drawing.Point(12, 589);
            this.cacForcerMajSources.Name = "cacForcerMajSources";
            this.cacForcerMajSources.Size = new System.Drawing.Size(359, 17);
            this.cacForcerMajSources.TabIndex = 45;
            this.cacForcerMajSources.Text = "Forcer la mise à jour des sources sur le poste à la prochaine connexion";
            this.cacForcerMajSources.UseVisualStyleBackColor = true;
            // 
            // cacForcerMajSysteme
            // 
            this.cacForcerMajSysteme.AutoSize = true;
            this.cacForcerMajSysteme.Location = new System.Drawing.Point(12, 607);
            this.cacForcerMajSysteme.Name = "cacForcerMajSysteme";
            this.cacForcerMajSysteme.Size = new System.Drawing.Size(355, 17);
            this.cacForcerMajSysteme.TabIndex = 46;
            this.cacForcerMajSysteme.Text = "Forcer la mise à jour du système sur le poste à la prochaine connexion";
            this.cacForcerMajSysteme.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.TabAccesDirectBDD);
            this.tabControl1.Controls.Add(this.tabAccesWebservices);
            this.tabControl1.Location = new System.Drawing.Point(13, 495);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(644, 88);
            this.tabControl1.TabIndex = 53;
            // 
            // TabAccesDirectBDD
            // 
            this.TabAccesDirectBDD.Controls.Add(this.lblMaxTailleFluxServeurPoste);
            this.TabAccesDirectBDD.Controls.Add(this.lblMaxTailleFluxPosteServeur);
            this.TabAccesDirectBDD.Controls.Add(this.edtMaxTailleFluxServeurPoste);
            this.TabAccesDirectBDD.Controls.Add(this.edtMaxTailleFluxPosteServeur);
            this.TabAccesDirectBDD.Location = new System.Drawing.Point(4, 22);
            this.TabAccesDirectBDD.Name = "TabAccesDirectBDD";
            this.TabAccesDirectBDD.Padding = new System.Windows.Forms.Padding(3);
            this.TabAccesDirectBDD.Size = new System.Drawing.Size(636, 62);
            this.TabAccesDirectBDD.TabIndex = 1;
            this.TabAccesDirectBDD.Text = "Accès direct à la BDD";
            this.TabAccesDirectBDD.UseVisualStyleBackColor = true;
            // 
            // lblMaxTailleFluxServeurPoste
            // 
            this.lblMaxTailleFluxServeurPoste.AutoSize = true;
            this.lblMaxTailleFluxServeurPoste.Location = new System.Drawing.Point(6, 35);
            this.lblMaxTailleFluxServeurPoste.Name = "lblMaxTailleFluxServeurPoste";
            this.lblMaxTailleFluxServeurPoste.Size = new System.Drawing.Size(411, 13);
            this.lblMaxTailleFluxServeurPoste.TabIndex = 51;
            this.lblMaxTailleFluxServeurPoste.Text = "Taille maximale (en octets) d'une commande UPDATE ou INSERT (serveur -> poste) :";
            // 
            // lblMaxTailleFluxPosteServeur
            // 
            this.lblMaxTailleFluxPosteServeur.AutoSize = true;
            this.lblMaxTailleFluxPosteServeur.Location = new System.Drawing.Point(6, 9);
            this.lblMaxTailleFluxPosteServeur.Name = "lblMaxTailleFluxPosteServeur";
            this.lblMaxTailleFluxPosteServeur.Size = new System.Drawing.Size(411, 13);
            this.lblMaxTailleFluxPosteServeur.TabIndex = 50;
            this.lblMaxTailleFluxPosteServeur.Text = "Taille maximale (en octets) d'une commande UPDATE ou INSERT (poste -> serveur) :";
            // 
            // edtMaxTailleFluxServeurPoste
            // 
            this.edtMaxTailleFluxServeurPoste.Location = new System.Drawing.Point(423, 32);
            this.edtMaxTailleFluxServeurPoste.Name = "edtMaxTailleFluxServeurPoste";
            this.edtMaxTailleFluxServeurPoste.Size = new System.Drawing.Size(65, 20);
            this.edtMaxTailleFluxServeurPoste.TabIndex = 49;
            this.edtMaxTailleFluxServeurPoste.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // edtMaxTailleFluxPosteServeur
            // 
            this.edtMaxTailleFluxPosteServeur.Location = new System.Drawing.Point(423, 6);
            this.edtMaxTailleFluxPosteServeur.Name = "edtMaxTailleFluxPosteServeur";
            this.edtMaxTailleFluxPosteServeur.Size = new System.Drawing.Size(65, 20);
            this.edtMaxTailleFluxPosteServeur.TabIndex = 48;
            this.edtMaxTailleFluxPosteServeur.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tabAccesWebservices
            // 
            this.tabAccesWebservices.Controls.Add(this.label14);
            this.tabAccesWebservices.Controls.Add(this.label13);
            this.tabAccesWebservices.Controls.Add(this.edtMaxTailleFluxWebservicesMAJ);
            this.tabAccesWebservices.Controls.Add(this.edtMaxTailleFluxWebservicesExtraction);
            this.tabAccesWebservices.Location = new System.Drawing.Point(4, 22);
            this.tabAccesWebservices.Name = "tabAccesWebservices";
            this.tabAccesWebservices.Padding = new System.Windows.Forms.Padding(3);
            this.tabAccesWebservices.Size = new System.Drawing.Size(636, 62);
            this.tabAccesWebservices.TabIndex = 2;
            this.tabAccesWebservices.Text = "Accès à la BDD par Web services";
            this.tabAccesWebservices.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(12, 37);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(355, 13);
            this.label14.TabIndex = 56;
            this.label14.Text = "Taille maximale (en octets) d'un paquet d'enregistrements (en mise à jour) :";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(12, 11);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(351, 13);
            this.label13.TabIndex = 55;
            this.label13.Text = "Taille maximale (en octets) d'un paquet d'enregistrements (en extraction) :";
            // 
            // edtMaxTailleFluxWebservicesMAJ
            // 
            this.edtMaxTailleFluxWebservicesMAJ.Location = new System.Drawing.Point(369, 34);
            this.edtMaxTailleFluxWebservicesMAJ.Name = "edtMaxTailleFluxWebservicesMAJ";
            this.edtMaxTailleFluxWebservicesMAJ.Size = new System.Drawing.Size(65, 20);
            this.edtMaxTailleFluxWebservicesMAJ.TabIndex = 54;
            this.edtMaxTailleFluxWebservicesMAJ.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // edtMaxTailleFluxWebservicesExtraction
            // 
            this.edtMaxTailleFluxWebservicesExtraction.Location = new System.Drawing.Point(369, 8);
            this.edtMaxTailleFluxWebservicesExtraction.Name = "edtMaxTailleFluxWebservicesExtraction";
            this.edtMaxTailleFluxWebservicesExtraction.Size = new System.Drawing.Size(65, 20);
            this.edtMaxTailleFluxWebservicesExtraction.TabIndex = 53;
            this.edtMaxTailleFluxWebservicesExtraction.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // panelAccesDirectBdd
            // 
            this.panelAccesDirectBdd.Controls.Add(this.label21);
            this.panelAccesDirectBdd.Controls.Add(this.edtPortServeurWS);
            this.panelAccesDirectBdd.Controls.Add(this.label19);
            this.panelAccesDirectBdd.Controls.Add(this.edtAdresseIpServeurWS);
            this.panelAccesDirectBdd.Controls.Add(this.edtNomBddServeur);
            this.panelAccesDirectBdd.Controls.Add(this.label4);
            this.panelAccesDirectBdd.Controls.Add(this.edtAdresseIpServeur);
            this.panelAccesDirectBdd.Controls.Add(this.label5);
            this.panelAccesDirectBdd.Controls.Add(this.label6);
            this.panelAccesDirectBdd.Controls.Add(this.label8);
            this.panelAccesDirectBdd.Controls.Add(this.edtMpServeur);
            this.panelAccesDirectBdd.Controls.Add(this.edtPortPoste);
            this.panelAccesDirectBdd.Controls.Add(this.label7);
            this.panelAccesDirectBdd.Controls.Add(this.label9);
            this.panelAccesDirectBdd.Controls.Add(this.edtUserServeur);
            this.panelAccesDirectBdd.Controls.Add(this.edtUserPoste);
            this.panelAccesDirectBdd.Controls.Add(this.label10);
            this.panelAccesDirectBdd.Controls.Add(this.label15);
            this.panelAccesDirectBdd.Controls.Add(this.edtMpPoste);
            this.panelAccesDirectBdd.Controls.Add(this.edtPortServeur);
            this.panelAccesDirectBdd.Controls.Add(this.label17);
            this.panelAccesDirectBdd.Controls.Add(this.label16);
            this.panelAccesDirectBdd.Controls.Add(this.edtNomBddPoste);
            this.panelAccesDirectBdd.Controls.Add(this.label11);
            this.panelAccesDirectBdd.Controls.Add(this.label18);
            this.panelAccesDirectBdd.Controls.Add(this.edtAdresseIpPoste);
            this.panelAccesDirectBdd.Location = new System.Drawing.Point(13, 170);
            this.panelAccesDirectBdd.Name = "panelAccesDirectBdd";
            this.panelAccesDirectBdd.Size = new System.Drawing.Size(644, 323);
            this.panelAccesDirectBdd.TabIndex = 54;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.ForeColor = System.Drawing.Color.IndianRed;
            this.label21.Location = new System.Drawing.Point(33, 96);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(132, 13);
            this.label21.TabIndex = 45;
            this.label21.Text = "Port (mode web services) :";
            // 
            // edtPortServeurWS
            // 
            this.edtPortServeurWS.ForeColor = System.Drawing.Color.IndianRed;
            this.edtPortServeurWS.Location = new System.Drawing.Point(172, 94);
            this.edtPortServeurWS.Name = "edtPortServeurWS";
            this.edtPortServeurWS.Size = new System.Drawing.Size(463, 20);
            this.edtPortServeurWS.TabIndex = 44;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.ForeColor = System.Drawing.Color.IndianRed;
            this.label19.Location = new System.Drawing.Point(1, 73);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(164, 13);
            this.label19.TabIndex = 43;
            this.label19.Text = "Adresse IP (mode web services) :";
            // 
            // edtAdresseIpServeurWS
            // 
            this.edtAdresseIpServeurWS.ForeColor = System.Drawing.Color.IndianRed;
            this.edtAdresseIpServeurWS.Location = new System.Drawing.Point(172, 71);
            this.edtAdresseIpServeurWS.Name = "edtAdresseIpServeurWS";
            this.edtAdresseIpServeurWS.Size = new System.Drawing.Size(463, 20);
            this.edtAdresseIpServeurWS.TabIndex = 42;
            // 
            // edtNomBddServeur
            // 
            this.edtNomBddServeur.Location = new System.Drawing.Point(172, 117);
            this.edtNomBddServeur.Name = "edtNomBddServeur";
            this.edtNomBddServeur.Size = new System.Drawing.Size(463, 20);
            this.edtNomBddServeur.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(-1, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(481, 20);
            this.label4.TabIndex = 6;
            this.label4.Text = "Paramètres de connexion à la base de données du Serveur";
            // 
            // edtAdresseIpServeur
            // 
            this.edtAdresseIpServeur.Location = new System.Drawing.Point(172, 26);
            this.edtAdresseIpServeur.Name = "edtAdresseIpServeur";
            this.edtAdresseIpServeur.Size = new System.Drawing.Size(463, 20);
            this.edtAdresseIpServeur.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(39, 29);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(128, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Adresse IP (mode direct) :";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(44, 119);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(120, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Nom base de données :";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(129, 231);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(32, 13);
            this.label8.TabIndex = 41;
            this.label8.Text = "Port :";
            // 
            // edtMpServeur
            // 
            this.edtMpServeur.Location = new System.Drawing.Point(172, 163);
            this.edtMpServeur.Name = "edtMpServeur";
            this.edtMpServeur.PasswordChar = '*';
            this.edtMpServeur.Size = new System.Drawing.Size(463, 20);
            this.edtMpServeur.TabIndex = 3;
            // 
            // edtPortPoste
            // 
            this.edtPortPoste.Location = new System.Drawing.Point(172, 227);
            this.edtPortPoste.Name = "edtPortPoste";
            this.edtPortPoste.Size = new System.Drawing.Size(463, 20);
            this.edtPortPoste.TabIndex = 9;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(87, 164);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(77, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Mot de passe :";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(102, 274);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(59, 13);
            this.label9.TabIndex = 39;
            this.label9.Text = "Utilisateur :";
            // 
            // edtUserServeur
            // 
            this.edtUserServeur.Location = new System.Drawing.Point(172, 140);
            this.edtUserServeur.Name = "edtUserServeur";
            this.edtUserServeur.Size = new System.Drawing.Size(463, 20);
            this.edtUserServeur.TabIndex = 2;
            // 
            // edtUserPoste
            // 
            this.edtUserPoste.Location = new System.Drawing.Point(172, 272);
            this.edtUserPoste.Name = "edtUserPoste";
            this.edtUserPoste.Size = new System.Drawing.Size(463, 20);
            this.edtUserPoste.TabIndex = 7;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(84, 297);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(77, 13);
            this.label10.TabIndex = 37;
            this.label10.Text = "Mot de passe :";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(105, 142);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(59, 13);
            this.label15.TabIndex = 29;
            this.label15.Text = "Utilisateur :";
            // 
            // edtMpPoste
            // 
            this.edtMpPoste.Location = new System.Drawing.Point(172, 295);
            this.edtMpPoste.Name = "edtMpPoste";
            this.edtMpPoste.PasswordChar = '*';
            this.edtMpPoste.Size = new System.Drawing.Size(463, 20);
            this.edtMpPoste.TabIndex = 8;
            // 
            // edtPortServeur
            // 
            this.edtPortServeur.Location = new System.Drawing.Point(172, 48);
            this.edtPortServeur.Name = "edtPortServeur";
            this.edtPortServeur.Size = new System.Drawing.Size(463, 20);
            this.edtPortServeur.TabIndex = 4;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(41, 251);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(120, 13);
            this.label17.TabIndex = 35;
            this.label17.Text = "Nom base de données :";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(70, 50);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(96, 13);
            this.label16.TabIndex = 31;
            this.label16.Text = "Port (mode direct) :";
            // 
            // edtNomBddPoste
            // 
            this.edtNomBddPoste.Location = new System.Drawing.Point(172, 249);
            this.edtNomBddPoste.Name = "edtNomBddPoste";
            this.edtNomBddPoste.Size = new System.Drawing.Size(463, 20);
            this.edtNomBddPoste.TabIndex = 6;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(1, 182);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(465, 20);
            this.label11.TabIndex = 13;
            this.label11.Text = "Paramètres de connexion à la base de données du Poste";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(97, 209);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(64, 13);
            this.label18.TabIndex = 33;
            this.label18.Text = "Adresse IP :";
            // 
            // edtAdresseIpPoste
            // 
            this.edtAdresseIpPoste.Location = new System.Drawing.Point(172, 205);
            this.edtAdresseIpPoste.Name = "edtAdresseIpPoste";
            this.edtAdresseIpPoste.Size = new System.Drawing.Size(463, 20);
            this.edtAdresseIpPoste.TabIndex = 5;
            // 
            // cacForcerMajSilvertoolSync
            // 
            this.cacForcerMajSilvertoolSync.AutoSize = true;
            this.cacForcerMajSilvertoolSync.Location = new System.Drawing.Point(12, 626);
            this.cacForcerMajSilvertoolSync.Name = "cacForcerMajSilvertoolSync";
            this.cacForcerMajSilvertoolSync.Size = new System.Drawing.Size(442, 17);
            this.cacForcerMajSilvertoolSync.TabIndex = 55;
            this.cacForcerMajSilvertoolSync.Text = "Forcer la mise à jour du programme Silvertool-Sync sur le poste à la prochaine connexion";
            this.cacForcerMajSilvertoolSync.UseVisualStyleBackColor = true;
            // 
            // FenProprietes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(664, 646);
            this.Controls.Add(this.cacForcerMajSilvertoolSync);
            this.Controls.Add(this.panelAccesDirectBdd);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.cacForcerMajSysteme);
            this.Controls.Add(this.cacForcerMajSources);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.edtUrlSilvertoolServeur);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.edtMpProprietes);
            this.Controls.Add(this.btnAnnuler);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.edtDirSilvertool);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.edtUrlSilvertoolPoste);
            this.Controls.Add(this.edtCodePoste);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FenProprietes";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Propriétés";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.TabAccesDirectBDD.ResumeLayout(false);
            this.TabAccesDirectBDD.PerformLayout();
            this.tabAccesWebservices.ResumeLayout(false);
            this.tabAccesWebservices.PerformLayout();
            this.panelAccesDirectBdd.ResumeLayout(false);
            this.panelAccesDirectBdd.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox edtCodePoste;
        private System.Windows.Forms.TextBox edtUrlSilvertoolPoste;
        private System.Windows.Forms.TextBox edtDirSilvertool;
        private System.Windows.Forms.TextBox edtMpProprietes;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnAnnuler;
        private System.Windows.Forms.TextBox edtUrlSilvertoolServeur;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radAccesWebservice;
        private System.Windows.Forms.RadioButton radAccesDirectBDD;
        private System.Windows.Forms.CheckBox cacForcerMajSources;
        private System.Windows.Forms.CheckBox cacForcerMajSysteme;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage TabAccesDirectBDD;
        private System.Windows.Forms.Label lblMaxTailleFluxServeurPoste;
        private System.Windows.Forms.Label lblMaxTailleFluxPosteServeur;
        private System.Windows.Forms.TextBox edtMaxTailleFluxServeurPoste;
        private System.Windows.Forms.TextBox edtMaxTailleFluxPosteServeur;
        private System.Windows.Forms.TabPage tabAccesWebservices;
        private System.Windows.Forms.TextBox edtMaxTailleFluxWebservicesMAJ;
        private System.Windows.Forms.TextBox edtMaxTailleFluxWebservicesExtraction;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Panel panelAccesDirectBdd;
        private System.Windows.Forms.TextBox edtNomBddServeur;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox edtAdresseIpServeur;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox edtMpServeur;
        private System.Windows.Forms.TextBox edtPortPoste;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox edtUserServeur;
        private System.Windows.Forms.TextBox edtUserPoste;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox edtMpPoste;
        private System.Windows.Forms.TextBox edtPortServeur;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox edtNomBddPoste;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox edtAdresseIpPoste;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox edtPortServeurWS;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox edtAdresseIpServeurWS;
        private System.Windows.Forms.CheckBox cacForcerMajSilvertoolSync;
    }
}
