/*
 * Downloads files from an FTP host. Each call builds a new request from the host prefix and a
 * remote path, using the stored credentials, binary passive mode and no kept-alive connection.
 * GetSize asks the server for a file's length. The caller can pass that length to download as the
 * total, so a label shows a percentage while the file is copied in blocks.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace SilverToolSync
{
    /// <summary>
    /// Client FTP du serveur Silvertool (téléchargement des extractions big datas).
    /// </summary>
    public class ftp
    {
        private string host;
        private string user;
        private string password;

        public ftp(string hostIP, string userName, string passWord)
        {
            host = hostIP;
            user = userName;
            password = passWord;
        }

        private FtpWebRequest Requete(string fichierDistant, string methode)
        {
            FtpWebRequest requete = (FtpWebRequest)WebRequest.Create(host + fichierDistant);
            requete.Credentials = new NetworkCredential(user, password);
            requete.UseBinary = true;
            requete.UsePassive = true;
            requete.KeepAlive = false;
            requete.Method = methode;
            return requete;
        }

        public long GetSize(string fichierDistant)
        {
            using (FtpWebResponse reponse = (FtpWebResponse)Requete(fichierDistant, WebRequestMethods.Ftp.GetFileSize).GetResponse())
                return reponse.ContentLength;
        }

        /// <summary>
        /// Télécharge le fichier distant; lblProgression, s'il est donné, affiche libelle et le pourcentage reçu de taille.
        /// </summary>
        public void download(string fichierDistant, string fichierLocal, Label lblProgression, string libelle, long taille)
        {
            // The local folder is created first, and FileMode.Create then truncates any file
            // already at that path.
            Directory.CreateDirectory(Path.GetDirectoryName(fichierLocal));
            using (FtpWebResponse reponse = (FtpWebResponse)Requete(fichierDistant, WebRequestMethods.Ftp.DownloadFile).GetResponse())
            using (Stream flux = reponse.GetResponseStream())
            using (FileStream fichier = new FileStream(fichierLocal, FileMode.Create))
            {
                byte[] tampon = new byte[65536];
                long recu = 0;
                int lu;
                while ((lu = flux.Read(tampon, 0, tampon.Length)) > 0)
                {
                    fichier.Write(tampon, 0, lu);
                    recu += lu;
                    // The percentage uses integer division: 32768 bytes received out of 65536
                    // shows 50 %. With no label, or with taille 0, nothing is shown and there is
                    // no division by zero.
                    if (lblProgression != null && taille > 0)
                        lblProgression.Text = string.Format("{0} {1} %", libelle, recu * 100 / taille);
                }
            }
        }
    }
}
