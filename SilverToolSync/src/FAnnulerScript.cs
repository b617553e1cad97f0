/*
 * Asks the user to confirm stopping the running script. Oui raises the main panel's stop flag,
 * updates its progress label and closes the dialog. Non only closes it. Nothing is stopped here:
 * the running script has to read the flag itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SilverToolSync
{
    /// <summary>
    /// Confirmation de l'arrêt du script en cours : le script s'arrête à son prochain contrôle de demandeArretScriptOk.
    /// </summary>
    public class FAnnulerScript : Form
    {
        /// <summary>
        /// Main panel whose public stop flag and progress label are written by the Oui button.
        /// </summary>
        private SyncMainPanel mainForm;

        public FAnnulerScript(SyncMainPanel argMainForm)
        {
            this.mainForm = argMainForm;
            Label label1 = new Label();
            label1.Text = "Voulez-vous interrompre le script en cours ?";
            label1.Location = new Point(12, 15);
            label1.AutoSize = true;
            Button btnOui = new Button();
            btnOui.Text = "Oui";
            btnOui.Location = new Point(132, 50);
            btnOui.Click += new EventHandler(this.btnOui_Click);
            Button btnNon = new Button();
            btnNon.Text = "Non";
            btnNon.Location = new Point(213, 50);
            btnNon.Click += new EventHandler(this.btnNon_Click);
            this.Controls.AddRange(new Control[] { label1, btnOui, btnNon });
            this.ClientSize = new Size(300, 85);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Annulation du script";
        }

        private void btnOui_Click(object sender, EventArgs e)
        {
            // Only the flag changes here, so the label reports a request and not a finished stop.
            this.mainForm.demandeArretScriptOk = true;
            this.mainForm.lblProgression.Text = "Arrêt du script demandé";
            this.Close();
        }

        private void btnNon_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
