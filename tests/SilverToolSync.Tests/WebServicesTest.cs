/*
 * Integration tests drive the synchronisation window in webservice mode against the server and
 * workstation databases. Each test gets a fresh constructor run that rewrites the shared ini
 * settings. Each test then seeds data, starts the window and checks the connection icon, the
 * script list, the synchronised rows and the journal.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SilverToolSync.Tests
{
    /// <summary>
    /// Accès par webservices, avec la page de stubs/silvertool-web lancée par services.sh sur les ports 8081 (serveur) et 8082 (poste).
    /// </summary>
    public class WebServicesTest : BaseTest
    {
        public WebServicesTest()
        {
            ini["typeAccesWebservice"] = "1";
            ini["maxTailleFluxWebServicesExtraction"] = "100";
            ini["maxTailleFluxWebServicesMAJ"] = "100";
            // All three settings are set before EcritIni so the written file carries them
            // together.
            EcritIni();
        }

        [Fact]
        public void Webservices_ConnecteListeEtSynchroniseLesTypes1a4_AvecDateEtJournal()
        {
            // Script 9 'WS' is attached to parameter set 1 with one instruction per type 1 to 4.
            // The produits extraction filter keeps only IDs starting with P, so P9 is never sent
            // by the workstation. Single quotes are doubled inside the SQL literal.
            Sql(Serveur, "INSERT INTO sys_synchro_scripts_names (ID_SYS_SYNCHRO_SCRIPTS_NAMES, SYS_NOM_SCRIPT) VALUES (9, 'WS');"
                + " INSERT INTO sys_synchro_parametres_details (PID_SYS_SYNCHRO_PARAMETRES, SYS_NOM_SCRIPT) VALUES (1, 'WS');"
                + " INSERT INTO sys_synchro_scripts_instructions (PID_SYS_SYNCHRO_SCRIPTS_NAMES, SYS_NOM_TABLE, SYS_TYPE_SYNCHRO, SYS_CHAMPS_PRIORITAIRES_POSTE, SYS_REQUETE_EXTRACTION_WHERE) VALUES"
                + " (9, 'clients', 1, 'clients.TELEPHONE', ''), (9, 'produits', 2, '', 'ID_PRODUITS LIKE ''P%'' LIMIT 10'), (9, 'clients', 3, '', ''), (9, 'produits', 4, '', '')");
            // Names containing &, %, = and an apostrophe must arrive unchanged on both sides.
            Client(Serveur, "C1", "Dupont & Fils 100%", "01", "2026-01-02 10:00:00");
            Client(Poste, "C2", "L'Atelier", "02", "2026-01-02 10:00:00");
            Client(Poste, "C4", "Martin&Cie=SARL", "04", "2026-01-02 10:00:00");
            // C3 exists on both sides with an older workstation date. The expected result keeps
            // the server name but the workstation TELEPHONE, which is listed as a
            // workstation-priority field.
            Client(Poste, "C3", "Nom-ancien", "03-poste", "2026-01-01 10:00:00");
            Client(Serveur, "C3", "Nom-serveur", "03-serveur", "2026-01-02 10:00:00");
            Sql(Serveur, "INSERT INTO produits (ID_PRODUITS, LIBELLE, SYS_DATE_MODIFICATION, SYS_HEURE_MODIFICATION) VALUES ('P1', 'Stylo 50% #1 | bleu', '2026-01-01', '10:00:00')");
            Sql(Poste, "INSERT INTO produits (ID_PRODUITS, LIBELLE) VALUES ('P9', 'Seulement sur le poste')");

            SyncMainPanel fenetre = Demarre();
            Assert.True(Visible(Champ<PictureBox>(fenetre, "statutConnexionServeurYES")));
            Assert.Contains("WS", Champ<ComboBox>(fenetre, "cboScriptSelectionne").Items.Cast<string>());
            fenetre.ExecuteScript("WS");

            string[] attendus = { "C1|Dupont & Fils 100%|01", "C2|L'Atelier|02", "C3|Nom-serveur|03-poste", "C4|Martin&Cie=SARL|04" };
            Assert.Equal(attendus, Clients(Poste));
            Assert.Equal(attendus, Clients(Serveur));
            // P9, which exists only on the workstation, must be gone after the run.
            Assert.Equal(new[] { "P1|Stylo 50% #1 | bleu" }, Lignes(Poste, "SELECT ID_PRODUITS, LIBELLE FROM produits"));
            // Exactly one journal row is expected.
            Assert.Equal(new[] { "SUCCES" }, Lignes(Serveur, "SELECT SYS_STATUT FROM sys_synchro_journal"));
            Assert.NotEqual(new[] { "" }, Lignes(Serveur, "SELECT SYS_DATE_SYNCHRO_POSTE FROM sys_synchro_parametres_details WHERE SYS_NOM_SCRIPT = 'WS'"));
        }

        [Fact]
        public void Webservices_PageDuServeurInjoignable_ServeurNonConnecte()
        {
            // Port 8099 is neither stub port, so the server page cannot be reached.
            ini["urlWebserviceServeur"] = "http://127.0.0.1:8099/sources/webservices/sync-webservices.php";
            EcritIni();

            SyncMainPanel fenetre = Demarre();

            Assert.True(Visible(Champ<PictureBox>(fenetre, "statutConnexionServeurNO")));
            // Without a server connection, no scripts are offered.
            Assert.Empty(Champ<ComboBox>(fenetre, "cboScriptSelectionne").Items);
            Assert.Contains("!!!! ERREUR !!!! - Echec de la connexion Webservices pour le SERVEUR", Journal(fenetre));
        }
    }
}
