/*
 * Checks what the main window does without a synchronisation being asked for by name: saving
 * properties, table repair, the close guard, cancellation, automatic runs driven by timers,
 * notifications, the synchro.ok trigger file and reconnection. Most handlers are private, so tests
 * call them by name through Appelle and reach controls through Champ. Timers are mostly not left
 * to fire on their own. Instead a tick handler is called directly after dateDerniereSynchroAuto or
 * dateDerniereNotification has been moved back past its limit. The number of runs is read from the
 * server journal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Xunit;

namespace SilverToolSync.Tests
{
    /// <summary>
    /// Ce que le programme fait de lui-même dans la zone de notification, et ses menus qui ne demandent personne.
    /// </summary>
    public class ProgrammeTest : BaseTest
    {
        private static int NbExecutions()
        {
            // Counts journal rows of every script and poste; these tests expect one new row per
            // run.
            return Lignes(Serveur, "SELECT * FROM sys_synchro_journal").Count;
        }

        private static void ScriptAutomatique()
        {
            Script("AUTO", "clients", 2);
            // Marks AUTO as automatic every 60 seconds. Tests then move the last run back 61
            // seconds, one second past that limit.
            Sql(Serveur, "UPDATE sys_synchro_parametres_details SET SYS_EXECUTION_AUTOMATIQUE_OK = 'X', SYS_FREQUENCE_EXECUTION_AUTO = 60 WHERE SYS_NOM_SCRIPT = 'AUTO'");
        }

        [Fact]
        public void Proprietes_EnregistreLesParametres_MajDeLaConfigurationLocale()
        {
            // This serial is preset so that saving with cacForcerMajSources checked can be seen to
            // clear it.
            ini["noSerieSources"] = "SRC-1";
            EcritIni();
            string configConf = Path.Combine(dirSilvertool, "dossiers", "demo", "system", "config.conf");
            Directory.CreateDirectory(Path.GetDirectoryName(configConf));
            // The file starts with one line; after OK the poste's database settings must be
            // appended below it, in a fixed order.
            File.WriteAllText(configConf, "langue=fr\n");
            SyncMainPanel fenetre = Demarre();

            using (FenProprietes proprietes = new FenProprietes(fenetre.structureApplication))
            {
                Champ<TextBox>(proprietes, "edtCodePoste").Text = "POSTE9";
                Champ<TextBox>(proprietes, "edtUrlSilvertoolServeur").Text = "127.0.0.1:8081";
                Champ<CheckBox>(proprietes, "cacForcerMajSources").Checked = true;
                // btnOk_Click is called without showing the dialog; the using block disposes it
                // afterwards.
                Appelle(proprietes, "btnOk_Click", null, EventArgs.Empty);
            }

            // A new instance reads the ini again from disk, so the checks cover what was saved,
            // not the dialog's memory.
            SilverSyncStructureApplication relue = new SilverSyncStructureApplication();
            List<string> log = new List<string>();
            Assert.True(relue.ChargeStructure(ref log));
            Assert.Equal("POSTE9", relue.codePoste);
            Assert.Equal("", relue.noSerieSources);
            // The typed host and port get an http scheme and the webservice path added.
            Assert.Equal("http://127.0.0.1:8081/sources/webservices/sync-webservices.php", relue.urlWebserviceServeur);
            Assert.Equal(Serveur, relue.paramServeur.databaseName);
            Assert.Equal(1000000, relue.maxTailleFluxWebServicesMAJ);
            Assert.Equal(new[] { "langue=fr", "bdd_serveur=127.0.0.1", "bdd_port=3306", "bdd_nom=" + Poste, "bdd_utilisateur=silvertool", "bdd_mot_de_passe=silvertool" },
                         File.ReadAllLines(configConf));
        }

        [Fact]
        public void ReparationDesTables_ChaqueResultatAuLog_ReparationDeCeQuiNEstPasOK()
        {
            // The view is built on a table that is then dropped, so CHECK reports it as Corrupt
            // and the repair fails. Only tables not reported OK are repaired, which is why clients
            // gets no repair line.
            Sql(Poste, "CREATE TABLE a_supprimer (x int); CREATE VIEW vue_cassee AS SELECT * FROM a_supprimer; DROP TABLE a_supprimer");
            SyncMainPanel fenetre = Demarre();

            Appelle(fenetre, "MenuReparationTables_Click", null, EventArgs.Empty);

            Assert.Contains("Contrôle de la table clients : OK", Log());
            Assert.Contains("Contrôle de la table vue_cassee : Corrupt", Log());
            Assert.Contains("Réparation de la table vue_cassee : Operation failed", Log());
            Assert.DoesNotContain("Réparation de la table clients", Log());
        }

        [Fact]
        public void Fermeture_RefuseePendantUnScript_SinonConnexionsFermees()
        {
            SyncMainPanel fenetre = Demarre();
            fenetre.WindowState = FormWindowState.Minimized;

            // While synchroEnCoursOk is true, FermetureApplication refuses to close. Once it is
            // false, closing succeeds and both MySQL connections end up Closed.
            fenetre.synchroEnCoursOk = true;
            Assert.False(fenetre.FermetureApplication());
            fenetre.synchroEnCoursOk = false;
            Assert.True(fenetre.FermetureApplication());
            Assert.Equal(System.Data.ConnectionState.Closed, fenetre.mySqlServeur.connexion.State);
            Assert.Equal(System.Data.ConnectionState.Closed, fenetre.mySqlPoste.connexion.State);
        }

        [Fact]
        public void Annulation_LeScriptSArreteASonProchainControle()
        {
            Script("S2", "clients", 2);
            Client(Serveur, "C1", "Serveur", "01", "2026-01-01 10:00:00");
            SyncMainPanel fenetre = Demarre();
            // Le clic sur l'image d'exécution lui donne la souris; le clic suivant, sur l'arrêt, ne doit pas lui revenir.
            PictureBox imageExecution = Champ<PictureBox>(fenetre, "imgExecuteScript");
            imageExecution.Capture = true;
            bool sourisRendue = false;
            // L'utilisateur confirme l'annulation pendant le script.
            System.Windows.Forms.Timer utilisateur = new System.Windows.Forms.Timer { Interval = 1 };
            utilisateur.Tick += (sender, e) =>
            {
                if (!fenetre.synchroEnCoursOk)
                    return;
                utilisateur.Stop();
                sourisRendue = !imageExecution.Capture;
                Appelle(new FAnnulerScript(fenetre), "btnOui_Click", null, EventArgs.Empty);
            };
            utilisateur.Start();

            // ExecuteScript runs synchronously here; the cancellation happens inside it through
            // the timer.
            fenetre.ExecuteScript("S2");

            Assert.True(sourisRendue);
            Assert.Contains("!!!! ERREUR !!!! - Script interrompu par l'utilisateur", Log());
            // No client reached the poste, so the cancel took effect before the clients table was
            // copied.
            Assert.Empty(Clients(Poste));
            Assert.StartsWith("ECHEC", Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal")[0]);
        }

        [Fact]
        public void ScriptAutomatique_ExecuteQuandSaFrequenceEstEcoulee()
        {
            ScriptAutomatique();
            SyncMainPanel fenetre = Demarre();
            fenetre.dateDerniereSynchroAuto = DateTime.Now.AddSeconds(-61);

            // The first tick runs AUTO; an immediate second tick must not run it again, so the
            // count stays at 1.
            Appelle(fenetre, "TimerDeclenchementSynchro_Tick", null, EventArgs.Empty);
            Assert.Equal(1, NbExecutions());
            Appelle(fenetre, "TimerDeclenchementSynchro_Tick", null, EventArgs.Empty);
            Assert.Equal(1, NbExecutions());
        }

        [Fact]
        public void LigneDeCommandeA_ExecuteLeScriptAutomatique()
        {
            Script("PREMIER", "produits", 2);
            ScriptAutomatique();
            // PREMIER is also defined, yet the journal must list only AUTO, so "-A" runs just the
            // automatic script.
            SyncMainPanel fenetre = Demarre("-A");

            // Premier tick avant l'échéance, puis les suivants une fois la fréquence écoulée, si la minuterie tourne encore.
            Appelle(fenetre, "TimerDeclenchementSynchro_Tick", null, EventArgs.Empty);
            // On the first tick the frequency has not yet elapsed, so nothing runs.
            Assert.Equal(0, NbExecutions());
            for (int i = 0; i < 2; i++)
            {
                // Each pass moves the last run back 61 seconds. The tick is called only while the
                // timer is enabled, so two AUTO rows prove the timer kept running after a run.
                fenetre.dateDerniereSynchroAuto = DateTime.Now.AddSeconds(-61);
                if (fenetre.TimerSynchroAutomatique.Enabled)
                    Appelle(fenetre, "TimerDeclenchementSynchro_Tick", null, EventArgs.Empty);
            }

            Assert.Equal(new[] { "AUTO", "AUTO" }, Lignes(Serveur, "SELECT SYS_NOM_SCRIPT FROM sys_synchro_journal"));
        }

        [Fact]
        public void Notification_UneFoisParHeureDansLaZoneDeNotification_EtExecutionDepuisLaFenetre()
        {
            Script("MANUEL", "clients", 2);
            // The script's last poste synchronisation is set three days back, so it counts as
            // overdue for the notification check.
            Sql(Serveur, "UPDATE sys_synchro_parametres_details SET SYS_NOTIFICATION_EXECUTION = 2, SYS_DATE_SYNCHRO_POSTE = NOW() - INTERVAL 3 DAY WHERE SYS_NOM_SCRIPT = 'MANUEL'");
            SyncMainPanel fenetre = Demarre();
            fenetre.WindowState = FormWindowState.Minimized;
            // The last notification is set two hours back, more than the hour required between
            // notifications.
            fenetre.dateDerniereNotification = DateTime.Now.AddHours(-2);

            Appelle(fenetre, "TimerDeclenchementSynchro_Tick", null, EventArgs.Empty);
            // Single fails unless exactly one notification form is open.
            FNotificationSynchroManuelle notification = Application.OpenForms.OfType<FNotificationSynchroManuelle>().Single();
            Assert.True(fenetre.notificationAfficheeOk);
            // Running from the notification executes the script and clears notificationAfficheeOk.
            Appelle(notification, "btnExecuter_Click", null, EventArgs.Empty);

            Assert.Equal(new[] { "MANUEL" }, Lignes(Serveur, "SELECT SYS_NOM_SCRIPT FROM sys_synchro_journal"));
            Assert.False(fenetre.notificationAfficheeOk);
            // The script is overdue again, but a notification was just shown, so the next tick
            // must not open another one within the hour.
            Sql(Serveur, "UPDATE sys_synchro_parametres_details SET SYS_DATE_SYNCHRO_POSTE = NOW() - INTERVAL 3 DAY");
            Appelle(fenetre, "TimerDeclenchementSynchro_Tick", null, EventArgs.Empty);
            Assert.Empty(Application.OpenForms.OfType<FNotificationSynchroManuelle>());
        }

        [Fact]
        public void FichierSynchroOk_LanceLeScriptAutomatiqueEtEstSupprime()
        {
            ScriptAutomatique();
            SyncMainPanel fenetre = Demarre();
            // Les événements du dossier passent par la fenêtre, créée à l'affichage du programme.
            Assert.NotEqual(IntPtr.Zero, fenetre.Handle);

            string declencheur = Path.Combine(dirSilvertool, "synchro.ok");
            File.WriteAllText(declencheur, "");
            // Waits up to about ten seconds, with DoEvents so file-watcher events sent to the
            // window get handled.
            for (int i = 0; i < 200 && NbExecutions() == 0; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }

            Assert.Equal(1, NbExecutions());
            // The trigger file is deleted once used, so it starts no second run.
            Assert.False(File.Exists(declencheur));
        }

        [Fact]
        public void ControleDeConnexion_ReconnecteQuandLeServeurRevient()
        {
            ini["serveur.databaseName"] = "silvertool_test_absent";
            EcritIni();
            // With no database name, Sql works on the server itself, so it can drop the database
            // the ini now points to, making startup fail to connect.
            Sql("", "DROP DATABASE IF EXISTS silvertool_test_absent");
            SyncMainPanel fenetre = Demarre();
            Assert.True(Visible(Champ<PictureBox>(fenetre, "statutConnexionServeurNO")));

            Sql("", "CREATE DATABASE silvertool_test_absent");
            using (MySqlConnection cnx = Connexion("silvertool_test_absent"))
                new MySqlScript(cnx, File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(BaseTest).Assembly.Location), "silvertool-sync.sql"))).Execute();
            // The connection-check tick is called directly rather than waiting for its timer.
            Appelle(fenetre, "TimerCtrlConnexionOk_Tick", null, EventArgs.Empty);

            Assert.True(Visible(Champ<PictureBox>(fenetre, "statutConnexionServeurYES")));
            // The script list comes from the database that was just created, so a reconnect also
            // reloads the scripts.
            Assert.Equal(new[] { "CLIENTS_PRODUITS", "TOUTES_TABLES" }, Champ<ComboBox>(fenetre, "cboScriptSelectionne").Items.Cast<string>());
            Sql("", "DROP DATABASE silvertool_test_absent");
        }
    }
}
