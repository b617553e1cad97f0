using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using MySql.Data.MySqlClient;
using System.IO.Compression;
using System.Net.Configuration;
using System.Web;
using System.Net.NetworkInformation;
using System.Web.SessionState;
using Timer = System.Windows.Forms.Timer;

namespace SilverToolSync
{
	public partial class SyncMainPanel : Form
	{
		/// <summary>
		/// Configuration loaded by ChargeStructure plus per-run state (series numbers, sync dates,
		/// uninstall and deactivation flags) that most steps of a run read or update.
		/// </summary>
		public SilverSyncStructureApplication structureApplication;

		/// <summary>
		/// Server connection. ActiveConnexion recreates it in direct database mode; in web service
		/// mode ActiveConnexion only closes it, so it keeps the closed object or null and is still
		/// passed to structureApplication methods.
		/// </summary>
		public mySqlBdd mySqlServeur;

		/// <summary>
		/// Workstation connection, closed and recreated on every ActiveConnexion call.
		/// </summary>
		public mySqlBdd mySqlPoste;

		/// <summary>
		/// Scripts allowed for this workstation, rebuilt by ChargeListeScriptsAutorisesPourPoste in
		/// the same order as the items of cboScriptSelectionne, so a combo index is also an index
		/// into this list.
		/// </summary>
		public List<SilverSyncScript> listeDescriptifsScripts;

		/// <summary>
		/// True while the password or properties dialog is open; it blocks the timers and a second
		/// opening of the dialogs.
		/// </summary>
		private bool ptesFormOpenOk;

		/// <summary>
		/// Changed only through ChangeSynchroEnCoursOk in this class, which also shows or closes
		/// the progress window; while true, timers and the file trigger do nothing and
		/// FermetureApplication refuses to close.
		/// </summary>
		public bool synchroEnCoursOk;

		/// <summary>
		/// Reset at the start of each Synchronisation and polled between steps and before each
		/// table; when found true the run logs an interruption and ends as a failure.
		/// </summary>
		public bool demandeArretScriptOk;

		/// <summary>
		/// Message buffer shared with callees through ref; AffecteLog() writes it out and then
		/// empties it.
		/// </summary>
		private List<string> messagesLog;

		/// <summary>
		/// Text following the last error marker seen by AffecteLog(), used as the failure status in
		/// FinScript.
		/// </summary>
		public string msgErreurPrincipal;

		/// <summary>
		/// First script flagged for automatic execution in the last list load; when empty, neither
		/// the timer outside command-line mode nor the synchro.ok trigger starts a run.
		/// </summary>
		public string nomScriptAuto;

		/// <summary>
		/// Seconds between automatic runs; every list load resets it to 5 and raises any smaller
		/// configured value to 5.
		/// </summary>
		public int frequenceScriptAuto;

		/// <summary>
		/// Set at construction and at the end of every FinScript; an automatic run starts on the
		/// first tick where this time plus frequenceScriptAuto seconds is past, e.g. a run ending
		/// at 10:00:00 with a frequency of 300 allows the next one from 10:05:00.
		/// </summary>
		public DateTime dateDerniereSynchroAuto;

		/// <summary>
		/// True when at least one loaded script has a notificationSynchroManuelle value other than
		/// 1; enables the reminder check in TimerDeclenchementSynchro_Tick.
		/// </summary>
		public bool notificationScriptManuelOk;

		/// <summary>
		/// A reminder is only considered when this time plus one hour is already past.
		/// </summary>
		public DateTime dateDerniereNotification;

		/// <summary>
		/// Set when the reminder window is shown; while true, timer work is skipped.
		/// </summary>
		public bool notificationAfficheeOk;

		/// <summary>
		/// Watches the working directory for creation of synchro.ok.
		/// </summary>
		public FileSystemWatcher watcherTriggerSynchro;

		/// <summary>
		/// Script name given with -F, -M or -U; while non-empty the trigger timer runs in
		/// command-line mode and AfficheMainForm shows the window on failures.
		/// </summary>
		public string ligCmdScriptDefini;
		public bool ligCmdScriptAuto;
		public string ligCmdNomScriptAExecuter;

		/// <summary>
		/// True until SyncMainPanel_Load runs, so SyncMainPanel_Resize ignores resize events raised
		/// while the form is being built.
		/// </summary>
		public bool sizeDuringLoading;

		/// <summary>
		/// Set by -M and -U. With -U a successful run closes the application, and in both cases a
		/// successful series check logs that the program was updated.
		/// </summary>
		public bool upGradeSilvertoolSyncOk;

		/// <summary>
		/// Progress window, non-null only between ChangeSynchroEnCoursOk(true) and
		/// ChangeSynchroEnCoursOk(false).
		/// </summary>
		public FMsgSynchroEnCours fFMsgSynchroEnCours;

		/// <summary>
		/// Prefix placed before the script name on the SyncUpgrader.exe command line; FinScript
		/// compares it with "-U ".
		/// </summary>
		private string ligCmdType = "";

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Reads one switch from argLigCmdCommande by case-insensitive substring search, testing
		/// -F, -A, -M and -U in that order so the first match wins (an argument holding both -F and
		/// -U is treated as -F). It then loads the application structure; on failure it only shows
		/// and logs, otherwise it prepares the working directory, removes a leftover trigger file
		/// and starts the file watcher.
		/// </summary>
		public SyncMainPanel(string argLigCmdCommande, string argLigCmdNomScriptAExecuter)
		{
			InitializeComponent();

			mySqlServeur = null;
			mySqlPoste = null;
			ptesFormOpenOk = false;
			demandeArretScriptOk = false;
			notificationScriptManuelOk = false;
			// Same minimum that ChargeListeScriptsAutorisesPourPoste enforces.
			frequenceScriptAuto = 5;
			synchroEnCoursOk = false;
			notificationAfficheeOk = false;
			ligCmdScriptAuto = false;
			ligCmdNomScriptAExecuter = "";
			sizeDuringLoading = true;
			upGradeSilvertoolSyncOk = false;
			fFMsgSynchroEnCours = null;
			messagesLog = new List<string>();
			listeDescriptifsScripts = new List<SilverSyncScript>();
			// Both times start at construction, so the first automatic run waits at least one
			// frequency period and the first reminder at least one hour.
			dateDerniereNotification = System.DateTime.Now;
			dateDerniereSynchroAuto = System.DateTime.Now;

			if (!string.IsNullOrEmpty(argLigCmdCommande))
			{
				if (argLigCmdCommande.ToUpper().IndexOf("-F") != -1)
				{
					//-F
					ligCmdScriptDefini = argLigCmdNomScriptAExecuter;
					ligCmdType = "-F ";
				}
				else if (argLigCmdCommande.ToUpper().IndexOf("-A") != -1)
				{
					//-A
					ligCmdScriptAuto = true;
					ligCmdType = "-F ";
				}
				else if (argLigCmdCommande.ToUpper().IndexOf("-M") != -1)
				{
					//-M
					upGradeSilvertoolSyncOk = true;
					ligCmdScriptDefini = argLigCmdNomScriptAExecuter;
					ligCmdType = "-M ";
				}
				else if (argLigCmdCommande.ToUpper().IndexOf("-U") != -1)
				{
					//-U
					upGradeSilvertoolSyncOk = true;
					ligCmdScriptDefini = argLigCmdNomScriptAExecuter;
					ligCmdType = "-U ";
				}
			}

			structureApplication = new SilverSyncStructureApplication();
			// ChargeStructure fills messagesLog itself; on failure no watcher is set up and the
			// form only appears in command-line mode.
			if (!structureApplication.ChargeStructure(ref messagesLog))
			{
				AfficheMainForm();
				AffecteLog();
			}
			else
			{
				lblPoste.Text = string.Format("Connexion avec le poste {0} :", structureApplication.codePoste);

				//repertoire de travaille du poste Silvertool
				if (!string.IsNullOrEmpty(structureApplication.dirSilvertool) && !Directory.Exists(structureApplication.dirSilvertool))
				{
					// A creation failure is logged but not fatal; the watcher is then left
					// disabled because the directory check in SynchroTriggeredBySilvertool fails.
					try
					{
						Directory.CreateDirectory(structureApplication.dirSilvertool);
					}
					catch (Exception ex)
					{
						AffecteLog(string.Format("Erreur en création de répertoire {0}", structureApplication.dirSilvertool));
						AffecteLog(ex.ToString());
					}
				}

				//suppression flag synchro.ok s'il est resté dans le répertoire de travail
				if (Directory.Exists(structureApplication.dirSilvertool))
				{
					// The watcher reacts only to Created events, so a file left from an earlier
					// session would hide the next trigger; deletion errors are ignored.
					try
					{
						File.Delete(Path.Combine(structureApplication.dirSilvertool, "synchro.ok"));
					}
					catch (Exception ex)
					{
					}
				}

				SynchroTriggeredBySilvertool(ref messagesLog);
			}
		}

		private void SyncMainPanel_Shown(object sender, EventArgs e)
		{
			WindowState = FormWindowState.Minimized;
			this.Hide();
		}

		/// <summary>
		/// Creates the watcher and enables it only when the working directory exists; otherwise it
		/// stays idle until MenuProprietes_Click sets a valid Path. Errors are queued in the
		/// caller's log list rather than shown at once.
		/// </summary>
		private void SynchroTriggeredBySilvertool(ref List<string> messagesLog)
		{
            try
            {
                watcherTriggerSynchro = new FileSystemWatcher();
                watcherTriggerSynchro.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite
                                                     | NotifyFilters.FileName | NotifyFilters.DirectoryName;
                watcherTriggerSynchro.Filter = "synchro.ok";
                watcherTriggerSynchro.Created += new FileSystemEventHandler(OnChanged);
                // Marshals the Created event onto the form's thread, so OnChanged can touch
                // controls and call ExecuteScript directly.
                watcherTriggerSynchro.SynchronizingObject = this;

                if (!string.IsNullOrEmpty(structureApplication.dirSilvertool) && Directory.Exists(structureApplication.dirSilvertool))
                {
                    watcherTriggerSynchro.Path = structureApplication.dirSilvertool;
                    watcherTriggerSynchro.EnableRaisingEvents = true;
                }
            }
            catch (Exception ex)
            {
                messagesLog.Add("");
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add(string.Format("!!!! ERREUR !!!! - Contrôleur d'activation de synchronisation par Silvertool - {0}", ex.Message));
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add("");
            }
        }

		/// <summary>
		/// Deletes the trigger file first so that the next creation raises a new event, retrying up
		/// to 1000 times with 10 ms pauses while another process still holds it. Once the delete
		/// succeeds it starts nomScriptAuto unless a run is already in progress or no auto script
		/// is configured, then leaves the loop.
		/// </summary>
		private void OnChanged(object source, FileSystemEventArgs e)
		{
			//Permet d'essayer la suppression du fichier de flag synchro.ok
			//même si on n'arrive pas immédiatement à le supprimer (ex : si Silvertool en cours d'écriture dans ce fichier)
			for (int i = 0; i < 1000; i++)
			{
				try
				{
                    File.Delete(Path.Combine(structureApplication.dirSilvertool, "synchro.ok"));

					if (synchroEnCoursOk == false && !string.IsNullOrEmpty(nomScriptAuto))
					{
                        ExecuteScript(nomScriptAuto);    
					}
					break;
				}
				catch (Exception ex)
				{
					Thread.Sleep(10);
				}
			}
		}

		/// <summary>
		/// Reopens the workstation connection, then checks the server either with a web service
		/// probe or by reopening the MySQL connection, and updates the status icons for each. A
		/// workstation failure does not stop the server check; both outcomes feed okRetour. With
		/// avecLogOk false, failure messages are discarded rather than shown, which the minute
		/// timer uses to avoid filling the journal.
		/// </summary>
		private bool ActiveConnexion(bool avecLogOk = true)
		{
			bool okRetour = true;

			lblProgression.Text = "Connexion avec le poste en cours";

			if (this.mySqlPoste != null)
			{
				// The red icon is shown before closing so the state reads as disconnected if the
				// reopen below fails.
				statutConnexionPosteNO.Visible = true;
				this.mySqlPoste.FermeConnexion(ref messagesLog);
			}
			mySqlPoste = new mySqlBdd(structureApplication.paramPoste);
			if (!mySqlPoste.OuvreConnexion(ref messagesLog, "POSTE"))
			{
				statutConnexionPosteYES.Visible = false;
				statutConnexionPosteNO.Visible = true;
				if (avecLogOk)
					AffecteLog();
				else
					messagesLog.Clear();
				lblProgression.Text = "Echec dans une connexion";
				okRetour = false;
			}
			else
			{
				statutConnexionPosteYES.Visible = true;
				statutConnexionPosteNO.Visible = false;
			}

			if (structureApplication.typeAccesWebservice)//exploitation par Webservices
			{
				if (this.mySqlServeur != null)
					this.mySqlServeur.FermeConnexion(ref messagesLog);

				string datas = "";
				// The server counts as reachable only when the response body is exactly "ok".
				applExterne.GetWebServiceDatas(structureApplication.paramServeur, structureApplication.urlWebserviceServeur, "", "connection-active-ok", ref messagesLog, false, ref datas);
				if (datas == "ok")
				{
					statutConnexionServeurNO.Visible = false;
					statutConnexionServeurYES.Visible = true;
				}
				else
				{
					statutConnexionServeurNO.Visible = true;
					statutConnexionServeurYES.Visible = false;

					cboScriptSelectionne.Visible = false;
					cboScriptSelectionne.Visible = true;
					// Emptying the combo prevents choosing a script while the server is
					// unreachable.
					cboScriptSelectionne.Items.Clear();
					cboScriptSelectionne.Focus();

					if (avecLogOk)
					{
						messagesLog.Add("");
						messagesLog.Add("**************************************************************************************************************");
						messagesLog.Add("!!!! ERREUR !!!! - Echec de la connexion Webservices pour le SERVEUR");
						messagesLog.Add(string.Format("Url de connexion : {0}", structureApplication.urlWebserviceServeur));
						messagesLog.Add("**************************************************************************************************************");
						messagesLog.Add("");

						AffecteLog();
					}
					else
					{
						this.messagesLog.Clear();
					}
					okRetour = false;
				}
			}
			else//exploitation en Bdd Directe
			{



				if (this.mySqlServeur != null)
				{
					statutConnexionServeurNO.Visible = true;
					this.mySqlServeur.FermeConnexion(ref messagesLog);
				}

				lblProgression.Text = "Connexion avec le serveur en cours";
				mySqlServeur = new mySqlBdd(structureApplication.paramServeur);
				if (!mySqlServeur.OuvreConnexion(ref messagesLog, "SERVEUR"))
				{
					statutConnexionServeurNO.Visible = true;
					statutConnexionServeurYES.Visible = false;

					cboScriptSelectionne.Visible = false;
					cboScriptSelectionne.Visible = true;
					cboScriptSelectionne.Items.Clear();
					cboScriptSelectionne.Focus();

					if (avecLogOk)
						AffecteLog();
					else
					{
						this.messagesLog.Clear();
					}
					okRetour = false;
				}
				else
				{
					statutConnexionServeurNO.Visible = false;
					statutConnexionServeurYES.Visible = true;

					//MaJ de données paramétrées sur le serveur Mysql pour le poste Silvertool
					if (okRetour)
						this.ChangeParametresMyIniPoste();
				}
			}

			if (okRetour)
				lblProgression.Text = "Connexions effectuées avec succès";
			else
				AfficheMainForm();

			return okRetour;
		}

