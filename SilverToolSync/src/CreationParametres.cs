using System;

namespace SilverToolSync
{
    /// <summary>
    /// Libellés des erreurs MySQL connues, sous la forme "CODE|texte#CODE|texte" que lit mySqlBdd.
    /// </summary>
    public static class CreationParametres
    {
        /// <summary>
        /// Erreurs de connexion et de comptage, clés "ORA-" + numéro MySQL.
        /// </summary>
        public static string GetOracleErreursListe()
        {
            return "ORA-1042|Serveur MySQL injoignable"
                + "#ORA-1044|Accès refusé à la base de données pour cet utilisateur"
                + "#ORA-1045|Accès refusé : utilisateur ou mot de passe incorrect"
                + "#ORA-1049|Base de données inconnue";
        }

        /// <summary>
        /// Erreurs des requêtes, clés "ERR-" + numéro MySQL.
        /// </summary>
        public static string GetMySqlErreursListe()
        {
            return "ERR-2006|Le serveur MySQL a fermé la connexion"
                + "#ERR-2013|Connexion au serveur MySQL perdue pendant la requête";
        }
    }
}
