/*
 * Tests how server flags on the workstation stop a script or replace it: uninstall, deactivation,
 * maintenance and blocked hours. The constructor registers script S1 for clients and adds one
 * server client, so a normal run would copy C1 to the workstation. Each test sets a flag, runs S1,
 * and checks the log and what the databases and files hold afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SilverToolSync.Tests
{
    /// <summary>
    /// Ce que le serveur dit du poste avant les tables d'un script.
    /// </summary>
    public class EtatsPosteTest : BaseTest
    {
        public EtatsPosteTest()
        {
            Script("S1", "clients", 1);
            Client(Serveur, "C1", "Serveur", "01", "2026-01-01 10:00:00");
        }

        [Fact]
        public void Desinstallation_DossierPurge_TablesDuPosteSupprimees_ServeurRemisAZero()
        {
            // Serial numbers are set so the test can see them blanked in the settings file after
            // uninstall.
            ini["noSerieSources"] = "SRC-1";
            ini["noSerieSysteme"] = "SYS-1";
            EcritIni();
            // Server state before uninstall: clients marked as recorded by POSTE1, a sync date,
            // and deletions for POSTE1 and POSTE2. Only POSTE1's rows are expected to be cleared.
            Sql(Serveur, "UPDATE sys_synchro_parametres SET SYS_DESINSTALLER_POSTE = 'X';"
                + " UPDATE sys_synchro_parametres_details SET SYS_DATE_SYNCHRO_POSTE = NOW();"
                + " UPDATE clients SET SYS_SYNCHRO_CODE_POSTE = 'POSTE1', SYS_SYNCHRO_DATE_ENREG = NOW();"
                + " INSERT INTO sys_synchro_deleted (SYS_CODE_POSTE, SYS_NOM_TABLE, SYS_VALEUR_ID) VALUES ('POSTE1', 'clients', 'C8'), ('POSTE2', 'clients', 'C9')");
            // A small Silvertool tree in the workstation folder, which the uninstall must empty.
            Directory.CreateDirectory(Path.Combine(dirSilvertool, "sources"));
            Directory.CreateDirectory(Path.Combine(dirSilvertool, "dossiers", "demo", "system"));
            File.WriteAllText(Path.Combine(dirSilvertool, "dossiers.conf"), "demo");
            File.WriteAllText(Path.Combine(dirSilvertool, "sources", "index.php"), "");
            File.WriteAllText(Path.Combine(dirSilvertool, "dossiers", "demo", "system", "config.conf"), "");

            SyncMainPanel fenetre = Demarre();
            fenetre.ExecuteScript("S1");

            Assert.Contains("Silvertool désinstallé du poste par le serveur", Log());
            Assert.False(File.Exists(Path.Combine(dirSilvertool, "dossiers.conf")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dirSilvertool, "sources")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dirSilvertool, "dossiers", "demo", "system")));
            Assert.Empty(Lignes(Poste, "SHOW TABLES"));
            // Only the other workstation's deletion remains.
            Assert.Equal(new[] { "POSTE2|C9" }, Lignes(Serveur, "SELECT SYS_CODE_POSTE, SYS_VALEUR_ID FROM sys_synchro_deleted"));
            // The client's synchro marks are reset to NULL, which reads as empty text.
            Assert.Equal(new[] { "C1||" }, Lignes(Serveur, "SELECT ID_CLIENTS, SYS_SYNCHRO_CODE_POSTE, SYS_SYNCHRO_DATE_ENREG FROM clients"));
            // MAX over the cross join gives a single row, and "|" means both values are NULL.
            Assert.Equal(new[] { "|" }, Lignes(Serveur, "SELECT SYS_DESINSTALLER_POSTE, MAX(SYS_DATE_SYNCHRO_POSTE) FROM sys_synchro_parametres, sys_synchro_parametres_details"));
            string parametres = File.ReadAllText(Path.Combine(Application.StartupPath, "SilverTool-sync.ini"));
            // The "\n" checks that each key is now written with an empty value.
            Assert.Contains("noSerieSources=\n", parametres);
            Assert.Contains("noSerieSysteme=\n", parametres);
        }

        [Fact]
        public void DesinstallationDUnPosteDesactive_LeDrapeauResteLeve()
        {
            // The workstation is deactivated as well as marked for uninstall: the uninstall still
            // runs, but the flag stays 'X'.
            Sql(Serveur, "UPDATE sys_synchro_parametres SET SYS_DESINSTALLER_POSTE = 'X', SYS_DESACTIVER_POSTE = 'X'");

            Demarre().ExecuteScript("S1");

            Assert.Contains("Silvertool désinstallé du poste par le serveur", Log());
            Assert.Equal(new[] { "X" }, Lignes(Serveur, "SELECT SYS_DESINSTALLER_POSTE FROM sys_synchro_parametres"));
        }

        [Fact]
        public void Desactivation_RienNEstSynchronise()
        {
            Sql(Serveur, "UPDATE sys_synchro_parametres SET SYS_DESACTIVER_POSTE = 'X'");

            Demarre().ExecuteScript("S1");

            Assert.Contains("Le poste a temporairement été désactivé de la synchronisation par le serveur", Log());
            // Nothing reaches the workstation, even though the server holds C1.
            Assert.Empty(Clients(Poste));
        }

        [Fact]
        public void MaintenanceDuServeur_RienNEstSynchronise()
        {
            Sql(Serveur, "INSERT INTO sys_synchro_maintenance (SYS_MAINTENANCE_OK) VALUES ('X')");

            Demarre().ExecuteScript("S1");

            Assert.Contains("opérations de maintenance sur le serveur", Log());
            Assert.Empty(Clients(Poste));
        }

        [Fact]
        public void HeuresBloquees_LeScriptNeTournePasEtLaPlageEstAuLog()
        {
            // The range runs from 00:00 to 23:59, so the run falls inside it.
            Sql(Serveur, "UPDATE sys_synchro_scripts_names SET SYS_HEURES_INDISPONIBILITE = '00:00-23:59' WHERE SYS_NOM_SCRIPT = 'S1'");

            Demarre().ExecuteScript("S1");

            Assert.Contains("Le script \"S1\" n'est pas autorisé à synchroniser sur la page horaire de : 00:00-23:59", Log());
            Assert.Empty(Clients(Poste));
            // A blocked script also writes no journal row.
            Assert.Empty(Lignes(Serveur, "SELECT * FROM sys_synchro_journal"));
        }
    }
}
