/*
 * Wraps one MySqlConnection. Setting Config builds a connection string from the given settings and
 * creates a new, unopened connection, which Open then opens. The Exec methods attach each command
 * to that connection and run it without a timeout. On a MySqlException they write a framed message
 * to the caller's log and return false or -1, where Open returns the message text and Close
 * throws. Messages come from '#'-separated lists of 'code|text' pairs supplied by
 * CreationParametres, with a generic text when no entry matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using MySql.Data.MySqlClient;


namespace SilverToolSync
{
    public partial class mySqlBdd
    {
        //Propriétés 
        private mySqlConnexion _config;
        /// <summary>
        /// Kept only to create the connection object.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Replaced by a new connection each time Config is set; callers use it directly.
        /// </summary>
        public MySqlConnection connexion;

        // Init de configCnx
        public mySqlConnexion Config
        {
            get { return this._config; }
            set
            {
                // Setting Config replaces the connection object without closing the old one.
                // DefaultCommandTimeout=0 removes the command time limit and ConnectionTimeout=15
                // allows 15 seconds to connect.
                this._config = value;
                this._connectionString =
                    "server=" + this._config.server + ";" +
                    "database=" + this._config.database + ";" +
                    "user id=" + this._config.user + ";" +
                    "password=" + this._config.password + ";" +
                    "port=" + this._config.port + ";" +
                    "charset=" + this._config.charSet + ";" +
                    "SslMode=" + this._config.sslMode + ";" +
                    "Pooling=" + this._config.pooling + ";" +
                    "CharacterSet=utf8;" +
                    "DefaultCommandTimeout=0;" +
                    "ConnectionTimeout=15;";                

                // Created but not opened; Open must be called before any Exec method.
                this.connexion = new MySqlConnection(this._connectionString);
            }
        }

        public mySqlBdd()
        {
            // Stored without going through the setter, so connexion stays null until Config or
            // SetConfigCnx is called.
            this._config = new mySqlConnexion();
        }

        /// <summary>
        /// Method SetConfigCnx : Setting for the structure database
        /// </summary>
        /// <param name="mySqlCnx">database information</param>
        public void SetConfigCnx(mySqlConnexion mySqlCnx)
        {
            // Goes through the setter, which builds the string and the connection.
            this.Config = mySqlCnx;
        }

        /// <summary>
        /// Method Open -  Open a database connection
        /// </summary>
        /// <returns>1. "" connected = ok, 2. connected error</returns>
        public string Open()
        {
            try
            {
                // Returns an empty string on success and the error text on a MySqlException; other
                // exceptions propagate.
                this.connexion.Open();
                return "";
            }
            catch (MySqlException ex)
            {
                string message = "";
                // The MySQL error number is matched against entries with an ORA- prefix: number
                // 1045 looks for code ORA-1045.
                string oracleErreursListe = CreationParametres.GetOracleErreursListe();
                if (!string.IsNullOrEmpty(oracleErreursListe))
                {
                    string[] oracleErreurs = oracleErreursListe.Split('#');
                    foreach (string erreur in oracleErreurs)
                    {
                        // Each entry is split on '|', with the code in part 0 and the text in part
                        // 1; the first match wins.
                        string[] erreurs = erreur.Split('|');
                        if (erreurs[0] == ("ORA-" + ex.Number))
                        {
                            message = string.Format("ERREUR {0} : {1}", erreurs[0], erreurs[1]);
                            break;
                        }
                    }
                }
                // No list, or no matching entry: generic text with number and message.
                if (string.IsNullOrEmpty(message))
                    message = string.Format("ERREUR NUMERO {0} : {1}", ex.Number, ex.Message);
                return message;
            }
        }

        /// <summary>
        /// Method Close - Disconnection from the current database
        /// </summary>
        public void Close()
        {
            try
            {
                // Unlike the other methods, a failed close throws a plain Exception carrying only
                // the formatted message.
                this.connexion.Close();
            }
            catch (MySqlException ex)
            {
                string message = "";

                string mySqlMessageErreursListe = CreationParametres.GetMySqlErreursListe();
                if (!string.IsNullOrEmpty(mySqlMessageErreursListe))
                {
                    string[] mySqlErreurs = mySqlMessageErreursListe.Split('#');
                    foreach (string erreur in mySqlErreurs)
                    {
                        string[] erreurs = erreur.Split('|');
                        // Close and the Exec methods match ERR-<number> against the MySQL list.
                        if (erreurs[0] == ("ERR-" + ex.Number))
                        {
                            message = string.Format("ERREUR {0} : {1}.", erreurs[0], erreurs[1]);
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(message))
                    message = string.Format("ERREUR NUMERO {0} : {1}.", ex.Number, ex.Message);
               
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Method CreeRequeteInserts
        /// </summary>
        /// <param name="mySqlCommand">SqlCommand command</param>
        /// <param name="nombreRequete">query number</param>
        /// <returns>the request insert created</returns>
        public string CreeRequeteInserts(MySqlCommand[] mySqlCommand, int nombreRequete)
        {
            // The statements are joined with ";" for one MySQL call, with no block around them.
            string requeteInserts = "";
            // nombreRequete is the last index, inclusive, and the first command with empty text
            // ends the join early. Joined texts are cleared, so a later call on the same array
            // picks up only commands filled since. Example: texts A, B, "" with nombreRequete 2
            // give "A; B; ".
            for (int i = 0; i <= nombreRequete; ++i)
            {
                if (string.IsNullOrEmpty(mySqlCommand[i].CommandText))
                {
                    break;
                }
                requeteInserts += mySqlCommand[i].CommandText + "; ";
                mySqlCommand[i].CommandText = "";
            }
            return requeteInserts;
        }


        /// <summary>
        /// Method ExecRequeteLecture
        /// </summary>
        /// <param name="cmd">SQL command</param>
        /// <param name="dr">data reader</param>
        /// <param name="requete">SQL query</param>
        /// <param name="messagesLog">messages to fill the log file</param>
        public bool ExecRequeteLecture(ref MySqlCommand cmd, ref MySqlDataReader dr, string requete, ref List<string> messagesLog)
        {
            try
            {
                if (!string.IsNullOrEmpty(requete))
                {
                    // A null or empty query keeps the command's existing text, which is how
                    // prepared commands are run.
                    cmd.CommandText = requete;
                }
                // The command is moved to this connection on each call.
                cmd.Connection = this.connexion;
                // 0 means no time limit for the read.
                cmd.CommandTimeout = 0;
                // The reader comes back through dr; it must be closed before another command runs
                // on this connection.
                dr = cmd.ExecuteReader();
                return true;
            }
            catch (MySqlException ex)
            {
                string message = "";

                string mySqlMessageErreursListe = CreationParametres.GetMySqlErreursListe();
                if (!string.IsNullOrEmpty(mySqlMessageErreursListe))
                {
                    string[] mySqlErreurs = mySqlMessageErreursListe.Split('#');
                    foreach (string erreur in mySqlErreurs)
                    {
                        string[] erreurs = erreur.Split('|');
                        if (erreurs[0] == ("ERR-" + ex.Number))
                        {
                            message = string.Format("ERREUR {0} : {1}. REQUETE : {2}", erreurs[0], erreurs[1], cmd.CommandText);
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(message))
                    message = string.Format("ERREUR NUMERO {0} : {1}. REQUETE : {2} ", ex.Number, ex.Message, cmd.CommandText);

                messagesLog.Add("");
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add(message);
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add("");
               
                // On failure dr is left as it was and the message names the query text.
                return false;
            }
        }

        /// <summary>
        /// Method ExecRequeteDirecte
        /// </summary>
        /// <param name="cmd">SQL command</param>
        /// <param name="messagesLog">messages to fill the log file</param>
        /// <param name="requete">SQL query</param>
        public int ExecRequeteDirecte(ref MySqlCommand cmd, ref List<string> messagesLog, string requete)
        {
            try
            {
                if (!string.IsNullOrEmpty(requete))
                {
                    cmd.CommandText = requete;
                }
                cmd.Connection = this.connexion;
                cmd.CommandTimeout = 0;
                // Returns the affected row count; -1 marks failure, which is what callers test.
                return cmd.ExecuteNonQuery();
            }
            catch (MySqlException ex)
            {
                string message = "";

                string mySqlMessageErreursListe = CreationParametres.GetMySqlErreursListe();
                if (!string.IsNullOrEmpty(mySqlMessageErreursListe))
                {
                    string[] mySqlErreurs = mySqlMessageErreursListe.Split('#');
                    foreach (string erreur in mySqlErreurs)
                    {
                        string[] erreurs = erreur.Split('|');
                        if (erreurs[0] == ("ERR-" + ex.Number))
                        {
                            message = string.Format("ERREUR {0} : {1}. REQUETE : {2}", erreurs[0], erreurs[1], cmd.CommandText);
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(message))
                    message = string.Format("ERREUR NUMERO {0} : {1}. REQUETE : {2} ", ex.Number, ex.Message, cmd.CommandText);

                messagesLog.Add("");
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add(message);
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add("");
                // -1 is the failure marker read by every caller in this document.
                return -1;
            }
        }

        /// <summary>
        /// Method ExecCountEnreg
        /// </summary>
        /// <param name="requete">SQL query to count the number of records in the table</param>
        /// <param name="messagesLog">messages to fill the log file</param>
        public int ExecCountEnreg(string requete, ref List<string> messagesLog)
        {
            try
            {
                // The scalar is converted through its string form with int.Parse.
                MySqlCommand cmd = new MySqlCommand();
                cmd.CommandText = requete;
                cmd.Connection = this.connexion;
                cmd.CommandTimeout = 0;
                return int.Parse(cmd.ExecuteScalar().ToString());
            }
            catch (MySqlException ex)
            {
                string message = "";

                // Looked up in the ORA- list, as in Open; the message quotes the query passed in.
                string mySqlMessageErreursListe = CreationParametres.GetOracleErreursListe();
                if (!string.IsNullOrEmpty(mySqlMessageErreursListe))
                {
                    string[] mySqlErreurs = mySqlMessageErreursListe.Split('#');
                    foreach (string erreur in mySqlErreurs)
                    {
                        string[] erreurs = erreur.Split('|');
                        if (erreurs[0] == ("ORA-" + ex.Number))
                        {
                            message = string.Format("ERREUR {0} : {1}. REQUETE : {2}", erreurs[0], erreurs[1], requete);
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(message))
                    message = string.Format("ERREUR NUMERO {0} : {1}. REQUETE : {2} ", ex.Number, ex.Message, requete);

                messagesLog.Add("");
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add(message);
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add("");
                // -1 marks failure; TransfertDatas_LastSyncDate returns false on it.
                return -1;
            }
        }
    }
}
