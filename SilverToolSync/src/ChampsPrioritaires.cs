/*
 * Collects, for one record, the values of its protected fields so that the source record can later
 * be overwritten with them. Ajoute reads two parallel rows: metaSource, indexed by field position,
 * and metaCible, whose protected-field values start at slot 2. When extractionDepuisServeurOk is
 * set, the sync stamps are queued ahead of those values. The resulting entry is appended to the
 * caller's list only when at least one protected value differs between the two rows, so a record
 * whose protected fields all match leaves the list unchanged.
 */
using System;
using System.Collections.Generic;

namespace SilverToolSync
{
    public static class ChampsPrioritaires
    {
        /// <summary>
        /// The caller owns listeChampsPrioritaires_MajEnregSource and receives at most one new
        /// entry per call. listeChamps must follow the same column order as metaSource.
        /// </summary>
        public static void Ajoute(List<ChampsPrioritaires_MajEnregSource> listeChampsPrioritaires_MajEnregSource, object[] metaSource, object[] metaCible, string argValeurIdTable, List<SilverSyncChamp> listeChamps, bool extractionDepuisServeurOk, DateTime dateDerniereSynchro, string codePoste)
        {
            ChampsPrioritaires_MajEnregSource champsPrioritaires_MajEnregSource = new ChampsPrioritaires_MajEnregSource();
            champsPrioritaires_MajEnregSource.valeurIdTable = argValeurIdTable;
            champsPrioritaires_MajEnregSource.listeObjetsPrioritaires = new List<ChampsPrioritaires_Objets>();
            ChampsPrioritaires_Objets champsPrioritaires_Objets;
            // Protected values in metaCible start at slot 2, so slots 0 and 1 are never read here.
            int indiceCible = 2;

            // The four stamps are added before any field values, so they come first in
            // listeObjetsPrioritaires. They still take effect only if a protected field differs
            // further down.
            if (extractionDepuisServeurOk)
            {
                champsPrioritaires_Objets = new ChampsPrioritaires_Objets();
                champsPrioritaires_Objets.obj = dateDerniereSynchro;
                champsPrioritaires_Objets.type = "date";
                champsPrioritaires_Objets.nomChamp = "SYS_DATE_MODIFICATION";
                champsPrioritaires_MajEnregSource.listeObjetsPrioritaires.Add(champsPrioritaires_Objets);

                champsPrioritaires_Objets = new ChampsPrioritaires_Objets();
                // The same instant is stored twice: here its time of day is converted to a
                // TimeSpan, and above its date is stored under the "date" type.
                champsPrioritaires_Objets.obj = ConvertTime.ConvertDateTime2TimeSpan(dateDerniereSynchro);
                champsPrioritaires_Objets.type = "time";
                champsPrioritaires_Objets.nomChamp = "SYS_HEURE_MODIFICATION";
                champsPrioritaires_MajEnregSource.listeObjetsPrioritaires.Add(champsPrioritaires_Objets);

                champsPrioritaires_Objets = new ChampsPrioritaires_Objets();
                champsPrioritaires_Objets.obj = dateDerniereSynchro;
                champsPrioritaires_Objets.type = "datetime";
                champsPrioritaires_Objets.nomChamp = "SYS_SYNCHRO_DATE_ENREG";
                champsPrioritaires_MajEnregSource.listeObjetsPrioritaires.Add(champsPrioritaires_Objets);

                champsPrioritaires_Objets = new ChampsPrioritaires_Objets();
                champsPrioritaires_Objets.obj = codePoste;
                champsPrioritaires_Objets.type = "varchar";
                champsPrioritaires_Objets.nomChamp = "SYS_SYNCHRO_CODE_POSTE";
                champsPrioritaires_MajEnregSource.listeObjetsPrioritaires.Add(champsPrioritaires_Objets);
            }

            bool importantesDifferences = false;
            int i = 0;
            foreach (SilverSyncChamp champ in listeChamps)
            {
                // Only protected fields consume a metaCible slot; i advances for every field,
                // indiceCible only for protected ones. With fields A, B (protected), C (protected), B compares
                // metaSource[1] with metaCible[2], and C compares metaSource[2] with metaCible[3].
                if (champ.champProtegeOk)
                {
                    // This uses object.Equals on boxed values, so two equal numbers of different
                    // CLR types, such as int and long, count as a difference.
                    if (!metaSource[i].Equals(metaCible[indiceCible])) importantesDifferences = true;
                    champsPrioritaires_Objets = new ChampsPrioritaires_Objets();
                    champsPrioritaires_MajEnregSource.listeObjetsPrioritaires.Add(champsPrioritaires_Objets);
                    // The value comes from metaCible, the side that wins. The post-increment moves
                    // to the next protected slot only after it has been read.
                    champsPrioritaires_Objets.obj = metaCible[indiceCible++];
                    champsPrioritaires_Objets.type = champ.type;
                    champsPrioritaires_Objets.nomChamp = champ.nomChamp;
                }
                i++;
            }

            // A single differing protected field is enough to queue the whole entry, including
            // every protected value and the stamps.
            if (importantesDifferences) listeChampsPrioritaires_MajEnregSource.Add(champsPrioritaires_MajEnregSource);
        }
    }

    public class ChampsPrioritaires_MajEnregSource
    {
        public List<ChampsPrioritaires_Objets> listeObjetsPrioritaires;
        public string valeurIdTable;
    }

    public class ChampsPrioritaires_Objets
    {
        public string type;
        public string nomChamp;
        public object obj;
    }
}