		/// <summary>
		/// Entry point of every run. A connection failure returns before any run state is touched
		/// and without FinScript. The script list is reloaded before the run so that dates and the
		/// uninstall or deactivation flags read by Synchronisation are current, and the script is
		/// then looked up by exact name in that fresh list.
		/// </summary>
		public void ExecuteScript(string nomScript)
		{
			if (!this.ActiveConnexion())
                return;

			this.cboScriptSelectionne.Enabled = false;
			this.imgExecuteScript.Enabled = false;
			this.imgExecuteScript.Capture = false;//rend la souris prise par le clic sur l'image : le clic suivant, sur l'arrêt du script, ne doit pas relancer le script
			this.imgCancelScript.Visible = true;

			Cursor.Current = Cursors.WaitCursor;

			DateTime startChrono = System.DateTime.Now;

			lstJournal.Items.Clear();
			// Old log files are purged before this run's lines are written.
			logFile.PurgeAncienFichierLog();

			//chargement liste des scripts autorisés pour le poste
			bool okCharge = ChargeListeScriptsAutorisesPourPoste(false);
			AffecteLog(false);//affiche les messages en mémoire sur la liste mais pas dans le fichier log
			if (!okCharge)
			{
				AfficheMainForm();
				// A failed list load ends the run here without FinScript, so no journal is sent to
				// the server.
				this.ChangeSynchroEnCoursOk(false);
				return;
			}

			SilverSyncScript syncScript = RendSilverSyncScript(nomScript);

			this.Synchronisation(syncScript, startChrono);
		}

		/// <summary>
		/// Closes every run: sets the status text, logs the total duration, sends the journal to
		/// the server unless transmissionJournalServeurOk is false, re-enables the controls and
		/// restarts the automatic interval from now. In command-line -F or -U mode a success shows
		/// a green message for five seconds and exits; any other case just clears the in-progress
		/// state. The command-line fields are emptied at the end.
		/// </summary>
		public void FinScript(bool succesScriptOk, SilverSyncScript syncScript, DateTime _startChronoTime, bool transmissionJournalServeurOk = true)
		{
			string scriptstatutText;
			if (succesScriptOk)
			{
				this.lblProgression.Text = "Synchronisation exécutée avec succès";
				scriptstatutText = "SUCCES";

				// The last-sync box is updated only on success; a failure keeps the previous date.
				edtDerniereSynchro.Text = _startChronoTime.ToString("dd/MM/yyyy HH:mm:ss");
			}
			else
			{
				this.lblProgression.Text = "Echec dans l'exécution de la synchronisation";
				scriptstatutText = string.Format("ECHEC - {0}", this.msgErreurPrincipal);
			}
			this.lblProgression2.Visible = false;

			DateTime endChrono = System.DateTime.Now;
			TimeSpan timeSpan = endChrono.Subtract(_startChronoTime);

			AffecteLog("");
			AffecteLog("");
			// Duration example: 125.4 s elapsed gives Floor(TotalMinutes) 2, Seconds 5 and
			// Milliseconds 400, printed as 2 m - 5 s - 400 ms.
			AffecteLog(string.Format("{0} - FIN DU PROCESSUS - Durée totale : {1} m - {2} s - {3} ms", endChrono.ToString(), Math.Floor(timeSpan.TotalMinutes), timeSpan.Seconds, timeSpan.Milliseconds));
			AffecteLog("");
			AffecteLog("");

			//transmission du journal au serveur dans la table sys_synchro_journal
			if (transmissionJournalServeurOk)
			{
				this.lblProgression.Text = "Transmission du journal sur le serveur";
				// Lets the label repaint before the blocking server call.
				Application.DoEvents();

				// Uses mySqlServeur even in web service mode, where ActiveConnexion left it closed
				// or null.
				structureApplication.MajJournalServeur(this.mySqlServeur, _startChronoTime, scriptstatutText, syncScript, ref messagesLog);

				AffecteLog(false);
			}

			Application.DoEvents();
			Cursor.Current = Cursors.Default;

			this.cboScriptSelectionne.Enabled = true;
			this.imgExecuteScript.Enabled = true;
			this.imgCancelScript.Visible = false;
			this.lblProgression.Text = "Synchronisation terminée";

			ligCmdNomScriptAExecuter = "";

			this.dateDerniereSynchroAuto = System.DateTime.Now;

			if (!succesScriptOk)
				AfficheMainForm();

			//Synchronisation déclenchée en ligne de commande avec -F pour exec un script ou -U après une mise à jour
			if ((!string.IsNullOrEmpty(ligCmdScriptDefini) && !upGradeSilvertoolSyncOk) || (upGradeSilvertoolSyncOk && ligCmdType == "-U "))
			{
				if (succesScriptOk)
				{
					//affiche fenêtre de synchro terminée avec succès
					fFMsgSynchroEnCours.label1.Text = "Terminée avec succès";
					fFMsgSynchroEnCours.label1.ForeColor = Color.Green;
					fFMsgSynchroEnCours.Refresh();
					Thread.Sleep(5000);
					// Clearing the in-progress flag before Application.Exit matters because Exit
					// raises FormClosing, and FermetureApplication refuses to close while a run is
					// flagged.
					this.ChangeSynchroEnCoursOk(false);
					Application.Exit();
				}
				else
				{
					this.ChangeSynchroEnCoursOk(false);
				}
			}
			else
			{
				this.ChangeSynchroEnCoursOk(false);
			}

			// ligCmdScriptAuto is not reset, so -A mode carries on across runs while the
			// single-run switches apply only once.
			ligCmdType = "";

			upGradeSilvertoolSyncOk = false;
			ligCmdScriptDefini = "";
			ligCmdNomScriptAExecuter = "";
		}

