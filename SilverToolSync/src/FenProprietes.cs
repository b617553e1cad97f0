/*
 * Lets the user view and edit the synchronisation settings held in a
 * SilverSyncStructureApplication. The constructor copies each setting into the form's controls.
 * Only the OK handler writes the controls back into that object. It then normalises the URLs,
 * derives both web-service URLs and bounds the exchange sizes. Finally it saves the settings to
 * the ini file and calls MajConfigConfLocal. Closing with Annuler skips the handler, so no edit
 * reaches the object.
 */
using System;
using System.Windows.Forms;

namespace SilverToolSync
{
    public partial class FenProprietes : Form
    {
        /// <summary>
        /// Settings object received by the constructor; it is read when the form opens and written
        /// only by btnOk_Click.
        /// </summary>
        SilverSyncStructureApplication structureApplication;
        public FenProprietes(SilverSyncStructureApplication argStructureApplication)
        {
            structureApplication = argStructureApplication;

            // Must run before any control is touched, since it is what creates the text boxes and
            // radio buttons filled below.
            InitializeComponent();

            // The two radio buttons share groupBox1, so checking one unchecks the other and
            // exactly one mode is shown.
            if (structureApplication.typeAccesWebservice) radAccesWebservice.Checked = true;
            else radAccesDirectBDD.Checked = true;

            edtCodePoste.Text = structureApplication.codePoste;
            edtDirSilvertool.Text = structureApplication.dirSilvertool;
            edtUrlSilvertoolPoste.Text = structureApplication.urlSilvertoolPoste;
            edtUrlSilvertoolServeur.Text = structureApplication.urlSilvertoolServeur;
            edtAdresseIpServeur.Text = structureApplication.paramServeur.ipServer;
            edtPortServeur.Text = structureApplication.paramServeur.port;
            edtAdresseIpServeurWS.Text = structureApplication.paramServeur.ipServerWS;
            edtPortServeurWS.Text = structureApplication.paramServeur.portWS;
            edtNomBddServeur.Text = structureApplication.paramServeur.databaseName;
            edtUserServeur.Text = structureApplication.paramServeur.user;
            edtMpServeur.Text = structureApplication.paramServeur.password;

            edtAdresseIpPoste.Text = structureApplication.paramPoste.ipServer;
            edtPortPoste.Text = structureApplication.paramPoste.port;
            edtNomBddPoste.Text = structureApplication.paramPoste.databaseName;
            edtUserPoste.Text = structureApplication.paramPoste.user;
            edtMpPoste.Text = structureApplication.paramPoste.password;
            edtMpProprietes.Text = structureApplication.mpProprietes;
            // Numeric sizes are shown as plain decimal text; btnOk_Click parses them back with
            // Int32.TryParse.
            edtMaxTailleFluxServeurPoste.Text = Convert.ToString(structureApplication.maxTailleFluxServeurPoste);
            edtMaxTailleFluxPosteServeur.Text = Convert.ToString(structureApplication.maxTailleFluxPosteServeur);
            edtMaxTailleFluxWebservicesExtraction.Text = Convert.ToString(structureApplication.maxTailleFluxWebServicesExtraction);
            edtMaxTailleFluxWebservicesMAJ.Text = Convert.ToString(structureApplication.maxTailleFluxWebServicesMAJ);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            structureApplication.codePoste = edtCodePoste.Text;
            structureApplication.dirSilvertool = edtDirSilvertool.Text;
            structureApplication.urlSilvertoolPoste = edtUrlSilvertoolPoste.Text;
            if ((structureApplication.urlSilvertoolPoste.IndexOf("http://")==-1) && (structureApplication.urlSilvertoolPoste.IndexOf("https://") == -1)) structureApplication.urlSilvertoolPoste = "http://" + structureApplication.urlSilvertoolPoste;
            structureApplication.urlSilvertoolServeur = edtUrlSilvertoolServeur.Text;
            if ((structureApplication.urlSilvertoolServeur.IndexOf("http://") == -1) && (structureApplication.urlSilvertoolServeur.IndexOf("https://") == -1)) structureApplication.urlSilvertoolServeur = "http://" + structureApplication.urlSilvertoolServeur;
            structureApplication.paramServeur.ipServer = edtAdresseIpServeur.Text;
            structureApplication.paramServeur.port = edtPortServeur.Text;
            structureApplication.paramServeur.ipServerWS = edtAdresseIpServeurWS.Text;
            structureApplication.paramServeur.portWS = edtPortServeurWS.Text;
            structureApplication.paramServeur.databaseName = edtNomBddServeur.Text;
            structureApplication.paramServeur.user = edtUserServeur.Text;
            structureApplication.paramServeur.password = edtMpServeur.Text;
            structureApplication.paramPoste.ipServer = edtAdresseIpPoste.Text;
            structureApplication.paramPoste.databaseName = edtNomBddPoste.Text;
            structureApplication.paramPoste.user = edtUserPoste.Text;
            structureApplication.paramPoste.password = edtMpPoste.Text;
            structureApplication.paramPoste.port = edtPortPoste.Text;
            structureApplication.mpProprietes = edtMpProprietes.Text;

            // A checked box blanks the stored serial number; an unchecked box leaves it untouched.
            if (cacForcerMajSources.Checked) structureApplication.noSerieSources = "";
            if (cacForcerMajSysteme.Checked) structureApplication.noSerieSysteme = "";
            if (cacForcerMajSilvertoolSync.Checked) structureApplication.noSerieSync = "";

            structureApplication.urlWebserviceServeur = structureApplication.urlSilvertoolServeur;
            if (structureApplication.urlWebserviceServeur.Substring(structureApplication.urlWebserviceServeur.Length - 1, 1) != "/") structureApplication.urlWebserviceServeur += "/"; 
            if (!String.IsNullOrEmpty(structureApplication.urlWebserviceServeur) && structureApplication.urlWebserviceServeur.IndexOf("http://") == -1 && structureApplication.urlWebserviceServeur.IndexOf("https://") == -1) structureApplication.urlWebserviceServeur = "http://" + structureApplication.urlWebserviceServeur;
            structureApplication.urlWebserviceServeur += "sources/webservices/sync-webservices.php";

            // Same derivation as for the server, applied to the poste URL.
            structureApplication.urlWebservicePoste = structureApplication.urlSilvertoolPoste;
            if (structureApplication.urlWebservicePoste.Substring(structureApplication.urlWebservicePoste.Length - 1, 1) != "/") structureApplication.urlWebservicePoste += "/";
            if (!String.IsNullOrEmpty(structureApplication.urlWebservicePoste) && structureApplication.urlWebservicePoste.IndexOf("http://") == -1 && structureApplication.urlWebservicePoste.IndexOf("https://") == -1) structureApplication.urlWebservicePoste = "http://" + structureApplication.urlWebservicePoste;
            structureApplication.urlWebservicePoste += "sources/webservices/sync-webservices.php";

            // Stored as the negation of the direct-access choice, so any state other than direct
            // access selects web services.
            structureApplication.typeAccesWebservice = !radAccesDirectBDD.Checked;

            // controles de cohérence sur les tailles des flux d'échanges
            // si la taille est supérieure à zéro et inférieure à 10000 octets on force à 10000
            int vMaxTaille = 0;
            // TryParse sets the value to 0 when the text is empty or not an integer, so "abc"
            // stores 0. Negative values are not above zero and pass unchanged, for example "-5"
            // stays -5, while "500" becomes 10000.
            Int32.TryParse(edtMaxTailleFluxPosteServeur.Text, out vMaxTaille);
            if ((vMaxTaille>0)&&(vMaxTaille<10000)) vMaxTaille = 10000;
            structureApplication.maxTailleFluxPosteServeur = vMaxTaille;

            vMaxTaille = 0;
            Int32.TryParse(edtMaxTailleFluxServeurPoste.Text, out vMaxTaille);
            if ((vMaxTaille > 0) && (vMaxTaille < 10000)) vMaxTaille = 10000;
            structureApplication.maxTailleFluxServeurPoste = vMaxTaille;

            vMaxTaille = 0;
            // The web-service sizes get no 10000 minimum; whatever parses is stored as is, and
            // unparsable text stores 0.
            Int32.TryParse(edtMaxTailleFluxWebservicesMAJ.Text, out vMaxTaille);
            structureApplication.maxTailleFluxWebServicesMAJ = vMaxTaille;

            vMaxTaille = 0;
            Int32.TryParse(edtMaxTailleFluxWebservicesExtraction.Text, out vMaxTaille);
            structureApplication.maxTailleFluxWebServicesExtraction = vMaxTaille;
            
            // Saving happens only after every field above has been updated, so the file receives
            // the normalised URLs and adjusted sizes.
            structureApplication.SauveStructure(SilverSyncStructureApplication.nomFichierIni);

            structureApplication.MajConfigConfLocal();
            

        }
    }
}
