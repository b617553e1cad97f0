/*
 * Describes how one table is synchronised: query parts, sync type, priority fields, exchange mode
 * and web-service packet sizes, with all packet sizes starting at zero. ListeTablesExcluesOk tells
 * whether a table is excluded from a partial sync.
 */
using System;

namespace SilverToolSync
{
    public class SilverSyncScriptInstructions
    {
        public string nomTable;
        public string nomTablePartiel;
        public string requeteExtractionWHERE;
        public string requeteExtractionFROM;
        public int typeSynchro;
        public string champsPrioritairesServeur;
        public string champsPrioritairesPoste;
        public string[] listeTablesExclues; //Lors d'une synchro partielle
        public int modeEchange;
        public int wsTaillePaquetExtractionPoste;
        public int wsTaillePaquetIntegrationPoste;
        public int wsTaillePaquetExtractionServeur;
        public int wsTaillePaquetIntegrationServeur;

        public SilverSyncScriptInstructions() //Constructeur
        {
            modeEchange = 0;
            wsTaillePaquetExtractionPoste = 0;
            wsTaillePaquetIntegrationPoste = 0;
            wsTaillePaquetExtractionServeur = 0;
            wsTaillePaquetIntegrationServeur = 0;
        }

        /// <summary>
        /// Returns true when nomTable matches an entry regardless of case, so "clients" matches
        /// "CLIENTS". listeTablesExclues must be set before the call, since iterating over null
        /// throws.
        /// </summary>
        public Boolean ListeTablesExcluesOk(string nomTable)
        {
            foreach (String nomTableLue in listeTablesExclues)
            {
                if (nomTableLue.ToUpper() == nomTable.ToUpper())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
