/*
 * Base of the integration tests. Its constructor drops and recreates the server and workstation
 * MySQL databases, loads each one from silvertool-sync.sql next to the test assembly, empties the
 * workstation Silvertool folder, writes the settings file from the ini dictionary and deletes the
 * previous log. Tests edit ini and call EcritIni again before Demarre, which builds the main
 * window and runs its startup tick handler by reflection. Dispose releases each window's
 * notification icon, then the window itself. Test parallelization is turned off for the assembly,
 * since every test recreates the same databases, folder and files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using SilverToolSync;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SilverToolSync.Tests
{
    /// <summary>
    /// Chaque test part de deux bases neuves (serveur et poste) chargées du schéma, et d'un fichier de paramètres qui les vise.
    /// </summary>
    public abstract class BaseTest : IDisposable
    {
        /// <summary>
        /// Fixed database names shared by every test. Each constructor drops and recreates both, so
        /// no rows survive from an earlier test.
        /// </summary>
        protected const string Serveur = "silvertool_test_serveur";
        protected const string Poste = "silvertool_test_poste";
        /// <summary>
        /// Dossier Silvertool du poste : la racine web de la page du poste lancée par services.sh.
        /// </summary>
        protected readonly string dirSilvertool = "/tmp/silvertool-poste";
        /// <summary>
        /// Written by EcritIni as one key=value line per entry. A test that edits an entry must
        /// call EcritIni again before Demarre, otherwise the file keeps the constructor's values.
        /// </summary>
        protected readonly Dictionary<string, string> ini;
        /// <summary>
        /// Every window built by Demarre, kept so that Dispose can release each one.
        /// </summary>
        private readonly List<SyncMainPanel> fenetres = new List<SyncMainPanel>();

        protected BaseTest()
        {
            foreach (string nomBase in new[] { Serveur, Poste })
            {
                // An empty database name opens the server with no default database, which the
                // DROP/CREATE needs because the database may not exist yet.
                Sql("", "DROP DATABASE IF EXISTS " + nomBase + "; CREATE DATABASE " + nomBase);
                using (MySqlConnection cnx = Connexion(nomBase))
                    new MySqlScript(cnx, File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(BaseTest).Assembly.Location), "silvertool-sync.sql"))).Execute();
            }
            Fichiers.PurgeFichiersEtSousRepertoires(dirSilvertool);
            ini = new Dictionary<string, string>
            {
                { "codePoste", "POSTE1" }, { "dirSilvertool", dirSilvertool }, { "nomDossier", "demo" }, { "typeAccesWebservice", "0" },
                { "urlSilvertoolPoste", "http://127.0.0.1:8082" }, { "urlWebservicePoste", "http://127.0.0.1:8082/sources/webservices/sync-webservices.php" },
                { "urlSilvertoolServeur", "http://127.0.0.1:8081" }, { "urlWebserviceServeur", "http://127.0.0.1:8081/sources/webservices/sync-webservices.php" },
                { "serveur.ipServer", "127.0.0.1" }, { "serveur.port", "3306" }, { "serveur.databaseName", Serveur },
                { "serveur.user", "silvertool" }, { "serveur.password", "silvertool" },
                { "poste.ipServer", "127.0.0.1" }, { "poste.port", "3306" }, { "poste.databaseName", Poste },
                { "poste.user", "silvertool" }, { "poste.password", "silvertool" },
                { "maxTailleFluxServeurPoste", "1000000" }, { "maxTailleFluxPosteServeur", "1000000" },
                { "maxTailleFluxWebServicesExtraction", "1000000" }, { "maxTailleFluxWebServicesMAJ", "1000000" },
            };
            // The file is written only after the dictionary is complete, and the old log is
            // deleted so Log() returns lines from this test only.
            EcritIni();
            logFile.PurgeAncienFichierLog();
        }

        protected void EcritIni()
        {
            // The file is written next to the running program; dictionary order gives the line
            // order.
            File.WriteAllLines(Path.Combine(Application.StartupPath, SilverSyncStructureApplication.nomFichierIni), ini.Select(v => v.Key + "=" + v.Value));
        }

        protected static MySqlConnection Connexion(string nomBase)
        {
            // The caller owns the returned open connection. Each helper here opens its own
            // connection and closes it in a using block.
            MySqlConnection cnx = new MySqlConnection("server=127.0.0.1;port=3306;user id=silvertool;password=silvertool;SslMode=None;database=" + nomBase);
            cnx.Open();
            return cnx;
        }

        /// <summary>
        /// Exécute la requête, les valeurs données en paramètres @p0, @p1...
        /// </summary>
        protected static void Sql(string nomBase, string requete, params object[] valeurs)
        {
            using (MySqlConnection cnx = Connexion(nomBase))
            {
                MySqlCommand commande = new MySqlCommand(requete, cnx);
                // Values bind by position: Sql(b, "... @p0, @p1", "C1", 3) binds "C1" to @p0 and 3
                // to @p1.
                for (int i = 0; i < valeurs.Length; i++)
                    commande.Parameters.AddWithValue("@p" + i, valeurs[i]);
                commande.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Lignes de la requête, chaque valeur en texte.
        /// </summary>
        protected static List<string> Lignes(string nomBase, string requete)
        {
            List<string> lignes = new List<string>();
            using (MySqlConnection cnx = Connexion(nomBase))
            using (MySqlDataReader reader = new MySqlCommand(requete, cnx).ExecuteReader())
                while (reader.Read())
                    lignes.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i)))));
            return lignes;
        }

        /// <summary>
        /// Publie sur le serveur une archive faite des fichiers donnés (nom, contenu).
        /// </summary>
        protected static void PublieArchive(int typeArchive, string noSerie, params string[] fichiers)
        {
            using (MemoryStream zip = new MemoryStream())
            {
                // fichiers alternates names and contents, so its length must be even. The archive
                // is disposed before zip.ToArray() so that the complete zip is in the stream.
                using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create))
                    for (int i = 0; i < fichiers.Length; i += 2)
                        using (StreamWriter ecrit = new StreamWriter(archive.CreateEntry(fichiers[i]).Open()))
                            ecrit.Write(fichiers[i + 1]);
                using (MySqlConnection cnx = Connexion(Serveur))
                {
                    MySqlCommand commande = new MySqlCommand("INSERT INTO sys_synchro_archives (SYS_TYPE_ARCHIVE, SYS_NO_SERIE, SYS_ARCHIVE) VALUES (@type, @noSerie, @archive)", cnx);
                    commande.Parameters.AddWithValue("@type", typeArchive);
                    commande.Parameters.AddWithValue("@noSerie", noSerie);
                    commande.Parameters.AddWithValue("@archive", zip.ToArray());
                    commande.ExecuteNonQuery();
                }
            }
        }

        protected static string Log()
        {
            // Returns empty text when nothing has been logged since the constructor deleted the
            // file.
            return File.Exists(logFile.fichierLog) ? File.ReadAllText(logFile.fichierLog) : "";
        }

        /// <summary>
        /// La fenêtre principale comme au démarrage du programme : constructeur puis minuterie de démarrage.
        /// </summary>
        protected SyncMainPanel Demarre(string commande = "", string script = "")
        {
            SyncMainPanel fenetre = new SyncMainPanel(commande, script);
            fenetres.Add(fenetre);
            // The tick handler is called directly with a null sender, so the startup work is done
            // before Demarre returns and the test can assert at once.
            Appelle(fenetre, "timerDemarrage_Tick", null, EventArgs.Empty);
            return fenetre;
        }

        public void Dispose()
        {
            foreach (SyncMainPanel fenetre in fenetres)
            {
                fenetre.LibereIconeNotification();
                fenetre.Dispose();
            }
        }

        /// <summary>
        /// Un script d'une instruction pour POSTE1; colonnes (", COLONNE...") et leurs valeurs complètent l'instruction.
        /// </summary>
        protected static void Script(string nomScript, string nomTable, int typeSynchro, string colonnes = "", params object[] valeurs)
        {
            // One command with three statements: the instruction row takes the new script's id
            // from LAST_INSERT_ID(), and the script is attached to row 1 of
            // sys_synchro_parametres. Extra values are numbered from @p3, so colonnes ", SYS_X"
            // with one value gives "VALUES (LAST_INSERT_ID(), @p1, @p2, @p3)".
            Sql(Serveur, "INSERT INTO sys_synchro_scripts_names (SYS_NOM_SCRIPT) VALUES (@p0);"
                + " INSERT INTO sys_synchro_scripts_instructions (PID_SYS_SYNCHRO_SCRIPTS_NAMES, SYS_NOM_TABLE, SYS_TYPE_SYNCHRO" + colonnes + ")"
                + " VALUES (LAST_INSERT_ID(), @p1, @p2" + string.Concat(valeurs.Select((valeur, i) => ", @p" + (i + 3))) + ");"
                + " INSERT INTO sys_synchro_parametres_details (PID_SYS_SYNCHRO_PARAMETRES, SYS_NOM_SCRIPT) VALUES (1, @p0)",
                new object[] { nomScript, nomTable, typeSynchro }.Concat(valeurs).ToArray());
        }

        /// <summary>
        /// Un client modifié à la date donnée ("yyyy-MM-dd HH:mm:ss").
        /// </summary>
        protected static void Client(string nomBase, string id, string nom, string telephone, string dateModification)
        {
            // REPLACE overwrites a row with the same key. The date-time is split in two, so
            // "2026-01-01 10:00:00" is stored as 2026-01-01 and 10:00:00.
            Sql(nomBase, "REPLACE INTO clients (ID_CLIENTS, NOM, VILLE, TELEPHONE, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION)"
                + " VALUES (@p0, @p1, 'Paris', @p2, DATE(@p3), TIME(@p3))", id, nom, telephone, dateModification);
        }

        protected static List<string> Clients(string nomBase)
        {
            // Ordered by id so that assertions can compare whole lists.
            return Lignes(nomBase, "SELECT ID_CLIENTS, NOM, TELEPHONE FROM clients ORDER BY ID_CLIENTS");
        }

        protected static object Appelle(object objet, string methode, params object[] arguments)
        {
            // Finds public and private instance methods by name; a name that matches nothing gives
            // a null method and the call throws.
            return objet.GetType().GetMethod(methode, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(objet, arguments);
        }

        protected static T Champ<T>(object objet, string nom)
        {
            return (T)objet.GetType().GetField(nom, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(objet);
        }

        /// <summary>
        /// Visibilité voulue du contrôle, que la fenêtre soit affichée ou dans la zone de notification (champ de Mono).
        /// </summary>
        protected static bool Visible(Control controle)
        {
            return (bool)typeof(Control).GetField("is_visible", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controle);
        }

        protected static List<string> Journal(SyncMainPanel fenetre)
        {
            // Items of the journal ListBox, each cast to string.
            return Champ<ListBox>(fenetre, "lstJournal").Items.Cast<string>().ToList();
        }
    }
}
