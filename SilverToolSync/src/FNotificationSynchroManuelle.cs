/*
 * Lists the manual scripts that are due, each with its last sync date, and lets the user start the
 * selected one through the main panel. Every way of closing the form, Exécuter included, runs the
 * FormClosed handler. That handler records the notification time on the main panel and clears its
 * shown flag, so the next reminder is timed from that moment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SilverToolSync
{
    /// <summary>
    /// Rappelle les scripts manuels qui n'ont pas été exécutés depuis la durée voulue, et permet d'en lancer un.
    /// Sa fermeture laisse venir la notification suivante, une heure plus tard.
    /// </summary>
    public class FNotificationSynchroManuelle : Form
    {
        private SyncMainPanel mainForm;
        private ListBox lstScripts;
        /// <summary>
        /// Kept in the same order as the list box items, so a selected index maps straight back to
        /// its script.
        /// </summary>
        private List<SilverSyncScript> listeScripts;

        public FNotificationSynchroManuelle(SyncMainPanel argMainForm, List<SilverSyncScript> argListeScripts)
        {
            this.mainForm = argMainForm;
            this.listeScripts = argListeScripts;
            Label label1 = new Label();
            label1.Text = "Ces scripts n'ont pas été exécutés depuis longtemps :";
            label1.Location = new Point(12, 12);
            label1.AutoSize = true;
            this.lstScripts = new ListBox();
            this.lstScripts.Location = new Point(12, 35);
            this.lstScripts.Size = new Size(456, 120);
            foreach (SilverSyncScript unScript in argListeScripts)
                this.lstScripts.Items.Add(string.Format("{0} - dernière synchronisation le {1}", unScript.nomScript, unScript.dateDerniereSynchro.ToString("dd/MM/yyyy HH:mm:ss")));
            // Preselects the first script so Exécuter always has a selection. This needs at least
            // one script in the list, because index 0 on an empty ListBox throws.
            this.lstScripts.SelectedIndex = 0;
            Button btnExecuter = new Button();
            btnExecuter.Text = "Exécuter";
            btnExecuter.Location = new Point(312, 165);
            btnExecuter.Click += new EventHandler(this.btnExecuter_Click);
            Button btnFermer = new Button();
            btnFermer.Text = "Fermer";
            btnFermer.Location = new Point(393, 165);
            btnFermer.Click += new EventHandler(this.btnFermer_Click);
            this.Controls.AddRange(new Control[] { label1, this.lstScripts, btnExecuter, btnFermer });
            this.ClientSize = new Size(480, 200);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Silvertool-Sync - Synchronisation manuelle à faire";
            this.FormClosed += new FormClosedEventHandler(this.FNotificationSynchroManuelle_FormClosed);
        }

        private void btnExecuter_Click(object sender, EventArgs e)
        {
            // The name is captured before Close, and Close runs before ExecuteScript. This lets
            // the FormClosed handler reset the main panel's notification state before the script
            // is launched.
            string nomScript = this.listeScripts[this.lstScripts.SelectedIndex].nomScript;
            this.Close();
            this.mainForm.ExecuteScript(nomScript);
        }

        private void btnFermer_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FNotificationSynchroManuelle_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Together these two writes let the main panel count the next reminder delay from now
            // and allow a new notification to be shown.
            this.mainForm.dateDerniereNotification = DateTime.Now;
            this.mainForm.notificationAfficheeOk = false;
        }
    }
}