		/// <summary>
		/// Chooses one of three exclusive paths from the flags loaded just before: uninstall the
		/// workstation, report a deactivated workstation, or run the normal sync. The normal path
		/// checks server maintenance and the script's blocked hours, compares the program, sources
		/// and system series with the server, and updates whichever differ before synchronising
		/// tables. A system update hands the remaining work to HttpRequestExecuteAsync, so this
		/// method can return while the run is still in progress.
		/// </summary>
		private void Synchronisation(SilverSyncScript syncScript, DateTime _startChronoTime)
		{
			lstJournal.TopIndex = 0;

			// Start time of the run, copied into the script's last-sync date at the end of
			// Synchronisation_Suite.
			structureApplication.nouvelleDateSynchro = _startChronoTime;
			this.demandeArretScriptOk = false;

			// Drops leftovers so the first flush shows only this run's messages.
			this.messagesLog.Clear();

			this.ChangeSynchroEnCoursOk(true);

			AffecteLog(string.Format("{0} - SYNCHRONISATION du poste : {1} - script : {2}", _startChronoTime.ToString(), structureApplication.codePoste, syncScript.nomScript));
			AffecteLog("");
			AffecteLog("");
			AffecteLog(string.Format("Précédente date de synchronisation : {0}", syncScript.dateDerniereSynchro));

			// Each uninstall step's result is combined as step() && okRetour, which calls the step
			// first, so every step runs even after an earlier failure and the run still reports
			// failure if any step failed.
			if (structureApplication.desinstallerPosteOk)
			{
				this.lblProgression.Text = "Désinstallation du poste en cours";

				//contrôle structure tables poste et report de nouvelles tables déclarées dans structureApplication dans la base poste
				structureApplication.ChargeListeTables(mySqlPoste, structureApplication, ref messagesLog);
				AffecteLog();

				Fichiers.PurgeFichiers(structureApplication.dirSilvertool);
				Fichiers.PurgeFichiersEtSousRepertoires(Path.Combine(structureApplication.dirSilvertool, "sources"));
				Fichiers.PurgeFichiersEtSousRepertoires(Path.Combine(structureApplication.dirSilvertool, "dossiers", structureApplication.nomDossier, "system"));

				FileInfo fiDossiersConf = new FileInfo(structureApplication.dirSilvertool + "\\dossiers.conf");
				if (fiDossiersConf.Exists)
				{
					try
					{
						fiDossiersConf.Delete();
					}
					catch (Exception ex)
					{
					}
				}

				//purge de sys_synchro_deleted
				bool okRetour = structureApplication.PurgeEnregDansSynchroDeleted(mySqlServeur, ref messagesLog);
				AffecteLog();

				//remise à 0 des champs poste sys_synchro de toutes les tables
				okRetour = structureApplication.PurgeChampsLastSynchroPoste(mySqlServeur, ref messagesLog) && okRetour;
				AffecteLog();

				//Suppression de toutes les tables silvertool dans la base poste
				okRetour = structureApplication.SupprimeTables(mySqlPoste, ref messagesLog) && okRetour;
				AffecteLog();

				//sys_synchro_control initialisation
				structureApplication.SetNoSeriesSourcesSysteme(1);
				structureApplication.SetNoSeriesSourcesSysteme(100);

				//maj serveur poste_date_last_synchro = null
				okRetour = structureApplication.DateDerniereSynchroNULL(mySqlServeur, ref messagesLog) && okRetour;
				AffecteLog();

				if (okRetour)
					AffecteLog("Silvertool désinstallé du poste par le serveur");

				//baisse flag desinstallation
				if (!structureApplication.desactiverPosteOk)
				{
					okRetour = structureApplication.AbaisserFlagDesinstallationPoste(mySqlServeur, ref messagesLog) && okRetour;
					AffecteLog();
				}

				FinScript(okRetour, syncScript, _startChronoTime);
			}
			else if (structureApplication.desactiverPosteOk)
			{
				AffecteLog("Le poste a temporairement été désactivé de la synchronisation par le serveur");

				// A deactivated workstation ends as a success with no data transferred.
				FinScript(true, syncScript, _startChronoTime);
			}
			else//cas normal ni désinstall, ni désactivation
			{
				bool operationsMaintenanceOk = false;
				structureApplication.CtrlSiMaintenanceServeurOk(mySqlServeur, ref messagesLog, ref operationsMaintenanceOk);

				if (operationsMaintenanceOk)
				{
					AffecteLog("Le poste a temporairement été désactivé de la synchronisation du fait d'opérations de maintenance sur le serveur");
					FinScript(true, syncScript,_startChronoTime);

					return;
				}

				if (!string.IsNullOrEmpty(syncScript.heuresIndisponibilite))
				{
					string pagesHorairesBloquees = "";
					bool disponibiliteScriptOk = syncScript.DisponibiliteScriptOk(ref pagesHorairesBloquees);
					if (disponibiliteScriptOk == false)
					{
						AffecteLog(string.Format("Le script \"{0}\" n'est pas autorisé à synchroniser sur la page horaire de : {1}", syncScript.nomScript, pagesHorairesBloquees));
						// Ends as a success but with the server journal turned off, so blocked
						// attempts leave no entry on the server.
						FinScript(true, syncScript,_startChronoTime, false);
						return;
					}
				}

				string noSerieSourcesServeur = "";
				string noSerieSysteme = "";
				string noSerieSync = "";

				bool okOperation = true;

				//Contrôle de validité des séries des sources et du système
				lblProgression.Text = "Contrôle de validité des sources et du système";
				Application.DoEvents();
				// Returns the server's expected sources, system and program series; a failure ends
				// the run before anything is changed.
				okOperation = structureApplication.GetNoSeriesSourcesSysteme(mySqlServeur, ref messagesLog, ref noSerieSourcesServeur, ref noSerieSysteme, ref noSerieSync);
				AffecteLog();
				if (!okOperation)
				{
					FinScript(false, syncScript, _startChronoTime);
					return;
				}

				//Comparaison des séries de silvertool-sync du poste et du serveur pour synchro éventuelle
				if (noSerieSync != structureApplication.noSerieSync)
				{
					lblProgression.Text = "Synchronisation de Silvertool-sync en cours";
					Application.DoEvents();
					okOperation = structureApplication.GetArchiveSourceSysteme(mySqlServeur, ref messagesLog, noSerieSync);
					AffecteLog();
					if (!okOperation)
					{
						FinScript(false, syncScript, _startChronoTime);
						return;
					}

					string fichierSyncZip = Application.StartupPath + "\\install\\silvertool-sync.zip";
					try
					{
						ZipCompressor.Decompress(fichierSyncZip, Application.StartupPath + "\\install");
					}
					catch (Exception ex)
					{
						messagesLog.Add("");
						messagesLog.Add("**************************************************************************************************************");
						messagesLog.Add(string.Format("!!!! ERREUR !!!! - {0}", ex.Message));
						messagesLog.Add("**************************************************************************************************************");
						messagesLog.Add("");
						okOperation = false;
					}

					// The zip is deleted whether or not decompression succeeded; errors there are
					// ignored.
					FileInfo fioSyncZip = new FileInfo(fichierSyncZip);
					try
					{
						fioSyncZip.Delete();
					}
					catch (Exception ex)
					{
					}
					if (!okOperation)
					{
						AffecteLog();
						FinScript(false, syncScript, _startChronoTime);
						return;
					}


					// The upgrader receives ligCmdType followed by the script name as its command
					// line.
					applExterne.ExecApplExterne(Application.StartupPath + "\\SyncUpgrader.exe", ligCmdType + syncScript.nomScript, true);

					if (mySqlServeur != null)
						mySqlServeur.FermeConnexion(ref messagesLog);
					if (mySqlPoste != null)
						mySqlPoste.FermeConnexion(ref messagesLog);

					structureApplication.SetNoSeriesSourcesSysteme(200, noSerieSync);

					ChangeSynchroEnCoursOk(false);
					Application.Exit();
				}
				else
				{
					if (upGradeSilvertoolSyncOk == true)
					{
						AffecteLog("");
						AffecteLog("Une mise à jour du programme Silvertool-sync a été effectuée");
						AffecteLog("Silvertool-sync a été relancé automatiquement");
					}

					// Becomes true once DesactivationUserPoste has been called; every later exit
					// path then has to send ReactivationUserPoste.
					bool activationPossible = false;

					//synchro des sources du serveur si nécessaire
					ReactivationUserPoste(structureApplication);
					// Sources update: deactivate the workstation application, download and install
					// the server's archive, then store the new series under code 1. Any failure
					// reactivates before ending the run.
					if (noSerieSourcesServeur != structureApplication.noSerieSources)
					{
						if (activationPossible == false)
						{
							activationPossible = true;
							DesactivationUserPoste(structureApplication);
						}

						lblProgression.Text = "Synchronisation des sources en cours";
						Application.DoEvents();
						okOperation = structureApplication.GetArchiveSourceSysteme(mySqlServeur, ref messagesLog, noSerieSourcesServeur);
						AffecteLog();
						if (!okOperation)
						{
							if (activationPossible == true)
								ReactivationUserPoste(structureApplication);
							FinScript(false, syncScript,_startChronoTime);
							return;
						}
						okOperation = structureApplication.InstallSources(ref messagesLog);
						AffecteLog();
						if (!okOperation)
						{
							if (activationPossible == true)
								ReactivationUserPoste(structureApplication);
							FinScript(false, syncScript,_startChronoTime);

							return;
						}
						structureApplication.SetNoSeriesSourcesSysteme(1, noSerieSourcesServeur);

						AffecteLog("Synchronisation des : SOURCES réussie");
						lblProgression.Text = "Synchronisation des sources terminée";
						Application.DoEvents();

						if (structureApplication.typeAccesWebservice == true)
						{
							this.statutConnexionPosteNO.Visible = false;
							this.statutConnexionPosteYES.Visible = true;
						}
					}

					//contrôle si l'utilisateur a demandé l'arrêt du script
					if (this.demandeArretScriptOk == true)
					{
						AffecteLog("");
						messagesLog.Add("**************************************************************************************************************");
						messagesLog.Add("!!!! ERREUR !!!! - Script interrompu par l'utilisateur");
						messagesLog.Add("**************************************************************************************************************");
						AffecteLog();
						if (activationPossible == true)
							ReactivationUserPoste(structureApplication);
						FinScript(false, syncScript,_startChronoTime);
						return;
					}

					bool changementStructureDeLaBaseDeDonnees = false;
					// System update: same download pattern, then InstallSysteme on the workstation
					// database; success marks a structure change whose completion is handled
					// asynchronously.
					if (noSerieSysteme != structureApplication.noSerieSysteme)
					{
						if (activationPossible == false)
						{
							activationPossible = true;
							DesactivationUserPoste(structureApplication);
						}

						lblProgression.Text = "Synchronisation du système en cours";
						Application.DoEvents();
						okOperation = structureApplication.GetArchiveSourceSysteme(mySqlServeur, ref messagesLog, noSerieSysteme);
						AffecteLog();
						if (!okOperation)
						{
							if (activationPossible == true)
								ReactivationUserPoste(structureApplication);
							FinScript(false, syncScript,_startChronoTime);
							return;
						}
						okOperation = structureApplication.InstallSysteme(mySqlPoste, ref messagesLog);
						AffecteLog();
						if (!okOperation)
						{
							if (activationPossible == true)
								ReactivationUserPoste(structureApplication);
							FinScript(false, syncScript,_startChronoTime);
							return;
						}

						changementStructureDeLaBaseDeDonnees = true;
						//execute sync_exec.php
						Task<int> task = HttpRequestExecuteAsync(structureApplication, syncScript,_startChronoTime, noSerieSysteme);
						lblProgression.Text = "Synchronisation du système terminée";
						Application.DoEvents();
					}

					//après un changement de structure, réactivation à la fin de la restructuration (HttpRequestExecuteAsync)
					if (activationPossible == true && changementStructureDeLaBaseDeDonnees == false)
					{
						activationPossible = false;
						ReactivationUserPoste(structureApplication);
					}

					//contrôle si l'utilisateur a demandé l'arrêt du script
					if (this.demandeArretScriptOk == true)
					{
						AffecteLog("");
						messagesLog.Add("**************************************************************************************************************");
						messagesLog.Add("!!!! ERREUR !!!! - Script interrompu par l'utilisateur");
						messagesLog.Add("**************************************************************************************************************");
						AffecteLog();
						//après un changement de structure, HttpRequestExecuteAsync termine le script
						if (changementStructureDeLaBaseDeDonnees == false)
							FinScript(false, syncScript,_startChronoTime);
						return;
					}

					//exécution des instructions du script de synchro, synchro des tables (hors sources et système)
					if (changementStructureDeLaBaseDeDonnees == false)
					{
						bool retourOk = Synchronisation_Suite(syncScript);
						FinScript(retourOk, syncScript,_startChronoTime);
					}
				}
			}
		}

		/// <summary>
		/// Loads the script's instructions, checks the workstation tables, runs SupprimeDatas
		/// before and after the table loop, and processes each instruction in order. The first
		/// failing table, SQL statement or cancellation returns false at once and skips the
		/// remaining tables and the date update. Only a full pass stores the new last-sync date on
		/// the server and in syncScript.
		/// </summary>
		private bool Synchronisation_Suite(SilverSyncScript syncScript)
		{
			//Synchronisation du script sélectionné
			List<SilverSyncScriptInstructions> listScriptsIntructions = new List<SilverSyncScriptInstructions>();
			bool retourOk = ChargeContenuScript(mySqlServeur, syncScript.nomScript, ref listScriptsIntructions);
			if (retourOk == false)
			{
				AffecteLog();
				return false;
			}

			//contrôle structure tables poste et report de nouvelles tables déclarées dans structureApplication dans la base poste
			structureApplication.ChargeListeTables(mySqlPoste, structureApplication, ref messagesLog);
			AffecteLog();

			structureApplication.CheckTablesPoste(lblProgression, ref messagesLog, "QUICK", false);
			AffecteLog();

			retourOk = structureApplication.SupprimeDatas(mySqlServeur, mySqlPoste, ref messagesLog, false);
			AffecteLog();
			if (!retourOk)
				return false;

			// Example: a last sync at 10:00 gives a comparison date of 09:00, so an hour of
			// changes is looked at again; the fixed default used for never-synchronised scripts is
			// kept as it is.
			if (syncScript.dateDerniereSynchro != Convert.ToDateTime("01/01/1980 00:00:00"))
				structureApplication.dateDerniereSynchroSecurite = syncScript.dateDerniereSynchro.AddMinutes(-60);
			else
				structureApplication.dateDerniereSynchroSecurite = syncScript.dateDerniereSynchro;

			structureApplication.dateDerniereSynchro = syncScript.dateDerniereSynchro;


			lblProgression2.Text = "";
			lblProgression2.Visible = true;

			string nomTable;
			foreach (SilverSyncScriptInstructions instructions in listScriptsIntructions)
			{
				// "*" expands to every table in structureApplication.listeTables whose name starts
				// with nomTablePartiel, compared case-insensitively (an empty prefix matches all),
				// e.g. prefix "cli" selects "CLIENTS" and "cli_contacts" but not "x_cli".
				if (instructions.nomTable == "*")
				{
					foreach (string uneTable in structureApplication.listeTables)
					{
						if (this.demandeArretScriptOk == true)
						{
							AffecteLog("");
							messagesLog.Add("**************************************************************************************************************");
							messagesLog.Add("!!!! ERREUR !!!! - Script interrompu par l'utilisateur");
							messagesLog.Add("**************************************************************************************************************");
							AffecteLog();
							return false;
						}

						if (uneTable.ToUpper().IndexOf(instructions.nomTablePartiel.ToUpper()) == 0 || string.IsNullOrEmpty(instructions.nomTablePartiel))
						{
							// These prefixes are never synchronised table by table; the list for
							// named instructions below holds the same fourteen prefixes and the
							// two must be changed together.
							if (!(uneTable.ToUpper().IndexOf("SYS_SYNCHRO") == 0
								  || uneTable.ToUpper().IndexOf("SYS_DROITS") == 0
								  || uneTable.ToUpper().IndexOf("SYS_RGPD") == 0
								  || uneTable.ToUpper().IndexOf("SYS_GOOGLE") == 0
								  || uneTable.ToUpper().IndexOf("SYS_EXCHANGE") == 0
								  || uneTable.ToUpper().IndexOf("SYS_EMAIL_JOURNAL") == 0
								  || uneTable.ToUpper().IndexOf("SYS_TRACK_EMAILING") == 0
								  || uneTable.ToUpper().IndexOf("SYS_USERS_CONNECTES") == 0
								  || uneTable.ToUpper().IndexOf("SYS_UNSUBSCRIBED_EMAILING") == 0
								  || uneTable.ToUpper().IndexOf("SYS_HISTO_NAVIGATION") == 0
								  || uneTable.ToUpper().IndexOf("SYS_CHAT_") == 0
								  || uneTable.ToUpper().IndexOf("SYS_CTI_JOURNAL") == 0
								  || uneTable.ToUpper().IndexOf("SYS_EXECUTE") == 0
								  || uneTable.ToUpper().IndexOf("SYS_RECOVERY") == 0))
							{
								// The exclusion list applies only to "*" expansions; a named
								// instruction ignores it.
								if (instructions.ListeTablesExcluesOk(uneTable))
								{
									AffecteLog("");
									AffecteLog("");
									AffecteLog(string.Format("Table exclue de la sélection : {0}", uneTable));
								}
								else
								{
									bool retourSynchroOk = ExecuteContenuScript(uneTable, instructions, structureApplication);
									if (retourSynchroOk == false)
									{
										return false;
									}
								}
							}
							else
							{
								AffecteLog("");
								AffecteLog("");
								AffecteLog(string.Format("Table système non synchronisable : {0}", uneTable));
							}
						}
					}
				}
				else
				{
					// Cancellation is checked once per named instruction, and a type 6 SQL
					// instruction also goes through the prefix filter on its nomTable before its
					// statement runs.
					if (this.demandeArretScriptOk == true)
					{
						AffecteLog("");
						messagesLog.Add("**************************************************************************************************************");
						messagesLog.Add("!!!! ERREUR !!!! - Script interrompu par l'utilisateur");
						messagesLog.Add("**************************************************************************************************************");
						AffecteLog();
						return false;
					}

					nomTable = instructions.nomTable;
					if (!(nomTable.ToUpper().IndexOf("SYS_SYNCHRO") == 0
						  || nomTable.ToUpper().IndexOf("SYS_DROITS") == 0
						  || nomTable.ToUpper().IndexOf("SYS_RGPD") == 0
						  || nomTable.ToUpper().IndexOf("SYS_GOOGLE") == 0
						  || nomTable.ToUpper().IndexOf("SYS_EMAIL_JOURNAL") == 0
						  || nomTable.ToUpper().IndexOf("SYS_EXCHANGE") == 0
						  || nomTable.ToUpper().IndexOf("SYS_TRACK_EMAILING") == 0
						  || nomTable.ToUpper().IndexOf("SYS_USERS_CONNECTES") == 0
						  || nomTable.ToUpper().IndexOf("SYS_UNSUBSCRIBED_EMAILING") == 0
						  || nomTable.ToUpper().IndexOf("SYS_HISTO_NAVIGATION") == 0
						  || nomTable.ToUpper().IndexOf("SYS_CHAT_") == 0
						  || nomTable.ToUpper().IndexOf("SYS_CTI_JOURNAL") == 0
						  || nomTable.ToUpper().IndexOf("SYS_EXECUTE") == 0
						  || nomTable.ToUpper().IndexOf("SYS_RECOVERY") == 0))
					{
						bool retourSynchroOk = ExecuteContenuScript(nomTable, instructions, structureApplication);
						if (retourSynchroOk == false)
						{
							return false;
						}
					}
					else
					{
						AffecteLog("");
						AffecteLog("");
						AffecteLog(string.Format("Table système non synchronisable : {0}", nomTable));
					}
				}
			}

			// Second SupprimeDatas call, with its last argument true, after every table has been
			// processed.
			retourOk = structureApplication.SupprimeDatas(mySqlServeur, mySqlPoste, ref messagesLog, true);
			AffecteLog();
			if (retourOk == false)
				return false;

			//mise à jour de la date de derniere synchro dans sys_synchro_parametres_details
			retourOk = structureApplication.SetDerniereDateSynchro(mySqlServeur, syncScript.nomScript, ref messagesLog);
			AffecteLog();
			if (retourOk == false)
				return false;

			// Keeps the in-memory script in step with the date just written to the server.
			syncScript.dateDerniereSynchro = structureApplication.nouvelleDateSynchro;

			return true;
		}

