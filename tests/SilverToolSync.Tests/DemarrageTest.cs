/*
 * Tests startup. With valid settings, both databases show as connected, the combo lists only
 * POSTE1's scripts, and the fields show the first script's description and last sync date. With a
 * wrong server password, the server shows as not connected, no script is listed, and the MySQL
 * error goes to the journal.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SilverToolSync.Tests
{
    public class DemarrageTest : BaseTest
    {
        [Fact]
        public void Demarrage_ConnecteLesDeuxBasesEtListeLesScriptsDuPoste()
        {
            // Sets a known last sync date so that its display format can be checked.
            Sql(Serveur, "UPDATE sys_synchro_parametres_details SET SYS_DATE_SYNCHRO_POSTE = '2026-03-04 05:06:07' WHERE SYS_NOM_SCRIPT = 'CLIENTS_PRODUITS'");
            // A second workstation with its own script, which must not appear in POSTE1's list.
            Sql(Serveur, "INSERT INTO sys_synchro_parametres (SYS_CODE_POSTE) VALUES ('AUTRE'); INSERT INTO sys_synchro_parametres_details (PID_SYS_SYNCHRO_PARAMETRES, SYS_NOM_SCRIPT) SELECT LAST_INSERT_ID(), 'AUTRE_SCRIPT'");
            Sql(Serveur, "INSERT INTO sys_synchro_scripts_names (SYS_NOM_SCRIPT) VALUES ('AUTRE_SCRIPT')");

            SyncMainPanel fenetre = Demarre();
            Assert.True(Visible(Champ<PictureBox>(fenetre, "statutConnexionPosteYES")));
            Assert.True(Visible(Champ<PictureBox>(fenetre, "statutConnexionServeurYES")));
            Assert.Equal(new[] { "CLIENTS_PRODUITS", "TOUTES_TABLES" }, Champ<ComboBox>(fenetre, "cboScriptSelectionne").Items.Cast<string>());
            Assert.StartsWith("Clients dans les deux sens", Champ<RichTextBox>(fenetre, "memDescriptifScript").Text);
            // The stored '2026-03-04 05:06:07' is expected as day/month/year.
            Assert.Equal("04/03/2026 05:06:07", Champ<TextBox>(fenetre, "edtDerniereSynchro").Text);
        }

        [Fact]
        public void Demarrage_MauvaisMotDePasseServeur_ServeurNonConnecteEtErreurMySqlAuJournal()
        {
            ini["serveur.password"] = "faux";
            EcritIni();

            SyncMainPanel fenetre = Demarre();
            Assert.True(Visible(Champ<PictureBox>(fenetre, "statutConnexionPosteYES")));
            Assert.True(Visible(Champ<PictureBox>(fenetre, "statutConnexionServeurNO")));
            Assert.False(Visible(Champ<PictureBox>(fenetre, "statutConnexionServeurYES")));
            // With no server connection, no script is listed.
            Assert.Empty(Champ<ComboBox>(fenetre, "cboScriptSelectionne").Items);
            Assert.Contains(Journal(fenetre), l => l.Contains("Echec de la connexion à la base de données du SERVEUR") && l.Contains("Access denied"));
        }
    }
}
