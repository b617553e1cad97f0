using System;
using System.Windows.Forms;

namespace SilverToolSync
{
    public partial class SyncMainPanel
    {
        /// <summary>
        /// Sous Mono, une NotifyIcon créée avec un conteneur n'y entre pas : la fenêtre ne la libère pas, et elle doit
        /// être libérée tant que l'affichage est ouvert pour quitter la zone de notification.
        /// </summary>
        public void LibereIconeNotification()
        {
            notifyIcon1.Dispose();
        }
    }
}
