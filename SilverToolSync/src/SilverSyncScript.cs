/*
 * Holds one sync script's settings and decides whether it may run now. DisponibiliteScriptOk reads
 * heuresIndisponibilite, a comma-separated list of "start-end" ranges, and compares the current
 * HHmm time with each range. The first range that matches is returned through messageErreur.
 */
using System;

namespace SilverToolSync
{
    public class SilverSyncScript
    {
        public string nomScript;
        public string descriptif;
        public string heuresIndisponibilite;
        public int typeHistoSynchro;
        public int nbHistoSucces;
        public int nbHistoEchecs;
        public Boolean scriptAutoOk;
        public int notificationSynchroManuelle;
        public DateTime dateDerniereSynchro;

        public SilverSyncScript() //Constructeur
        {
            typeHistoSynchro = 1;
            notificationSynchroManuelle = 1;
            nbHistoSucces = 5;
            nbHistoEchecs = 5;
            scriptAutoOk = false; //Le script auto est bloqué par défaut
        }

        public Boolean DisponibiliteScriptOk(ref String messageErreur)
        {
            // When no blocked hours are configured, the script is always available.
            if (String.IsNullOrEmpty(heuresIndisponibilite))
                return true;

            String[] lstValeurs = heuresIndisponibilite.Split(',');
            // Local time as four digits; for example, 14:05 gives "1405".
            String strHeureSynchro = System.DateTime.Now.ToString("HHmm");

            foreach (String strValeur in lstValeurs)
            {
                // Colons are dropped, so "22:00-06:00" becomes "2200-0600". Bounds are compared as
                // strings, so they follow clock order only when written with four digits.
                String strValeurTmp = strValeur.Replace(":", "");
                String[] valeurs = strValeurTmp.Split('-');
                String valeurInfString;
                String valeurSupString;

                try
                {
                    valeurInfString = valeurs[0].Trim();
                }
                catch (System.Exception)
                {
                    continue;
                }
                // An entry without a '-' has no second part; the index error is caught and the
                // entry is ignored.
                try
                {
                    valeurSupString = valeurs[1].Trim();
                }
                catch (System.Exception)
                {
                    continue;
                }

                // A start after the end means the range crosses midnight. With 2200-0600, both
                // 2330 (>= 2200) and 0500 (<= 0600) are blocked, while 1200 is not.
                if (String.Compare(valeurInfString, valeurSupString) > 0)
                {
                    if (String.Compare(strHeureSynchro, valeurInfString) >= 0 || String.Compare(strHeureSynchro, valeurSupString) <= 0)
                    {
                        messageErreur = strValeur;
                        return false;
                    }
                }
                else if (String.Compare(strHeureSynchro, valeurInfString) >= 0 && String.Compare(strHeureSynchro, valeurSupString) <= 0)
                {
                    messageErreur = strValeur;
                    return false;
                }
            }

            return true;
        }
    }

}
