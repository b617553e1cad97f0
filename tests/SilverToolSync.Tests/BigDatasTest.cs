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
        public void Type5_LesEnregistrementsExportesArriventDansLaTableDuPoste()
        {
            Script("BIG", "produits", 5);
            Sql(Serveur, "INSERT INTO produits (ID_PRODUITS, LIBELLE, PRIX, STOCK) VALUES ('P1', 'Stylo', 1.5, 100), ('P2', 'Règle 30 cm', 2.25, 7)");
            Sql(Poste, "INSERT INTO produits (ID_PRODUITS, LIBELLE, PRIX, STOCK) VALUES ('P1', 'Ancien libellé', 1, 1)");

            Demarre().ExecuteScript("BIG");

            Assert.Equal(new[] { "P1|Stylo|1.5|100", "P2|Règle 30 cm|2.25|7" }, Lignes(Poste, "SELECT ID_PRODUITS, LIBELLE, PRIX, STOCK FROM produits ORDER BY ID_PRODUITS"));
            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
        }

        [Fact]
        public void Type5_WebservicesInjoignables_EchecAvecLErreurAuLog()
        {
            Script("BIG", "produits", 5);
            ini["urlWebserviceServeur"] = "http://127.0.0.1:8099/sources/webservices/sync-webservices.php";
            EcritIni();

            Demarre().ExecuteScript("BIG");

            Assert.StartsWith("ECHEC - - Webservice export-big-datas", Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal")[0]);
            Assert.Contains("http://127.0.0.1:8099/sources/webservices/sync-webservices.php", Log());
        }
    }
}
