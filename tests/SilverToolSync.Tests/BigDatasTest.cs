/*
 * Tests the type 5 script: rows exported by the server's webservices arrive in the workstation
 * table, and an unreachable webservice page makes the script fail with the error and URL in the
 * log.
 */
using System;
using Xunit;

namespace SilverToolSync.Tests
{
    /// <summary>
    /// Type 5 : export par les webservices du serveur (stubs/silvertool-web), téléchargement par le FTP de services.sh.
    /// </summary>
    public class BigDatasTest : BaseTest
    {
        [Fact]
        public void Type5_LesEnregistrementsExportesArriventDansLaTableDuPoste_NullGardeSansMarqueDeSynchro()
        {
            Script("BIG", "produits", 5);
            // A type 1 script, so a second run adds a second journal row.
            Script("S1", "produits", 1);
            // P1 has a modification date and no synchro mark. P2 has no modification date but is
            // marked as recorded for POSTE1.
            Sql(Serveur, "INSERT INTO produits (ID_PRODUITS, LIBELLE, PRIX, STOCK, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION, SYS_SYNCHRO_DATE_ENREG, SYS_SYNCHRO_CODE_POSTE) VALUES"
                + " ('P1', 'Stylo', 1.5, 100, '2026-01-01', '10:00:00', NULL, ''), ('P2', 'Règle 30 cm', 2.25, 7, NULL, NULL, NOW(), 'POSTE1')");
            Sql(Poste, "INSERT INTO produits (ID_PRODUITS, LIBELLE, PRIX, STOCK) VALUES ('P1', 'Ancien libellé', 1, 1)");

            SyncMainPanel fenetre = Demarre();
            fenetre.ExecuteScript("BIG");

            // The IS NULL columns give 1 or 0: both rows arrive without a synchro date or code, P1
            // keeps its date and P2's date stays NULL.
            Assert.Equal(new[] { "P1|Stylo|1.5|100|0|1|", "P2|Règle 30 cm|2.25|7|1|1|" }, Lignes(Poste, "SELECT ID_PRODUITS, LIBELLE, PRIX, STOCK,"
                + " SYS_DATE_MODIFICATION IS NULL, SYS_SYNCHRO_DATE_ENREG IS NULL, SYS_SYNCHRO_CODE_POSTE FROM produits ORDER BY ID_PRODUITS"));
            fenetre.ExecuteScript("S1");
            Assert.Equal(new[] { "SUCCES", "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
        }

        [Fact]
        public void Type5_WebservicesInjoignables_EchecAvecLErreurAuLog()
        {
            Script("BIG", "produits", 5);
            // Points to port 8099 instead of the 8081 used by the other tests.
            ini["urlWebserviceServeur"] = "http://127.0.0.1:8099/sources/webservices/sync-webservices.php";
            EcritIni();

            Demarre().ExecuteScript("BIG");

            // The first journal status begins with ECHEC and names the export-big-datas action.
            Assert.StartsWith("ECHEC - - Webservice export-big-datas", Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal")[0]);
            Assert.Contains("http://127.0.0.1:8099/sources/webservices/sync-webservices.php", Log());
        }
    }
}
