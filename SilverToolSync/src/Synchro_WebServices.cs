/*
 * Synchronizes one table through web service calls, in one of two directions: server to
 * workstation or workstation to server. TransfertDatas_LastSyncDate first asks the source side for
 * a row count, then pulls the rows in pages and passes each page to ImportData, which posts it to
 * the destination side. The created, modified and ignored totals are kept through ref counters and
 * written to the shared message log. InitialisationParametres builds the field lists that go into
 * every call, and DecoupePost splits large payloads into numbered datas parameters. When
 * extractionDepuisServeurOk is true the source uses paramServeur and the destination uses
 * paramPoste; when it is false the two are swapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace SilverToolSync
{
    class Synchro_WebServices
    {
        /// <summary>
        /// Returns false at once if the count call fails; otherwise it returns bOk, which becomes
        /// false as soon as a page fetch, a stream transfer or an import fails, and that failure
        /// also ends the paging loop.
        /// </summary>
        public bool TransfertDatas_LastSyncDate
                        (   SyncMainPanel               mainForm,
                            bool                        extractionDepuisServeurOk,
                            SilverSyncStructureApplication      structureApplication,
                            SilverSyncTable             syncTable,
                            String                      uriSource,
                            String                      uriDestination,
                            bool                        cancelReplaceOk,
                        ref List<String>                messagesLog,
                            Label                       lblProgression,
                            Label                       lblProgression2)
        {
            // Start time, subtracted at the end to log the total duration.
            DateTime    debutTraitement = DateTime.Now;
            lblProgression.Text = String.Format("Synchronisation de la table : {0}", syncTable.nomTable);
            messagesLog.Add("Mode de synchronisation : Web services");
            // Messages log
            if (cancelReplaceOk)
            {
                messagesLog.Add("Sens de synchronisation : Serveur => Poste");
                messagesLog.Add("Type de synchronisation : Annule/Remplace sur le Poste");
            }
            else
            {
                if (extractionDepuisServeurOk == true)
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
            String  returnJson = "";
            String  returnJsonPasse2 = "";
            string  requetePourExtraction = syncTable.ConstruitRequeteExtraction(extractionDepuisServeurOk, cancelReplaceOk);
            bool    bOk = true;
            // The log shows the query only from its first case-sensitive "FROM" onward, with the
            // column list replaced by "SELECT ...".
            int     pos = requetePourExtraction.IndexOf("FROM");
            string  sousChaine = "SELECT ... " + requetePourExtraction.Substring(pos);
            messagesLog.Add(String.Format("Requête d'extraction : {0}", sousChaine));
            mainForm.AffecteLog(true, 1);
            // The "count" call runs the extraction query on the source side, and its reply is
            // expected to be a plain integer.
            if (applExterne.GetWebServiceDatas(extractionDepuisServeurOk ? structureApplication.paramServeur: structureApplication.paramPoste,
                                                uriSource,
                                                "request=" + requetePourExtraction + "&tableName=" + syncTable.nomTable,
                                                "count",
                                                ref messagesLog,
                                                false,
                                                ref returnJson) == false)
                return false;
            int nbEnregistrements = 0;
            // A non-numeric reply leaves nbEnregistrements at 0 and falls into the "no records"
            // branch, which still returns true.
            int.TryParse(returnJson, out nbEnregistrements);
            if (nbEnregistrements > 0)
            {
                lblProgression2.Visible = true;
                // The column indexes are positions in syncTable.listeChamps; -1 for the date and
                // time columns means they are not sent, either because they are absent or because
                // the mode is cancel/replace.
                int noColValeurIdTable = 0;
                int noColDateModif = -1;
                int noColHeureModif = -1;
                string          champsProteges = "";
                string          champsQueryInsert = "";
                string          typesChamps = "";
                string          flagsChampsProteges = "";
                long            nbEnregistrementsCrees = 0;
                long            nbModification = 0;
                long            nbEnregistrementsIgnores = 0;
                InitialisationParametres(   cancelReplaceOk,
                                            syncTable,
                                        ref champsProteges,
                                        ref flagsChampsProteges,
                                        ref champsQueryInsert,
                                        ref typesChamps,
                                        ref noColValeurIdTable,
                                        ref noColDateModif,
                                        ref noColHeureModif);
                // DoEvents lets the form repaint the progress labels between the blocking web
                // calls.
                lblProgression2.Text = String.Format("0 % de {0} enregistrement(s)", nbEnregistrements.ToString("#,##0"));
                Application.DoEvents();
                int     nbPassesPourExport = 0;
                int     indiceDebut = 0;
                // Page size is capped at 40000 rows. For 95000 rows the pages start at offsets 0,
                // 40000 and 80000 if each page returns its full count.
                int     longueurPaquet = (nbEnregistrements < 40000
                                            ? nbEnregistrements
                                            : 40000);
                int     nbEnregExtraits = 0;
                // The base parameter string is shared by every export, import and post-synchro
                // call for this table, and the dates use the "yyyy-MM-dd HH:mm:ss" format.
                string  paramExportBaseUri  = "codePoste=" + syncTable.structureApplication.codePoste
                                                            + "&dateDerniereSynchro=" + syncTable.structureApplication.dateDerniereSynchro.ToString("yyyy-MM-dd HH:mm:ss")
                                                            + "&nouvelleDateSynchro=" + syncTable.structureApplication.nouvelleDateSynchro.ToString("yyyy-MM-dd HH:mm:ss");
                paramExportBaseUri += "&tableName=" + syncTable.nomTable
                                            + "&fields=" + champsQueryInsert
                                            + "&fieldsTypes=" + typesChamps
                                            + "&idTable=" + syncTable.nomIdTable
                                            + "&noColValeurIdTable=" + noColValeurIdTable.ToString()
                                            + "&noColDateModif=" + noColDateModif.ToString()
                                            + "&noColHeureModif=" + noColHeureModif.ToString()
                                            + (cancelReplaceOk ? "&cancelReplaceOk=1" : "")
                                            + (extractionDepuisServeurOk ? "&extractionDepuisServeurOk=1" : "")
                                            + (champsProteges != "" ? "&champsProteges=" + champsProteges
                                                                    + "&flagsChampsProteges=" + flagsChampsProteges : "");
                // si wsTaillePaquetExtractionPoste et wsTaillePaquetExtractionServeur vallent 0, 
                // on prendra le paramétrage de la structureApplication
                paramExportBaseUri += "&tailleMaxiPaquet=";
                // The extraction chunk size follows the source side: the workstation setting when
                // extracting from the workstation, the server setting when extracting from the
                // server, and the application-wide maximum when the matching setting is 0.
                int     tailleMaxiPaquet;
                if (extractionDepuisServeurOk == false
                    && syncTable.instructions.wsTaillePaquetExtractionPoste != 0)
                    tailleMaxiPaquet = syncTable.instructions.wsTaillePaquetExtractionPoste;
                else if (extractionDepuisServeurOk == true
                    && syncTable.instructions.wsTaillePaquetExtractionServeur != 0)
                    tailleMaxiPaquet = syncTable.instructions.wsTaillePaquetExtractionServeur;
                else
                    tailleMaxiPaquet = syncTable.structureApplication.maxTailleFluxWebServicesExtraction;
                paramExportBaseUri += Convert.ToString(tailleMaxiPaquet);
                // si wsTaillePaquetIntegrationPoste et wsTaillePaquetIntegrationServeur vallent 0, 
                // on prendra le paramétrage de la structureApplication
                int     tailleMaxiRequestPost;
                if (extractionDepuisServeurOk == true
                    && syncTable.instructions.wsTaillePaquetIntegrationPoste != 0)
                    tailleMaxiRequestPost = syncTable.instructions.wsTaillePaquetIntegrationPoste;
                else if (extractionDepuisServeurOk == false
                    && syncTable.instructions.wsTaillePaquetIntegrationServeur != 0)
                    tailleMaxiRequestPost = syncTable.instructions.wsTaillePaquetIntegrationServeur;
                else
                    tailleMaxiRequestPost = syncTable.structureApplication.maxTailleFluxWebServicesMAJ;
                messagesLog.Add(String.Format("Nombre enregistrement(s) extrait(s) : {0}", nbEnregistrements.ToString("#,##0")));
                mainForm.AffecteLog(true, 1);
                // indiceDebut advances by the number of rows the server actually returned, not by
                // longueurPaquet, so a short page does not skip any rows.
                while (indiceDebut < nbEnregistrements)
                {
                    Application.DoEvents();
                    returnJsonPasse2 = "";
                    string  extraParamRequest = String.Format("&offset={0}&nbEnregExtraits={1}", indiceDebut, nbEnregistrements);
                    string  sufixeRequete = String.Format(" LIMIT {0}, {1}", indiceDebut, longueurPaquet);
                    // récupérer le paquet  
                    String  uri = paramExportBaseUri + extraParamRequest + "&request=SELECT * FROM (" + requetePourExtraction + ") AS REQ_PRINC" + sufixeRequete;
                    if (applExterne.GetWebServiceDatas(extractionDepuisServeurOk ? structureApplication.paramServeur : structureApplication.paramPoste,
                                                            uriSource,
                                                            uri,
                                                            "export-datas",
                                                            ref messagesLog,
                                                            true,
                                                            ref returnJsonPasse2) == false)
                    {
                        bOk = false;
                        break;
                    }   
                    // The reply has the form "extracted|remaining-to-stream|json", for example
                    // "40000|0|[...]". The split limit of 3 keeps any '|' inside the JSON part
                    // intact, and missing parts parse as 0 or as an empty JSON string.
                    String[]    infos = returnJsonPasse2.Split(new char[] { '|' }, 3);
                    nbEnregExtraits = 0;
                    int.TryParse(infos[0], out nbEnregExtraits);
                    int     nbEnregASimporter;
                    int.TryParse(infos.Length > 1 ? infos[1] : "", out nbEnregASimporter);
                    String  json = infos.Length > 2 ? infos[2] : "";
                    // Integer percentage: with offset 40000, 40000 rows extracted and 95000 in
                    // total, (80000*100)/95000 gives 84 %.
                    lblProgression2.Text = String.Format("{0} % - {1} enregistrement(s)", ((indiceDebut + nbEnregExtraits) * 100) / nbEnregistrements, nbEnregistrements.ToString("#,##0"));
                    // The label is updated first; an empty reply then ends the loop while bOk
                    // stays true.
                    if (String.IsNullOrEmpty(returnJsonPasse2))
                        break;
                    // When the server reports rows that did not fit inline, they are pulled in
                    // tailleMaxiPaquet steps through "transfert-stream-export" and appended into
                    // leRetour. That data is imported before the inline JSON.
                    if (nbEnregASimporter > 0)
                    {
                        string paramTransfert = "";
                        string leRetour = "";
                        int     indice = 0;
                        // The loop condition never changes, so the loop ends only through its
                        // breaks. With 2500 rows to fetch and a step of 1000, calls go out at
                        // indice-debut 0, 1000 and 2000, and the loop stops when indice reaches
                        // 3000.
                        while (nbEnregASimporter > 0)
                        {
                            paramTransfert = "taille-paquet-extraction=" + Convert.ToString(tailleMaxiPaquet);
                            // ajout paramètres passés sur la requête précédente
                            paramTransfert += "&codePoste=" + syncTable.structureApplication.codePoste;
                            paramTransfert += "&indice-debut=" + Convert.ToString(indice);
                            string  retourPaquet = "";
                            // récupérer le paquet 
                            if (applExterne.GetWebServiceDatas(extractionDepuisServeurOk ? structureApplication.paramServeur : structureApplication.paramPoste,
                                                                    uriSource,
                                                                    paramTransfert,
                                                                    "transfert-stream-export",
                                                                    ref messagesLog,
                                                                    true,
                                                                    ref retourPaquet) == false)
                            {
                                bOk = false;
                                break;
                            }
                            leRetour += retourPaquet;
                            indice += tailleMaxiPaquet;
                            if (indice > nbEnregASimporter)
                                break;
                        }
                        // Intégrer les données, si tous les paquets ont été récupérés
                        if (bOk == false || ImportData(     leRetour,
                                            tailleMaxiRequestPost,
                                            extractionDepuisServeurOk,
                                            structureApplication,
                                            uriDestination,
                                            paramExportBaseUri,
                                        ref messagesLog,
                                            uriSource,
                                            nbPassesPourExport,
                                        ref nbEnregistrementsCrees,
                                        ref nbModification,
                                        ref nbEnregistrementsIgnores) == false)
                        {
                            bOk = false;
                            break;
                        }
                    }
                    // Intégrer les données
                    if (ImportData(     json,
                                        tailleMaxiRequestPost,
                                        extractionDepuisServeurOk,
                                        structureApplication,
                                        uriDestination,
                                        paramExportBaseUri,
                                    ref messagesLog,
                                        uriSource,
                                        nbPassesPourExport,
                                    ref nbEnregistrementsCrees,
                                    ref nbModification,
                                    ref nbEnregistrementsIgnores) == false)
                    {
                        bOk = false;
                        break;
                    }
                    indiceDebut += nbEnregExtraits;
                    // aucun enregistrement extrait (enregistrements supprimés depuis le comptage) : fin de la boucle
                    if (indiceDebut > nbEnregistrements || nbEnregExtraits <= 0)
                        break;
                    if (bOk == false)
                        break;
                    // The pass number goes to the import call as "no-passe"; the first page is
                    // pass 0.
                    nbPassesPourExport += 1;
                }
                lblProgression2.Visible = false;
                messagesLog.Add(String.Format("Nombre enregistrements créés : {0}", nbEnregistrementsCrees.ToString("#,##0")));
                messagesLog.Add(String.Format("Nombre enregistrements modifiés : {0}", nbModification.ToString("#,##0")));
                messagesLog.Add(String.Format("Nombre enregistrements non traités : {0} (enregistrement cible identique ou plus récent)", nbEnregistrementsIgnores.ToString("#,##0")));
                DateTime    finTraitement = DateTime.Now;
                TimeSpan    duree = finTraitement.Subtract(debutTraitement);
                // Whole minutes come from Math.Floor of TotalMinutes, plus the seconds and
                // milliseconds components. For example, 125.4 s is logged as "2 m - 5 s - 400 ms".
                messagesLog.Add(String.Format("Durée du traitement : {0} m - {1} s - {2} ms", Math.Floor(duree.TotalMinutes), duree.Seconds, duree.Milliseconds));
            }
            else
            {
                messagesLog.Add("Aucun enregistrement extrait - aucune mise à jour effectuée");
            }
            return bOk;
        }
        // =============================================================================================================
        public bool ImportData(   String              data,
                                  int                 taillePaquetIntegration,
                                  bool                extractionDepuisServeurOk,
                                  SilverSyncStructureApplication          structureApplication,
                                  String              uriDestination,
                                  String              paramExportUriBase,
                              ref List<String>        messagesLog,
                                  String              uriSource,
                                  int                 noPasse,
                              ref long                nbEnregCrees,
                              ref long                nbEnregModifies,
                              ref long                nbEnregIgnores)
        {
            // Posts data to the destination side, which uses the opposite parameter set to the
            // extraction. If the reply parses, it adds the reply's created, modified and ignored
            // counts to the caller's ref totals. If the reply carries a fourth part, that part is
            // sent back to the source.
            string  leRetour = "";
            string  req = "";
            int     pos = 0;
            int     longueur = data.Length;
            int     longueurMaxi = taillePaquetIntegration;
            bool    bOk = true;
            // A payload that fits taillePaquetIntegration goes in one "import-datas" call, with
            // the data carried in DecoupePost's datasN parameters.
            if (longueur <= longueurMaxi)
            {
                req = DecoupePost(data);
                if (applExterne.GetWebServiceDatas(     extractionDepuisServeurOk ? structureApplication.paramPoste : structureApplication.paramServeur,
                                                        uriDestination,
                                                        paramExportUriBase + "&no-passe=" + String.Format("{0}", noPasse) + req,
                                                        "import-datas",
                                                        ref messagesLog,
                                                        true,
                                                    ref leRetour) == false)
                {
                    bOk = false;
                }
            }
            else // boucler pour stocker bout par bout sur serveur
            {
                // A larger payload is first staged with "transfert-stream-import" calls, where the
                // first chunk is flagged new-stream-import=1. A final "import-datas" call with
                // from-file=1 then carries no data of its own. For example, 2500 characters with a
                // maximum of 1000 are sent as 1000, 1000 and 500.
                String              paramExportUriBaseToFile = "";
                int                 i = 0;
                while (true)
                {
                    req = DecoupePost(data.Substring(pos, longueurMaxi));
                    pos += longueurMaxi;
                    if (i == 0)
                        paramExportUriBaseToFile = paramExportUriBase + req + "&new-stream-import=1";
                    else
                        paramExportUriBaseToFile = paramExportUriBase + req;
                    if (applExterne.GetWebServiceDatas(     extractionDepuisServeurOk ? structureApplication.paramPoste : structureApplication.paramServeur,
                                                            uriDestination,
                                                            paramExportUriBaseToFile,
                                                            "transfert-stream-import",
                                                            ref messagesLog,
                                                            false,
                                                        ref leRetour) == false)
                    {
                        bOk = false;
                        break;
                    }
                    if (pos >= longueur)
                        break;
                    // Shrinks the last chunk to the remaining length so that Substring does not
                    // read past the end of data.
                    longueurMaxi = (longueur - pos) > longueurMaxi ? longueurMaxi : (longueur - pos);
                    i += 1;
                }
                if (bOk == false)
                    return false;
                if (applExterne.GetWebServiceDatas(extractionDepuisServeurOk ? structureApplication.paramPoste : structureApplication.paramServeur,
                                                            uriDestination,
                                                            paramExportUriBase + "&no-passe=" + String.Format("{0}", noPasse) + "&from-file=1",
                                                            "import-datas",
                                                            ref messagesLog,
                                                            true,
                                                    ref leRetour) == false)
                {
                    bOk = false;
                }
            }
            if (bOk)
            {
                // The reply has the form "created|modified|ignored", with an optional fourth part.
                // A part that does not parse adds 0, because TryParse sets its out value to 0 on
                // failure.
                String[]    infos = leRetour.Split('|');
                int nbAjouts = 0;
                int.TryParse(infos[0], out nbAjouts);
                nbEnregCrees += nbAjouts;
                int.TryParse(infos[1], out nbAjouts);
                nbEnregModifies += nbAjouts;
                int.TryParse(infos[2], out nbAjouts);
                nbEnregIgnores += nbAjouts;
                string              uriPostSql = "";
                // The fourth part is used only when the reply has exactly four parts. If it is not
                // empty, it is posted back to the source as datas1 with "post-synchro", and
                // leRetour is reused for that reply.
                if (infos.Length == 4) uriPostSql = infos[3];
                if (uriPostSql != "")
                {
                    if (applExterne.GetWebServiceDatas(extractionDepuisServeurOk ? structureApplication.paramServeur : structureApplication.paramPoste,
                                                        uriSource,
                                                        paramExportUriBase + "&datas1=" + uriPostSql,
                                                        "post-synchro",
                                                        ref messagesLog,
                                                        true,
                                                     ref leRetour) == false)
                    {
                        bOk = false;
                    }
                }
            }
            return bOk;
        }
        // =====================================================================================
        public void InitialisationParametres
                                   (bool                     cancelReplaceOk,
                                    SilverSyncTable          syncTable,
                                    ref string               champsProteges,
                                    ref string               flagsChampsProteges,
                                    ref string               champsQueryInsert,
                                    ref string               typesChamps,
                                    ref int                  noColValeurIdTable,
                                    ref int                  noColDateModif,
                                    ref int                  noColHeureModif)
        {
            // Builds the comma-separated lists that are appended to the strings the caller passes
            // in, which start empty in TransfertDatas_LastSyncDate. For the fields ID, NOM
            // (protected) and SYS_DATE_MODIFICATION, the results are fields
            // "ID,NOM,SYS_DATE_MODIFICATION", flags "0,1,0", champsProteges "NOM" and
            // noColDateModif 2.
            int                 indice = 0;
            foreach (SilverSyncChamp unChamp in syncTable.listeChamps)
            {
                if (flagsChampsProteges != "") flagsChampsProteges += ",";
                if (unChamp.champProtegeOk == true)
                {
                    if (champsProteges != "") champsProteges += ",";
                    flagsChampsProteges += "1";
                    champsProteges += unChamp.nomChamp;
                }
                else
                {
                    flagsChampsProteges += "0";
                }
                // The check on champsQueryInsert also places the comma in typesChamps, which keeps
                // the two lists aligned field for field.
                if (champsQueryInsert != "")
                {
                    champsQueryInsert += ",";
                    typesChamps += ",";
                }

                champsQueryInsert += unChamp.nomChamp;
                typesChamps += unChamp.type;
                // cet algo suppose que le champ sera présent
                if (unChamp.nomChamp == syncTable.nomIdTable)
                    noColValeurIdTable = indice;
                // si pas de cancel/replace colonnes date de modif à inclure pour processus automatisé de reprise
                if (cancelReplaceOk == false)
                {
                    if (unChamp.nomChamp == "SYS_DATE_MODIFICATION")
                        noColDateModif = indice;
                    else if (unChamp.nomChamp == "SYS_HEURE_MODIFICATION")
                        noColHeureModif = indice;
                }
                indice += 1;
            }
        }
        // ============================================================================================
        public string DecoupePost(string data)
        {
            // Encodes data as "&datas1=...&datas2=..." parameters, with each one built from at
            // most 800000 characters of the raw text, measured before URL encoding. For example,
            // 1900000 characters give datas1 and datas2 of 800000 each and datas3 of 300000, while
            // an empty string gives "&datas1=".
            string  req = "";
            int     longueurMaxi = 800000;
            int     longueur = data.Length;
            int     i = 1;
            int     pos = 0;
            if (longueur <= longueurMaxi)
                req = "&datas1=" + WebUtility.UrlEncode(data);
            else
            {
                // boucler pour stocker bout par bout
                while (true)
                {
                    req = req + "&datas" + i.ToString() + "=" + WebUtility.UrlEncode(data.Substring(pos, longueurMaxi));
                    pos += longueurMaxi;
                    if (pos >= longueur)
                        break;
                    // Shortens the last piece to the remaining length so that Substring stays
                    // inside data.
                    longueurMaxi = (longueur - pos) > longueurMaxi ? longueurMaxi : (longueur - pos);
                    i += 1;
                }
            }
            return req;
        }

    }

}
