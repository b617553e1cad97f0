/*
 * Runs one SyncMainPanel window built from the first two command-line arguments, and calls its
 * LibereIconeNotification when the UI thread exits.
 */
using System;
using System.Windows.Forms;

namespace SilverToolSync
{
    static class Program
    {
        /// <summary>
        /// Silvertool-sync.exe [-F script | -A | -M "script" | -U "script"]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // A missing argument becomes an empty string, and arguments after the second are
            // ignored.
            SyncMainPanel fenetre = new SyncMainPanel(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : "");
            Application.ThreadExit += (sender, e) => fenetre.LibereIconeNotification();
            Application.Run(fenetre);
        }
    }
}