		/// <summary>
		/// Dispatches one instruction by typeSynchro: 6 runs requeteExtractionFROM as SQL on the
		/// workstation; 1 and 3 send workstation data to the server; 1, 2 and 5 bring server data
		/// to the workstation, 5 through Synchro_BigDatas; 4 replaces workstation rows with server
		/// rows. Type 1 therefore runs both directions, upload first. Each transfer result is
		/// flushed indented by one tab, and a false result ends the instruction.
		/// </summary>
		private bool ExecuteContenuScript(string nomTable, SilverSyncScriptInstructions instructions, SilverSyncStructureApplication structureApplication)
		{
			AffecteLog("");
			AffecteLog("");

			//exécution d'une requête mySQL directe pour le poste
			if (instructions.typeSynchro == 6)//instructionRequete
			{
				AffecteLog(string.Format("Exécution de la requête SQL sur le poste : {0}", instructions.requeteExtractionFROM));

				//initialisation d'un objet Mysql
				MySqlCommand commandMysql = new MySqlCommand();
				commandMysql.Connection = this.mySqlPoste.connexion;

				//exécute la requête SQL
				int retourExec = this.mySqlPoste.ExecRequeteDirecte(ref commandMysql, ref messagesLog, instructions.requeteExtractionFROM);
				// A return of -1 counts as failure.
				if (retourExec == -1)
					return false;

				commandMysql.Dispose();
				return true;
			}

			//exécution d'une synchonisation Mysql
			AffecteLog(string.Format("Table synchronisée : {0}", nomTable));

			//Chargement structure de la table poste
			SilverSyncTable sst = new SilverSyncTable(nomTable, structureApplication, instructions);
			// Reads the workstation table structure needed by all transfer variants; without it
			// the table is not touched.
			bool okRetour = sst.Initialisation(this.mySqlPoste, ref messagesLog);
			AffecteLog();
			if (!okRetour)
				return false;

			//mode d'echange (bdd directe ou webservices)
			bool modeEchangeWebserviceOk;
			// modeEchange 1 forces web services for this instruction even in direct database mode;
			// any other value follows the global access mode.
			if (instructions.modeEchange == 1)
				modeEchangeWebserviceOk = true;
			else
				modeEchangeWebserviceOk = structureApplication.typeAccesWebservice;

			//syncDateFrom : transfert des données les plus récentes (ajout et modif) de la table poste vers la table serveur (en cas de conflit garde la donnée la plus récente)
			//syncValue : mise à jour ref serveur -> poste
			if (instructions.typeSynchro == 1 || instructions.typeSynchro == 3)
			{
				AffecteLog("");
				if (modeEchangeWebserviceOk)
				{
					Synchro_WebServices ss = new Synchro_WebServices();
					okRetour = ss.TransfertDatas_LastSyncDate(this, false, structureApplication, sst, structureApplication.urlWebservicePoste, structureApplication.urlWebserviceServeur, false, ref messagesLog, lblProgression, lblProgression2);
				}
				else
					okRetour = sst.TransfertDatas_LastSyncDate(this, false, mySqlPoste, mySqlServeur, false, ref messagesLog, lblProgression, lblProgression2, structureApplication);

				AffecteLog(true, 1);
				if (!okRetour)
					return false;
			}

			//syncDateTo ou syncValue : transfert des données les plus récentes (ajout et modif) de la table serveur vers la table poste (en cas de conflit garde la donnée la plus récente)
			if (instructions.typeSynchro == 1 || instructions.typeSynchro == 2 || instructions.typeSynchro == 5)
			{
				AffecteLog("");
				if (instructions.typeSynchro == 5)
				{
					Synchro_BigDatas ss = new Synchro_BigDatas();
					okRetour = ss.TransfertDatas_LastSyncDate(structureApplication, sst, mySqlPoste, structureApplication.urlWebserviceServeur, ref messagesLog, lblProgression, lblProgression2);
				}
				else if (modeEchangeWebserviceOk)
				{
					Synchro_WebServices ss = new Synchro_WebServices();
					okRetour = ss.TransfertDatas_LastSyncDate(this, true, structureApplication, sst, structureApplication.urlWebserviceServeur, structureApplication.urlWebservicePoste, false, ref messagesLog, lblProgression, lblProgression2);
				}
				else
					okRetour = sst.TransfertDatas_LastSyncDate(this, true, mySqlServeur, mySqlPoste, false, ref messagesLog, lblProgression, lblProgression2, structureApplication);

				AffecteLog(true, 1);
				if (!okRetour)
					return false;
			}

			//syncDelete : remplace enregistrements table poste par enregistrements table serveur
			if (instructions.typeSynchro == 4)//syncDelete
			{
				AffecteLog("");
				if (modeEchangeWebserviceOk)
				{
					Synchro_WebServices ss = new Synchro_WebServices();
					okRetour = ss.TransfertDatas_LastSyncDate(this, true, structureApplication, sst, structureApplication.urlWebserviceServeur, structureApplication.urlWebservicePoste, true, ref messagesLog, lblProgression, lblProgression2);
				}
				else
					okRetour = sst.TransfertDatas_CancelReplace(this, mySqlServeur, mySqlPoste, ref messagesLog, lblProgression, lblProgression2, structureApplication);

				AffecteLog(true, 1);
				if (!okRetour)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Writes every buffered message, prefixed with nbTabs tab characters, to the journal list
		/// and, unless dansFichierLogOk is false, to the log file, then empties the buffer.
		/// AffecteLog(false) uses this overload while AffecteLog("text") uses the string overload.
		/// </summary>
		public void AffecteLog(bool dansFichierLogOk = true, int nbTabs = 0)
		{
			foreach (var item in messagesLog)
			{
				string str = item;

				for(int i = 0; i < nbTabs; i++)
					str = "\t" + str;

				if (dansFichierLogOk)
					logFile.AjouteLigne(str);

				try
				{
					lstJournal.Items.Add(str);
				}
				catch (Exception ex)
				{
					str = str.Substring(0, 100);
				}

				// The marker is 16 characters, so pos + 17 also skips the following space: "!!!!
				// ERREUR !!!! - Echec" stores "- Echec". The last matching message of the batch
				// wins.
				int pos = str.IndexOf("!!!! ERREUR !!!!");
				if (pos != -1)
					msgErreurPrincipal = str.Substring(pos + 17);
			}
			// Keeps the newest line in view and pumps messages so the window repaints during long
			// synchronous steps.
			lstJournal.TopIndex = lstJournal.Items.Count - 1;
			Application.DoEvents();

			messagesLog.Clear();
		}
		/// <summary>
		/// Writes one message straight to the list and file without touching the buffer, so it
		/// neither clears pending buffered messages nor updates msgErreurPrincipal.
		/// </summary>
		private void AffecteLog(string messageLog, bool dansFichierLogOk = true, int nbTabs = 0)
		{
			for (int i = 0; i < nbTabs; i++)
				messageLog = "\t" + messageLog;

			if (dansFichierLogOk)
				logFile.AjouteLigne(messageLog);

			lstJournal.Items.Add(messageLog);
			lstJournal.TopIndex = lstJournal.Items.Count - 1;
			Application.DoEvents();
		}

		/// <summary>
		/// Rebuilds the script list and combo from the server for this workstation's code,
		/// restoring the previous selection by name or otherwise selecting the first item. Before
		/// reading rows, both branches reset the auto script, frequency, notification flag and the
		/// uninstall and deactivation flags, so values from an earlier load do not persist. In web
		/// service mode an empty response keeps the previous list and flags untouched. The boolean
		/// parameter is not read.
		/// </summary>
		private bool ChargeListeScriptsAutorisesPourPoste(bool avecDeclenchementScriptAuto = true)
		{
			string nomScriptSelectionne = "";
			int itemScriptIndex;
			if (cboScriptSelectionne.SelectedIndex != -1)
				nomScriptSelectionne = cboScriptSelectionne.SelectedItem.ToString();
			else
				nomScriptSelectionne = "";

			//test si champ "SYS_HEURES_INDISPONIBILITE" est dispo dans table "sys_synchro_scripts_names"
			bool champHeuresIndisponibiliteOk = ChampDispoDansTableOk(mySqlServeur, "sys_synchro_scripts_names", "SYS_HEURES_INDISPONIBILITE");

			//chargement des noms de scripts
			string requeteStr = "SELECT sys_synchro_scripts_names.SYS_NOM_SCRIPT, sys_synchro_scripts_names.SYS_DESCRIPTIF_SCRIPT, sys_synchro_parametres_details.SYS_EXECUTION_AUTOMATIQUE_OK, sys_synchro_parametres_details.SYS_FREQUENCE_EXECUTION_AUTO"
				+ ", sys_synchro_parametres_details.SYS_HISTO_SYNCHRO, sys_synchro_parametres_details.SYS_NOTIFICATION_EXECUTION, sys_synchro_parametres_details.SYS_DATE_SYNCHRO_POSTE, sys_synchro_parametres.SYS_DESACTIVER_POSTE, sys_synchro_parametres.SYS_DESINSTALLER_POSTE"
				+ ", sys_synchro_parametres_details.SYS_HISTO_NB_SUCCES, sys_synchro_parametres_details.SYS_HISTO_NB_ECHECS";
			if (champHeuresIndisponibiliteOk)
				requeteStr += ", sys_synchro_scripts_names.SYS_HEURES_INDISPONIBILITE";
			requeteStr += " FROM sys_synchro_parametres, sys_synchro_parametres_details, sys_synchro_scripts_names"
				+ " WHERE sys_synchro_parametres.ID_SYS_SYNCHRO_PARAMETRES = sys_synchro_parametres_details.PID_SYS_SYNCHRO_PARAMETRES"
				+ " AND sys_synchro_scripts_names.SYS_NOM_SCRIPT = sys_synchro_parametres_details.SYS_NOM_SCRIPT"
				+ " AND sys_synchro_parametres.SYS_CODE_POSTE = '" + MySqlHelper.EscapeString(structureApplication.codePoste ?? "") + "'";

			if (structureApplication.typeAccesWebservice)//exploitation par Webservices
			{
				string datas = "";
				bool retourOk = applExterne.GetWebServiceDatas(structureApplication.paramServeur, structureApplication.urlWebserviceServeur, string.Format("request={0}", requeteStr), "export-datas", ref messagesLog, false, ref datas);
				if (!retourOk)
					return false;


				if (datas != "")
				{
					this.listeDescriptifsScripts.Clear();
					this.cboScriptSelectionne.Items.Clear();

					bool hasAutoExecution = false;
					this.frequenceScriptAuto = 5;
					this.nomScriptAuto = "";
					this.notificationScriptManuelOk = false;
					this.structureApplication.desinstallerPosteOk = false;
					this.structureApplication.desactiverPosteOk = false;

					string[] STR_SEP_1 = { "#s|E%p#" };
					// The response is split into records by the first separator and each record
					// into fields by the second; field positions follow the SELECT column order.
					string[] strTabEnregs = datas.Split(STR_SEP_1, StringSplitOptions.None);

					string[] STR_SEP_2 = { "#%S|Ep#" };
					foreach (string strTabEnreg in strTabEnregs)
					{
                        System.Windows.Forms.Application.DoEvents();
						string[] strTabDetailEnreg = strTabEnreg.Split(STR_SEP_2, StringSplitOptions.None);

						SilverSyncScript silverSyncScript = new SilverSyncScript();

						silverSyncScript.nomScript = strTabDetailEnreg[0];
						silverSyncScript.descriptif = strTabDetailEnreg[1];
						// Only the first row flagged "X" becomes the auto script; a configured
						// frequency of 2 is raised to 5.
						if (!hasAutoExecution)
						{
							hasAutoExecution = strTabDetailEnreg[2] == "X";
							if (hasAutoExecution)
							{
								this.frequenceScriptAuto = Convert.ToInt32(strTabDetailEnreg[3]);
								if (this.frequenceScriptAuto < 5) this.frequenceScriptAuto = 5;

								this.nomScriptAuto = silverSyncScript.nomScript;

								silverSyncScript.scriptAutoOk = true;
							}
						}
						silverSyncScript.typeHistoSynchro = Convert.ToInt32(strTabDetailEnreg[4]);
						silverSyncScript.notificationSynchroManuelle = Convert.ToInt32(strTabDetailEnreg[5]);
						int yearDS;
						int monthDS;
						int dayDS;
						int hourDS;
						int minutesDS;
						int secondsDS;
						if (strTabDetailEnreg[6] == "")
							silverSyncScript.dateDerniereSynchro = Convert.ToDateTime("01/01/1980");
						else
						{
							// Expects the year at characters 0-3, month at 5-6, day at 8-9, hour
							// at 11-12, minutes at 14-15 and seconds at 17-18, i.e. a
							// year-month-day hour:minute:second layout with single separators.
							yearDS = Convert.ToInt32(strTabDetailEnreg[6].Substring(0, 4));
							monthDS = Convert.ToInt32(strTabDetailEnreg[6].Substring(5, 2));
							dayDS = Convert.ToInt32(strTabDetailEnreg[6].Substring(8, 2));
							hourDS = Convert.ToInt32(strTabDetailEnreg[6].Substring(11, 2));
							minutesDS = Convert.ToInt32(strTabDetailEnreg[6].Substring(14, 2));
							secondsDS = Convert.ToInt32(strTabDetailEnreg[6].Substring(17, 2));
							silverSyncScript.dateDerniereSynchro = new DateTime(yearDS, monthDS, dayDS, hourDS, minutesDS, secondsDS);
						}
						// These two columns come from the workstation's parameter row, so the
						// flags are set when any returned row carries "X".
						if (strTabDetailEnreg[7] == "X")
							this.structureApplication.desactiverPosteOk = true;
						if (strTabDetailEnreg[8] == "X")
							this.structureApplication.desinstallerPosteOk = true;

						// A zero history count is stored as 1.
						silverSyncScript.nbHistoSucces = Convert.ToInt32(strTabDetailEnreg[9]);
						if (silverSyncScript.nbHistoSucces == 0)
							silverSyncScript.nbHistoSucces = 1;
						silverSyncScript.nbHistoEchecs = Convert.ToInt32(strTabDetailEnreg[10]);
						if (silverSyncScript.nbHistoEchecs == 0)
							silverSyncScript.nbHistoEchecs = 1;

						if (champHeuresIndisponibiliteOk)
							silverSyncScript.heuresIndisponibilite = strTabDetailEnreg[11];

						// Any value other than 1 enables the reminder check; only values 2 to 4
						// can actually produce a reminder.
						if (silverSyncScript.notificationSynchroManuelle != 1)
							this.notificationScriptManuelOk = true;

						this.cboScriptSelectionne.Items.Add(silverSyncScript.nomScript);
						this.listeDescriptifsScripts.Add(silverSyncScript);
					}
				}
			}
			else//exploitation en Bdd directe
			{
				//initialisation d'un objet Mysql
				MySqlCommand commandMysql = new MySqlCommand();
				MySqlDataReader reader = null;
				commandMysql.Connection = this.mySqlServeur.connexion;

				//execute la requête SQL
				if (!this.mySqlServeur.ExecRequeteLecture(ref commandMysql, ref reader, requeteStr, ref messagesLog))
					return false;

				this.listeDescriptifsScripts.Clear();
				this.cboScriptSelectionne.Items.Clear();

				bool hasAutoExecution = false;
				this.frequenceScriptAuto = 5;
				this.nomScriptAuto = "";
				this.notificationScriptManuelOk = false;
				this.structureApplication.desinstallerPosteOk = false;
				this.structureApplication.desactiverPosteOk = false;

				try
				{
				if (reader.HasRows)
				{
					// trace la colonne
					while (reader.Read())
					{
						SilverSyncScript silverSyncScript = new SilverSyncScript();

						silverSyncScript.nomScript = reader.GetString(0);
						silverSyncScript.descriptif = reader.GetString(1);
						if (!hasAutoExecution)
						{
							hasAutoExecution = reader.GetString(2) == "X";
							if (hasAutoExecution)
							{
								this.frequenceScriptAuto = reader.GetInt32(3);
								if (this.frequenceScriptAuto < 5) this.frequenceScriptAuto = 5;

								this.nomScriptAuto = silverSyncScript.nomScript;

								silverSyncScript.scriptAutoOk = true;
							}
						}
						silverSyncScript.typeHistoSynchro = reader.GetInt32(4);
						silverSyncScript.notificationSynchroManuelle = reader.GetInt32(5);

						try
						{
							// A date that cannot be read ends the load with the reader closed,
							// leaving the list partly rebuilt.
							silverSyncScript.dateDerniereSynchro = reader.IsDBNull(6) ? Convert.ToDateTime("01/01/1980") : reader.GetDateTime(6);
						}
						catch (Exception ex)
						{
							messagesLog.Add("");
							messagesLog.Add("**************************************************************************************************************");
							messagesLog.Add(string.Format("!!!! ERREUR !!!! - Date de dernière synchro : {0}", ex.Message));
							messagesLog.Add("**************************************************************************************************************");
							messagesLog.Add("");
							reader.Close();
							commandMysql.Dispose();

							return false;
						}

						if (reader.GetString(7) == "X")
							this.structureApplication.desactiverPosteOk = true;
						if (reader.GetString(8) == "X")
							this.structureApplication.desinstallerPosteOk = true;

						silverSyncScript.nbHistoSucces = reader.GetInt32(9);
						if (silverSyncScript.nbHistoSucces == 0)
							silverSyncScript.nbHistoSucces = 1;
						silverSyncScript.nbHistoEchecs = reader.GetInt32(10);
						if (silverSyncScript.nbHistoEchecs == 0)
							silverSyncScript.nbHistoEchecs = 1;

						if (champHeuresIndisponibiliteOk == true)
							silverSyncScript.heuresIndisponibilite = reader.GetString(11);

						if (silverSyncScript.notificationSynchroManuelle != 1)
							this.notificationScriptManuelOk = true;

						this.listeDescriptifsScripts.Add(silverSyncScript);
						this.cboScriptSelectionne.Items.Add(silverSyncScript.nomScript);
					}
				}
				}
				catch (Exception ex)
				{
					//valeur illisible dans un script (ex : NULL) : le lecteur est fermé pour les requêtes suivantes
					messagesLog.Add("");
					messagesLog.Add("**************************************************************************************************************");
					messagesLog.Add(string.Format("!!!! ERREUR !!!! - Lecture des scripts du poste : {0}", ex.Message));
					messagesLog.Add("**************************************************************************************************************");
					messagesLog.Add("");
					reader.Close();
					commandMysql.Dispose();

					return false;
				}

				reader.Close();
				commandMysql.Dispose();
			}

			// Restores the user's choice by name; if that script is no longer allowed the combo
			// keeps its new state with no selection.
			if (!string.IsNullOrEmpty(nomScriptSelectionne))
			{
				itemScriptIndex = this.cboScriptSelectionne.Items.IndexOf(nomScriptSelectionne);
				if (itemScriptIndex != -1) this.cboScriptSelectionne.SelectedIndex = itemScriptIndex;
			}
			else
			{
				if (this.cboScriptSelectionne.Items.Count > 0)
					this.cboScriptSelectionne.SelectedIndex = 0;
			}

			return true;
		}

		/// <summary>
		/// Lists the table's columns with SHOW COLUMNS and compares the first value of each row
		/// with nomChamp, exactly and case-sensitively. A failed query also returns false, so
		/// callers then leave the optional column out of their SELECT.
		/// </summary>
		private bool ChampDispoDansTableOk(mySqlBdd mySqlServeur, string nomTable, string nomChamp)
		{
			bool trouveOk = false;
			string requeteStr = "SHOW COLUMNS FROM " + nomTable;

			if (structureApplication.typeAccesWebservice)//exploitation par Webservices
			{
				string datas = "";
				bool retourOk = applExterne.GetWebServiceDatas(structureApplication.paramServeur, structureApplication.urlWebserviceServeur, string.Format("request={0}", requeteStr), "export-datas", ref messagesLog, false, ref datas);
				if (!retourOk)
					return false;

				if (datas != "")
				{
					string[] STR_SEP_1 = { "#s|E%p#" };
					string[] strTabEnregs = datas.Split(STR_SEP_1, StringSplitOptions.None);

					string[] STR_SEP_2 = { "#%S|Ep#" };
					foreach (string strTabEnreg in strTabEnregs)
					{
                        System.Windows.Forms.Application.DoEvents();
						string[] strTabDetailEnreg = strTabEnreg.Split(STR_SEP_2, StringSplitOptions.None);
						if (strTabDetailEnreg[0] == nomChamp)
						{
							trouveOk = true;
							break;
						}
					}
				}
			}
			else//exploitation en Bdd directe
			{
				//initialisation d'un objet Mysql
				MySqlCommand commandMysql = new MySqlCommand();
				MySqlDataReader reader = null;
				commandMysql.Connection = this.mySqlServeur.connexion;

				//execute la requête SQL
				if (!this.mySqlServeur.ExecRequeteLecture(ref commandMysql, ref reader, requeteStr, ref messagesLog))
					return false;

				if (reader.HasRows)
				{
					// trace la colonne
					while (reader.Read())
					{
						if (reader.GetString(0) == nomChamp)
						{
							trouveOk = true;
							break;
						}
					}
				}
				reader.Close();
				commandMysql.Dispose();
			}

			return trouveOk;
		}
		/// <summary>
		/// Reads the instructions of one script in ID order and appends them to the caller's list
		/// without clearing it. Up to five optional columns are probed and appended to the SELECT
		/// in a fixed order; the readers then advance indiceTabCol from 7 once per present column,
		/// so the append order and the read order must stay identical. Example: without
		/// SYS_MODE_ECHANGE but with the workstation extraction size, that size is read at index 8.
		/// </summary>
		private bool ChargeContenuScript(mySqlBdd mySqlServeur, string nomScript, ref List<SilverSyncScriptInstructions> listScriptsIntructions)
		{
			//test si champ "SYS_MODE_ECHANGE" est dispo dans table "sys_synchro_scripts_instructions"
			bool champModeEchangeOk = ChampDispoDansTableOk(mySqlServeur, "sys_synchro_scripts_instructions", "SYS_MODE_ECHANGE");
			bool champTaillePaquetExtractionPosteOk = ChampDispoDansTableOk(mySqlServeur, "sys_synchro_scripts_instructions", "SYS_TAILLE_PAQUET_HTTP_EXTRACTION_POSTE");
			bool champTaillePaquetIntegrationPosteOk = ChampDispoDansTableOk(mySqlServeur, "sys_synchro_scripts_instructions", "SYS_TAILLE_PAQUET_HTTP_INTEGRATION_POSTE");
			bool champTaillePaquetExtractionServeurOk = ChampDispoDansTableOk(mySqlServeur, "sys_synchro_scripts_instructions", "SYS_TAILLE_PAQUET_HTTP_EXTRACTION_SERVEUR");
			bool champTaillePaquetIntegrationServeurOk = ChampDispoDansTableOk(mySqlServeur, "sys_synchro_scripts_instructions", "SYS_TAILLE_PAQUET_HTTP_INTEGRATION_SERVEUR");

			string requeteStr = "SELECT SYS_NOM_TABLE, SYS_NOM_TABLE_PARTIEL, SYS_REQUETE_EXTRACTION_FROM, SYS_REQUETE_EXTRACTION_WHERE, SYS_TYPE_SYNCHRO, SYS_CHAMPS_PRIORITAIRES_SERVEUR, SYS_CHAMPS_PRIORITAIRES_POSTE, SYS_LISTE_TABLES_EXCLUES";
			if (champModeEchangeOk == true)
				requeteStr += ", sys_synchro_scripts_instructions.SYS_MODE_ECHANGE";
			if (champTaillePaquetExtractionPosteOk == true)
				requeteStr += ", sys_synchro_scripts_instructions.SYS_TAILLE_PAQUET_HTTP_EXTRACTION_POSTE";
			if (champTaillePaquetIntegrationPosteOk == true)
				requeteStr += ", sys_synchro_scripts_instructions.SYS_TAILLE_PAQUET_HTTP_INTEGRATION_POSTE";
			if (champTaillePaquetExtractionServeurOk == true)
				requeteStr += ", sys_synchro_scripts_instructions.SYS_TAILLE_PAQUET_HTTP_EXTRACTION_SERVEUR";
			if (champTaillePaquetIntegrationServeurOk == true)
				requeteStr += ", sys_synchro_scripts_instructions.SYS_TAILLE_PAQUET_HTTP_INTEGRATION_SERVEUR";

			requeteStr += " FROM sys_synchro_scripts_instructions, sys_synchro_scripts_names"
				+ " WHERE ID_SYS_SYNCHRO_SCRIPTS_NAMES = PID_SYS_SYNCHRO_SCRIPTS_NAMES"
				+ " AND SYS_NOM_SCRIPT = '" + MySqlHelper.EscapeString(nomScript ?? "") + "'"
				+ " ORDER BY ID_SYS_SYNCHRO_SCRIPTS_INSTRUCTIONS";

			if (structureApplication.typeAccesWebservice)//exploitation par Webservices
			{
				string datas = "";
				bool retourOk = applExterne.GetWebServiceDatas(structureApplication.paramServeur, structureApplication.urlWebserviceServeur, string.Format("request={0}", requeteStr), "export-datas", ref messagesLog, false, ref datas);
				if (!retourOk)
					return false;


				if (datas != "")
				{
					string[] STR_SEP_1 = { "#s|E%p#" };
					string[] strTabEnregs = datas.Split(STR_SEP_1, StringSplitOptions.None);

					string[] STR_SEP_2 = { "#%S|Ep#" };
					foreach (string strTabEnreg in strTabEnregs)
					{
                        System.Windows.Forms.Application.DoEvents();
						string[] strTabDetailEnreg = strTabEnreg.Split(STR_SEP_2, StringSplitOptions.None);

						SilverSyncScriptInstructions scriptInstructions = new SilverSyncScriptInstructions();

						scriptInstructions.nomTable = strTabDetailEnreg[0];
						scriptInstructions.nomTablePartiel = strTabDetailEnreg[1];
						scriptInstructions.requeteExtractionFROM = strTabDetailEnreg[2];
						scriptInstructions.requeteExtractionWHERE = strTabDetailEnreg[3];
						scriptInstructions.typeSynchro = Convert.ToInt32(strTabDetailEnreg[4]);
						scriptInstructions.champsPrioritairesServeur = strTabDetailEnreg[5];
						scriptInstructions.champsPrioritairesPoste = strTabDetailEnreg[6];
						// The exclusion list is split on commas without trimming, so the spaces
						// around names stay in the entries.
						scriptInstructions.listeTablesExclues = strTabDetailEnreg[7].Split(',');

						//mode echange "serveur" ou "webservices"
						int indiceTabCol = 7;
						if (champModeEchangeOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.modeEchange = Convert.ToInt32(strTabDetailEnreg[indiceTabCol]);
						}
						if (champTaillePaquetExtractionPosteOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.wsTaillePaquetExtractionPoste = Convert.ToInt32(strTabDetailEnreg[indiceTabCol]);
						}
						if (champTaillePaquetIntegrationPosteOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.wsTaillePaquetIntegrationPoste = Convert.ToInt32(strTabDetailEnreg[indiceTabCol]);
						}
						if (champTaillePaquetExtractionServeurOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.wsTaillePaquetExtractionServeur = Convert.ToInt32(strTabDetailEnreg[indiceTabCol]);
						}
						if (champTaillePaquetIntegrationServeurOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.wsTaillePaquetIntegrationServeur = Convert.ToInt32(strTabDetailEnreg[indiceTabCol]);
						}


						listScriptsIntructions.Add(scriptInstructions);
					}
				}
			}
			else//exploitation en Bdd directe
			{
				//initialisation d'un objet Mysql
				MySqlCommand commandMysql = new MySqlCommand();
				MySqlDataReader reader = null;
				commandMysql.Connection = this.mySqlServeur.connexion;

				commandMysql.CommandText = requeteStr;

				//execute la requête SQL
				if (!this.mySqlServeur.ExecRequeteLecture(ref commandMysql, ref reader, requeteStr, ref messagesLog))
					return false;

				if (reader.HasRows)
				{
					// trace la colonne
					while (reader.Read())
					{
						SilverSyncScriptInstructions scriptInstructions = new SilverSyncScriptInstructions();

						scriptInstructions.nomTable = reader.GetString(0);
						scriptInstructions.nomTablePartiel = reader.GetString(1);
						scriptInstructions.requeteExtractionFROM = reader.GetString(2);
						scriptInstructions.requeteExtractionWHERE = reader.GetString(3);
						scriptInstructions.typeSynchro = reader.GetInt32(4);
						scriptInstructions.champsPrioritairesServeur = reader.GetString(5);
						scriptInstructions.champsPrioritairesPoste = reader.GetString(6);
						scriptInstructions.listeTablesExclues = reader.GetString(7).Split(',');

						//mode echange "serveur" ou "webservices"
						int indiceTabCol = 7;
						if (champModeEchangeOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.modeEchange = reader.GetInt32(indiceTabCol);
						}
						if (champTaillePaquetExtractionPosteOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.wsTaillePaquetExtractionPoste = reader.GetInt32(indiceTabCol);
						}
						if (champTaillePaquetIntegrationPosteOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.wsTaillePaquetIntegrationPoste = reader.GetInt32(indiceTabCol);
						}
						if (champTaillePaquetExtractionServeurOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.wsTaillePaquetExtractionServeur = reader.GetInt32(indiceTabCol);
						}
						if (champTaillePaquetIntegrationServeurOk)
						{
							indiceTabCol = indiceTabCol + 1;
							scriptInstructions.wsTaillePaquetIntegrationServeur = reader.GetInt32(indiceTabCol);
						}

						listScriptsIntructions.Add(scriptInstructions);
					}
				}
				reader.Close();
				commandMysql.Dispose();
			}

			return true;
		}

		/// <summary>
		/// Exact, case-sensitive match on the name; returns null when the script is not in the last
		/// loaded list.
		/// </summary>
		private SilverSyncScript RendSilverSyncScript(string nomScript)
		{
			foreach (var silverSyncScript in this.listeDescriptifsScripts)
			{
				if (silverSyncScript.nomScript == nomScript)
					return silverSyncScript;
			}

			return null;
		}

		private void notifyIcon1_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking the tray icon brings the window back from the tray.
			Show();
			WindowState = FormWindowState.Normal;
		}

		private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
		{
		}

		private void cboScriptSelectionne_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cboScriptSelectionne.SelectedIndex == -1)
				return;

