/*
 * Checks updates pulled from sys_synchro_archives: sources, the system and Silvertool-sync itself.
 * Each test seeds a script and an archive through the BaseTest helpers, then runs the script in
 * one of two ways. The first runs it inside this process with Demarre().ExecuteScript. The second
 * starts it with mono from a temporary copy of the build output. The system path finishes after
 * ExecuteScript returns, so those tests poll the server journal with AttendJournal while pumping
 * window messages. The out-of-process tests poll the program's own log with Attend, then kill any
 * relaunched instance by matching a unique script name on its command line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SilverToolSync;
using Xunit;

namespace SilverToolSync.Tests
{
    /// <summary>
    /// Mises à jour des sources, du système et de Silvertool-sync publiées dans sys_synchro_archives.
    /// </summary>
    public class MiseAJourTest : BaseTest
    {
        /// <summary>
        /// La suite d'un script après le système passe par la page sync_exec.php, attendue sans bloquer la fenêtre.
        /// </summary>
        private static void AttendJournal()
        {
            // Checks up to 200 times with a 50 ms sleep between checks, so it waits about ten
            // seconds at most. It stops as soon as the journal holds any row. It returns without
            // error on timeout, so the caller's assertions report the failure.
            for (int i = 0; i < 200 && Lignes(Serveur, "SELECT * FROM sys_synchro_journal").Count == 0; i++)
            {
                // DoEvents runs queued messages and WinForms timers on this thread, so the window
                // keeps working during the wait; a plain sleep loop would block it.
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        private static string Ini(string cle)
        {
            // Reads the ini beside the test executable and returns the text after "cle=". Single
            // throws if the key is missing or appears twice, so the test fails instead of getting
            // an empty value. For example, "noSerieSources=SRC-7" with a 14-character key is cut
            // after 15 characters and gives "SRC-7".
            return File.ReadAllLines(Path.Combine(Application.StartupPath, SilverSyncStructureApplication.nomFichierIni)).Single(l => l.StartsWith(cle + "=")).Substring(cle.Length + 1);
        }

        [Fact]
        public void Sources_InstalleesDansLeDossierSilvertool_NumeroGardeEtUtilisateursReactives()
        {
            Script("S3", "clients", 3);
            // The arguments after the serial alternate between a path inside the archive and its
            // content, as the assertions below read index.php back as "v7".
            PublieArchive(1, "SRC-7", "sources/index.php", "v7", "sources/interne/page.php", "page");

            Demarre().ExecuteScript("S3");

            // Entries under "sources/" are extracted below dirSilvertool with their subfolders
            // kept, including the nested interne folder.
            Assert.Equal("v7", File.ReadAllText(Path.Combine(dirSilvertool, "sources", "index.php")));
            Assert.True(File.Exists(Path.Combine(dirSilvertool, "sources", "interne", "page.php")));
            // The flag must be gone once the sources update ends, which means the poste's users
            // are active again.
            Assert.False(File.Exists(Path.Combine(dirSilvertool, "utilisateurs-desactives.flag")));
            // The serial in the ini is what tells the next run which archive is already installed.
            Assert.Equal("SRC-7", Ini("noSerieSources"));
            Assert.Contains("Synchronisation des : SOURCES réussie", Log());
            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
        }

        [Fact]
        public void Systeme_InstalleDansLeDossier_ConfigurationDuPoste_RestructurationPuisTables()
        {
            Script("S2", "clients", 2);
            Client(Serveur, "C1", "Serveur", "01", "2026-01-01 10:00:00");
            // The archived config.conf brings its own bdd_serveur value. The assertions below
            // expect it replaced by the poste's connection settings, while langue=fr is kept.
            PublieArchive(100, "SYS-7", "config.conf", "bdd_serveur=serveur-central\nlangue=fr\n", "structure.sql", "");

            // ExecuteScript returns here before the script is done, so the flag is checked before
            // waiting for the journal row.
            Demarre().ExecuteScript("S2");
            // Les utilisateurs du poste restent désactivés jusqu'à la fin de la restructuration.
            Assert.True(File.Exists(Path.Combine(dirSilvertool, "utilisateurs-desactives.flag")));
            AttendJournal();

            Assert.False(File.Exists(Path.Combine(dirSilvertool, "utilisateurs-desactives.flag")));
            // The configuration is written under dossiers/demo/system inside dirSilvertool, not at
            // the root path named in the archive.
            string[] config = File.ReadAllLines(Path.Combine(dirSilvertool, "dossiers", "demo", "system", "config.conf"));
            Assert.Contains("langue=fr", config);
            Assert.Contains("bdd_serveur=127.0.0.1", config);
            Assert.Contains("bdd_nom=" + Poste, config);
            Assert.Equal("SYS-7", Ini("noSerieSysteme"));
            Assert.Contains("Synchronisation du : SYSTEME réussie", Log());
            // The client seeded only on the server reaches the poste, so the table step of S2 ran
            // after the restructuring.
            Assert.Equal(new[] { "C1|Serveur|01" }, Clients(Poste));
            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
        }

        [Fact]
        public void Systeme_SansConfigConf_EchecDeLaRestructuration()
        {
            Script("S2", "clients", 2);
            // This archive has no config.conf, which is the case that must make the restructuring
            // fail.
            PublieArchive(100, "SYS-8", "structure.sql", "");

            Demarre().ExecuteScript("S2");
            AttendJournal();

            Assert.Contains("!!!! ERREUR - Restructuration de la base de données !!!!", Log());
            // The serial is written only on success, so a failed install is tried again on a later
            // run.
            Assert.DoesNotContain("SYS-8", File.ReadAllText(Path.Combine(Application.StartupPath, SilverSyncStructureApplication.nomFichierIni)));
            // StartsWith is used because a failed status carries text after ECHEC.
            Assert.StartsWith("ECHEC", Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal")[0]);
        }

        /// <summary>
        /// Le programme et SyncUpgrader, copiés dans un dossier à part, comme le programme installé sur un poste.
        /// </summary>
        private static string InstallePrograme()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets its own folder
            // and parallel or leftover runs do not collide.
            string dossier = Path.Combine(Path.GetTempPath(), "silvertool-sync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            // Only .exe, .dll and .config files from the test assembly's folder are copied,
            // without subfolders. The ini is not among them, so callers copy it themselves, and
            // the SyncUpgrader tests expect "Fichier de paramètres introuvable".
            foreach (string fichier in Directory.GetFiles(Path.GetDirectoryName(typeof(BaseTest).Assembly.Location)))
                if (fichier.EndsWith(".exe") || fichier.EndsWith(".dll") || fichier.EndsWith(".config"))
                    File.Copy(fichier, Path.Combine(dossier, Path.GetFileName(fichier)));
            return dossier;
        }

        private static Process Lance(string dossier, string programme, string arguments)
        {
            // The program name and its arguments are joined with one space on mono's command line.
            // The working directory is the copy, where the tests then look for the log, the ini
            // and the install folder.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", programme + " " + arguments);
            startInfo.WorkingDirectory = dossier;
            startInfo.UseShellExecute = false;
            return Process.Start(startInfo);
        }

        private static bool Attend(Func<bool> condition)
        {
            // Checks up to 600 times, 100 ms apart, about one minute, then checks once more so the
            // result matches the final state even when the loop ran out. The condition must have
            // no side effects and must accept a file that does not exist yet.
            for (int i = 0; i < 600 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void SilvertoolSync_MisAJourParSyncUpgraderPuisRelanceAvecLeScript()
        {
            Script("S3", "clients", 3);
            // The client exists only on the poste, so its arrival on the server later shows that
            // the relaunched program really ran S3.
            Client(Poste, "C1", "Poste", "01", "2026-01-01 10:00:00");
            PublieArchive(200, "SYNC-7", "version.txt", "7");
            string dossier = InstallePrograme();
            // The launched copy needs the ini to reach the databases and to record the new serial.
            File.Copy(Path.Combine(Application.StartupPath, SilverSyncStructureApplication.nomFichierIni), Path.Combine(dossier, SilverSyncStructureApplication.nomFichierIni));

            // The process is not awaited, because the update hands control to SyncUpgrader, which
            // starts the program again. The log text is the only reliable end signal.
            Lance(dossier, "Silvertool-sync.exe", "-F S3");

            string log = Path.Combine(dossier, "Silvertool-sync.log");
            // The log must exist and hold "FIN DU PROCESSUS", so a partly written log does not end
            // the wait.
            Assert.True(Attend(() => File.Exists(log) && File.ReadAllText(log).Contains("FIN DU PROCESSUS")));
            Assert.Contains("Une mise à jour du programme Silvertool-sync a été effectuée", File.ReadAllText(log));
            Assert.Equal("7", File.ReadAllText(Path.Combine(dossier, "version.txt")));
            // SyncUpgrader empties and removes install once its files are copied into the program
            // folder.
            Assert.False(Directory.Exists(Path.Combine(dossier, "install")));
            // ReadAllLines with Contains matches the whole line, not just a substring of the ini.
            Assert.Contains("noSerieSync=SYNC-7", File.ReadAllLines(Path.Combine(dossier, SilverSyncStructureApplication.nomFichierIni)));
            Assert.Equal(new[] { "C1|Poste|01" }, Clients(Serveur));
            Directory.Delete(dossier, true);
        }

        [Fact]
        public void SilvertoolSync_ArchiveIllisible_EchecSansRelanceNiNumeroEnregistre()
        {
            // A name unique to this run lets pkill -f match only the processes started by this
            // test.
            string script = "S_" + Guid.NewGuid().ToString("N");
            Script(script, "clients", 3);
            // The archive column gets plain text instead of a zip, so extracting it must fail.
            Sql(Serveur, "INSERT INTO sys_synchro_archives (SYS_TYPE_ARCHIVE, SYS_NO_SERIE, SYS_ARCHIVE) VALUES (200, 'SYNC-8', 'pas une archive zip')");
            string dossier = InstallePrograme();
            File.Copy(Path.Combine(Application.StartupPath, SilverSyncStructureApplication.nomFichierIni), Path.Combine(dossier, SilverSyncStructureApplication.nomFichierIni));

            Lance(dossier, "Silvertool-sync.exe", "-F " + script);

            string log = Path.Combine(dossier, "Silvertool-sync.log");
            Assert.True(Attend(() => File.Exists(log) && File.ReadAllText(log).Contains("FIN DU PROCESSUS")));
            // pkill -f matches the full command line, so it stops any instance still running with
            // this script. WaitForExit lets it finish before the checks and the folder deletion.
            Process.Start("pkill", "-f " + script).WaitForExit();
            Assert.StartsWith("ECHEC", Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal")[0]);
            // The failed update must not record its serial, so the upgrade is tried again next
            // time.
            Assert.DoesNotContain("SYNC-8", File.ReadAllText(Path.Combine(dossier, SilverSyncStructureApplication.nomFichierIni)));
            Directory.Delete(dossier, true);
        }

        [Fact]
        public void SyncUpgrader_CopieInstallSupprimeLeDossierEtRelanceSilvertoolSync()
        {
            string dossier = InstallePrograme();
            Directory.CreateDirectory(Path.Combine(dossier, "install"));
            // A file in install stands for a pending update that SyncUpgrader must move into the
            // program folder.
            File.WriteAllText(Path.Combine(dossier, "install", "nouveau.txt"), "nouveau");
            string script = "SCRIPT_" + Guid.NewGuid().ToString("N");

            // The quotes make "-F name" one argument to SyncUpgrader, and the relaunched
            // Silvertool-sync then carries the name where pkill can find it. WaitForExit(30000)
            // returns false after 30 s, so SyncUpgrader itself must exit in that time.
            Assert.True(Lance(dossier, "SyncUpgrader.exe", "\"-F " + script + "\"").WaitForExit(30000));

            // The new file now sits directly in the program folder with its content intact.
            Assert.Equal("nouveau", File.ReadAllText(Path.Combine(dossier, "nouveau.txt")));
            Assert.False(Directory.Exists(Path.Combine(dossier, "install")));
            // Silvertool-sync, relancé sans fichier de paramètres dans ce dossier, le dit dans son log.
            string log = Path.Combine(dossier, "Silvertool-sync.log");
            Assert.True(Attend(() => File.Exists(log) && File.ReadAllText(log).Contains("Fichier de paramètres introuvable")));
            Process.Start("pkill", "-f " + script).WaitForExit();
            Directory.Delete(dossier, true);
        }

        [Fact]
        public void SyncUpgrader_FichierQuiNePeutEtreCopie_GardeDansInstall()
        {
            string dossier = InstallePrograme();
            Directory.CreateDirectory(Path.Combine(dossier, "install"));
            File.WriteAllText(Path.Combine(dossier, "install", "bloque.txt"), "nouveau");
            // Le fichier à remplacer ne peut être écrit, comme un fichier verrouillé : un lien vers un dossier absent.
            Process.Start("ln", "-s /silvertool-inexistant/bloque.txt " + Path.Combine(dossier, "bloque.txt")).WaitForExit();
            string script = "SCRIPT_" + Guid.NewGuid().ToString("N");

            Assert.True(Lance(dossier, "SyncUpgrader.exe", "\"-F " + script + "\"").WaitForExit(30000));

            // A file that cannot be copied stays in install, so it is still there for a later
            // upgrade.
            Assert.Equal("nouveau", File.ReadAllText(Path.Combine(dossier, "install", "bloque.txt")));
            string log = Path.Combine(dossier, "Silvertool-sync.log");
            // SyncUpgrader still relaunches Silvertool-sync after the failed copy.
            Assert.True(Attend(() => File.Exists(log) && File.ReadAllText(log).Contains("Fichier de paramètres introuvable")));
            Process.Start("pkill", "-f " + script).WaitForExit();
            Directory.Delete(dossier, true);
        }
    }
}
