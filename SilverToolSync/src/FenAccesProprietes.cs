/*
 * Modal password prompt for the properties screen. OK, or Enter through AcceptButton, copies the
 * typed text into the public mp field and closes with DialogResult.OK. Annuler, or Escape, closes
 * with Cancel and leaves mp as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SilverToolSync
{
    /// <summary>
    /// Demande le mot de passe des propriétés; le mot de passe tapé est rendu dans mp.
    /// </summary>
    public class FenAccesProprietes : Form
    {
        /// <summary>
        /// Starts empty and is only set by the OK click, so after Cancel a caller reading it gets
        /// an empty string.
        /// </summary>
        public string mp = "";
        private TextBox edtMp;

        public FenAccesProprietes(string argParamCryptage)
        {
            Label label1 = new Label();
            label1.Text = "Mot de passe d'accès aux propriétés :";
            label1.Location = new Point(12, 15);
            label1.AutoSize = true;
            this.edtMp = new TextBox();
            this.edtMp.PasswordChar = '*';
            this.edtMp.Location = new Point(12, 38);
            this.edtMp.Size = new Size(276, 20);
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(132, 70);
            // The Click handler runs before the form closes on the button's DialogResult, so mp is
            // filled before ShowDialog returns.
            btnOk.Click += new EventHandler(this.btnOk_Click);
            Button btnAnnuler = new Button();
            btnAnnuler.Text = "Annuler";
            btnAnnuler.DialogResult = DialogResult.Cancel;
            btnAnnuler.Location = new Point(213, 70);
            this.Controls.AddRange(new Control[] { label1, this.edtMp, btnOk, btnAnnuler });
            this.AcceptButton = btnOk;
            this.CancelButton = btnAnnuler;
            this.ClientSize = new Size(300, 105);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Accès aux propriétés";
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            this.mp = this.edtMp.Text;
        }
    }
}