			// Works because listeDescriptifsScripts and the combo items are filled in the same
			// order.
			memDescriptifScript.Lines = new string[]
			{
				listeDescriptifsScripts[cboScriptSelectionne.SelectedIndex].descriptif
			};

			edtDerniereSynchro.Text = listeDescriptifsScripts[cboScriptSelectionne.SelectedIndex].dateDerniereSynchro.ToString("dd/MM/yyyy HH:mm:ss");
		}

		private void imgExecuteScript_Click(object sender, EventArgs e)
		{
			if (cboScriptSelectionne.SelectedIndex == -1)
			{
				MessageBox.Show("Veuillez sélectionner un script à exécuter", "Erreur");
			}
			else
				ExecuteScript(cboScriptSelectionne.SelectedItem.ToString());
		}

		/// <summary>
		/// Manual refresh: reconnects with logging, reloads the list and shows the messages in the
		/// journal only.
		/// </summary>
		private void imgActualiseListeScripts_Click(object sender, EventArgs e)
		{
			if (this.ActiveConnexion())
			{
				this.ChargeListeScriptsAutorisesPourPoste();
				AffecteLog(false);
			}
		}

		/// <summary>
		/// Sends a GET request to a page under urlSilvertoolPoste with desactiver-ok=1; the
		/// response stream is opened and closed without reading, and any error is ignored, so the
		/// run continues even if the request fails.
		/// </summary>
		private void DesactivationUserPoste(SilverSyncStructureApplication structureApplication)
		{
			try
			{
				WebClient client = new WebClient();

				string sURL = structureApplication.urlSilvertoolPoste + "/sources/interne/sync_bdd/sync_desactiver_silvertool_poste.php";
				sURL += "?cle=YOUR_ACCESS_KEY";
				sURL += "&desactiver-ok=1";

				Stream data = client.OpenRead(sURL);
				data.Close();
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Same request with desactiver-ok=0; also best effort with errors ignored.
		/// </summary>
		private void ReactivationUserPoste(SilverSyncStructureApplication structureApplication)
		{
			try
			{
				WebClient client = new WebClient();

				string sURL = structureApplication.urlSilvertoolPoste + "/sources/interne/sync_bdd/sync_desactiver_silvertool_poste.php";
				sURL += "?cle=YOUR_ACCESS_KEY";
				sURL += "&desactiver-ok=0";

				Stream data = client.OpenRead(sURL);
				data.Close();
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// When a properties password is configured, asks for it first: a wrong password shows a
		/// message and stops, and a cancelled prompt opens nothing. After the properties dialog
		/// returns OK, it reconnects, reloads the scripts, recreates the working directory if
		/// needed, removes a leftover trigger file and creates or repoints the watcher to the
		/// possibly new directory. ptesFormOpenOk stays set while either dialog is open and is
		/// cleared on every exit.
		/// </summary>
		private void MenuProprietes_Click(object sender, EventArgs e)
		{
			//contrôle si proprietesFenform déjà ouverte, alors return pour pas exécuter plusieurs fois le form
			if (this.ptesFormOpenOk)
				return;

			string scriptParamCryptage = "";

			bool mpOkDemande = true;
			if (!string.IsNullOrEmpty(this.structureApplication.mpProprietes))
			{
				mpOkDemande = false;

				//open modal mp du form
				ptesFormOpenOk = true;

				FenAccesProprietes fenMp = new FenAccesProprietes(scriptParamCryptage);
				DialogResult retour = fenMp.ShowDialog(this);
				if (retour == DialogResult.OK)
				{
					if (structureApplication.mpProprietes != fenMp.mp)
					{
						ptesFormOpenOk = false;
						MessageBox.Show("Mot de passe incorrect");
						fenMp.Dispose();
						return;
					}
					mpOkDemande = true;
				}
				fenMp.Dispose();
			}

			if (mpOkDemande)
			{
				//open modal details du form
				ptesFormOpenOk = true;

				FenProprietes fenPtesObj = new FenProprietes(structureApplication);
				DialogResult fenPtesResult = fenPtesObj.ShowDialog(this);
				fenPtesObj.Dispose();
				if (fenPtesResult == DialogResult.OK)
				{
					if (this.ActiveConnexion())
					{
						this.ChargeListeScriptsAutorisesPourPoste();
						AffecteLog(false);
					}

					//repertoire de travaille du poste Silvertool
					if (!string.IsNullOrEmpty(structureApplication.dirSilvertool) && !Directory.Exists(structureApplication.dirSilvertool))
					{
						try
						{
							Directory.CreateDirectory(structureApplication.dirSilvertool);
						}
						catch (Exception ex)
						{
							messagesLog.Add("");
							messagesLog.Add("**************************************************************************************************************");
							messagesLog.Add(string.Format("!!!! ERREUR !!!! - Création répertoire - {0}", ex.Message));
							messagesLog.Add("**************************************************************************************************************");
							messagesLog.Add("");
						}
					}

					if (Directory.Exists(structureApplication.dirSilvertool))
					{
						//suppression flag synchro.ok
						try
						{
							File.Delete(Path.Combine(structureApplication.dirSilvertool, "synchro.ok"));
						}
						catch (Exception ex)
						{
						}

						if (this.watcherTriggerSynchro == null)
							SynchroTriggeredBySilvertool(ref messagesLog);
						else
						{
							this.watcherTriggerSynchro.Path = structureApplication.dirSilvertool;
							this.watcherTriggerSynchro.EnableRaisingEvents = true;
						}
					}
				}
			}

			ptesFormOpenOk = false;
		}

		/// <summary>
		/// Runs the same quick table check as before each run but with its last argument true, then
		/// shows the result.
		/// </summary>
		private void MenuReparationTables_Click(object sender, EventArgs e)
		{
			structureApplication.CheckTablesPoste(lblProgression, ref messagesLog, "QUICK", true);
			AffecteLog();
		}

		private void MenuQuitter_Click(object sender, EventArgs e)
		{
			if (FermetureApplication())
			{
				Application.Exit();
			}
		}

		/// <summary>
		/// Refusing here also cancels the Application.Exit calls elsewhere, which is why those
		/// paths clear the in-progress flag first.
		/// </summary>
		private void SyncMainPanel_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(!FermetureApplication())
				e.Cancel = true;
		}

		/// <summary>
		/// Sets the designer's 60-second startup timer to 500 ms, so the first connection and list
		/// load happen shortly after the form exists rather than in the constructor.
		/// </summary>
		private void SyncMainPanel_Load(object sender, EventArgs e)
		{
			Application.DoEvents();
			sizeDuringLoading = false;

			try
			{
				System.Windows.Forms.ToolTip toolTip1 = new System.Windows.Forms.ToolTip();
				toolTip1.SetToolTip(this.imgExecuteScript, "Exécution du script sélectionné");

				toolTip1.SetToolTip(this.imgActualiseListeScripts, "Actualise la liste des scripts");

				toolTip1.SetToolTip(this.imgCancelScript, "Annulation du script en cours");
			}
			catch (Exception ex)
			{
				messagesLog.Add("");
				messagesLog.Add("**************************************************************************************************************");
				messagesLog.Add(string.Format("!!!! ERREUR !!!! - Bulle d'aide sur les boutons - {0}", ex.Message));
				messagesLog.Add("**************************************************************************************************************");
				messagesLog.Add("");
			}

			this.TimerDemarrage.Enabled = true;
			this.TimerDemarrage.Interval = 500;
		}

		/// <summary>
		/// One-shot startup work; the automatic trigger timer is enabled only after this first
		/// connection attempt.
		/// </summary>
		private void timerDemarrage_Tick(object sender, EventArgs e)
		{
			this.TimerDemarrage.Enabled = false;

			if (this.ActiveConnexion())
			{
				this.ChargeListeScriptsAutorisesPourPoste();
				AffecteLog(false);
			}

			this.TimerSynchroAutomatique.Enabled = true;
		}

		/// <summary>
		/// Every minute, when idle, reconnects quietly and refreshes the script list so the status
		/// icons and combo follow server availability.
		/// </summary>
		private void TimerCtrlConnexionOk_Tick(object sender, EventArgs e)
		{
			//contrôle reconnexion serveur
			if ((synchroEnCoursOk || ptesFormOpenOk) || notificationAfficheeOk)
				return;

			if (this.ActiveConnexion(false))//pas d'affect log pour éviter de saturer la liste
			{
				this.ChargeListeScriptsAutorisesPourPoste();
				AffecteLog(false);
			}
		}
		/// <summary>
		/// Fires every 5 s. In command-line mode the timer is switched off: -F, -M or -U resolve
		/// the given name case-insensitively against the loaded list and run it once, and nothing
		/// runs if no name matches. In -A mode the first auto-flagged script, or else the first
		/// script, runs whenever the frequency has elapsed, and the timer is switched back on.
		/// Otherwise nomScriptAuto runs on its frequency. The manual-sync reminder check follows in
		/// every mode.
		/// </summary>
		private void TimerDeclenchementSynchro_Tick(object sender, EventArgs e)
		{
			//pas de déclenchement en cas de synchro, de config parametres ou de notification en cours
			if (synchroEnCoursOk || ptesFormOpenOk || notificationAfficheeOk)
				return;

			DateTime dateCourant = System.DateTime.Now;

			//script auto
			if (ligCmdScriptAuto || !string.IsNullOrEmpty(ligCmdScriptDefini))//pour execution dans une ligne de commande avec script mini 5s
			{
				TimerSynchroAutomatique.Enabled = false;

				if (!string.IsNullOrEmpty(ligCmdScriptDefini))
				{
					foreach (var unScript in this.listeDescriptifsScripts)
					{
						if (string.Equals(ligCmdScriptDefini, unScript.nomScript, StringComparison.OrdinalIgnoreCase))
						{
							ligCmdNomScriptAExecuter = unScript.nomScript;
							break;
						}
					}
					if (!string.IsNullOrEmpty(ligCmdNomScriptAExecuter))
					{
						ExecuteScript(ligCmdNomScriptAExecuter);
					}
				}
				else
				{
					if (listeDescriptifsScripts.Count > 0)
					{
						//exécution script sur premier script trouvé potentiel
						foreach (SilverSyncScript unScript in listeDescriptifsScripts)
						{
							if (unScript.scriptAutoOk)
							{
								ligCmdNomScriptAExecuter = unScript.nomScript;
								break;
							}
						}
						// ligCmdNomScriptAExecuter is emptied by FinScript, so the script choice
						// is made again on each -A tick.
						if (string.IsNullOrEmpty(ligCmdNomScriptAExecuter))
							ligCmdNomScriptAExecuter = listeDescriptifsScripts[0].nomScript;

						if (this.dateDerniereSynchroAuto.AddSeconds(frequenceScriptAuto) < dateCourant)//5 secs minimum en ligne de commande
							ExecuteScript(ligCmdNomScriptAExecuter);
						TimerSynchroAutomatique.Enabled = true;//attente du prochain tick : le script est relancé à sa fréquence
					}
				}
			}
			else if (!string.IsNullOrEmpty(this.nomScriptAuto))
			{
				if (this.dateDerniereSynchroAuto.AddSeconds(this.frequenceScriptAuto) < dateCourant)
					ExecuteScript(this.nomScriptAuto);
			}

			//Notification pour synchro manuelle des scripts
			if (notificationScriptManuelOk)
			{
				// Reminders are only given while the window sits minimised in the tray.
				if (this.WindowState != FormWindowState.Minimized)
					return;//stop si app pas dans le tray

				//1 heure avant d'effectuer une nouvelle notification
				if (dateDerniereNotification.AddHours(1) >= dateCourant)
					return;

				// The list is reloaded without ActiveConnexion, so it uses the connections from
				// the last check.
				this.ChargeListeScriptsAutorisesPourPoste();

				List<SilverSyncScript> notificationsListView = new List<SilverSyncScript>();
				foreach (var unScript in this.listeDescriptifsScripts)
				{
					if (unScript.notificationSynchroManuelle > 1 && unScript.notificationSynchroManuelle <= 4)
					{
						DateTime maintenant = System.DateTime.Now;
						DateTime dateJourCourant = new DateTime(maintenant.Year, maintenant.Month, maintenant.Day);
						DateTime dateJourDerniereSynchro = new DateTime(unScript.dateDerniereSynchro.Year, unScript.dateDerniereSynchro.Month, unScript.dateDerniereSynchro.Day);

						switch (unScript.notificationSynchroManuelle)
						{
							case 2://1 jour
								dateJourDerniereSynchro = dateJourDerniereSynchro.AddDays(1);
								break;
							case 3://1 semaine
								dateJourDerniereSynchro = dateJourDerniereSynchro.AddDays(7);
								break;
							case 4://1 mois
								dateJourDerniereSynchro = dateJourDerniereSynchro.AddDays(30);
								break;
						}

						// Compares whole days: with a last sync on day D and a weekly setting, the
						// limit is D + 7 and the reminder appears from D + 8 onward.
						if (dateJourDerniereSynchro < dateJourCourant)
						{
							notificationsListView.Add(unScript);
						}
					}
				}

				if (notificationsListView.Count > 0)
				{
					notificationAfficheeOk = true;
					var fenNotification = new FNotificationSynchroManuelle(this, notificationsListView);
					fenNotification.Show(this);
				}
			}
		}

		/// <summary>
		/// Opens the cancel window non-modally so the run's message pumping keeps it responsive.
		/// </summary>
		private void imgCancelScript_Click(object sender, EventArgs e)
		{
			FAnnulerScript fenetre = new FAnnulerScript(this);
			fenetre.Show(this);
		}

		/// <summary>
		/// Hides the taskbar button while minimised and shows it otherwise, then shows the progress
		/// window again if a run is in progress.
		/// </summary>
		private void SyncMainPanel_Resize(object sender, EventArgs e)
		{
			if (sizeDuringLoading)
				return;

			if (WindowState == FormWindowState.Minimized)
				this.ShowInTaskbar = false;
			else
				this.ShowInTaskbar = true;

            try
            {
                if (fFMsgSynchroEnCours != null)
                    fFMsgSynchroEnCours.Show(this);
            }
            catch (Exception ex)
            {
            }
		}

		public async Task<int> HttpRequestExecuteAsync(SilverSyncStructureApplication structureApplication, SilverSyncScript syncScript, DateTime _startChronoTime, string nouveauNoSerieSysteme)
		{
			string sURL = structureApplication.urlSilvertoolPoste + "/sources/interne/sync_bdd/sync_exec.php?config-conf=/dossiers/" + structureApplication.nomDossier + "/system/config.conf";
			sURL += "&repertoire-tmp=/dossiers/" + structureApplication.nomDossier + "/work/tmp";

			if (sURL.IndexOf("http://") == -1 && sURL.IndexOf("https://") == -1)
				sURL = "http://" + sURL;

			HttpClient httpClient = new HttpClient();
			httpClient.Timeout = TimeSpan.FromMilliseconds(9000000);//2h30/longue pour grosse execution de proc
			String contents = "";
			try
			{
				var httpResponse = await httpClient.GetAsync(sURL);
				contents = await httpResponse.Content.ReadAsStringAsync();
				ReactivationUserPoste(structureApplication);
				if (contents != "ok")
				{
					AffecteLog("");
					messagesLog.Add("**************************************************************************************************************");
					messagesLog.Add("!!!! ERREUR - Restructuration de la base de données !!!!");
					messagesLog.Add(sURL);
					messagesLog.Add(contents);
					messagesLog.Add("**************************************************************************************************************");
					AffecteLog();
					FinScript(false, syncScript,_startChronoTime);
					return 0;
				}
			}
			catch (Exception ex)
			{
				ReactivationUserPoste(structureApplication);
				AffecteLog("");
				messagesLog.Add("**************************************************************************************************************");
				messagesLog.Add(string.Format("!!!! ERREUR !!!! - {0}", ex.ToString()));
				messagesLog.Add("**************************************************************************************************************");
				AffecteLog();
				FinScript(false, syncScript,_startChronoTime);
				return 0;
			}

			structureApplication.SetNoSeriesSourcesSysteme(100, nouveauNoSerieSysteme);
			AffecteLog("Synchronisation du : SYSTEME réussie");

			bool retourOk = Synchronisation_Suite(syncScript);
			FinScript(retourOk, syncScript,_startChronoTime);

			return 0;
		}

		/// <summary>
		/// Refuses while a run is in progress. Asks for confirmation only when the window is
		/// visible and no command-line script is pending, then closes both connections and allows
		/// the exit.
		/// </summary>
		public bool FermetureApplication()
		{
			if(synchroEnCoursOk)
                return false;

			if (WindowState != FormWindowState.Minimized && string.IsNullOrEmpty(ligCmdNomScriptAExecuter))
			{
				DialogResult dr = MessageBox.Show("Attention, la fermeture de Silvertool-sync ne permettra plus la synchronisation des données avec le serveur", "Fermeture de Silvertool-sync", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (dr == DialogResult.No)
				{
					return false;
				}
			}

			if (this.mySqlServeur != null)
				this.mySqlServeur.FermeConnexion(ref messagesLog);
			if (this.mySqlPoste != null)
				this.mySqlPoste.FermeConnexion(ref messagesLog);

			return true;
		}

		/// <summary>
		/// Each true call creates a fresh progress window, and false closes it and clears the
		/// reference; callers keep true and false calls paired.
		/// </summary>
		public void ChangeSynchroEnCoursOk(bool b)
		{
			synchroEnCoursOk = b;

			if (b == true)
			{
				fFMsgSynchroEnCours = new FMsgSynchroEnCours();
				fFMsgSynchroEnCours.Show(this);
			}
			else
			{
				if (fFMsgSynchroEnCours != null)
				{
					fFMsgSynchroEnCours.Close();
					fFMsgSynchroEnCours = null;
				}
			}
		}

		/// <summary>
		/// Empties sql_mode for the workstation session; the statement is placed in CommandText and
		/// the text argument is left empty.
		/// </summary>
		public void ChangeParametresMyIniPoste()
		{
			MySqlCommand commandMysql = new MySqlCommand();
			commandMysql.Connection = this.mySqlPoste.connexion;
			commandMysql.CommandText = "SET SESSION sql_mode = ''";
			this.mySqlPoste.ExecRequeteDirecte(ref commandMysql, ref messagesLog, "");
			commandMysql.Dispose();
		}

		/// <summary>
		/// In command-line mode, shows and raises the window with the script controls disabled so a
		/// failure stays visible; in interactive mode it does nothing and the app stays in the
		/// tray.
		/// </summary>
		private void AfficheMainForm()
		{
			//test si exécution ligne de commande : on affiche main form
			if (ligCmdScriptAuto || !string.IsNullOrEmpty(ligCmdScriptDefini))
			{
				//affiche formMain
				cboScriptSelectionne.Enabled = false;
				imgExecuteScript.Enabled = false;
				imgActualiseListeScripts.Enabled = false;
				Show();
				WindowState = FormWindowState.Normal;
				this.BringToFront();
			}
		}

		private void label4_Click(object sender, EventArgs e)
		{

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the window from fixed designer values. Timer settings that matter at run time:
		/// TimerSynchroAutomatique ticks every 5000 ms once enabled by timerDemarrage_Tick,
		/// TimerDemarrage is set to 500 ms in SyncMainPanel_Load, and TimerCtrlConnexionOk starts
		/// enabled with a 60000 ms interval.
		/// </summary>
		private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncMainPanel));
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.MenuPrincipal = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.MenuProprietes = new System.Windows.Forms.ToolStripMenuItem();
			this.MenuReparationTables = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.MenuQuitter = new System.Windows.Forms.ToolStripMenuItem();
			this.TimerSynchroAutomatique = new System.Windows.Forms.Timer(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.cboScriptSelectionne = new System.Windows.Forms.ComboBox();
			this.memDescriptifScript = new System.Windows.Forms.RichTextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lstJournal = new System.Windows.Forms.ListBox();
			this.lblServeur = new System.Windows.Forms.Label();
			this.lblPoste = new System.Windows.Forms.Label();
			this.LigneEtat = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.lblProgression2 = new System.Windows.Forms.Label();
			this.lblProgression = new System.Windows.Forms.Label();
			this.TimerDemarrage = new System.Windows.Forms.Timer(this.components);
			this.imgActualiseListeScripts = new System.Windows.Forms.PictureBox();
			this.imgCancelScript = new System.Windows.Forms.PictureBox();
			this.Logo = new System.Windows.Forms.PictureBox();
			this.statutConnexionPosteNO = new System.Windows.Forms.PictureBox();
			this.statutConnexionPosteYES = new System.Windows.Forms.PictureBox();
			this.statutConnexionServeurNO = new System.Windows.Forms.PictureBox();
			this.statutConnexionServeurYES = new System.Windows.Forms.PictureBox();
			this.imgExecuteScript = new System.Windows.Forms.PictureBox();
			this.TimerCtrlConnexionOk = new System.Windows.Forms.Timer(this.components);
			this.edtDerniereSynchro = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.MenuPrincipal.SuspendLayout();
			this.panel1.SuspendLayout();
			this.LigneEtat.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgActualiseListeScripts)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgCancelScript)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Logo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statutConnexionPosteNO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statutConnexionPosteYES)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statutConnexionServeurNO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statutConnexionServeurYES)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgExecuteScript)).BeginInit();
			this.SuspendLayout();
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.BalloonTipText = "Connecteur Silvertool-Sync";
			this.notifyIcon1.ContextMenuStrip = this.MenuPrincipal;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "SilverTool-Sync";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
			// 
			// MenuPrincipal
			// 
			this.MenuPrincipal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuProprietes,
            this.MenuReparationTables,
            this.toolStripSeparator1,
            this.MenuQuitter});
			this.MenuPrincipal.Name = "ConteneurPrincipal";
			this.MenuPrincipal.Size = new System.Drawing.Size(187, 76);
			// 
			// MenuProprietes
			// 
			this.MenuProprietes.Name = "MenuProprietes";
			this.MenuProprietes.Size = new System.Drawing.Size(186, 22);
			this.MenuProprietes.Text = "Propriétés";
			this.MenuProprietes.Click += new System.EventHandler(this.MenuProprietes_Click);
			// 
			// MenuReparationTables
			// 
			this.MenuReparationTables.Name = "MenuReparationTables";
			this.MenuReparationTables.Size = new System.Drawing.Size(186, 22);
			this.MenuReparationTables.Text = "Réparation des tables";
			this.MenuReparationTables.Click += new System.EventHandler(this.MenuReparationTables_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(183, 6);
			// 
			// MenuQuitter
			// 
			this.MenuQuitter.Name = "MenuQuitter";
			this.MenuQuitter.Size = new System.Drawing.Size(186, 22);
			this.MenuQuitter.Text = "Quitter";
			this.MenuQuitter.Click += new System.EventHandler(this.MenuQuitter_Click);
			// 
			// TimerSynchroAutomatique
			// 
			this.TimerSynchroAutomatique.Interval = 5000;
			this.TimerSynchroAutomatique.Tick += new System.EventHandler(this.TimerDeclenchementSynchro_Tick);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(130, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(225, 18);
			this.label1.TabIndex = 1;
			this.label1.Text = "Sélectionner le script à exécuter :";
			// 
			// cboScriptSelectionne
			// 
			this.cboScriptSelectionne.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboScriptSelectionne.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cboScriptSelectionne.FormattingEnabled = true;
			this.cboScriptSelectionne.Location = new System.Drawing.Point(133, 30);
			this.cboScriptSelectionne.MaxDropDownItems = 20;
			this.cboScriptSelectionne.Name = "cboScriptSelectionne";
			this.cboScriptSelectionne.Size = new System.Drawing.Size(546, 24);
			this.cboScriptSelectionne.TabIndex = 2;
			this.cboScriptSelectionne.SelectedIndexChanged += new System.EventHandler(this.cboScriptSelectionne_SelectedIndexChanged);
			// 
			// memDescriptifScript
			// 
			this.memDescriptifScript.Enabled = false;
			this.memDescriptifScript.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.memDescriptifScript.Location = new System.Drawing.Point(133, 59);
			this.memDescriptifScript.Name = "memDescriptifScript";
			this.memDescriptifScript.Size = new System.Drawing.Size(546, 34);
			this.memDescriptifScript.TabIndex = 4;
			this.memDescriptifScript.Text = "";
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.Add(this.lstJournal);
			this.panel1.Location = new System.Drawing.Point(1, 137);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1124, 329);
			this.panel1.TabIndex = 8;
			// 
			// lstJournal
			// 
			this.lstJournal.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstJournal.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstJournal.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lstJournal.FormattingEnabled = true;
			this.lstJournal.HorizontalScrollbar = true;
			this.lstJournal.ItemHeight = 16;
			this.lstJournal.Location = new System.Drawing.Point(0, 0);
			this.lstJournal.Name = "lstJournal";
			this.lstJournal.Size = new System.Drawing.Size(1124, 329);
			this.lstJournal.TabIndex = 1;
			// 
			// lblServeur
			// 
			this.lblServeur.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblServeur.AutoSize = true;
			this.lblServeur.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblServeur.Location = new System.Drawing.Point(894, 65);
			this.lblServeur.Name = "lblServeur";
			this.lblServeur.Size = new System.Drawing.Size(190, 18);
			this.lblServeur.TabIndex = 13;
			this.lblServeur.Text = "Connexion avec le serveur :";
			// 
			// lblPoste
			// 
			this.lblPoste.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPoste.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPoste.Location = new System.Drawing.Point(801, 17);
			this.lblPoste.Name = "lblPoste";
			this.lblPoste.Size = new System.Drawing.Size(282, 18);
			this.lblPoste.TabIndex = 14;
			this.lblPoste.Text = "Connexion avec le poste :";
			this.lblPoste.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// LigneEtat
			// 
			this.LigneEtat.Controls.Add(this.label4);
			this.LigneEtat.Controls.Add(this.lblProgression2);
			this.LigneEtat.Controls.Add(this.lblProgression);
			this.LigneEtat.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.LigneEtat.Location = new System.Drawing.Point(0, 466);
			this.LigneEtat.Name = "LigneEtat";
			this.LigneEtat.Size = new System.Drawing.Size(1127, 25);
			this.LigneEtat.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(917, 4);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(208, 13);
			this.label4.TabIndex = 3;
			this.label4.Text = "Logisoft Conseil - Version 24.12.1";
			this.label4.Click += new System.EventHandler(this.label4_Click);
			// 
			// lblProgression2
			// 
			this.lblProgression2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgression2.Location = new System.Drawing.Point(491, 1);
			this.lblProgression2.Name = "lblProgression2";
			this.lblProgression2.Size = new System.Drawing.Size(332, 19);
			this.lblProgression2.TabIndex = 2;
			this.lblProgression2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblProgression
			// 
			this.lblProgression.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgression.Location = new System.Drawing.Point(6, 1);
			this.lblProgression.Name = "lblProgression";
			this.lblProgression.Size = new System.Drawing.Size(476, 19);
			this.lblProgression.TabIndex = 0;
			this.lblProgression.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TimerDemarrage
			// 
			this.TimerDemarrage.Interval = 60000;
			this.TimerDemarrage.Tick += new System.EventHandler(this.timerDemarrage_Tick);
			// 
			// imgActualiseListeScripts
			// 
			this.imgActualiseListeScripts.Image = global::SilverToolSync.Properties.Resources.Synchronize3;
			this.imgActualiseListeScripts.Location = new System.Drawing.Point(721, 28);
			this.imgActualiseListeScripts.Name = "imgActualiseListeScripts";
			this.imgActualiseListeScripts.Size = new System.Drawing.Size(32, 32);
			this.imgActualiseListeScripts.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.imgActualiseListeScripts.TabIndex = 24;
			this.imgActualiseListeScripts.TabStop = false;
			this.imgActualiseListeScripts.Click += new System.EventHandler(this.imgActualiseListeScripts_Click);
			// 
			// imgCancelScript
			// 
			this.imgCancelScript.Image = global::SilverToolSync.Properties.Resources.Media_Stop;
			this.imgCancelScript.Location = new System.Drawing.Point(6, 99);
			this.imgCancelScript.Name = "imgCancelScript";
			this.imgCancelScript.Size = new System.Drawing.Size(32, 32);
			this.imgCancelScript.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.imgCancelScript.TabIndex = 23;
			this.imgCancelScript.TabStop = false;
			this.imgCancelScript.Visible = false;
			this.imgCancelScript.Click += new System.EventHandler(this.imgCancelScript_Click);
			// 
			// Logo
			// 
			this.Logo.Image = global::SilverToolSync.Properties.Resources.logo_silvertool;
			this.Logo.Location = new System.Drawing.Point(6, 10);
			this.Logo.Name = "Logo";
			this.Logo.Size = new System.Drawing.Size(103, 83);
			this.Logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Logo.TabIndex = 19;
			this.Logo.TabStop = false;
			// 
			// statutConnexionPosteNO
			// 
			this.statutConnexionPosteNO.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.statutConnexionPosteNO.Image = ((System.Drawing.Image)(resources.GetObject("statutConnexionPosteNO.Image")));
			this.statutConnexionPosteNO.InitialImage = null;
			this.statutConnexionPosteNO.Location = new System.Drawing.Point(1083, 10);
			this.statutConnexionPosteNO.Name = "statutConnexionPosteNO";
			this.statutConnexionPosteNO.Size = new System.Drawing.Size(32, 32);
			this.statutConnexionPosteNO.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.statutConnexionPosteNO.TabIndex = 18;
			this.statutConnexionPosteNO.TabStop = false;
			// 
			// statutConnexionPosteYES
			// 
			this.statutConnexionPosteYES.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.statutConnexionPosteYES.Image = ((System.Drawing.Image)(resources.GetObject("statutConnexionPosteYES.Image")));
			this.statutConnexionPosteYES.Location = new System.Drawing.Point(1083, 10);
			this.statutConnexionPosteYES.Name = "statutConnexionPosteYES";
			this.statutConnexionPosteYES.Size = new System.Drawing.Size(32, 32);
			this.statutConnexionPosteYES.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.statutConnexionPosteYES.TabIndex = 17;
			this.statutConnexionPosteYES.TabStop = false;
			this.statutConnexionPosteYES.Visible = false;
			// 
			// statutConnexionServeurNO
			// 
			this.statutConnexionServeurNO.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.statutConnexionServeurNO.Image = ((System.Drawing.Image)(resources.GetObject("statutConnexionServeurNO.Image")));
			this.statutConnexionServeurNO.InitialImage = null;
			this.statutConnexionServeurNO.Location = new System.Drawing.Point(1083, 58);
			this.statutConnexionServeurNO.Name = "statutConnexionServeurNO";
			this.statutConnexionServeurNO.Size = new System.Drawing.Size(32, 32);
			this.statutConnexionServeurNO.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.statutConnexionServeurNO.TabIndex = 16;
			this.statutConnexionServeurNO.TabStop = false;
			// 
			// statutConnexionServeurYES
			// 
			this.statutConnexionServeurYES.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.statutConnexionServeurYES.Image = ((System.Drawing.Image)(resources.GetObject("statutConnexionServeurYES.Image")));
			this.statutConnexionServeurYES.Location = new System.Drawing.Point(1083, 58);
			this.statutConnexionServeurYES.Name = "statutConnexionServeurYES";
			this.statutConnexionServeurYES.Size = new System.Drawing.Size(32, 32);
			this.statutConnexionServeurYES.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.statutConnexionServeurYES.TabIndex = 15;
			this.statutConnexionServeurYES.TabStop = false;
			this.statutConnexionServeurYES.Visible = false;
			// 
			// imgExecuteScript
			// 
			this.imgExecuteScript.Image = ((System.Drawing.Image)(resources.GetObject("imgExecuteScript.Image")));
			this.imgExecuteScript.Location = new System.Drawing.Point(683, 28);
			this.imgExecuteScript.Name = "imgExecuteScript";
			this.imgExecuteScript.Size = new System.Drawing.Size(32, 32);
			this.imgExecuteScript.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.imgExecuteScript.TabIndex = 10;
			this.imgExecuteScript.TabStop = false;
			this.imgExecuteScript.Click += new System.EventHandler(this.imgExecuteScript_Click);
			// 
			// TimerCtrlConnexionOk
			// 
			this.TimerCtrlConnexionOk.Enabled = true;
			this.TimerCtrlConnexionOk.Interval = 60000;
			this.TimerCtrlConnexionOk.Tick += new System.EventHandler(this.TimerCtrlConnexionOk_Tick);
			// 
			// edtDerniereSynchro
			// 
			this.edtDerniereSynchro.Location = new System.Drawing.Point(331, 103);
			this.edtDerniereSynchro.Name = "edtDerniereSynchro";
			this.edtDerniereSynchro.ReadOnly = true;
			this.edtDerniereSynchro.Size = new System.Drawing.Size(144, 20);
			this.edtDerniereSynchro.TabIndex = 25;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(130, 106);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(191, 13);
			this.label2.TabIndex = 26;
			this.label2.Text = "Dernière synchronisation effectuée le  :";
			// 
			// SyncMainPanel
			// 
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1127, 491);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.edtDerniereSynchro);
			this.Controls.Add(this.imgActualiseListeScripts);
			this.Controls.Add(this.imgCancelScript);
			this.Controls.Add(this.Logo);
			this.Controls.Add(this.LigneEtat);
			this.Controls.Add(this.statutConnexionPosteNO);
			this.Controls.Add(this.statutConnexionPosteYES);
			this.Controls.Add(this.statutConnexionServeurNO);
			this.Controls.Add(this.statutConnexionServeurYES);
			this.Controls.Add(this.lblPoste);
			this.Controls.Add(this.lblServeur);
			this.Controls.Add(this.imgExecuteScript);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.memDescriptifScript);
			this.Controls.Add(this.cboScriptSelectionne);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SyncMainPanel";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Silvertool-Sync - Synchronisation Poste/Serveur pour Silvertool";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SyncMainPanel_FormClosing);
			this.Load += new System.EventHandler(this.SyncMainPanel_Load);
			this.Shown += new System.EventHandler(this.SyncMainPanel_Shown);
			this.Resize += new System.EventHandler(this.SyncMainPanel_Resize);
			this.MenuPrincipal.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.LigneEtat.ResumeLayout(false);
			this.LigneEtat.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgActualiseListeScripts)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgCancelScript)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Logo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statutConnexionPosteNO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statutConnexionPosteYES)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statutConnexionServeurNO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statutConnexionServeurYES)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgExecuteScript)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private NotifyIcon notifyIcon1;

		private ContextMenuStrip MenuPrincipal;

		private ToolStripMenuItem MenuQuitter;

		/// <summary>
		/// Public so other forms can pause or resume automatic runs.
		/// </summary>
		public Timer TimerSynchroAutomatique;

		private ToolStripSeparator toolStripSeparator1;

		private Label label1;

		private ComboBox cboScriptSelectionne;

		private RichTextBox memDescriptifScript;

		private Panel panel1;

		private ListBox lstJournal;

		private ToolStripMenuItem MenuProprietes;

		private PictureBox imgExecuteScript;

		private Label lblServeur;

		private Label lblPoste;

		private PictureBox statutConnexionServeurNO;

		private PictureBox statutConnexionServeurYES;

		private PictureBox statutConnexionPosteNO;

		private PictureBox statutConnexionPosteYES;

		private Panel LigneEtat;

		private Timer TimerDemarrage;

		private Label lblProgression2;

		protected PictureBox Logo;

		private Label label4;

		private PictureBox imgCancelScript;

		private PictureBox imgActualiseListeScripts;

		/// <summary>
		/// Public progress label, also passed to the transfer and table-check methods, which write
		/// their progress to it.
		/// </summary>
		public  Label lblProgression;

		public Timer TimerCtrlConnexionOk;

		private ToolStripMenuItem MenuReparationTables;

		private TextBox edtDerniereSynchro;

		private Label label2;
	}
}
