/*
 * Loads and saves the workstation's key=value settings file and keeps the synchronisation
 * bookkeeping on the server's sys_synchro_* tables and the workstation database. Queries go
 * through Requete, with values bound as @p0, @p1..., and rows come back as string arrays.
 * RequeteServeur sends server queries either over the MySQL connection or, when
 * typeAccesWebservice is set, as an export-datas web service call. Deletions travel both ways
 * through sys_synchro_deleted, the server journal is trimmed per script, and update archives are
 * downloaded by serial number, unzipped and recorded in the settings file. The other methods read
 * fields that ChargeStructure fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace SilverToolSync
{
    /// <summary>
    /// Paramètres du poste (fichier SilverTool-sync.ini) et opérations sur les tables sys_synchro_* du serveur.
    /// En accès par webservices, le serveur est joint par la page des webservices au lieu de la connexion MySQL.
    /// </summary>
    public class SilverSyncStructureApplication
    {
        /// <summary>
        /// Settings file name, resolved against the program's startup folder both when loading and
        /// when SetNoSeriesSourcesSysteme saves.
        /// </summary>
        public const string nomFichierIni = "SilverTool-sync.ini";

        public string codePoste = "";
        public string dirSilvertool = "";
        public string nomDossier = "";
        public string urlSilvertoolPoste = "";
        public string urlSilvertoolServeur = "";
        public string urlWebservicePoste = "";
        public string urlWebserviceServeur = "";
        /// <summary>
        /// True only when the file holds exactly 1; any other value, or a missing key, selects the
        /// direct MySQL connection.
        /// </summary>
        public bool typeAccesWebservice;
        /// <summary>
        /// Server connection settings; unlike paramPoste, these also carry the web service host and
        /// port.
        /// </summary>
        public SilverSyncParamBDD paramServeur = new SilverSyncParamBDD(true);
        public SilverSyncParamBDD paramPoste = new SilverSyncParamBDD(false);
        public string mpProprietes = "";
        /// <summary>
        /// Flux size limits read as integers; a missing or non-numeric value gives 0.
        /// </summary>
        public int maxTailleFluxServeurPoste;
        public int maxTailleFluxPosteServeur;
        public int maxTailleFluxWebServicesExtraction;
        public int maxTailleFluxWebServicesMAJ;
        /// <summary>
        /// Serial numbers of the installed sources, system and Silvertool-sync archives. They are
        /// set through SetNoSeriesSourcesSysteme, which writes them straight back to the settings
        /// file.
        /// </summary>
        public string noSerieSources = "";
        public string noSerieSysteme = "";
        public string noSerieSync = "";
        public bool desinstallerPosteOk;
        public bool desactiverPosteOk;
        /// <summary>
        /// Workstation table names, filled by ChargeListeTables and emptied by SupprimeTables once
        /// every drop succeeds.
        /// </summary>
        public List<string> listeTables = new List<string>();
        public DateTime dateDerniereSynchro;
        public DateTime dateDerniereSynchroSecurite;
        /// <summary>
        /// SetDerniereDateSynchro writes this value, not the current time, so it has to be set
        /// before that call.
        /// </summary>
        public DateTime nouvelleDateSynchro;

        // ==============================================================================
        // Fichier de paramètres : une ligne "clé=valeur" par paramètre, à côté du programme
        // ==============================================================================
        public bool ChargeStructure(ref List<string> messagesLog)
        {
            string fichier = Path.Combine(Application.StartupPath, nomFichierIni);
            // Without the file nothing is loaded, the fields keep their previous values, and a
            // framed error goes to the log.
            if (!File.Exists(fichier))
            {
                messagesLog.Add("");
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add(string.Format("!!!! ERREUR !!!! - Fichier de paramètres introuvable : {0}", fichier));
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add("");
                return false;
            }

            Dictionary<string, string> valeurs = new Dictionary<string, string>();
            foreach (string ligne in File.ReadAllLines(fichier))
            {
                // Splits on the first '=' only, so a value may itself contain '='. Lines with no
                // '=' or starting with one are skipped, and a repeated key keeps its last value.
                // Example: 'serveur.port = 3306' gives key 'serveur.port' and value '3306'.
                int egal = ligne.IndexOf('=');
                if (egal > 0)
                    valeurs[ligne.Substring(0, egal).Trim()] = ligne.Substring(egal + 1).Trim();
            }
            // A missing key reads as an empty string, so an incomplete file still loads without
            // error.
            Func<string, string> lit = cle => valeurs.ContainsKey(cle) ? valeurs[cle] : "";
            // TryParse leaves 0 on failure, so 'abc' or an absent key gives 0.
            Func<string, int> litEntier = cle => { int n; int.TryParse(lit(cle), out n); return n; };

            codePoste = lit("codePoste");
            dirSilvertool = lit("dirSilvertool");
            nomDossier = lit("nomDossier");
            urlSilvertoolPoste = lit("urlSilvertoolPoste");
            urlSilvertoolServeur = lit("urlSilvertoolServeur");
            urlWebservicePoste = lit("urlWebservicePoste");
            urlWebserviceServeur = lit("urlWebserviceServeur");
            typeAccesWebservice = lit("typeAccesWebservice") == "1";
            // Only the server side has the ipServerWS and portWS entries; the workstation has no
            // web service host.
            paramServeur.ipServer = lit("serveur.ipServer");
            paramServeur.port = lit("serveur.port");
            paramServeur.ipServerWS = lit("serveur.ipServerWS");
            paramServeur.portWS = lit("serveur.portWS");
            paramServeur.databaseName = lit("serveur.databaseName");
            paramServeur.user = lit("serveur.user");
            paramServeur.password = lit("serveur.password");
            paramPoste.ipServer = lit("poste.ipServer");
            paramPoste.port = lit("poste.port");
            paramPoste.databaseName = lit("poste.databaseName");
            paramPoste.user = lit("poste.user");
            paramPoste.password = lit("poste.password");
            mpProprietes = lit("mpProprietes");
            maxTailleFluxServeurPoste = litEntier("maxTailleFluxServeurPoste");
            maxTailleFluxPosteServeur = litEntier("maxTailleFluxPosteServeur");
            maxTailleFluxWebServicesExtraction = litEntier("maxTailleFluxWebServicesExtraction");
            maxTailleFluxWebServicesMAJ = litEntier("maxTailleFluxWebServicesMAJ");
            noSerieSources = lit("noSerieSources");
            noSerieSysteme = lit("noSerieSysteme");
            noSerieSync = lit("noSerieSync");
            return true;
        }

        /// <summary>
        /// Rewrites the whole file from the current fields, in the same key=value form that
        /// ChargeStructure reads, so both methods must list the same keys. typeAccesWebservice is
        /// written as 1 or 0, which round-trips through the check for 1.
        /// </summary>
        public void SauveStructure(string fichier)
        {
            File.WriteAllLines(Path.Combine(Application.StartupPath, fichier), new string[]
            {
                "codePoste=" + codePoste,
                "dirSilvertool=" + dirSilvertool,
                "nomDossier=" + nomDossier,
                "urlSilvertoolPoste=" + urlSilvertoolPoste,
                "urlSilvertoolServeur=" + urlSilvertoolServeur,
                "urlWebservicePoste=" + urlWebservicePoste,
                "urlWebserviceServeur=" + urlWebserviceServeur,
                "typeAccesWebservice=" + (typeAccesWebservice ? "1" : "0"),
                "serveur.ipServer=" + paramServeur.ipServer,
                "serveur.port=" + paramServeur.port,
                "serveur.ipServerWS=" + paramServeur.ipServerWS,
                "serveur.portWS=" + paramServeur.portWS,
                "serveur.databaseName=" + paramServeur.databaseName,
                "serveur.user=" + paramServeur.user,
                "serveur.password=" + paramServeur.password,
                "poste.ipServer=" + paramPoste.ipServer,
                "poste.port=" + paramPoste.port,
                "poste.databaseName=" + paramPoste.databaseName,
                "poste.user=" + paramPoste.user,
                "poste.password=" + paramPoste.password,
                "mpProprietes=" + mpProprietes,
                "maxTailleFluxServeurPoste=" + maxTailleFluxServeurPoste,
                "maxTailleFluxPosteServeur=" + maxTailleFluxPosteServeur,
                "maxTailleFluxWebServicesExtraction=" + maxTailleFluxWebServicesExtraction,
                "maxTailleFluxWebServicesMAJ=" + maxTailleFluxWebServicesMAJ,
                "noSerieSources=" + noSerieSources,
                "noSerieSysteme=" + noSerieSysteme,
                "noSerieSync=" + noSerieSync,
            });
        }

        /// <summary>
        /// Reporte la connexion à la base du poste dans le config.conf du dossier Silvertool du poste, s'il est installé.
        /// </summary>
        public void MajConfigConfLocal()
        {
            // Takes the connection values from a mySqlBdd built on paramPoste.
            EcritConfigConf(new mySqlBdd(paramPoste).Config);
        }

        private void EcritConfigConf(mySqlConnexion cnx)
        {
            // Path is dirSilvertool\dossiers\nomDossier\system\config.conf. When that file does
            // not exist, nothing is written.
            string fichier = Path.Combine(dirSilvertool, "dossiers", nomDossier, "system", "config.conf");
            if (!File.Exists(fichier))
                return;
            Dictionary<string, string> valeurs = new Dictionary<string, string>
            {
                { "bdd_serveur", cnx.server }, { "bdd_port", cnx.port }, { "bdd_nom", cnx.database },
                { "bdd_utilisateur", cnx.user }, { "bdd_mot_de_passe", cnx.password }
            };
            // Drops each line whose key is one of the five bdd_ keys. The key is the text before
            // the first '=', trimmed. All other lines keep their order, and the five keys are then
            // appended with the current values. Example: 'bdd_port = 3307' is removed and
            // 'bdd_port=3306' is added at the end.
            List<string> lignes = File.ReadAllLines(fichier).Where(l => !valeurs.ContainsKey(l.Split('=')[0].Trim())).ToList();
            lignes.AddRange(valeurs.Select(v => v.Key + "=" + v.Value));
            File.WriteAllLines(fichier, lignes);
        }

        // ==============================================================================
        // Requêtes : valeurs en paramètres @p0, @p1...; lignes lues rendues en texte
        // ==============================================================================
        private static bool Requete(mySqlBdd bdd, string requete, ref List<string> messagesLog, List<string[]> lignes, params object[] valeurs)
        {
            // Values are bound by position: valeurs[0] becomes @p0, valeurs[1] becomes @p1, and so
            // on. The SQL text must use that naming.
            MySqlCommand command = new MySqlCommand(requete, bdd.connexion);
            for (int i = 0; i < valeurs.Length; i++)
                command.Parameters.AddWithValue("@p" + i, valeurs[i]);
            // With no row list, the query runs as a statement; a result of -1 from
            // ExecRequeteDirecte becomes false.
            if (lignes == null)
                return bdd.ExecRequeteDirecte(ref command, ref messagesLog, null) != -1;

            MySqlDataReader reader = null;
            if (!bdd.ExecRequeteLecture(ref command, ref reader, null, ref messagesLog))
                return false;
            // Each row becomes an array of all its columns converted by Texte, so callers index
            // columns by position.
            while (reader.Read())
            {
                string[] ligne = new string[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                    ligne[i] = Texte(reader.GetValue(i));
                lignes.Add(ligne);
            }
            // The reader is closed once all rows are read, so the connection can run the next
            // command; a MySQL connection allows only one open reader.
            reader.Close();
            return true;
        }

        private static string Texte(object valeur)
        {
            // Dates use a fixed, culture-independent 'yyyy-MM-dd HH:mm:ss' form that MySQL reads
            // back. Everything else goes through Convert.ToString, which gives an empty string for
            // DBNull.
            return valeur is DateTime ? ((DateTime)valeur).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(valeur);
        }

        /// <summary>
        /// Requête sur le serveur, par sa connexion en accès direct, sinon par l'action export-datas des webservices.
        /// </summary>
        private bool RequeteServeur(mySqlBdd serveur, string requete, ref List<string> messagesLog, List<string[]> lignes, params object[] valeurs)
        {
            if (!typeAccesWebservice)
                return Requete(serveur, requete, ref messagesLog, lignes, valeurs);

            // In web service mode the SQL text goes in 'request' and each value goes as p0, p1...
            // after Texte and URL encoding. Dates therefore reach the service in the same format
            // as in direct mode.
            string parametres = "request=" + requete;
            for (int i = 0; i < valeurs.Length; i++)
                parametres += "&p" + i + "=" + WebUtility.UrlEncode(Texte(valeurs[i]));
            string datas = "";
            // In this mode the server is reached through paramServeur and urlWebserviceServeur; on
            // failure the method returns false.
            if (!applExterne.GetWebServiceDatas(paramServeur, urlWebserviceServeur, parametres, "export-datas", ref messagesLog, true, ref datas))
                return false;
            // The response is one string in which one marker separates records and another
            // separates fields. Each record becomes a string array, as in direct mode. An empty
            // response means no rows, and for statements (null lignes) the response is not parsed.
            if (lignes != null && datas != "")
                foreach (string enreg in datas.Split(new string[] { "#s|E%p#" }, StringSplitOptions.None))
                    lignes.Add(enreg.Split(new string[] { "#%S|Ep#" }, StringSplitOptions.None));
            return true;
        }

        // ==============================================================================
        // Tables du poste
        // ==============================================================================
        public bool ChargeListeTables(mySqlBdd mySqlPoste, SilverSyncStructureApplication structureApplication, ref List<string> messagesLog)
        {
            // Keeps the first column of each SHOW TABLES row; the list is stored on the
            // structureApplication argument, which need not be this instance.
            List<string[]> lignes = new List<string[]>();
            if (!Requete(mySqlPoste, "SHOW TABLES", ref messagesLog, lignes))
                return false;
            structureApplication.listeTables = lignes.Select(l => l[0]).ToList();
            return true;
        }

        /// <summary>
        /// Contrôle (et répare si reparerOk) chaque table du poste, sur une connexion à part; chaque résultat va au log.
        /// </summary>
        public void CheckTablesPoste(Label lblProgression, ref List<string> messagesLog, string option, bool reparerOk)
        {
            // Uses its own connection to the workstation database; if it cannot be opened, no
            // table is checked.
            mySqlBdd mySqlPoste = new mySqlBdd(paramPoste);
            if (!mySqlPoste.OuvreConnexion(ref messagesLog, "POSTE"))
                return;
            // The result is not checked; if the query fails, listeTables keeps its previous
            // contents because it is only replaced on success.
            ChargeListeTables(mySqlPoste, this, ref messagesLog);

            foreach (string table in listeTables)
            {
                lblProgression.Text = string.Format("Contrôle de la table : {0}", table);
                // DoEvents lets the new label text show while the loop goes on.
                Application.DoEvents();
                List<string[]> lignes = new List<string[]>();
                // The option text is appended as given, for example QUICK or EXTENDED; a failed
                // check moves on to the next table.
                if (!Requete(mySqlPoste, "CHECK TABLE `" + table + "` " + option, ref messagesLog, lignes))
                    continue;
                // CHECK TABLE returns rows of Table, Op, Msg_type and Msg_text. The last row's
                // Msg_text (index 3) is the final status, which is 'OK' for a sound table.
                string resultat = lignes.Last()[3];
                messagesLog.Add(string.Format("Contrôle de la table {0} : {1}", table, resultat));
                // Any status other than exactly 'OK' triggers a REPAIR with the same option when
                // reparerOk is set.
                if (reparerOk && resultat != "OK")
                {
                    lignes.Clear();
                    if (Requete(mySqlPoste, "REPAIR TABLE `" + table + "` " + option, ref messagesLog, lignes))
                        messagesLog.Add(string.Format("Réparation de la table {0} : {1}", table, lignes.Last()[3]));
                }
            }
            lblProgression.Text = "Contrôle des tables terminé";
            mySqlPoste.FermeConnexion(ref messagesLog);
        }

        /// <summary>
        /// Drops the tables in listeTables one by one and stops at the first failure. The list is
        /// cleared only when every drop succeeds, so after a failure it still names the tables
        /// already dropped.
        /// </summary>
        public bool SupprimeTables(mySqlBdd mySqlPoste, ref List<string> messagesLog)
        {
            foreach (string table in listeTables)
            {
                if (!Requete(mySqlPoste, "DROP TABLE IF EXISTS `" + table + "`", ref messagesLog, null))
                    return false;
                messagesLog.Add(string.Format("Table supprimée du poste : {0}", table));
            }
            listeTables.Clear();
            return true;
        }

        /// <summary>
        /// Counts the rows in nomTable on cible. A result of -1 means failure and leaves
        /// tableVideOk unchanged. Example: 0 rows gives true, 5 rows gives false.
        /// </summary>
        public bool DetectionTableCibleVideOk(ref bool tableVideOk, MySqlCommand command, mySqlBdd cible, string nomTable, ref List<string> messagesLog)
        {
            int nbEnreg = cible.ExecCountEnreg("SELECT COUNT(*) FROM " + nomTable, ref messagesLog);
            if (nbEnreg == -1)
                return false;
            tableVideOk = nbEnreg == 0;
            return true;
        }

        // ==============================================================================
        // Journal des suppressions sys_synchro_deleted : celui du poste attend d'être reporté au serveur,
        // celui du serveur attend d'être reporté sur chaque poste (SYS_CODE_POSTE)
        // ==============================================================================
        public bool SupprimeDatas(mySqlBdd mySqlServeur, mySqlBdd mySqlPoste, ref List<string> messagesLog, bool apresSynchroOk)
        {
            messagesLog.Add(apresSynchroOk ? "Report des suppressions après la synchronisation des tables" : "Report des suppressions avant la synchronisation des tables");

            List<string[]> lignes = new List<string[]>();
            // First pass, workstation to server: each local deletion is applied on the server,
            // handed on to the other workstations, then removed from the local journal.
            if (!Requete(mySqlPoste, "SELECT ID_SYS_SYNCHRO_DELETED, SYS_NOM_TABLE, SYS_VALEUR_ID FROM sys_synchro_deleted", ref messagesLog, lignes))
                return false;
            foreach (string[] ligne in lignes)
            {
                // The key column is 'ID_' plus the upper-cased table name; deleting row 42 of
                // 'client' runs DELETE FROM `client` WHERE `ID_CLIENT` = 42. The INSERT...SELECT
                // adds one server journal row for each workstation except this one. The local
                // journal row is deleted last, so after any failure it stays for a later call.
                if (!RequeteServeur(mySqlServeur, "DELETE FROM `" + ligne[1] + "` WHERE `ID_" + ligne[1].ToUpper() + "` = @p0", ref messagesLog, null, ligne[2])
                    || !RequeteServeur(mySqlServeur, "INSERT INTO sys_synchro_deleted (SYS_CODE_POSTE, SYS_NOM_TABLE, SYS_VALEUR_ID) SELECT SYS_CODE_POSTE, @p0, @p1 FROM sys_synchro_parametres WHERE SYS_CODE_POSTE <> @p2", ref messagesLog, null, ligne[1], ligne[2], codePoste)
                    || !Requete(mySqlPoste, "DELETE FROM sys_synchro_deleted WHERE ID_SYS_SYNCHRO_DELETED = @p0", ref messagesLog, null, ligne[0]))
                    return false;
                messagesLog.Add(string.Format("Suppression sur le serveur de l'enregistrement {0} de la table {1}", ligne[2], ligne[1]));
            }

            lignes.Clear();
            // Second pass, server to workstation: entries addressed to this codePoste are applied
            // locally, then removed from the server journal. Because the first pass runs first,
            // local deletions reach the server before the server's own are read.
            if (!RequeteServeur(mySqlServeur, "SELECT ID_SYS_SYNCHRO_DELETED, SYS_NOM_TABLE, SYS_VALEUR_ID FROM sys_synchro_deleted WHERE SYS_CODE_POSTE = @p0", ref messagesLog, lignes, codePoste))
                return false;
            foreach (string[] ligne in lignes)
            {
                if (!Requete(mySqlPoste, "DELETE FROM `" + ligne[1] + "` WHERE `ID_" + ligne[1].ToUpper() + "` = @p0", ref messagesLog, null, ligne[2])
                    || !RequeteServeur(mySqlServeur, "DELETE FROM sys_synchro_deleted WHERE ID_SYS_SYNCHRO_DELETED = @p0", ref messagesLog, null, ligne[0]))
                    return false;
                messagesLog.Add(string.Format("Suppression sur le poste de l'enregistrement {0} de la table {1}", ligne[2], ligne[1]));
            }
            return true;
        }

        public bool PurgeEnregDansSynchroDeleted(mySqlBdd mySqlServeur, ref List<string> messagesLog)
        {
            // Drops every pending server deletion addressed to this workstation without applying
            // it.
            return RequeteServeur(mySqlServeur, "DELETE FROM sys_synchro_deleted WHERE SYS_CODE_POSTE = @p0", ref messagesLog, null, codePoste);
        }

        // ==============================================================================
        // Paramètres et journal du poste sur le serveur
        // ==============================================================================
        public bool SetDerniereDateSynchro(mySqlBdd mySqlServeur, string nomScript, ref List<string> messagesLog)
        {
            // Multi-table UPDATE that joins the details to their parameters row through the PID.
            // It sets nouvelleDateSynchro on this workstation's detail rows for that script name.
            return RequeteServeur(mySqlServeur, "UPDATE sys_synchro_parametres_details, sys_synchro_parametres SET sys_synchro_parametres_details.SYS_DATE_SYNCHRO_POSTE = @p0"
                + " WHERE sys_synchro_parametres.ID_SYS_SYNCHRO_PARAMETRES = sys_synchro_parametres_details.PID_SYS_SYNCHRO_PARAMETRES"
                + " AND sys_synchro_parametres.SYS_CODE_POSTE = @p1 AND sys_synchro_parametres_details.SYS_NOM_SCRIPT = @p2", ref messagesLog, null, nouvelleDateSynchro, codePoste, nomScript);
        }

        public bool DateDerniereSynchroNULL(mySqlBdd mySqlServeur, ref List<string> messagesLog)
        {
            // Same join without the script filter, so the date is cleared for every script of this
            // workstation.
            return RequeteServeur(mySqlServeur, "UPDATE sys_synchro_parametres_details, sys_synchro_parametres SET sys_synchro_parametres_details.SYS_DATE_SYNCHRO_POSTE = NULL"
                + " WHERE sys_synchro_parametres.ID_SYS_SYNCHRO_PARAMETRES = sys_synchro_parametres_details.PID_SYS_SYNCHRO_PARAMETRES"
                + " AND sys_synchro_parametres.SYS_CODE_POSTE = @p0", ref messagesLog, null, codePoste);
        }

        /// <summary>
        /// Ajoute le log du script (le fichier log, repris à chaque script) au journal du serveur, sauf si l'historique
        /// du script est désactivé (0), puis ne garde que les nbHistoSucces derniers succès et les nbHistoEchecs derniers échecs.
        /// </summary>
        public bool MajJournalServeur(mySqlBdd mySqlServeur, DateTime dateDebut, string statut, SilverSyncScript syncScript, ref List<string> messagesLog)
        {
            if (syncScript.typeHistoSynchro == 0)
                return true;

            // The log file's full text is stored; when the file is missing, an empty journal is
            // inserted.
            string journal = File.Exists(logFile.fichierLog) ? File.ReadAllText(logFile.fichierLog) : "";
            // SYS_DATE_FIN is the time of this call.
            if (!RequeteServeur(mySqlServeur, "INSERT INTO sys_synchro_journal (SYS_CODE_POSTE, SYS_NOM_SCRIPT, SYS_DATE_DEBUT, SYS_DATE_FIN, SYS_STATUT, SYS_JOURNAL) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                                ref messagesLog, null, codePoste, syncScript.nomScript, dateDebut, DateTime.Now, statut, journal))
                return false;

            // Two passes, successes first and failures second, each trimmed to its own limit.
            foreach (bool succesOk in new bool[] { true, false })
            {
                List<string[]> lignes = new List<string[]>();
                // (SYS_STATUT = 'SUCCES') evaluates to 1 or 0 and is compared with the bound 1 or
                // 0. The first pass therefore takes the SUCCES rows and the second takes all
                // others, and rows with a NULL status match neither. Rows come newest first by id.
                if (!RequeteServeur(mySqlServeur, "SELECT ID_SYS_SYNCHRO_JOURNAL FROM sys_synchro_journal WHERE SYS_CODE_POSTE = @p0 AND SYS_NOM_SCRIPT = @p1 AND (SYS_STATUT = 'SUCCES') = @p2 ORDER BY ID_SYS_SYNCHRO_JOURNAL DESC",
                                    ref messagesLog, lignes, codePoste, syncScript.nomScript, succesOk ? 1 : 0))
                    return false;
                // Skipping the newest N keeps them and deletes the rest. Example: nbHistoSucces 3
                // with 5 successes deletes the two oldest. With N of 0, every row is deleted,
                // including the one just inserted if it falls in that pass.
                foreach (string[] ligne in lignes.Skip(succesOk ? syncScript.nbHistoSucces : syncScript.nbHistoEchecs))
                    if (!RequeteServeur(mySqlServeur, "DELETE FROM sys_synchro_journal WHERE ID_SYS_SYNCHRO_JOURNAL = @p0", ref messagesLog, null, ligne[0]))
                        return false;
            }
            return true;
        }

        /// <summary>
        /// Remet à vide les champs SYS_SYNCHRO_* laissés par le poste dans chaque table du serveur qui en a.
        /// </summary>
        public bool PurgeChampsLastSynchroPoste(mySqlBdd mySqlServeur, ref List<string> messagesLog)
        {
            List<string[]> lignes = new List<string[]>();
            // Finds every table in the current schema that has a SYS_SYNCHRO_CODE_POSTE column.
            // Each such table also needs SYS_SYNCHRO_DATE_ENREG, or its UPDATE fails and the
            // method returns false.
            if (!RequeteServeur(mySqlServeur, "SELECT TABLE_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND COLUMN_NAME = 'SYS_SYNCHRO_CODE_POSTE'", ref messagesLog, lignes))
                return false;
            // Only rows stamped with this workstation's code are reset, so other workstations'
            // stamps stay.
            foreach (string[] ligne in lignes)
                if (!RequeteServeur(mySqlServeur, "UPDATE `" + ligne[0] + "` SET SYS_SYNCHRO_DATE_ENREG = NULL, SYS_SYNCHRO_CODE_POSTE = '' WHERE SYS_SYNCHRO_CODE_POSTE = @p0", ref messagesLog, null, codePoste))
                    return false;
            return true;
        }

        public bool AbaisserFlagDesinstallationPoste(mySqlBdd mySqlServeur, ref List<string> messagesLog)
        {
            // Clears this workstation's uninstall flag by setting it to an empty string.
            return RequeteServeur(mySqlServeur, "UPDATE sys_synchro_parametres SET SYS_DESINSTALLER_POSTE = '' WHERE SYS_CODE_POSTE = @p0", ref messagesLog, null, codePoste);
        }

        public bool CtrlSiMaintenanceServeurOk(mySqlBdd mySqlServeur, ref List<string> messagesLog, ref bool operationsMaintenanceOk)
        {
            List<string[]> lignes = new List<string[]>();
            if (!RequeteServeur(mySqlServeur, "SELECT SYS_MAINTENANCE_OK FROM sys_synchro_maintenance WHERE SYS_MAINTENANCE_OK = 'X'", ref messagesLog, lignes))
                return false;
            // Maintenance is on when at least one row holds 'X'; the ref flag is written only
            // after the query succeeds.
            operationsMaintenanceOk = lignes.Count > 0;
            return true;
        }

        // ==============================================================================
        // Mises à jour : archives publiées sur le serveur (sys_synchro_archives), par type :
        // 1 sources, 100 système, 200 Silvertool-sync; la plus récente d'un type donne son numéro de série
        // ==============================================================================
        public bool GetNoSeriesSourcesSysteme(mySqlBdd mySqlServeur, ref List<string> messagesLog, ref string noSerieSourcesServeur, ref string noSerieSystemeServeur, ref string noSerieSyncServeur)
        {
            List<string[]> lignes = new List<string[]>();
            // Rows come oldest first by id, and each matching row overwrites the previous value,
            // so the newest archive of each type wins. Example: type 1 rows with serials A then B
            // leave B. A type with no archive leaves its ref argument unchanged, and other type
            // codes are ignored.
            if (!RequeteServeur(mySqlServeur, "SELECT SYS_TYPE_ARCHIVE, SYS_NO_SERIE FROM sys_synchro_archives ORDER BY ID_SYS_SYNCHRO_ARCHIVES", ref messagesLog, lignes))
                return false;
            foreach (string[] ligne in lignes)
            {
                if (ligne[0] == "1") noSerieSourcesServeur = ligne[1];
                else if (ligne[0] == "100") noSerieSystemeServeur = ligne[1];
                else if (ligne[0] == "200") noSerieSyncServeur = ligne[1];
            }
            return true;
        }

        /// <summary>
        /// Numéro de série du poste pour un type d'archive, gardé dans le fichier de paramètres; sans numéro, il est remis à vide.
        /// </summary>
        public void SetNoSeriesSourcesSysteme(int typeArchive, string noSerie = "")
        {
            if (typeArchive == 1) noSerieSources = noSerie;
            else if (typeArchive == 100) noSerieSysteme = noSerie;
            else if (typeArchive == 200) noSerieSync = noSerie;
            // Saves the whole settings file, so every field currently in memory is written. An
            // unknown type changes no field but still rewrites the file.
            SauveStructure(nomFichierIni);
        }

        private static string FichierArchive(string typeArchive)
        {
            // Type 200 goes to install. Type 1 goes to tmp as sources.zip, and any other code goes
            // to tmp as systeme.zip.
            if (typeArchive == "200")
                return Path.Combine(Application.StartupPath, "install", "silvertool-sync.zip");
            return Path.Combine(Application.StartupPath, "tmp", typeArchive == "1" ? "sources.zip" : "systeme.zip");
        }

        /// <summary>
        /// Télécharge l'archive de ce numéro de série : tmp\sources.zip, tmp\systeme.zip ou install\silvertool-sync.zip.
        /// </summary>
        public bool GetArchiveSourceSysteme(mySqlBdd mySqlServeur, ref List<string> messagesLog, string noSerie)
        {
            List<string[]> lignes = new List<string[]>();
            // The blob is sent through TO_BASE64 so that it survives the text row format of both
            // access modes. Rows come newest first, so if a serial is repeated the latest upload
            // is used.
            if (!RequeteServeur(mySqlServeur, "SELECT SYS_TYPE_ARCHIVE, TO_BASE64(SYS_ARCHIVE) FROM sys_synchro_archives WHERE SYS_NO_SERIE = @p0 ORDER BY ID_SYS_SYNCHRO_ARCHIVES DESC", ref messagesLog, lignes, noSerie))
                return false;
            if (lignes.Count == 0)
            {
                messagesLog.Add(string.Format("!!!! ERREUR !!!! - Archive {0} introuvable sur le serveur", noSerie));
                return false;
            }
            // The target file depends on the archive's own stored type, not on anything the caller
            // passes.
            string fichier = FichierArchive(lignes[0][0]);
            // Creates tmp or install if needed, since WriteAllBytes does not create folders.
            Directory.CreateDirectory(Path.GetDirectoryName(fichier));
            // Convert.FromBase64String ignores whitespace, so the line breaks MySQL's TO_BASE64
            // adds every 76 characters do not break decoding.
            File.WriteAllBytes(fichier, Convert.FromBase64String(lignes[0][1]));
            messagesLog.Add(string.Format("Archive {0} téléchargée : {1}", noSerie, fichier));
            return true;
        }

        public bool InstallSources(ref List<string> messagesLog)
        {
            // Unzips tmp\sources.zip directly into dirSilvertool.
            return Installe(FichierArchive("1"), dirSilvertool, ref messagesLog);
        }

        public bool InstallSysteme(mySqlBdd mySqlPoste, ref List<string> messagesLog)
        {
            // Unzips into the folder's system directory and only then rewrites config.conf there,
            // so the workstation connection values written last are the ones that remain.
            if (!Installe(FichierArchive("100"), Path.Combine(dirSilvertool, "dossiers", nomDossier, "system"), ref messagesLog))
                return false;
            EcritConfigConf(mySqlPoste.Config);
            return true;
        }

        private static bool Installe(string fichierZip, string dossier, ref List<string> messagesLog)
        {
            try
            {
                // The zip is deleted only after a successful unzip. On any exception it stays on
                // disk, the error is framed in the log, and false is returned.
                ZipCompressor.Decompress(fichierZip, dossier);
                File.Delete(fichierZip);
            }
            catch (Exception ex)
            {
                messagesLog.Add("");
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add(string.Format("!!!! ERREUR !!!! - Installation de {0} - {1}", fichierZip, ex.Message));
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add("");
                return false;
            }
            messagesLog.Add(string.Format("Archive installée dans : {0}", dossier));
            return true;
        }
    }
}
