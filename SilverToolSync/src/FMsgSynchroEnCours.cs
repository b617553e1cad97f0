using System;
using System.Drawing;
using System.Windows.Forms;

namespace SilverToolSync
{
    /// <summary>
    /// Petite fenêtre affichée pendant l'exécution d'un script.
    /// </summary>
    public class FMsgSynchroEnCours : Form
    {
        public Label label1;

        public FMsgSynchroEnCours()
        {
            this.label1 = new Label();
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.label1.Text = "Synchronisation en cours...";
            this.Controls.Add(this.label1);
            this.ClientSize = new Size(320, 80);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Silvertool-Sync";
        }

        /// <summary>
        /// Sous Mono, Refresh ne fait que demander le dessin : il est fait ici, avant que l'appelant n'attende.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            Application.DoEvents();
        }
    }
}
