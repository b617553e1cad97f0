/*
 * Unpacks every entry of a zip archive under a target folder, creating each entry's parent folder
 * first and overwriting any file already there.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace SilverToolSync
{
    public static class ZipCompressor
    {
        /// <summary>
        /// Décompresse l'archive dans le dossier, en remplaçant les fichiers déjà présents.
        /// </summary>
        public static void Decompress(string fichierZip, string dossier)
        {
            using (ZipArchive archive = ZipFile.OpenRead(fichierZip))
            {
                foreach (ZipArchiveEntry entree in archive.Entries)
                {
                    string destination = Path.Combine(dossier, entree.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    // Directory entries have an empty Name, so for them only the folder is created
                    // above and nothing is extracted.
                    if (entree.Name != "")
                        entree.ExtractToFile(destination, true);
                }
            }
        }
    }
}
