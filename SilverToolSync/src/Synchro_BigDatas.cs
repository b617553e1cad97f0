/*
 * Copies a table's records from the server into the poste's MySQL database in bulk. The web
 * service first receives the extraction query. The stream.zip file is then fetched from this
 * poste's FTP folder, unzipped into tmp, and stream.txt is replayed line by line as REPLACE INTO
 * statements on the poste connection. Any failure of the web call, the unzip or a write returns
 * false with details in messagesLog. Rows written before a failed write stay in the table.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace SilverToolSync
{
    class Synchro_BigDatas
    {
        public bool TransfertDatas_LastSyncDate(SilverSyncStructureApplication structureApplication, SilverSyncTable syncTable, mySqlBdd mySqlPoste, string uriServeur, ref List<string> messagesLog, Label lblProgression, Label lblProgression2)
        {
            string strRequeteSansOrderByLimit = syncTable.ConstruitRequeteExtraction(true, false);

            DateTime dateDebut = DateTime.Now;
            lblProgression.Text = string.Format("Synchronisation de la table : {0}", syncTable.nomTable);
            messagesLog.Add(string.Format("Big datas (Ajout/Modif.) - Sens de synchronisation : Serveur => Poste"));

            string reponseGetNombre = "";
            string reponseOffset = "";
            bool dernierTourBoucleOk = true;

            // IndexOf returns the first "FROM" in the query. The logged text keeps everything from
            // that point and abbreviates the column list to "...".
            int indexFrom = strRequeteSansOrderByLimit.IndexOf("FROM");
            string strRequeteExecuteInfo = "SELECT ... " + strRequeteSansOrderByLimit.Substring(indexFrom);
            messagesLog.Add(string.Format("Requête d'extraction : {0}", strRequeteExecuteInfo));

            // A false return from the web call ends the sync before any file is touched.
            if (!applExterne.GetWebServiceDatas(structureApplication.paramServeur, uriServeur, "codePoste=" + syncTable.structureApplication.codePoste + "&request=" + strRequeteSansOrderByLimit, "export-big-datas", ref messagesLog, false, ref reponseGetNombre))
            {
                return false;
            }
            else
            {
                int nbEnreg = 0;
                // A reply that is not a number leaves nbEnreg at 0 without raising an error.
                Int32.TryParse(reponseGetNombre, out nbEnreg);

                //****************************************************************
                //Récupération du résultat de l'extraction des datas
                //****************************************************************
                ftp ftpClient = new ftp(@"ftp://127.0.0.1/", "<ftp-user>", "<ftp-password>");
                // The file size is read first and passed to download. The local copy always goes
                // to tmp\stream.zip and replaces the previous download.
                var size = ftpClient.GetSize(@"silvertool-serveur/sources/webservices/" + syncTable.structureApplication.codePoste + "/stream.zip");
                ftpClient.download(@"silvertool-serveur/sources/webservices/" + syncTable.structureApplication.codePoste + "/stream.zip", Application.StartupPath + "\\tmp\\stream.zip", null, null, size);

                FileInfo streamTxtInfo = new FileInfo(Application.StartupPath + "\\tmp\\stream.txt");
                // An old stream.txt is removed before unzipping. A failed delete is ignored, and
                // the unzip that follows is left to fail or overwrite.
                if (streamTxtInfo.Exists)
                {
                    try { streamTxtInfo.Delete(); }
                    catch (Exception) { }
                }

                //ZIP >> TXT
                try
                {
                    // Decompression writes stream.txt into tmp, which is the file read below.
                    ZipCompressor.Decompress(Application.StartupPath + "\\tmp\\stream.zip", Application.StartupPath + "\\tmp\\");
                }
                catch (Exception ex)
                {
                    messagesLog.Add("");
                    messagesLog.Add("**************************************************************************************************************");
                    messagesLog.Add(string.Format("!!!! ERREUR !!!! - {0}", ex.Message));
                    messagesLog.Add("**************************************************************************************************************");
                    messagesLog.Add("");
                    return false;
                }

                int nbEnregLus = 0;
                // Each line holds one record, with its columns separated by this multi-character
                // marker and ordered as in listeChamps.
                string[] stringSeparators = new string[] { "#s|E%p#" };

                StreamReader stream = new StreamReader(Application.StartupPath + "\\tmp\\stream.txt");
                string line;
                while ((line = stream.ReadLine()) != null)
                {
                    string[] listeDonnees = line.Split(stringSeparators, StringSplitOptions.None);
                    // REPLACE INTO makes MySQL delete any row with the same primary or unique key
                    // before inserting, so the server's row wins. The statement names every field
                    // of listeChamps, each bound to a parameter of the same name.
                    MySqlCommand commandMaj = new MySqlCommand("REPLACE INTO " + syncTable.nomTable + " (`" + string.Join("`,`", syncTable.listeChamps.ConvertAll(c => c.nomChamp)) + "`) VALUES (@" + string.Join(",@", syncTable.listeChamps.ConvertAll(c => c.nomChamp)) + ")", mySqlPoste.connexion);
                    foreach (SilverSyncChamp champ in syncTable.listeChamps)
                    {
                        // A NULL travels as \N; as in SilverSyncTable.InitValuesCommand from the server, the poste's
                        // records carry no sync stamp.
                        string valeur = listeDonnees[commandMaj.Parameters.Count];
                        // The || is evaluated before ?:, so either condition gives NULL. Other
                        // values are bound as strings for MySQL to convert. For example, fields
                        // ID, NOM and SYS_SYNCHRO_CODE_POSTE with the line
                        // "12#s|E%p#Dupont#s|E%p#P1" bind 12, Dupont and an empty string. The
                        // column index is Parameters.Count, which grows by one with each
                        // AddWithValue, so the k-th field reads column k.
                        commandMaj.Parameters.AddWithValue("@" + champ.nomChamp, valeur == "\\N" || champ.nomChamp == "SYS_SYNCHRO_DATE_ENREG" ? (object)DBNull.Value
                                                           : champ.nomChamp == "SYS_SYNCHRO_CODE_POSTE" ? "" : valeur);
                    }
                    // A failed write closes the reader and stops at this line, leaving the rest of
                    // the file unapplied.
                    if (mySqlPoste.ExecRequeteDirecte(ref commandMaj, ref messagesLog, null) == -1)
                    {
                        stream.Close();
                        return false;
                    }
                    Console.WriteLine(line);
                    // Every replayed line is also echoed raw to the console and to the log file.
                    logFile.AjouteLigne(line, false, null);
                    nbEnregLus++;
                }
                stream.Close();

                return true;
            }
        }
    }
}
