using System;
using System.Collections.Generic;

namespace SilverToolSync
{
    public partial class mySqlBdd
    {
        /// <summary>
        /// Connexion à la base décrite par les paramètres du poste ou du serveur.
        /// </summary>
        public mySqlBdd(SilverSyncParamBDD paramBDD) : this()
        {
            mySqlConnexion cnx = new mySqlConnexion();
            cnx.server = paramBDD.ipServer;
            cnx.database = paramBDD.databaseName;
            cnx.user = paramBDD.user;
            cnx.password = paramBDD.password;
            cnx.port = paramBDD.port;
            this.Config = cnx;
        }

        /// <summary>
        /// Ouvre la connexion; en cas d'échec l'erreur MySQL est ajoutée au log avec le libellé de la base (POSTE ou SERVEUR).
        /// </summary>
        public bool OuvreConnexion(ref List<string> messagesLog, string libelle)
        {
            string message = this.Open();
            if (string.IsNullOrEmpty(message))
                return true;

            messagesLog.Add("");
            messagesLog.Add("**************************************************************************************************************");
            messagesLog.Add(string.Format("!!!! ERREUR !!!! - Echec de la connexion à la base de données du {0} - {1}", libelle, message));
            messagesLog.Add("**************************************************************************************************************");
            messagesLog.Add("");
            return false;
        }

        public void FermeConnexion(ref List<string> messagesLog)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                messagesLog.Add(string.Format("!!!! ERREUR !!!! - Fermeture de la connexion - {0}", ex.Message));
            }
        }
    }
}
