/*
 * Copies the rows of one MySQL table from an extraction connection to an update connection. In
 * cancel/replace mode it truncates the target first; otherwise it applies only records changed
 * since the last synchronisation date. Initialisation reads the column list, and
 * ConstruitRequeteExtraction marks protected fields and builds the extraction SELECT.
 * TransfertDatas_LastSyncDate counts the rows, reads them 1000 at a time, and hands each row to
 * TestFicheAModifierOk and MajBdd, which update existing target rows or buffer inserts that
 * InsertEnregCible sends in batches of up to 200. Commands are built once by
 * InitialisationParametres and filled per row by InitValuesCommand, which queues oversized
 * longblob values for MajLongblobParBlocs to append in chunks.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SilverToolSync
{

    /// <summary>
    /// Classe management of the datas of each table
    /// </summary>
    public class SilverSyncTable
    {
        /// <summary>
        /// Table name, used unquoted in SHOW, TRUNCATE, INSERT and UPDATE statements and backquoted
        /// in the SELECT list.
        /// </summary>
        public string nomTable;
        /// <summary>
        /// Set by Initialisation; the column with this name identifies a record, is left out of
        /// every UPDATE SET list and names the WHERE parameters.
        /// </summary>
        public string nomIdTable;
        /// <summary>
        /// Columns in SHOW FULL COLUMNS order, minus SYS_ID_EXCHANGE; every index into the meta
        /// arrays and every INSERT or UPDATE parameter list follows this order.
        /// </summary>
        public List<SilverSyncChamp> listeChamps;
        /// <summary>
        /// Backquoted table.column list, rebuilt on each ConstruitRequeteExtraction call.
        /// </summary>
        public string select;
        public SilverSyncStructureApplication structureApplication;
        public SilverSyncScriptInstructions instructions;
        /// <summary>
        /// Longblob values too large for the budget, queued by InitValuesCommand and emptied by
        /// MajLongblobParBlocs once appended; also cleared before each source row is read.
        /// </summary>
        public List<GestionTailleChampBlob> listeGestionTailleChampBlob;
        /// <summary>
        /// Byte budget for one record and for one longblob chunk; 0 turns splitting off. It is
        /// replaced at each transfer by the setting for the direction.
        /// </summary>
        public int maxTailleFlux;

        /// <summary>
        /// Constructeur of the class
        /// </summary>
        /// <param name="argNomTable">table name</param>
        /// <param name="argStructureApplication">SilverSync application structure in progress</param>
        /// <param name="argInstructions">SilverSync instructions to be applied or updated by the user</param>
        public SilverSyncTable(string argNomTable, SilverSyncStructureApplication argStructureApplication, SilverSyncScriptInstructions argInstructions)
        {
            this.nomTable = argNomTable;
            this.listeChamps = new List<SilverSyncChamp>();
            this.structureApplication = argStructureApplication;
            this.instructions = argInstructions;
            this.listeGestionTailleChampBlob = new List<GestionTailleChampBlob>();
            // Default budget, in force until TransfertDatas_LastSyncDate sets the one for the
            // direction.
            this.maxTailleFlux = 1000000;
        }

        /// <summary>
        /// Method Initialisation : read in the current database the full description of the selected table
        /// </summary>
        /// <param name="mySqlPoste">connection done to the MySql database of the poste</param>
        /// <param name="messagesLog">list of the messages of the log file</param>       
        public bool Initialisation(mySqlBdd mySqlPoste, ref List<string> messagesLog)
        {
            // The identifier column name is derived, not read: table clients gives ID_CLIENTS.
            this.nomIdTable = "ID_" + this.nomTable.ToUpper();
            // SHOW FULL COLUMNS returns one row per column, with the name in column 0 and the full
            // type text in column 1.
            string requete = "SHOW FULL COLUMNS FROM " + this.nomTable;
            MySqlCommand command = new MySqlCommand();
            MySqlDataReader reader = null;
            command.Connection = mySqlPoste.connexion;
            command.CommandText = requete;
            // On failure ExecRequeteLecture has already logged the error and no column is read.
            // Each successful call appends to listeChamps, so a second call would list every
            // column twice.
            if (!mySqlPoste.ExecRequeteLecture(ref command, ref reader, requete, ref messagesLog))
                return false;
            while (reader.Read())
            {
                string nomChamp = reader.GetString(0);
                // SYS_ID_EXCHANGE is skipped, so it is in neither the SELECT list nor any INSERT
                // or UPDATE built from listeChamps.
                if (nomChamp == "SYS_ID_EXCHANGE")
                {
                    continue;
                }
                SilverSyncChamp unChamp = new SilverSyncChamp(reader.GetString(0), reader.GetString(1));
                this.listeChamps.Add(unChamp);
            }
            reader.Close();
            command.Dispose();
            return true;
        }

        /// <summary>
        /// Method RendSilverChamp
        /// </summary>
        /// <param name="nomChamp">name of the field to search</param>
        /// <returns>1. the field founded, 2. nothing</returns>
        public SilverSyncChamp RendSilverChamp(string nomChamp)
        {
            // Case-sensitive linear search returning the first match, or null when the table has
            // no such column.
            foreach (SilverSyncChamp unChamp in this.listeChamps)
            {
                if (unChamp.nomChamp == nomChamp)
                {
                    return unChamp;
                }
            }
            return null;
        }

        /// <summary>
        /// Position of the keyword as a whole word, whatever its case; -1 when absent.
        /// </summary>
        private static int PositionMotCle(string texte, string motCle)
        {
            // motCle goes into the pattern unescaped, so it is read as a regex, and "ORDER BY"
            // matches only with exactly one space. Example: in "DATE_LIMITE > 0 LIMIT 10",
            // \bLIMIT\b does not match inside DATE_LIMITE, because the underscore is a word
            // character, and returns 16.
            Match mot = Regex.Match(texte, @"\b" + motCle + @"\b", RegexOptions.IgnoreCase);
            return mot.Success ? mot.Index : -1;
        }

        /// <summary>
        /// Method ConstruitRequeteExtraction
        /// </summary>
        /// <param name="extractionDepuisServeurOk">indicator application of the direction of the synchronization 1. Server towards Poste = TRUE, 2. Poste towards Server = FALSE</param>
        /// <param name="cancelReplaceOk">indicator of "Cancel and Replace mode " - 1. True, 2. False</param>
        /// <returns>the SQL extraction query</returns>
        public string ConstruitRequeteExtraction(bool extractionDepuisServeurOk, bool cancelReplaceOk)
        {
            string requete;
            // Reset so that a repeated call does not append to the previous list.
            this.select = "";

            /* Priority fields protection activation */
            string[] champsProtectionTemp = null;
            // Only the priority fields of the side being updated are protected: extraction from
            // the server protects the poste's list, extraction from the poste protects the
            // server's. With the relevant list empty, no field is protected.
            if (extractionDepuisServeurOk && !string.IsNullOrEmpty(this.instructions.champsPrioritairesPoste))
                champsProtectionTemp = this.instructions.champsPrioritairesPoste.Split(',');
            else if (!extractionDepuisServeurOk && !string.IsNullOrEmpty(this.instructions.champsPrioritairesServeur))
                champsProtectionTemp = this.instructions.champsPrioritairesServeur.Split(',');

            string nomChampTemp;
            bool protecteOk;
            foreach (SilverSyncChamp unChamp in this.listeChamps)
            {
                protecteOk = false;
                if (champsProtectionTemp != null)
                {
                    foreach (string nomChampProtege in champsProtectionTemp)
                    {
                        // An entry may be qualified as table.field; only the text after the first
                        // dot is compared, ignoring case. Spaces after commas are kept, so "A, B"
                        // matches A but looks for " B".
                        nomChampTemp = nomChampProtege;
                        int x = nomChampTemp.IndexOf(".");
                        if (x != -1)
                            nomChampTemp = nomChampTemp.Substring(x + 1);
                        if (String.Equals(nomChampTemp, unChamp.nomChamp, StringComparison.OrdinalIgnoreCase))
                        {
                            protecteOk = true;
                            break;
                        }
                    }
                }

                // Set for every field on each call, so it reflects the current direction;
                // InitialisationParametres and MajBdd rely on it.
                unChamp.champProtegeOk = protecteOk;
            }

            /* SELECT */
            foreach (SilverSyncChamp unChamp in this.listeChamps)
            {
                if (!string.IsNullOrEmpty(this.select))
                    this.select += ",";
                // Example: table t with columns A and B gives `t`.`A`,`t`.`B`.
                this.select += "`" + this.nomTable + "`.`" + unChamp.nomChamp + "`";
            }

            requete = "SELECT ";
            requete += this.select;
            requete += " FROM ";

            // A FROM clause from the instructions replaces the bare table name, for instance to
            // add joins; the select list still qualifies every column with this table.
            if (!string.IsNullOrEmpty(this.instructions.requeteExtractionFROM))
                requete += this.instructions.requeteExtractionFROM;
            else
                requete += this.nomTable;

            string requeteExtractionWHERE = "";
            string requeteExtractionLIMIT = "";
            string requeteExtractionORDERBY = "";
            string requeteExtractionGROUPBY = "";
            string requeteExtractionHAVING = "";

            /* WHERE LIMIT ORDER BY GROUP BY */
            if (!string.IsNullOrEmpty(this.instructions.requeteExtractionWHERE))
            {
                // The trimmed and cut WHERE text is written back into the instructions, so a later
                // call sees the text already stripped of its LIMIT, ORDER BY, HAVING and GROUP BY
                // parts.
                this.instructions.requeteExtractionWHERE = this.instructions.requeteExtractionWHERE.Trim();

                int x;
                // Keywords are searched as whole words, so a column such as DATE_LIMITE is not
                // cut.
                x = PositionMotCle(this.instructions.requeteExtractionWHERE, "LIMIT");
                // Clauses are cut from the end backwards, LIMIT first, so each Substring(x) takes
                // its own clause plus only what was already removed. Example: "A=1 GROUP BY B
                // ORDER BY C LIMIT 5" leaves WHERE "A=1 " and gives " GROUP BY B ", " ORDER BY C "
                // and " LIMIT 5".
                if (x != -1)
                {
                    requeteExtractionLIMIT = " " + this.instructions.requeteExtractionWHERE.Substring(x);
                    this.instructions.requeteExtractionWHERE = this.instructions.requeteExtractionWHERE.Substring(0, x);
                }
                x = PositionMotCle(this.instructions.requeteExtractionWHERE, "ORDER BY");
                if (x != -1)
                {
                    requeteExtractionORDERBY = " " + this.instructions.requeteExtractionWHERE.Substring(x);
                    this.instructions.requeteExtractionWHERE = this.instructions.requeteExtractionWHERE.Substring(0, x);
                }
                // HAVING is cut before GROUP BY so that it does not end up inside the GROUP BY
                // part.
                x = PositionMotCle(this.instructions.requeteExtractionWHERE, "HAVING");
                if (x != -1)
                {
                    requeteExtractionHAVING = " " + this.instructions.requeteExtractionWHERE.Substring(x);
                    this.instructions.requeteExtractionWHERE = this.instructions.requeteExtractionWHERE.Substring(0, x);
                }
                x = PositionMotCle(this.instructions.requeteExtractionWHERE, "GROUP BY");
                if (x != -1)
                {
                    requeteExtractionGROUPBY = " " + this.instructions.requeteExtractionWHERE.Substring(x);
                    this.instructions.requeteExtractionWHERE = this.instructions.requeteExtractionWHERE.Substring(0, x);
                }

                // <CODE_POSTE> becomes the escaped poste code in single quotes, and a null code
                // becomes ''. Only the WHERE part gets this substitution, not the clauses cut off
                // above.
                string temp = this.instructions.requeteExtractionWHERE.Replace("<CODE_POSTE>", "'" + MySqlHelper.EscapeString(this.structureApplication.codePoste ?? "") + "'");
                // From here requeteExtractionWHERE is non-empty, so the date filters below join it
                // with AND.
                requeteExtractionWHERE += " WHERE " + temp;
            }

            // Cancel/replace copies everything the instructions select; the date filters apply
            // only to incremental runs.
            if (!cancelReplaceOk)
            {
                // Quoted literal compared as text with the CONCAT of the date and time columns
                // below.
                string dateSynchroSecu = "'" + this.structureApplication.dateDerniereSynchroSecurite.ToString("yyyy-MM-dd HH:mm:ss") + "'";

                if (extractionDepuisServeurOk)
                {
                    // The sentinel DateTime(1980, 1, 1) stands for no previous synchronisation;
                    // then no date filter is added and every selected row is extracted.
                    if (this.structureApplication.dateDerniereSynchroSecurite != new DateTime(1980, 1, 1, 0, 0, 0))
                    {
                        if (string.IsNullOrEmpty(requeteExtractionWHERE))
                            requeteExtractionWHERE += " WHERE ";
                        else
                            requeteExtractionWHERE += " AND ";

                        // A server row's reference moment is SYS_SYNCHRO_DATE_ENREG when set and
                        // later than the modification date and time joined by a space; otherwise
                        // it is that joined value. Rows at or after the last synchronisation are
                        // kept. The next filter also drops rows stamped with this poste's code
                        // when the last synchronisation is at most 365 whole days old; NULL codes
                        // make the IF fall to TRUE, so those rows stay.
                        requeteExtractionWHERE += " IF(`" + this.nomTable + "`.`SYS_SYNCHRO_DATE_ENREG` IS NOT NULL AND `" + nomTable + "`.`SYS_SYNCHRO_DATE_ENREG` > CONCAT(`" + nomTable + "`.`SYS_DATE_MODIFICATION`, ' ', " + nomTable + ".`SYS_HEURE_MODIFICATION`), `" + this.nomTable + "`.`SYS_SYNCHRO_DATE_ENREG`, CONCAT(`" + nomTable + "`.`SYS_DATE_MODIFICATION`, ' ', `" + nomTable + "`.`SYS_HEURE_MODIFICATION`)) >= " + dateSynchroSecu;

                        /* Records last synchronized by this poste are skipped when the last synchronization is less than a year old */
                        if ((DateTime.Now - this.structureApplication.dateDerniereSynchroSecurite).Days <= 365)
                            requeteExtractionWHERE += " AND IF(`" + this.nomTable + "`.`SYS_SYNCHRO_CODE_POSTE` = '" + MySqlHelper.EscapeString(this.structureApplication.codePoste ?? "") + "', FALSE, TRUE)";
                    }
                }
                else
                {
                    if (this.structureApplication.dateDerniereSynchroSecurite != new DateTime(1980, 1, 1, 0, 0, 0))
                    {
                        if (string.IsNullOrEmpty(requeteExtractionWHERE))
                            requeteExtractionWHERE += " WHERE ";
                        else
                            requeteExtractionWHERE += " AND ";

                        // Poste rows are compared on their own modification date and time only.
                        requeteExtractionWHERE += " CONCAT(`" + this.nomTable + "`.`SYS_DATE_MODIFICATION`, ' ', `" + this.nomTable + "`.`SYS_HEURE_MODIFICATION`) >= " + dateSynchroSecu;
                    }
                }
            }

            // Finalisation de la construction de la requête
            requete += requeteExtractionWHERE;
            // Each cut clause keeps its leading space, and they are appended in SQL order,
            // whatever order the instructions used.
            requete += requeteExtractionGROUPBY;
            requete += requeteExtractionHAVING;
            requete += requeteExtractionORDERBY;
            requete += requeteExtractionLIMIT;

            return requete;
        }

        /// <summary>
        /// Method TransfertDatas_d'annulation_et_de_remplacement
        /// </summary>
        /// <param name="mainForm">current window of display</param>
        /// <param name="connexionSiteExtrait">connection to the object database</param>
        /// <param name="connexionSiteMisAJour">connection to the site to update</param>
        /// <param name="messagesLog">list of log messages</param>
        /// <param name="lblProgression">object label of progression</param>
        /// <param name="structureApplication">parameters structure of the Silversync operation</param>
        /// <returns>1. TRUE = successful operation, 2. FALSE = error during operation</returns>
        public bool TransfertDatas_CancelReplace(SyncMainPanel mainForm, mySqlBdd connexionSiteExtrait,
                                                   mySqlBdd connexionSiteMisAJour, ref List<string> messagesLog,
                                                   Label lblProgression, Label lblProgression2, SilverSyncStructureApplication structureApplication)
        {
            // Cancel/replace always extracts from the server with cancelReplaceOk true, so the
            // target table is truncated and no date filter or target lookup is done.
            return (this.TransfertDatas_LastSyncDate(mainForm, true, connexionSiteExtrait, connexionSiteMisAJour, true, ref messagesLog, lblProgression, lblProgression2, structureApplication));
        }

        /// <summary>
        /// Method TransfertDatas_incrementielle_depuis_date_derniere_synchronisation
        /// </summary>
        /// <param name="mainForm">current window of display</param>
        /// <param name="extractionDepuisServeurOk">extraction from server indicator</param>
        /// <param name="connexionSiteExtrait">connection to the object database</param>
        /// <param name="connexionSiteMisAJour">connection to the site to update</param>
        /// <param name="cancelReplaceOk">indicator of "cancel and replace" mode</param>
        /// <param name="messagesLog">messages of the log file</param>
        /// <param name="lblProgression">object label of progression</param>
        /// <param name="structureApplication">parameters structure of the Silversync operation</param>
        public bool TransfertDatas_LastSyncDate(SyncMainPanel mainForm, bool extractionDepuisServeurOk, mySqlBdd connexionSiteExtrait,
                                                   mySqlBdd connexionSiteMisAJour, bool cancelReplaceOk, ref List<string> messagesLog,
                                                   Label lblProgression, Label lblProgression2, SilverSyncStructureApplication structureApplication)
        {
            // Start time for the duration logged at the end.
            DateTime debutTraitement = DateTime.Now;

            // The budget depends on the direction and is stored on the instance, where MajBdd,
            // InitValuesCommand and MajLongblobParBlocs read it.
            this.maxTailleFlux = extractionDepuisServeurOk ? structureApplication.maxTailleFluxServeurPoste : structureApplication.maxTailleFluxPosteServeur;

            /* Synchronization description */
            lblProgression.Text = string.Format("Synchronisation de la table : {0}", this.nomTable);
            messagesLog.Add("Mode de synchronisation : Accès direct à la BDD");
            // In cancel/replace mode the direction is logged as server to poste, whatever
            // extractionDepuisServeurOk says.
            if (cancelReplaceOk)
            {
                messagesLog.Add("Sens de synchronisation : Serveur => Poste");
                messagesLog.Add("Type de synchronisation : Annule/Remplace sur le Poste");
            }
            else
            {
                if (extractionDepuisServeurOk)
                {
                    messagesLog.Add("Sens de synchronisation : Serveur => Poste");
                    messagesLog.Add("Type de synchronisation : Incrémentielle (Ajout/Modif.) sur le Poste");
                }
                else
                {
                    messagesLog.Add("Sens de synchronisation : Poste => Serveur");
                    messagesLog.Add("Type de synchronisation : Incrémentielle (Ajout/Modif.) sur le Serveur");
                }
            }

            string requete = "";
            MySqlCommand mySqlCommand = new MySqlCommand();

            MySqlDataReader readerSelect = null;
            /*** Empty the target table following a cancel/replace ***/
            if (cancelReplaceOk)
            {
                mySqlCommand.Connection = connexionSiteMisAJour.connexion;

                // TRUNCATE runs before the count, so the target is emptied even if the count then
                // fails or finds nothing.
                requete = "TRUNCATE TABLE " + this.nomTable;
                if (connexionSiteMisAJour.ExecRequeteDirecte(ref mySqlCommand, ref messagesLog, requete) == -1)
                    return false;
            }

            /*** Construct the extract request ***/
            requete = this.ConstruitRequeteExtraction(extractionDepuisServeurOk, cancelReplaceOk);

            int indTemp;
            string temp;
            // Only the text from the first occurrence of FROM onward is logged, behind a "SELECT
            // ..." prefix.
            indTemp = requete.IndexOf("FROM");
            temp = "SELECT ... " + requete.Substring(indTemp);
            messagesLog.Add(string.Format("Requête d'extraction : {0}", temp));

            /*** Extraction : count of records ***/
            string countSelect = "SELECT COUNT(*) FROM (" + requete + ") as REQ_PRINC";
            // The full extraction query is wrapped as a derived table, so any GROUP BY or LIMIT
            // from the instructions is counted as the query returns it.
            int nbEnregTotal = connexionSiteExtrait.ExecCountEnreg(countSelect, ref messagesLog);
            // -1 is ExecCountEnreg's error marker; the error is already logged.
            if (nbEnregTotal == -1)
                return false;

            /*** Results ***/
            mainForm.AffecteLog(true, 1);
            // Stays true unless an insert, update or read step fails; it is the result when the
            // loop ends without an early return.
            bool updateBddOk = true;

            /*** Extraction : Datas ***/
            if (nbEnregTotal > 0)
            {
                messagesLog.Add(string.Format("Nombre enregistrement(s) extrait(s) : {0}", nbEnregTotal.ToString("#,##0")));
                mainForm.AffecteLog(true, 1);
                // When DetectionTableCibleVideOk sets this, the per-row target lookup is skipped
                // and every row goes down the insert path.
                bool onVideLaTable = false;

                /*** Detection if the target table is empty ***/
                if (!cancelReplaceOk)
                {
                    // Not called in cancel/replace mode, where the table was just truncated.
                    if (!structureApplication.DetectionTableCibleVideOk(ref onVideLaTable, mySqlCommand, connexionSiteMisAJour, this.nomTable, ref messagesLog))
                        return false;
                }

                /*** Extraction process ***/
                mySqlCommand.Connection = connexionSiteExtrait.connexion;
                // mySqlCommand now reads pages from the extraction side.
                lblProgression2.Visible = true;

                // Updates, inserts and the target lookup run on the target connection. The
                // priority-field write-back runs on the extraction connection, once its reader is
                // closed.
                MySqlCommand commandMajConflit = new MySqlCommand("", connexionSiteMisAJour.connexion);
                MySqlCommand commandMajStandard = new MySqlCommand("", connexionSiteMisAJour.connexion);
                MySqlCommand commandInsert = new MySqlCommand("", connexionSiteMisAJour.connexion);
                MySqlCommand commandMajChampsPrioritaires = new MySqlCommand("", connexionSiteExtrait.connexion);
                MySqlCommand commandSelect = new MySqlCommand("", connexionSiteMisAJour.connexion);
                MySqlDataReader readerSelectCible = null;

                string champsQueryInsert = "";

                int noColValeurIdTable = 0;   // Number of the table id column
                // Stay -1 in cancel/replace mode, where they are not read because the target
                // lookup is skipped.
                int noColDateModif = -1;
                int noColHeureModif = -1;
                // At most 200 records go into one multi-row INSERT; value templates and @name_i
                // parameters are built once for all 200 slots.
                int taillePaquetInsertion = 200;
                string[] valeursQueryInsert = new string[taillePaquetInsertion];
                // InitialisationParametres sets this to 2 plus the number of protected fields.
                // That is the width of the target SELECT read by TestFicheAModifierOk.
                int nbChampsSelect = 0;

                InitialisationParametres(extractionDepuisServeurOk, cancelReplaceOk, ref commandInsert, ref commandMajChampsPrioritaires, ref commandMajStandard, ref commandMajConflit, ref commandSelect, ref champsQueryInsert, taillePaquetInsertion, ref valeursQueryInsert, ref noColValeurIdTable, ref noColDateModif, ref noColHeureModif, ref nbChampsSelect);

                object[] metaCible = new object[nbChampsSelect];       // Table cible
                List<ChampsPrioritaires_MajEnregSource> listeChampsPrioritaires_MajEnregSource = new List<ChampsPrioritaires_MajEnregSource>();

                /* Liste des méta colonnes Result */
                object[] meta = new object[this.listeChamps.Count];

                string valeurIdTable;
                DateTime dateValeurMaintenant = DateTime.Now;
                DateTime heureValeurMaintenant = DateTime.Now;

                /* Messages de log */
                int nbEnregrecupOk = 0;
                long nbEnregModifies = 0;
                long nbEnregCrees = 0;
                long nbEnregIgnores = 0;

                lblProgression2.Text = string.Format("0 % de {0} enregistrement(s)", nbEnregTotal.ToString("#,##0"));

                Application.DoEvents();
                // Paging window of 1000 rows; the loop stops once noMin reaches the count or a
                // page comes back empty.
                int noMin = 0;
                int noMax = 1000;
                // Ids already sent to the insert path during this transfer, across all pages; a
                // repeated id is counted as ignored instead of being inserted twice.
                List<string> listeDoublonsInsertions = new List<string>();
                while (noMin < nbEnregTotal)
                {
                    // Conflict records are collected per page and written back after the page's
                    // reader is closed.
                    listeChampsPrioritaires_MajEnregSource.Clear();
                    // The paging LIMIT applies to the extraction's result, as the count does, so it
                    // stays valid after a LIMIT from the instructions.
                    mySqlCommand.CommandText = "SELECT * FROM (" + requete + ") AS REQ_PRINC" + string.Format(" LIMIT {0}, {1}", noMin, noMax);

                    // The next page's offset is set before this page is read; on a read failure
                    // the method returns at once.
                    noMin = noMin + noMax;
                    // null as query text keeps the paged CommandText set above.
                    if (!connexionSiteExtrait.ExecRequeteLecture(ref mySqlCommand, ref readerSelect, null, ref messagesLog))
                    {
                        updateBddOk = false;
                        return false;
                    }

                    // An empty page ends the loop even if the count promised more rows.
                    if (!readerSelect.HasRows)
                    {
                        readerSelect.Close();
                        break;
                    }

                    // Slot index of the next buffered insert. It restarts at 0 for each page
                    // because the tail of the buffer is flushed after the page.
                    int paquetInsertion = 0;
                    // Passed as MajBdd's running record size, which MajBdd keeps in its own copy,
                    // so each record starts from 0.
                    int noEnregistrement = 0;

                    try
                    {
                        while (readerSelect.Read())
                        {
                            // Lets the window repaint and handle input between rows of a long
                            // page.
                            Application.DoEvents();

                            // The oversized-longblob queue is emptied before each row, so it only
                            // holds values of the current record.
                            this.listeGestionTailleChampBlob.Clear();

                            /*** Read the result metacolumns ***/
                            readerSelect.GetValues(meta);

                            /* ID table value */
                            lblProgression2.Text = string.Format ("{0} % - {1} enregistrement(s)", (nbEnregrecupOk * 100) / nbEnregTotal , nbEnregTotal.ToString("#,##0"));
                            // The id value as text keys the target lookup, the duplicate list and
                            // the update WHERE. The progress label above uses integer division:
                            // 250 of 1000 rows shows 25 %.
                            valeurIdTable = meta[noColValeurIdTable].ToString();

                            // With all three false, MajBdd takes the insert path; only
                            // TestFicheAModifierOk can set them. It runs in incremental mode when
                            // the target was not found empty, and it gets the date as
                            // invariant-culture text because it reads month, day and year at fixed
                            // positions.
                            bool ficheExisteOk = false;
                            bool ficheUpdateOk = false;
                            bool ficheModifieePostLastSynchro = false;

                            // Is there a data entry to modify or insert?
                            if (!cancelReplaceOk && !onVideLaTable)
                                this.TestFicheAModifierOk(commandSelect, readerSelectCible, ref metaCible, connexionSiteMisAJour, ref messagesLog, Convert.ToString(meta[noColDateModif], CultureInfo.InvariantCulture), meta[noColHeureModif].ToString(), valeurIdTable,
                                    cancelReplaceOk, onVideLaTable, ref ficheExisteOk, ref ficheUpdateOk, ref ficheModifieePostLastSynchro);

                            /* Modification of the existing or creation of a new record on the spot */
                            if (!MajBdd(ficheExisteOk, ficheUpdateOk, ficheModifieePostLastSynchro, extractionDepuisServeurOk, ref listeChampsPrioritaires_MajEnregSource, ref nbEnregModifies,
                                        ref nbEnregIgnores, ref nbEnregCrees, metaCible, meta, valeurIdTable, commandMajConflit, commandMajStandard,
                                        commandInsert, connexionSiteMisAJour, ref messagesLog, ref listeDoublonsInsertions,
                                        noEnregistrement, ref paquetInsertion, taillePaquetInsertion,
                                        champsQueryInsert, valeursQueryInsert))
                            {
                                // A failed update or insert stops the page; the write-back below
                                // is skipped because updateBddOk is false.
                                updateBddOk = false;
                                break;
                            }

                            // Counts processed rows for the progress percentage.
                            nbEnregrecupOk++;
                        }

                        /* On insert les derniers enregistrements extraits s'il y en a */
                        if (paquetInsertion != 0 && updateBddOk)
                        {
                            // paquetInsertion counts filled slots, but InsertEnregCible takes the
                            // last slot index. For example, 37 buffered rows are sent as slots 0
                            // to 36 and add 37 to the created count.
                            paquetInsertion--;
                            if (!InsertEnregCible(connexionSiteMisAJour, ref commandInsert, champsQueryInsert, valeursQueryInsert, paquetInsertion, ref messagesLog))
                            {
                                updateBddOk = false;
                            }
                            else
                            {
                                nbEnregCrees += paquetInsertion + 1;
                            }
                        }

                        readerSelect.Close();
                    }
                    catch (Exception ex)
                    {
                        // Any exception while reading or binding, not only a MySQL one, is logged
                        // with its message and ends the loop with false.
                        readerSelect.Close();

                        messagesLog.Add("");
                        messagesLog.Add("**************************************************************************************************************");
                        messagesLog.Add(string.Format("!!!! ERREUR !!!! - {0}", ex.Message));
                        messagesLog.Add("**************************************************************************************************************");
                        messagesLog.Add("");
                        updateBddOk = false;
                        break;
                    }

                    // On fait les maj des enregistrements ayant des conflits pendant qu'on n'est plus sur le reader
                    if (listeChampsPrioritaires_MajEnregSource.Count > 0 & updateBddOk)
                    {
                        // On met à jour les ids sources des enregistrements en remettant les champs prioritaires car ils ont été perdus au début du traitement
                        int indice = 0;
                        // For each conflict record, the protected values collected by
                        // ChampsPrioritaires.Ajoute and then its id are bound by name, and the
                        // UPDATE writes them back on the extraction side.
                        for (int i = 0; i <= listeChampsPrioritaires_MajEnregSource.Count - 1; i++)
                        {
                            for (int j = 0; j <= listeChampsPrioritaires_MajEnregSource[i].listeObjetsPrioritaires.Count - 1; j++)
                            {
                                // indice is passed as the running size argument, so it only
                                // accumulates lengths; the names get no _n suffix because the last
                                // argument keeps its default of -1.
                                this.InitValuesCommand(commandMajChampsPrioritaires, listeChampsPrioritaires_MajEnregSource[i].listeObjetsPrioritaires[j].nomChamp, listeChampsPrioritaires_MajEnregSource[i].listeObjetsPrioritaires[j].obj, extractionDepuisServeurOk, ref indice, listeChampsPrioritaires_MajEnregSource[i].listeObjetsPrioritaires[j].type);
                            }
                            // The id is bound as varchar to @ID_<TABLE>, the WHERE parameter of
                            // this command.
                            this.InitValuesCommand(commandMajChampsPrioritaires, this.nomIdTable, listeChampsPrioritaires_MajEnregSource[i].valeurIdTable, extractionDepuisServeurOk, ref indice, "varchar");
                            // Prepared once: each Prepare() leaves a statement open on the server until the
                            // connection closes.
                            if (!commandMajChampsPrioritaires.IsPrepared)
                                commandMajChampsPrioritaires.Prepare();
                            // A failure here returns false at once, without the summary log lines
                            // and without disposing of the other commands.
                            if (connexionSiteExtrait.ExecRequeteDirecte(ref commandMajChampsPrioritaires, ref messagesLog, null) == -1)
                            {
                                mySqlCommand.Dispose();
                                updateBddOk = false;
                                return false;
                            }
                        }
                    }

                    if (!updateBddOk)
                    {
                        break; // Update database problem
                    }
                    // Disposed after each page, then given a new CommandText at the start of the
                    // next one.
                    mySqlCommand.Dispose();
                }

                lblProgression2.Visible = false;
                messagesLog.Add(string.Format("Nombre enregistrements créés : {0}", nbEnregCrees.ToString("#,##0")));
                messagesLog.Add(string.Format("Nombre enregistrements modifiés : {0}", nbEnregModifies.ToString("#,##0")));
                // Ignored rows include target rows that are as recent or newer, and repeated ids.
                messagesLog.Add(string.Format("Nombre enregistrements non traités : {0} (enregistrement cible identique ou plus récent)", nbEnregIgnores.ToString("#,##0")));

                commandMajStandard.Dispose();
                commandMajConflit.Dispose();
                commandInsert.Dispose();
                commandMajChampsPrioritaires.Dispose();
                commandSelect.Dispose();

                /* Special treatment for Sys multi-users table: carry the management data back to the server  : UTILISATEUR_PRINCIPAL */
                if (this.nomTable == "sys_multi_users")
                {
                    // After a sys_multi_users transfer, each SYS_PID_TABLE_PRINCIPALE with several
                    // rows flagged UTILISATEUR_PRINCIPAL = 'X' on the updated side keeps the flag
                    // only on the ID_SYS_MULTI_USERS that the grouped query returns for it. The
                    // flag is cleared on the others.
                    MySqlCommand commandMultiUsers = new MySqlCommand();
                    MySqlDataReader readerMultiUsers = null;
                    MySqlCommand commandMajUtilisateurPrincipal = new MySqlCommand();

                    List<List<string>> listeValeursIdParPID = new List<List<string>>();
                    // Example: three flagged rows for one PID give nb 3 and one result row; a
                    // single flagged row gives none.
                    requete = "SELECT count(*) as nb, SYS_PID_TABLE_PRINCIPALE,ID_SYS_MULTI_USERS FROM " + nomTable;
                    requete += " WHERE UTILISATEUR_PRINCIPAL = 'X' GROUP BY SYS_PID_TABLE_PRINCIPALE HAVING nb > 1";
                    // On failure the error is already logged and the table's synchronisation fails.
                    if (!connexionSiteMisAJour.ExecRequeteLecture(ref commandMultiUsers, ref readerMultiUsers, requete, ref messagesLog))
                        return false;
                    commandMultiUsers.Dispose();

                    if (readerMultiUsers.HasRows)
                    {
                        while (readerMultiUsers.Read())
                        {
                            List<string> element = new List<string>();
                            // Column 1 is the PID and column 2 the id kept as main user.
                            element.Add(readerMultiUsers.GetString(1));
                            element.Add(readerMultiUsers.GetString(2));
                            listeValeursIdParPID.Add(element);
                        }
                    }
                    // Closed before the UPDATEs because they run on the same connection.
                    readerMultiUsers.Close();

                    foreach (List<string> element in listeValeursIdParPID)
                    {
                        requete = "UPDATE " + nomTable + " SET UTILISATEUR_PRINCIPAL = '' WHERE SYS_PID_TABLE_PRINCIPALE = '" + MySqlHelper.EscapeString(element[0]) + "' AND ID_SYS_MULTI_USERS <> '" + MySqlHelper.EscapeString(element[1]) + "'";
                        commandMajUtilisateurPrincipal.Connection = connexionSiteMisAJour.connexion;
                        commandMajUtilisateurPrincipal.CommandText = requete;

                        // The result is not tested, so a failed clear is only logged and leaves
                        // the return value unchanged.
                        connexionSiteMisAJour.ExecRequeteDirecte(ref commandMajUtilisateurPrincipal, ref messagesLog, requete);
                    }

                    commandMajUtilisateurPrincipal.Dispose();
                }

                /* Calcul de la durée du traitement */
                DateTime finTraitement = DateTime.Now;
                // Whole minutes, hours included, then seconds and milliseconds.
                TimeSpan diff = finTraitement.Subtract(debutTraitement);
                // Example: a run of 1 h 2 min 3.5 s logs 62 m - 3 s - 500 ms.
                messagesLog.Add(string.Format("Durée du traitement : {0} m - {1} s - {2} ms", Math.Floor(diff.TotalMinutes), diff.Seconds, diff.Milliseconds));
            }
            else
            {
                // With nothing extracted, updateBddOk stays true and the transfer succeeds.
                messagesLog.Add("Aucun enregistrement extrait - aucune mise à jour effectuée");
            }

            mySqlCommand.Dispose();

            return (updateBddOk);
        }

        /// <summary>
        /// Method MajBdd : ajout ou maj d'un enregistrement dans la table Cible
        /// </summary>
        /// <param name="listeChampsPrioritaires_MajEnregSource">Liste des enregistrements à maj après traitement du data reader source</param>
        /// <param name="metaSelect">Valeur des champs de l'enregistrement cible si il y en a un</param>
        /// <param name="meta">Valeur des champs de l'enregistrement source</param>
        /// <param name="valeurIdTable">Identifiant de la fiche de la table principale</param>
        /// <param name="messagesLog">Messages du fichier log</param>
        public bool MajBdd(bool ficheExisteOk, bool ficheUpdateOk, bool ficheModifieePostLastSynchro, bool extractionDepuisServeurOk,
                           ref List<ChampsPrioritaires_MajEnregSource> listeChampsPrioritaires_MajEnregSource, ref long nbEnregModifies,
                           ref long nbEnregIgnores, ref long nbEnregCrees,
                           object[] metaSelect, object[] meta, string valeurIdTable,
                           MySqlCommand commandMajConflit, MySqlCommand commandMajStandard, MySqlCommand commandInsert,
                           mySqlBdd connexionSiteMisAJour, ref List<string> messagesLog,
                           ref List<string> listeDoublonsInsertions, int tailleEnregInsert, ref int paquetInsertion, int taillePaquetInsertion,
                           string champsQueryInsert, string[] valeursQueryInsert)
        {
            /* Update or Insert */
            if (ficheExisteOk)
            {
                // Fiche existante à modifier
                if (ficheUpdateOk)
                {
                    // An existing target row is updated only when TestFicheAModifierOk found the
                    // source strictly newer; otherwise it is counted as ignored.
                    MySqlCommand commandUpdate; // Requête d'update à utiliser

                    // The conflict command leaves protected fields out of its SET list. It is
                    // chosen only when the record changed and the side being updated has priority
                    // fields. Ajoute then adds an entry for the write-back done after the page.
                    if (ficheModifieePostLastSynchro && ((extractionDepuisServeurOk &&
                           !string.IsNullOrEmpty(this.instructions.champsPrioritairesPoste)) || (!extractionDepuisServeurOk && !string.IsNullOrEmpty(this.instructions.champsPrioritairesServeur))))
                    {
                        ChampsPrioritaires.Ajoute(listeChampsPrioritaires_MajEnregSource, meta, metaSelect, valeurIdTable, this.listeChamps, extractionDepuisServeurOk, this.structureApplication.nouvelleDateSynchro, this.structureApplication.codePoste);
                        commandUpdate = commandMajConflit;
                    }
                    else
                    {
                        commandUpdate = commandMajStandard;
                    }

                    // indice only accumulates sizes, since UPDATE parameters have no _n suffix.
                    // noDescriptif walks meta in listeChamps order and must advance on every
                    // skipped field, or later values would land in the wrong column.
                    int indice = 0;
                    int noDescriptif = 0;
                    foreach (SilverSyncChamp unChamp in this.listeChamps)
                    {
                        // Skipped because commandMajConflit has no parameter for a protected
                        // field.
                        if (ficheModifieePostLastSynchro && ((extractionDepuisServeurOk && !string.IsNullOrEmpty(this.instructions.champsPrioritairesPoste)) || (!extractionDepuisServeurOk && !string.IsNullOrEmpty(this.instructions.champsPrioritairesServeur))))
                        {
                            if (unChamp.champProtegeOk)
                            {
                                noDescriptif++;
                                continue;
                            }
                        }
                        // The id is in no SET list; it is bound separately for the WHERE.
                        if (unChamp.nomChamp == this.nomIdTable)
                        {
                            noDescriptif++;
                            continue;
                        }
                        // For server-to-poste conflicts, once the page's conflict list is
                        // non-empty, the modification date and time take the new synchronisation
                        // moment instead of the source values.
                        if (listeChampsPrioritaires_MajEnregSource.Count > 0 & ficheModifieePostLastSynchro && (extractionDepuisServeurOk && !string.IsNullOrEmpty(this.instructions.champsPrioritairesPoste)))
                        {
                            // Date last modif et heure last modif y sont obligatoirmeent mais juste pour le poste local
                            if (unChamp.nomChamp == "SYS_DATE_MODIFICATION")
                            {
                                this.InitValuesCommand(commandUpdate, unChamp.nomChamp, this.structureApplication.nouvelleDateSynchro, extractionDepuisServeurOk, ref indice, unChamp.type);
                                noDescriptif++;
                                continue;
                            }
                            else if (unChamp.nomChamp == "SYS_HEURE_MODIFICATION")
                            {
                                this.InitValuesCommand(commandUpdate, unChamp.nomChamp, ConvertTime.ConvertDateTime2TimeSpan(this.structureApplication.nouvelleDateSynchro), extractionDepuisServeurOk, ref indice, unChamp.type);
                                noDescriptif++;
                                continue;
                            }
                        }
                        // Binds the value at the current position, then moves noDescriptif on.
                        this.InitValuesCommand(commandUpdate, unChamp.nomChamp, meta[noDescriptif++], extractionDepuisServeurOk, ref indice, unChamp.type);
                    }
                    // WHERE value, bound as varchar to @ID_<TABLE>2, the name
                    // InitialisationParametres gave to both update commands.
                    this.InitValuesCommand(commandUpdate, this.nomIdTable + "2", valeurIdTable, extractionDepuisServeurOk, ref indice, "varchar");
                    // Prepared on first use; later rows reuse the prepared statement with new
                    // values.
                    if (!commandUpdate.IsPrepared)
                        commandUpdate.Prepare();
                    // null keeps the prepared CommandText.
                    if (connexionSiteMisAJour.ExecRequeteDirecte(ref commandUpdate, ref messagesLog, null) == -1)
                    {
                        return false; // Erreur update
                    }

                    /* Mis à jour sur blocs successifs des longblob */
                    if (!MajLongblobParBlocs(connexionSiteMisAJour, extractionDepuisServeurOk, ref commandInsert, ref messagesLog, this.nomIdTable, valeurIdTable))
                    {
                        return false;
                    }

                    // Counted only after the update and any longblob chunks succeeded.
                    nbEnregModifies++;
                }
                else
                {
                    // Target row is as recent or newer.
                    nbEnregIgnores++;
                }
            }
            else
            {
                // Fiche inexistante à insérer si elle n'existe pas en double
                int noDoublon = listeDoublonsInsertions.IndexOf(valeurIdTable);
                // Linear search over every id inserted so far in this transfer.
                if (noDoublon == -1)
                {
                    listeDoublonsInsertions.Add(valeurIdTable);

                    /* type non longblob */
                    int noDescriptif = 0;
                    // Non-longblob values are bound first, so the size already holds the rest of
                    // the record when each longblob is measured. InitValuesCommand queues a
                    // longblob only if it would push that total over maxTailleFlux. Values go to
                    // the @name_<paquetInsertion> slot.
                    foreach (SilverSyncChamp unChamp in this.listeChamps)
                    {
                        if (unChamp.type != "longblob")
                            this.InitValuesCommand(commandInsert, unChamp.nomChamp, meta[noDescriptif], extractionDepuisServeurOk, ref tailleEnregInsert, unChamp.type, paquetInsertion);
                        noDescriptif++;
                    }
                    /* type longblob */
                    noDescriptif = 0;
                    foreach (SilverSyncChamp unChamp in this.listeChamps)
                    {
                        if (unChamp.type == "longblob")
                            this.InitValuesCommand(commandInsert, unChamp.nomChamp, meta[noDescriptif], extractionDepuisServeurOk, ref tailleEnregInsert, unChamp.type, paquetInsertion);
                        noDescriptif++;
                    }

                    // The record stays buffered while it fits the budget and a slot is left;
                    // otherwise the whole buffer, this record included, is sent now. With 200
                    // slots, binding slot 199 fails 199 + 1 < 200, so 200 rows go out. A record
                    // over budget at slot 0 is sent alone.
                    if ((this.maxTailleFlux == 0 || tailleEnregInsert <= this.maxTailleFlux) && paquetInsertion + 1 < taillePaquetInsertion)
                    {
                        tailleEnregInsert = 0;
                        paquetInsertion++;
                    }
                    else
                    {
                        tailleEnregInsert = 0;
                        // paquetInsertion is passed as the last slot index, so slots 0 to
                        // paquetInsertion are sent.
                        if (!InsertEnregCible(connexionSiteMisAJour, ref commandInsert, champsQueryInsert, valeursQueryInsert, paquetInsertion, ref messagesLog))
                        {
                            return false; // Erreur insertion
                        }
                        /* Mis à jour sur blocs successifs des longblob */
                        if (!MajLongblobParBlocs(connexionSiteMisAJour, extractionDepuisServeurOk, ref commandInsert, ref messagesLog, this.nomIdTable, valeurIdTable))
                        {
                            return false;
                        }

                        // paquetInsertion is a slot index, so one more row than its value was
                        // sent; the buffer restarts at slot 0.
                        nbEnregCrees += paquetInsertion + 1;
                        paquetInsertion = 0;
                    }
                }
                else
                {
                    // Repeated id within this transfer.
                    nbEnregIgnores++;
                }
            }
            return true;
        }

        /// <summary>
        /// Method InsertEnregCible
        /// </summary>
        /// <param name="messagesLog">Messages du fichier log</param>
        public bool InsertEnregCible(mySqlBdd connexionSiteMisAJour, ref MySqlCommand commandInsert, string champsQueryInsert, string[] valeursQueryInsert, int taillePaquetInsertion, ref List<string> messagesLog)
        {
            // Builds one multi-row VALUES list from the prebuilt templates; the parameter named
            // taillePaquetInsertion is the last slot index, inclusive. Example: 2 gives (slot
            // 0),(slot 1),(slot 2).
            string valeursToInsert = "";
            for (int i = 0; i <= taillePaquetInsertion; i++)
            {
                if (!string.IsNullOrEmpty(valeursToInsert))
                    valeursToInsert += ",";
                valeursToInsert += "(" + valeursQueryInsert[i] + ")";
            }
            // Slots past the index are not referenced in the text, so the values still bound to
            // them from earlier rows are ignored.
            commandInsert.CommandText = "INSERT INTO " + this.nomTable + " (" + champsQueryInsert + ") VALUES" + valeursToInsert;
            // null keeps the CommandText just built.
            if (connexionSiteMisAJour.ExecRequeteDirecte(ref commandInsert, ref messagesLog, null) == -1)
            {
                return false; // Erreur insertion
            }

            return true;
        }

        /// <summary>
        /// Method MajLongblobParBlocs
        /// </summary>
        /// <param name="messagesLog">messages to fill the log file</param>
        /// <param name="nomIdTable">Name of the id table</param>
        /// <param name="valeurIdTable">Value of the Table Id</param>
        public bool MajLongblobParBlocs(mySqlBdd connexionSiteMisAJour, bool extractionDepuisServeurOk, ref MySqlCommand commandInsert, ref List<string> messagesLog, string nomIdTable = null, string valeurIdTable = null)
        {
            // Nothing queued: no extra statements.
            if (this.listeGestionTailleChampBlob.Count == 0)
                return true;

            foreach (GestionTailleChampBlob unChampLongBlob in this.listeGestionTailleChampBlob)
            {
                int noDebut = 0;
                // A queued value is written in ceil(length / maxTailleFlux) UPDATE statements.
                int nbTotal = unChampLongBlob.contenuBlob.Length;

                while (noDebut < nbTotal)
                {
                    Application.DoEvents();

                    // Chunk size is the budget, or whatever is left when less.
                    int tailleReelle = nbTotal - noDebut > this.maxTailleFlux ? this.maxTailleFlux : nbTotal - noDebut;
                    // Each chunk's bytes go as they are in a parameter and are appended with
                    // CONCAT; a 2 500 000-byte blob with a budget of 1 000 000 goes in chunks of
                    // 1 000 000, 1 000 000 and 500 000.
                    byte[] valeurUpdate = unChampLongBlob.contenuBlob.Skip(noDebut).Take(tailleReelle).ToArray();
                    // @blocLongblob is added to commandInsert once and reused. Its CommandText is
                    // overwritten here, and InsertEnregCible sets it again before each insert.
                    if (!commandInsert.Parameters.Contains("@blocLongblob"))
                        commandInsert.Parameters.Add("@blocLongblob", MySqlDbType.LongBlob);
                    commandInsert.Parameters["@blocLongblob"].Value = valeurUpdate;

                    // The field already holds the empty value bound at insert or update, and
                    // chunks are appended after it.
                    commandInsert.CommandText = "UPDATE " + this.nomTable + " SET " + unChampLongBlob.nomChamp + "= CONCAT(" + unChampLongBlob.nomChamp + ", @blocLongblob) WHERE " + nomIdTable + " = '" + MySqlHelper.EscapeString(valeurIdTable ?? "") + "'";

                    // Chunks are sent in order; a failure returns at once, leaving the field
                    // partly filled and the queue uncleared.
                    if (connexionSiteMisAJour.ExecRequeteDirecte(ref commandInsert, ref messagesLog, null) == -1)
                        return false; // Erreur insertion

                    // Advances by the full budget; after the shorter last chunk, noDebut reaches
                    // or passes nbTotal.
                    noDebut += this.maxTailleFlux;
                }
            }
            // Cleared only after every queued value was appended.
            this.listeGestionTailleChampBlob.Clear();

            return true;
        }

        /// <summary>
        /// Method InitParametersCommand
        /// </summary>
        /// <param name="command">Commande SQL à traiter</param>
        /// <param name="unChamp">Champ à traiter</param>
        /// <param name="indice">binding a unique identifier to a parameter when inserting multiple records at once via a query</param>
        public void InitParametersCommand(ref MySqlCommand command, SilverSyncChamp unChamp, int indice = -1)
        {
            // These type names get a typed parameter; SHOW FULL COLUMNS gives full types such as
            // "varchar(50)", so the stored type must be reduced to these bare names for a match.
            // Any other type (text, bigint, tinyint...) takes the type of the value it is given.
            if (unChamp.type == "blob")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.Blob);
            else if (unChamp.type == "longblob")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.LongBlob);
            else if (unChamp.type == "datetime")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.DateTime);
            else if (unChamp.type == "varchar")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.VarChar);
            else if (unChamp.type == "double")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.Double);
            else if (unChamp.type == "date")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.Date);
            else if (unChamp.type == "time")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.Time);
            else if (unChamp.type == "char")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.String);
            else if (unChamp.type == "int")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.Int32);
            else if (unChamp.type == "float")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.Float);
            else if (unChamp.type == "decimal")
                command.Parameters.Add("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), MySqlDbType.Decimal);
            else
                command.Parameters.AddWithValue("@" + unChamp.nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : ""), null);
        }

        /// <summary>
        /// Method InitValuesCommand
        /// </summary>
        /// <param name="command">SQL command tobe managed</param>
        /// <param name="nomChamp">field name to manage</param>
        /// <param name="objet">value to assign</param>
        /// <param name="extractionDepuisServeurOk">extraction from server indicator</param>
        /// <param name="indice">binding a unique identifier to a parameter when inserting multiple records at once via a query</param>
        public void InitValuesCommand(MySqlCommand command, string nomChamp, object objet, bool extractionDepuisServeurOk, ref int tailleEnregistrement, string type = "varchar", int indice = -1)
        {
            // The two synchronisation columns ignore the source value. Going to the server, they
            // get the new synchronisation moment and this poste's code; going to the poste, they
            // get NULL and an empty string.
            if (nomChamp == "SYS_SYNCHRO_DATE_ENREG")
            {
                if (!extractionDepuisServeurOk)
                {
                    // The parameter is @field, or @field_<indice> for an INSERT slot, and must
                    // already exist on the command.
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = this.structureApplication.nouvelleDateSynchro;
                    // Sizes are text-length estimates, used only against maxTailleFlux; a date
                    // counts as the length of its current-culture string.
                    tailleEnregistrement += this.structureApplication.nouvelleDateSynchro.ToString().Length;
                }
                else
                {
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = DBNull.Value;
                }
            }
            else if (nomChamp == "SYS_SYNCHRO_CODE_POSTE")
            {
                if (!extractionDepuisServeurOk)
                {
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = this.structureApplication.codePoste;
                    tailleEnregistrement += this.structureApplication.codePoste.Length;
                }
                else
                {
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = "";
                }
            }
            else
            {
                // A NULL char value is bound as an empty string, because DBNull's string form is
                // empty, and adds nothing to the size.
                if (type == "char")
                {
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet.ToString();
                    if (objet != DBNull.Value)
                        tailleEnregistrement += ((string)objet).Length;
                }
                else if (type == "time")
                {
                    // An empty time, DBNull included, is bound as 00:00:00 and counts 8
                    // characters.
                    if (string.IsNullOrEmpty(objet.ToString()))
                        objet = new TimeSpan(0, 0, 0);

                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                    tailleEnregistrement += ((TimeSpan)objet).ToString().Length;
                }
                else if (type == "blob")
                {
                    // Plain blob values are not split, however large; only their byte count is
                    // added.
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                    if (objet != DBNull.Value)
                        tailleEnregistrement += ((byte[])objet).Length;
                }
                else if (type == "longblob")
                {
                    /* Taille du fichier > Max Tailles d'un enregistrement */
                    if (objet != DBNull.Value && this.maxTailleFlux != 0 && tailleEnregistrement + ((byte[])objet).Length > this.maxTailleFlux)
                    {
                        // A longblob that would push the running size past the budget is queued
                        // and bound as an empty array, so the row is written without it and
                        // MajLongblobParBlocs appends it. Its full length is still added, which
                        // makes MajBdd flush. Example: budget 1 000 000 with 300 000 counted
                        // queues an 800 000-byte value.
                        GestionTailleChampBlob unChampLongBlob = new GestionTailleChampBlob();
                        unChampLongBlob.contenuBlob = (byte[])objet;
                        unChampLongBlob.nomChamp = nomChamp;
                        this.listeGestionTailleChampBlob.Add(unChampLongBlob);

                        command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = new byte[0];
                        tailleEnregistrement += ((byte[])objet).Length;
                    }
                    else
                    {
                        // Fits the budget, or splitting is off: bound whole.
                        command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                        if (objet != DBNull.Value)
                            tailleEnregistrement += ((byte[])objet).Length;
                    }
                }
                else if (type == "datetime" || type == "date")
                {
                    // Dates count a fixed 19 or 10 characters, whatever their value.
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                    if (objet != DBNull.Value)
                    {
                        if (type == "datetime")
                            tailleEnregistrement += "0000-00-00 00:00:00".Length;
                        else
                            tailleEnregistrement += "0000-00-00".Length;
                    }
                }
                else if (type == "double")
                {
                    // The unboxing casts in these branches need the exact CLR type, such as a
                    // boxed double here; the size is the length of the current-culture text.
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                    if (objet != DBNull.Value)
                        tailleEnregistrement += ((double)objet).ToString().Length;
                }
                else if (type == "float")
                {
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                    if (objet != DBNull.Value)
                        tailleEnregistrement += ((float)objet).ToString().Length;
                }
                else if (type == "decimal")
                {
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                    if (objet != DBNull.Value)
                        tailleEnregistrement += ((decimal)objet).ToString().Length;
                }
                else if (type == "int")
                {
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                    if (objet != DBNull.Value)
                        tailleEnregistrement += ((int)objet).ToString().Length;
                }
                else
                {
                    // Other types, such as varchar or text, count the length of their string form.
                    command.Parameters["@" + nomChamp + (indice != -1 ? "_" + Convert.ToString(indice) : "")].Value = objet;
                    if (objet != DBNull.Value)
                        tailleEnregistrement += objet.ToString().Length;
                }
            }
        }

        /// <summary>
        /// Method InitialisationParametres
        /// </summary>
        /// <param name="extractionDepuisServeurOk">indicator application of the direction of the synchronization 1. Server towards Poste = TRUE, 2. Poste towards Server = FALSE</param>
        /// <param name="cancelReplaceOk">indicator of "Cancel and Replace mode " - 1. True, 2. False</param>
        public void InitialisationParametres(bool extractionDepuisServeurOk, bool cancelReplaceOk,
                                             ref MySqlCommand commandInsert, ref MySqlCommand commandMajChampsPrioritaires, ref MySqlCommand commandMajStandard, ref MySqlCommand commandMajConflit, ref MySqlCommand commandSelect,
                                             ref string champsQueryInsert, int taillePaquetInsertion, ref string[] valeursQueryInsert,
                                             ref int noColValeurIdTable, ref int noColDateModif, ref int noColHeureModif, ref int nbChampsSelect)
        {

            // SET lists for the standard update, the conflict update and the priority-field
            // write-back.
            string setUpdateStandard = "";
            string setUpdateConflit = "";
            string champsUpdateConflit = "";
            // The target SELECT always reads the modification date and time first, so they land in
            // metaCible[0] and [1] and protected fields follow from index 2.
            nbChampsSelect = 2;

            // Only incremental server-to-poste runs make the write-back reset the metadata as
            // well. Each of the four columns is looked up by name and passed straight on.
            if (extractionDepuisServeurOk && !cancelReplaceOk)
            {
                // Champs prioritaires : Gestion des dates-heures modifs + date/heure synchro
                champsUpdateConflit += "`SYS_DATE_MODIFICATION` = @SYS_DATE_MODIFICATION, `SYS_HEURE_MODIFICATION` = @SYS_HEURE_MODIFICATION, `SYS_SYNCHRO_DATE_ENREG` = @SYS_SYNCHRO_DATE_ENREG, `SYS_SYNCHRO_CODE_POSTE` = @SYS_SYNCHRO_CODE_POSTE";
                this.InitParametersCommand(ref commandMajChampsPrioritaires, this.RendSilverChamp("SYS_DATE_MODIFICATION"));
                this.InitParametersCommand(ref commandMajChampsPrioritaires, this.RendSilverChamp("SYS_HEURE_MODIFICATION"));
                this.InitParametersCommand(ref commandMajChampsPrioritaires, this.RendSilverChamp("SYS_SYNCHRO_DATE_ENREG"));
                this.InitParametersCommand(ref commandMajChampsPrioritaires, this.RendSilverChamp("SYS_SYNCHRO_CODE_POSTE"));
            }

            // Target lookup for TestFicheAModifierOk: date, time, then each protected field.
            string queryMajMeta = "SELECT `SYS_DATE_MODIFICATION`, `SYS_HEURE_MODIFICATION`";
            int noDescriptif = 0;
            // One pass in listeChamps order builds the INSERT column list, 200 value templates
            // with matching parameters, and the SET lists of both UPDATE commands.
            foreach (SilverSyncChamp unChamp in this.listeChamps)
            {
                if (champsQueryInsert != "")
                {
                    champsQueryInsert += ",";
                    for (int i = 0; i < taillePaquetInsertion; i++)
                        valeursQueryInsert[i] += ",";
                }

                champsQueryInsert += "`" + unChamp.nomChamp + "`";
                for (int i = 0; i < taillePaquetInsertion; i++)
                {
                    // Example with columns A and B: slot 3's template becomes @A_3,@B_3, and
                    // commandInsert gets parameters @A_3 and @B_3.
                    valeursQueryInsert[i] += "@" + unChamp.nomChamp + "_" + i.ToString();
                    this.InitParametersCommand(ref commandInsert, unChamp, i);
                }

                // Stays 0 if no column has the derived id name.
                if (unChamp.nomChamp == this.nomIdTable)
                    noColValeurIdTable = noDescriptif;

                // Positions and protected fields matter only in incremental mode.
                if (!cancelReplaceOk)
                {
                    if (unChamp.nomChamp == "SYS_DATE_MODIFICATION")
                        noColDateModif = noDescriptif;
                    else if (unChamp.nomChamp == "SYS_HEURE_MODIFICATION")
                        noColHeureModif = noDescriptif;

                    // A protected field is read from the target, written back on the source and
                    // widens the target SELECT.
                    if (unChamp.champProtegeOk)
                    {
                        queryMajMeta += ", `" + unChamp.nomChamp + "`";

                        // May already hold the four metadata assignments added above.
                        if (!string.IsNullOrEmpty(champsUpdateConflit))
                            champsUpdateConflit += ", ";

                        champsUpdateConflit += "`" + unChamp.nomChamp + "` = @" + unChamp.nomChamp;
                        this.InitParametersCommand(ref commandMajChampsPrioritaires, unChamp);
                        nbChampsSelect++;
                    }
                }
                noDescriptif++;

                // The standard update sets every column but the id.
                if (unChamp.nomChamp != this.nomIdTable)
                {
                    this.InitParametersCommand(ref commandMajStandard, unChamp);
                    if (setUpdateStandard != "")
                        setUpdateStandard += ",";
                    setUpdateStandard += "`" + unChamp.nomChamp + "` = @" + unChamp.nomChamp;
                }

                // The conflict update also leaves out protected fields.
                if (!unChamp.champProtegeOk && unChamp.nomChamp != this.nomIdTable)
                {
                    this.InitParametersCommand(ref commandMajConflit, unChamp);
                    if (setUpdateConflit != "")
                        setUpdateConflit += ",";
                    setUpdateConflit += "`" + unChamp.nomChamp + "` = @" + unChamp.nomChamp;
                }
            }
            // commandMajChampsPrioritaires gets its text only in incremental mode; its id
            // parameter has no "2" suffix.
            if (!cancelReplaceOk)
            {
                string updateConflitMeta = "UPDATE " + this.nomTable + " SET " + champsUpdateConflit;
                updateConflitMeta += " WHERE " + this.nomIdTable + " = @" + this.nomIdTable;

                commandMajChampsPrioritaires.Parameters.Add("@" + this.nomIdTable, MySqlDbType.VarChar);
                commandMajChampsPrioritaires.CommandText = updateConflitMeta;

            }
            // Example: table t with columns ID_T, A and B gives UPDATE t SET `A` = @A,`B` = @B
            // WHERE ID_T = @ID_T2.
            commandMajStandard.CommandText = "UPDATE " + this.nomTable + " SET " + setUpdateStandard + " WHERE " + this.nomIdTable + " = @" + this.nomIdTable + "2";
            commandMajStandard.Parameters.Add("@" + this.nomIdTable + "2", MySqlDbType.VarChar);
            commandMajConflit.Parameters.Add("@" + this.nomIdTable + "2", MySqlDbType.VarChar);
            commandMajConflit.CommandText = "UPDATE " + this.nomTable + " SET " + setUpdateConflit + " WHERE " + this.nomIdTable + " = @" + this.nomIdTable + "2";

            // Example: with protected field C, the lookup is SELECT `SYS_DATE_MODIFICATION`,
            // `SYS_HEURE_MODIFICATION`, `C` FROM t WHERE `ID_T` = @ID_T.
            queryMajMeta += " FROM " + this.nomTable + " WHERE `" + this.nomIdTable + "` = @" + this.nomIdTable;
            commandSelect.Parameters.Add("@" + this.nomIdTable, MySqlDbType.VarChar);
            commandSelect.CommandText = queryMajMeta;
        }

        /// <summary>
        /// Method TestFicheAModifierOk
        /// </summary>
        /// <param name="commandSelect">db command to read the target record</param>
        /// <param name="connexionSiteMisAJour">connection to the site to update</param>
        /// <param name="messagesLog">messages to fill the log file</param>
        /// <param name="valeurDateModif">date last modif</param>
        /// <param name="valeurHeureModif">hour last modif</param>
        /// <param name="valeurIdTable">id table element</param>
        /// <param name="cancelReplaceOk">indicator of "cancel and replace" mode</param>
        /// <param name="forcerCreation">indicator : force to insert record</param>
        /// <param name="ficheExisteOk">indicator : True = exist; False = no exist</param>
        /// <param name="ficheUpdateOk">indicator : update ok</param>
        /// <param name="ficheModifieePostLastSynchro">indicator : registration modified</param>
        public void TestFicheAModifierOk(MySqlCommand commandSelect, MySqlDataReader readerSelect, ref object[] metaCible, mySqlBdd connexionSiteMisAJour, ref List<string> messagesLog,
                                           string valeurDateModif, string valeurHeureModif, string valeurIdTable,
                                           bool cancelReplaceOk, bool forcerCreation,
                                           ref bool ficheExisteOk, ref bool ficheUpdateOk, ref bool ficheModifieePostLastSynchro)
        {
            DateTime dateModif;
            DateTime heureModif;
            // An empty source date becomes the 1980 sentinel, which is older than any real date.
            if (!string.IsNullOrEmpty(valeurDateModif))
            {
                // The date is read from the invariant MM/DD/YYYY text layout given by the caller.
                int moisModif = int.Parse(valeurDateModif.Substring(0, 2));
                // Anything after the year, such as a time part, is ignored; the time comes from
                // valeurHeureModif.
                int jourModif = int.Parse(valeurDateModif.Substring(3, 2));
                int anneeModif = int.Parse(valeurDateModif.Substring(6, 4));

                dateModif = new DateTime(anneeModif, moisModif, jourModif, 0, 0, 0);
            }
            else
            {
                dateModif = new DateTime(1980, 1, 1, 0, 0, 0);
            }

            // A time of exactly 00:00:00 is treated as empty and replaced by the sentinel.
            // Convert.ToDateTime parses any other time with the current culture, on today's date.
            if (!string.IsNullOrEmpty(valeurHeureModif) && valeurHeureModif != "00:00:00")
                heureModif = Convert.ToDateTime(valeurHeureModif);
            else
                heureModif = new DateTime(1980, 1, 1, 0, 0, 0);

            // Reset so that, when no target row exists, the caller takes the insert path.
            ficheExisteOk = false;
            ficheUpdateOk = false;
            ficheModifieePostLastSynchro = false;
            // Source date and time combined by ConvertTime.ConvertString2DateTime; the target side
            // goes through the same combination so both compare alike.
            DateTime dateHeureSource = ConvertTime.ConvertString2DateTime(dateModif, heureModif);

            /* QUERY : Lecture of the target record */
            commandSelect.Parameters["@" + this.nomIdTable].Value = valeurIdTable;
            // readerSelect is a by-value parameter, so the reader opened here lives only in this
            // method and is closed at its end.
            connexionSiteMisAJour.ExecRequeteLecture(ref commandSelect, ref readerSelect, "", ref messagesLog);

            // Only the first matching target row is read.
            if (readerSelect.HasRows)
            {
                readerSelect.Read();
                // metaCible was sized by InitialisationParametres to the lookup's column count.
                readerSelect.GetValues(metaCible);

                string valeurCible = Convert.ToString(metaCible[0], CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(valeurCible))
                {
                    int moisModif = int.Parse(valeurCible.Substring(0, 2));
                    int jourModif = int.Parse(valeurCible.Substring(3, 2));
                    int anneeModif = int.Parse(valeurCible.Substring(6, 4));

                    dateModif = new DateTime(anneeModif, moisModif, jourModif, 0, 0, 0);
                }
                else
                {
                    dateModif = new DateTime(1980, 1, 1, 0, 0, 0);
                }

                valeurCible = metaCible[1].ToString();
                if (!string.IsNullOrEmpty(valeurCible) && valeurCible != "00:00:00")
                    heureModif = Convert.ToDateTime(valeurCible);
                else
                    heureModif = new DateTime(1980, 1, 1, 0, 0, 0);

                DateTime dateHeureCible = ConvertTime.ConvertString2DateTime(dateModif, heureModif);

                /* Modify the record */
                ficheExisteOk = true;
                // Only a strictly newer source updates; equal moments leave the target untouched.
                // Both flags are set together, so they are always equal on return.
                if (dateHeureSource > dateHeureCible)
                {
                    ficheUpdateOk = true;
                    ficheModifieePostLastSynchro = true;
                }
            }
            // Closed before the next command runs on the target connection.
            readerSelect.Close();
        }
    }
}
