using System;
using System.IO;

namespace SilverToolSync
{
    public static class Fichiers
    {
        /// <summary>
        /// Supprime les fichiers du dossier, pas ses sous-dossiers.
        /// </summary>
        public static void PurgeFichiers(string dossier)
        {
            if (!Directory.Exists(dossier))
                return;
            foreach (string fichier in Directory.GetFiles(dossier))
                File.Delete(fichier);
        }

        /// <summary>
        /// Vide le dossier : fichiers et sous-dossiers.
        /// </summary>
        public static void PurgeFichiersEtSousRepertoires(string dossier)
        {
            if (!Directory.Exists(dossier))
                return;
            PurgeFichiers(dossier);
            foreach (string sousDossier in Directory.GetDirectories(dossier))
                Directory.Delete(sousDossier, true);
        }
    }
}
