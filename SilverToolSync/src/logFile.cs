using System;
using System.IO;
using System.Windows.Forms;

namespace SilverToolSync
{
    /// <summary>
    /// Fichier log de Silvertool-sync, à côté du programme : il reprend les lignes du journal affiché
    /// et repart à vide au début de chaque script.
    /// </summary>
    public static class logFile
    {
        public static string fichierLog = Path.Combine(Application.StartupPath, "Silvertool-sync.log");

        public static void AjouteLigne(string ligne, bool horodatageOk = false, string nomFichier = null)
        {
            File.AppendAllText(nomFichier ?? fichierLog, (horodatageOk ? DateTime.Now.ToString() + " - " : "") + ligne + Environment.NewLine);
        }

        /// <summary>
        /// Supprime le log du script précédent.
        /// </summary>
        public static void PurgeAncienFichierLog()
        {
            if (File.Exists(fichierLog))
                File.Delete(fichierLog);
        }
    }
}
