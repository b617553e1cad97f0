/*
 * Holds database and web-service connection settings as public strings, plus a flag supplied to
 * the constructor.
 */
using System;

namespace SilverToolSync
{
    public class SilverSyncParamBDD
    {
        public Boolean paramServeurOk;
        public String ipServer;
        public String databaseName;
        public String user;
        public String password;
        public String port;
        public String ipServerWS;
        public String portWS;

        public SilverSyncParamBDD(Boolean argParamServeurOk) //Constructeur
        {
            paramServeurOk = argParamServeurOk;
            // Both ports start as the string "3306" until overwritten.
            port = "3306";
            portWS = "3306";
        }
    }
}
