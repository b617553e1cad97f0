using System;

namespace SilverToolSync
{
    /// <summary>
    /// Paramètres d'une connexion MySQL, assemblés en chaîne de connexion par mySqlBdd.Config.
    /// </summary>
    public class mySqlConnexion
    {
        public string server;
        public string database;
        public string user;
        public string password;
        public string port;
        public string charSet = "utf8";
        public string sslMode = "None";
        public string pooling = "false";
    }
}
