/*
 * Each test seeds the server and poste databases through BaseTest, starts the main window with
 * Demarre and runs one script synchronously with ExecuteScript. It then compares rows on both
 * sides, the server journal status and the log. Some scripts get extra parameter columns: a list
 * that begins with a comma, followed by their values. Tests that change a global server setting or
 * the thread culture restore it in a finally block, so a failed run cannot affect later tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SilverToolSync.Tests
{
    /// <summary>
    /// Scripts exécutés en accès direct aux bases, depuis la fenêtre principale démarrée.
    /// </summary>
    public class SynchronisationTest : BaseTest
    {
        [Fact]
        public void Type1_LePlusRecentGagneDansLesDeuxSens_ChampPrioritaireDuPosteGarde_DateEtJournalAuServeur()
        {
            // C1 is newer on the server, C2 is newer on the poste, and C3 is newer on the server
            // but differs in its phone number.
            Client(Serveur, "C1", "Serveur-recent", "01", "2026-01-02 10:00:00");
            Client(Poste, "C1", "Poste-ancien", "01", "2026-01-01 10:00:00");
            Client(Serveur, "C2", "Serveur-ancien", "02", "2026-01-01 10:00:00");
            Client(Poste, "C2", "Poste-recent", "02", "2026-01-02 10:00:00");
            Client(Poste, "C3", "Nom-ancien", "03-poste", "2026-01-01 10:00:00");
            Client(Serveur, "C3", "Nom-serveur", "03-serveur", "2026-01-02 10:00:00");

            SyncMainPanel fenetre = Demarre();
            fenetre.ExecuteScript("CLIENTS_PRODUITS");

            // For C3 the server's name wins, but the poste's phone value is kept, as the test
            // name's priority field requires.
            string[] attendus = { "C1|Serveur-recent|01", "C2|Poste-recent|02", "C3|Nom-serveur|03-poste" };
            Assert.Equal(attendus, Clients(Poste));
            Assert.Equal(attendus, Clients(Serveur));
            // The date is formatted as day/month/year with time, so it can be compared with the
            // window's text box as the window shows it.
            string dateSynchro = Lignes(Serveur, "SELECT DATE_FORMAT(SYS_DATE_SYNCHRO_POSTE, '%d/%m/%Y %H:%i:%s') FROM sys_synchro_parametres_details WHERE SYS_NOM_SCRIPT = 'CLIENTS_PRODUITS'")[0];
            Assert.Equal(dateSynchro, Champ<TextBox>(fenetre, "edtDerniereSynchro").Text);
            // One journal row, tagged with this poste's code and a SUCCES status.
            Assert.Equal(new[] { "POSTE1|CLIENTS_PRODUITS|SUCCES" }, Lignes(Serveur, "SELECT SYS_CODE_POSTE, SYS_NOM_SCRIPT, SYS_STATUT FROM sys_synchro_journal"));
            Assert.Contains("Table synchronisée : clients", Lignes(Serveur, "SELECT SYS_JOURNAL FROM sys_synchro_journal")[0]);
        }

        [Fact]
        public void CentainesDeModifications_SansAccumulerLesInstructionsPreparees()
        {
            // The current limit is read first so the finally block can restore it.
            int maxInstructions = int.Parse(Lignes("", "SELECT @@GLOBAL.max_prepared_stmt_count")[0]);
            foreach (string nomBase in new[] { Serveur, Poste })
                Sql(nomBase, "INSERT INTO produits (ID_PRODUITS, STOCK, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION) SELECT seq, 1, '2026-01-01', '10:00:00' FROM seq_1_to_300");
            // Every server row becomes newer, so all 300 must be copied to the poste.
            Sql(Serveur, "UPDATE produits SET STOCK = 2, SYS_DATE_MODIFICATION = '2026-01-02'");
            // A limit of 100 is below the 300 updates, so the run fails if prepared statements
            // build up instead of being released.
            Sql("", "SET GLOBAL max_prepared_stmt_count = 100");
            try
            {
                Demarre().ExecuteScript("CLIENTS_PRODUITS");
            }
            finally
            {
                // The limit is restored even when the run throws; it is passed as a parameter.
                Sql("", "SET GLOBAL max_prepared_stmt_count = @p0", maxInstructions);
            }

            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
            // A count of 300 with a minimum STOCK of 2 means every row received the new value.
            Assert.Equal(new[] { "300|2" }, Lignes(Poste, "SELECT COUNT(*), MIN(STOCK) FROM produits"));
        }

        [Fact]
        public void CultureFrancaise_DatesDesDeuxCotesLuesSansInverserJourEtMois()
        {
            // A day value of 13 cannot be read as a month, so swapping day and month would misread
            // these values.
            Client(Serveur, "C1", "Serveur-recent", "01", "2026-01-13 10:00:00");
            Client(Poste, "C1", "Poste-ancien", "01", "2026-01-12 10:00:00");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Only this thread's culture changes, and only around the run.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                Demarre().ExecuteScript("CLIENTS_PRODUITS");
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
            Assert.Equal(new[] { "C1|Serveur-recent|01" }, Clients(Poste));
        }

        [Fact]
        public void Type2_ValeursNullDUnTexteEtDUnEntier_CopieesTellesQuelles()
        {
            foreach (string nomBase in new[] { Serveur, Poste })
                Sql(nomBase, "ALTER TABLE produits MODIFY LIBELLE varchar(100) NULL, MODIFY STOCK int NULL");
            Sql(Serveur, "INSERT INTO produits (ID_PRODUITS, LIBELLE, STOCK, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION) VALUES ('P1', NULL, NULL, '2026-01-01', '10:00:00')");

            Demarre().ExecuteScript("CLIENTS_PRODUITS");

            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
            // IS NULL gives 1, so both fields arrive as NULL rather than as an empty string or
            // zero.
            Assert.Equal(new[] { "P1|1|1" }, Lignes(Poste, "SELECT ID_PRODUITS, LIBELLE IS NULL, STOCK IS NULL FROM produits"));
        }

        [Fact]
        public void ColonnesText_Bigint_Tinyint_CopieesDansLesDeuxSens()
        {
            // The same text, bigint and tinyint(1) columns are added on both sides.
            foreach (string nomBase in new[] { Serveur, Poste })
                Sql(nomBase, "ALTER TABLE clients ADD NOTES text NULL, ADD VISITES bigint NOT NULL DEFAULT 0, ADD ACTIF tinyint(1) NOT NULL DEFAULT 1");
            Client(Serveur, "C1", "Serveur", "01", "2026-01-02 10:00:00");
            // 12345678901 is above the int maximum of 2147483647, so a narrowing conversion would
            // show up.
            Sql(Serveur, "UPDATE clients SET NOTES = 'Note du serveur', VISITES = 12345678901, ACTIF = 0");
            Client(Poste, "C2", "Poste", "02", "2026-01-02 10:00:00");

            Demarre().ExecuteScript("CLIENTS_PRODUITS");

            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
            // C2 keeps the default values 0 and 1. ACTIF + 0 turns tinyint(1) into a plain number
            // in the output.
            string[] attendus = { "C1|Note du serveur|12345678901|0", "C2||0|1" };
            Assert.Equal(attendus, Lignes(Poste, "SELECT ID_CLIENTS, NOTES, VISITES, ACTIF + 0 FROM clients ORDER BY ID_CLIENTS"));
            Assert.Equal(attendus, Lignes(Serveur, "SELECT ID_CLIENTS, NOTES, VISITES, ACTIF + 0 FROM clients ORDER BY ID_CLIENTS"));
        }

        [Fact]
        public void Longblob_PlusGrandQueLeFluxMaximum_EnvoyeParBlocsOctetPourOctet()
        {
            // The table carries the same modification and sync columns as the seeded tables.
            foreach (string nomBase in new[] { Serveur, Poste })
                Sql(nomBase, "CREATE TABLE documents (ID_DOCUMENTS varchar(20) NOT NULL PRIMARY KEY, CONTENU longblob NULL, SYS_DATE_MODIFICATION date NULL,"
                    + " SYS_HEURE_MODIFICATION time NULL, SYS_SYNCHRO_DATE_ENREG datetime NULL, SYS_SYNCHRO_CODE_POSTE varchar(50) NOT NULL DEFAULT '')");
            // 250 bytes with the values 0 to 249, including zero, so any loss or change of a byte
            // shows up.
            byte[] image = Enumerable.Range(0, 250).Select(i => (byte)i).ToArray();
            Sql(Serveur, "INSERT INTO documents (ID_DOCUMENTS, CONTENU, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION) VALUES ('D1', @p0, '2026-01-02', '10:00:00'), ('D2', @p0, '2026-01-02', '10:00:00')", image);
            // D2 already exists on the poste with an older date, so D2 is updated while D1 is
            // inserted.
            Sql(Poste, "INSERT INTO documents (ID_DOCUMENTS, CONTENU, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION) VALUES ('D2', 'ancien', '2026-01-01', '10:00:00')");
            Script("DOCUMENTS", "documents", 2);
            // A limit of 100 against 250 bytes forces the blob into several pieces, for example
            // 100 + 100 + 50.
            ini["maxTailleFluxServeurPoste"] = "100";
            EcritIni();

            Demarre().ExecuteScript("DOCUMENTS");

            // BitConverter.ToString and MySQL HEX both give uppercase hex; removing the hyphens
            // makes the strings comparable.
            string hexa = BitConverter.ToString(image).Replace("-", "");
            Assert.Equal(new[] { "D1|" + hexa, "D2|" + hexa }, Lignes(Poste, "SELECT ID_DOCUMENTS, HEX(CONTENU) FROM documents ORDER BY ID_DOCUMENTS"));
        }

        [Fact]
        public void RequeteDExtractionAvecLimit_LaPaginationSAjouteSansErreur()
        {
            // The WHERE text itself ends with ORDER BY and LIMIT 2, so the paging the program adds
            // must still produce valid SQL. Only P1 and P2 can come back.
            Script("LIMITE", "produits", 2, ", SYS_REQUETE_EXTRACTION_WHERE", "ID_PRODUITS <> 'P9' ORDER BY ID_PRODUITS LIMIT 2");
            Sql(Serveur, "INSERT INTO produits (ID_PRODUITS, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION) VALUES ('P1', '2026-01-01', '10:00:00'), ('P2', '2026-01-01', '10:00:00'), ('P3', '2026-01-01', '10:00:00')");

            Demarre().ExecuteScript("LIMITE");

            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
            Assert.Equal(new[] { "P1", "P2" }, Lignes(Poste, "SELECT ID_PRODUITS FROM produits ORDER BY ID_PRODUITS"));
        }

        [Fact]
        public void SysMultiUsers_RegroupementRefuseParLeServeur_EchecAuJournal()
        {
            foreach (string nomBase in new[] { Serveur, Poste })
                Sql(nomBase, "CREATE TABLE sys_multi_users (ID_SYS_MULTI_USERS varchar(20) NOT NULL PRIMARY KEY, SYS_PID_TABLE_PRINCIPALE varchar(20) NOT NULL DEFAULT '',"
                    + " UTILISATEUR_PRINCIPAL varchar(1) NOT NULL DEFAULT '', SYS_DATE_MODIFICATION date NULL, SYS_HEURE_MODIFICATION time NULL,"
                    + " SYS_SYNCHRO_DATE_ENREG datetime NULL, SYS_SYNCHRO_CODE_POSTE varchar(50) NOT NULL DEFAULT '')");
            // Two rows share a SYS_PID_TABLE_PRINCIPALE value and both have UTILISATEUR_PRINCIPAL
            // set.
            Sql(Poste, "INSERT INTO sys_multi_users (ID_SYS_MULTI_USERS, SYS_PID_TABLE_PRINCIPALE, UTILISATEUR_PRINCIPAL) VALUES ('U1', 'C1', 'X'), ('U2', 'C1', 'X')");
            Script("UTILISATEURS", "sys_multi_users", 3);
            string modeSql = Lignes("", "SELECT @@GLOBAL.sql_mode")[0];
            // With ONLY_FULL_GROUP_BY added, MySQL rejects a grouped query that selects a
            // non-aggregated column, with error 1055. The global mode applies to connections
            // opened after this, which includes those opened by Demarre.
            Sql("", "SET GLOBAL sql_mode = CONCAT(@p0, ',ONLY_FULL_GROUP_BY')", modeSql);
            try
            {
                Demarre().ExecuteScript("UTILISATEURS");
            }
            finally
            {
                Sql("", "SET GLOBAL sql_mode = @p0", modeSql);
            }

            Assert.StartsWith("ECHEC", Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal")[0]);
            Assert.Contains("ERREUR NUMERO 1055", Log());
        }

        [Fact]
        public void Type2_DuServeurVersLePoste_SeulementCeQuiAChangeDepuisLaDerniereSynchro()
        {
            Script("S2", "clients", 2);
            // The last synchronisation is two hours back. C1 changed four hours ago, before it,
            // and C2 ten minutes ago, after it. Only C2 should come down.
            Sql(Serveur, "UPDATE sys_synchro_parametres_details SET SYS_DATE_SYNCHRO_POSTE = NOW() - INTERVAL 2 HOUR WHERE SYS_NOM_SCRIPT = 'S2'");
            Client(Serveur, "C1", "Avant-derniere-synchro", "01", DateTime.Now.AddHours(-4).ToString("yyyy-MM-dd HH:mm:ss"));
            Client(Serveur, "C2", "Depuis-derniere-synchro", "02", DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss"));
            Client(Poste, "C3", "Poste", "03", DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss"));

            Demarre().ExecuteScript("S2");

            Assert.Equal(new[] { "C2|Depuis-derniere-synchro|02", "C3|Poste|03" }, Clients(Poste));
            // The server still holds only C1 and C2, so this direction does not send C3 up.
            Assert.Equal(2, Clients(Serveur).Count);
        }

        [Fact]
        public void Type3_DuPosteVersLeServeur_EnregistrementMarqueDuPoste()
        {
            Script("S3", "clients", 3);
            Client(Poste, "C1", "Poste", "01", "2026-01-01 10:00:00");
            Client(Serveur, "C2", "Serveur", "02", "2026-01-01 10:00:00");

            Demarre().ExecuteScript("S3");

            // The row sent up from the poste carries this poste's code in SYS_SYNCHRO_CODE_POSTE.
            // The server-only C2 stays unmarked and does not come down.
            Assert.Equal(new[] { "C1|Poste|01|POSTE1", "C2|Serveur|02|" }, Lignes(Serveur, "SELECT ID_CLIENTS, NOM, TELEPHONE, SYS_SYNCHRO_CODE_POSTE FROM clients ORDER BY ID_CLIENTS"));
            Assert.Equal(new[] { "C1|Poste|01" }, Clients(Poste));
        }

        [Fact]
        public void Type4_AnnuleEtRemplaceLaTableDuPoste()
        {
            Script("S4", "clients", 4);
            Client(Serveur, "C1", "Serveur", "01", "2026-01-01 10:00:00");
            Client(Poste, "C1", "Poste-plus-recent", "01", "2026-06-01 10:00:00");
            Client(Poste, "C9", "Seulement-sur-le-poste", "09", "2026-06-01 10:00:00");

            Demarre().ExecuteScript("S4");

            // The poste's newer C1 and its C9, which exists nowhere else, are both replaced by the
            // server's table.
            Assert.Equal(new[] { "C1|Serveur|01" }, Clients(Poste));
        }

        [Fact]
        public void Type6_RequeteSqlExecuteeSurLePoste()
        {
            // This column holds the statement to run; the assertions show it runs only on the
            // poste.
            Script("S6", "produits", 6, ", SYS_REQUETE_EXTRACTION_FROM", "UPDATE produits SET STOCK = 0");
            Sql(Poste, "INSERT INTO produits (ID_PRODUITS, STOCK) VALUES ('P1', 10)");
            Sql(Serveur, "INSERT INTO produits (ID_PRODUITS, STOCK) VALUES ('P1', 10)");

            Demarre().ExecuteScript("S6");

            Assert.Equal(new[] { "0" }, Lignes(Poste, "SELECT STOCK FROM produits"));
            Assert.Equal(new[] { "10" }, Lignes(Serveur, "SELECT STOCK FROM produits"));
        }

        [Fact]
        public void ToutesLesTables_NomPartielEtTablesExclues()
        {
            // ETOILE takes tables whose names contain "pro" and excludes clients. ETOILE_EXCLUE
            // takes every table except produits.
            Script("ETOILE", "*", 2, ", SYS_NOM_TABLE_PARTIEL, SYS_LISTE_TABLES_EXCLUES", "pro", "clients");
            Script("ETOILE_EXCLUE", "*", 2, ", SYS_LISTE_TABLES_EXCLUES", "produits");
            Client(Serveur, "C1", "Serveur", "01", "2026-01-01 10:00:00");
            Sql(Serveur, "INSERT INTO produits (ID_PRODUITS, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION) VALUES ('P1', '2026-01-01', '10:00:00')");

            SyncMainPanel fenetre = Demarre();
            fenetre.ExecuteScript("ETOILE");
            Assert.Empty(Clients(Poste));
            Assert.Equal(new[] { "P1" }, Lignes(Poste, "SELECT ID_PRODUITS FROM produits"));

            // The poste's products are cleared so the second run's exclusion of produits can be
            // seen.
            Sql(Poste, "DELETE FROM produits");
            fenetre.ExecuteScript("ETOILE_EXCLUE");
            Assert.Equal(new[] { "C1|Serveur|01" }, Clients(Poste));
            Assert.Empty(Lignes(Poste, "SELECT ID_PRODUITS FROM produits"));
            Assert.Contains("Table exclue de la sélection : produits", Journal(fenetre));
            // sys_synchro_journal is skipped as a system table even though "*" selects every
            // table.
            Assert.Contains("Table système non synchronisable : sys_synchro_journal", Journal(fenetre));
        }

        [Fact]
        public void Suppressions_ReporteesDePartEtDAutre()
        {
            Script("S3", "clients", 3);
            // A second poste is registered so deletions made on POSTE1 can be forwarded to it.
            Sql(Serveur, "INSERT INTO sys_synchro_parametres (SYS_CODE_POSTE) VALUES ('POSTE2')");
            Client(Serveur, "C1", "Supprime-sur-le-poste", "01", "2026-01-01 10:00:00");
            Client(Poste, "C2", "Supprime-sur-le-serveur", "02", "2026-01-01 10:00:00");
            Client(Poste, "C3", "Garde", "03", "2026-01-01 10:00:00");
            // C1 was deleted on the poste, so it must be removed from the server and queued for
            // POSTE2.
            Sql(Poste, "INSERT INTO sys_synchro_deleted (SYS_NOM_TABLE, SYS_VALEUR_ID) VALUES ('clients', 'C1')");
            // The server's deletion of C2 for POSTE1 is applied to the poste and used up. C8,
            // queued for POSTE2, must stay.
            Sql(Serveur, "INSERT INTO sys_synchro_deleted (SYS_CODE_POSTE, SYS_NOM_TABLE, SYS_VALEUR_ID) VALUES ('POSTE1', 'clients', 'C2'), ('POSTE2', 'clients', 'C8')");

            Demarre().ExecuteScript("S3");

            Assert.Equal(new[] { "C3|Garde|03" }, Clients(Poste));
            Assert.Equal(new[] { "C3|Garde|03" }, Clients(Serveur));
            Assert.Empty(Lignes(Poste, "SELECT * FROM sys_synchro_deleted"));
            // The poste's list is emptied, and the server ends up with POSTE2 entries for both the
            // forwarded C1 and the untouched C8.
            Assert.Equal(new[] { "POSTE2|C1", "POSTE2|C8" }, Lignes(Serveur, "SELECT SYS_CODE_POSTE, SYS_VALEUR_ID FROM sys_synchro_deleted ORDER BY SYS_VALEUR_ID"));
        }

        [Fact]
        public void TableAbsenteDuPoste_EchecAuJournalAvecLErreurMySql_DateInchangee()
        {
            Script("ABSENTE", "clients", 1);
            Sql(Poste, "DROP TABLE clients");

            Demarre().ExecuteScript("ABSENTE");

            // The failure is recorded as ECHEC, and the MySQL error text is written to the log.
            Assert.StartsWith("ECHEC", Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal")[0]);
            Assert.Contains("Table 'silvertool_test_poste.clients' doesn't exist", Log());
            // The date still reads empty, so a failed run records no synchronisation date.
            Assert.Equal(new[] { "" }, Lignes(Serveur, "SELECT SYS_DATE_SYNCHRO_POSTE FROM sys_synchro_parametres_details WHERE SYS_NOM_SCRIPT = 'ABSENTE'"));
        }

        [Fact]
        public void Journal_GardeLesDerniersSuccesEtEchecsDuScript()
        {
            Script("JOURNAL", "clients", 3);
            // The script keeps two successes and one failure per poste. The seed gives POSTE1 two
            // successes and one failure, plus a row for POSTE2.
            Sql(Serveur, "UPDATE sys_synchro_parametres_details SET SYS_HISTO_NB_SUCCES = 2, SYS_HISTO_NB_ECHECS = 1 WHERE SYS_NOM_SCRIPT = 'JOURNAL'");
            Sql(Serveur, "INSERT INTO sys_synchro_journal (SYS_CODE_POSTE, SYS_NOM_SCRIPT, SYS_DATE_DEBUT, SYS_DATE_FIN, SYS_STATUT, SYS_JOURNAL) VALUES"
                + " ('POSTE1', 'JOURNAL', NOW(), NOW(), 'SUCCES', 'S1'), ('POSTE1', 'JOURNAL', NOW(), NOW(), 'SUCCES', 'S2'),"
                + " ('POSTE1', 'JOURNAL', NOW(), NOW(), 'ECHEC - x', 'E1'), ('POSTE2', 'JOURNAL', NOW(), NOW(), 'SUCCES', 'AUTRE POSTE')");

            Demarre().ExecuteScript("JOURNAL");

            // The oldest success S1 is removed once the new success is added, while the POSTE2 row
            // is left alone. LEFT with 11 characters fits "AUTRE POSTE" exactly.
            Assert.Equal(new[] { "S2|SUCCES", "E1|ECHEC - x", "AUTRE POSTE|SUCCES" }, Lignes(Serveur, "SELECT LEFT(SYS_JOURNAL, 11), SYS_STATUT FROM sys_synchro_journal WHERE ID_SYS_SYNCHRO_JOURNAL < 5"));
            // POSTE1 keeps three rows: S2, E1 and the new success.
            Assert.Equal(3, Lignes(Serveur, "SELECT * FROM sys_synchro_journal WHERE SYS_CODE_POSTE = 'POSTE1'").Count);
        }
    }
}
