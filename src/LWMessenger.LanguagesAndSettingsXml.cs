/*
 * Handles the main form's language, settings and menu work: creating, checking and importing the
 * language database, registering default translations and pushing the current ones to the form,
 * senders and message queues. It also reads and writes the plain-text XML settings file and moves
 * settings from the old plain-text database into it. Settings flow through the miscSettings
 * object, the system user plus the UsersListView items, and the server's network settings and
 * previous hosts. The language tables must be rebuilt in a set order: new LanguageStrings,
 * register defaults, load tables, apply strings, refill the combo box. LWServer receives several
 * of these methods as callbacks.
 */
using BRATEVEL.BTD.Common;
using BRATEVEL.BTD.Server;
using BRATEVEL.Common;
using BRATEVEL.XMLClientSettings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace LW_Messenger
{
    public partial class LWMessenger : Form, IFormAlignment
    {
        /// <summary>
        /// Logs the translated client-limit message, raises tooManyClients and records ClientLimit
        /// as the server's disconnect reason.
        /// </summary>
        private void ReportTooManyClients()
        {
            activityLogFile.Write(TranslateMainForm("MaxClientsAlreadyConnectedCloseTheApplication"));
            tooManyClients = true;
            _lWServer.disconnectReason = LWServer.DisconnectReason.ClientLimit;
        }
        /// <summary>
        /// Unlike the client-limit case, this logs a fixed English string and sets no flag; only
        /// the disconnect reason changes to BadUser.
        /// </summary>
        private void ReportBadUser()
        {
            activityLogFile.Write("Bad Username or Password");
            _lWServer.disconnectReason = LWServer.DisconnectReason.BadUser;
        }

        private void FreezeTextBoxUpdateSwDebugLogCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is set with OR and cleared with AND of its complement, so any other
            // TextBoxOptions bits are kept.
            if (FreezeTextBoxUpdateSwDebugLogCheckBox.Checked)
            {
                _swDebugLogFile.TextBoxOptions |= GenericLogFile.OptionFlags.FreezeTextBoxUpdate;
            }
            else
            {
                _swDebugLogFile.TextBoxOptions &= ~GenericLogFile.OptionFlags.FreezeTextBoxUpdate;
                // The refresh is requested only when unfreezing, not when the freeze is turned on.
                _swDebugLogFile.TextBoxRefresh();
            }
        }

        private void CreateLanguageDatabaseButton_Click(object sender, EventArgs e)
        {
            // The previous cursor is saved so both branches can restore it before any message box
            // appears.
            Cursor previousCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // DoEvents lets pending window messages run so the wait cursor is drawn before the
            // CreateNew call blocks the UI thread.
            Application.DoEvents();
            if (!_languageStrings.CreateNew())
            {
                Cursor.Current = previousCursor;
                MessageBox.Show("Language Database write Error");
            }
            else
            {
                Cursor.Current = previousCursor;
                // After a new database is created the chosen language is reset to English and the
                // built-in defaults are put in use before names are read back.
                miscSettings.LanguageName = "English";
                _languageStrings.UseDefault();
                // The fallback is set only if the names were read, and the language is taken from
                // the database only if both steps succeed; on either failure the defaults from
                // UseDefault stay in force.
                if (!_languageStrings.ReadLanguageNames())
                {
                    MessageBox.Show("Language Database Error.Default language strings will be used");
                }
                else if (!_languageStrings.SetFallbackLanguage())
                {
                    MessageBox.Show("Language Database Error.Default language strings will be used");
                }
                else
                {
                    SetLanguageFromDBName();
                }
                // The combo box is refilled and its selection set on every success path, including
                // the two error paths above.
                LoadLanguageComboBox();
                SetLanguageIndex(miscSettings.LanguageName);
                MessageBox.Show("Done", "Creating Language Database");
            }
        }

        /// <summary>
        /// Registers the default text for every form by building a throwaway instance of each with
        /// the shared LanguageStrings and calling its AddDefaultTranslations. Generic entries come
        /// first and the settings and sent-message entries last. SetupAndLoadLanguageTables calls
        /// this before the tables are loaded.
        /// </summary>
        private void SetupAllDefaultTranslations()
        {
            AddDefaultGenericTranslationsAllApps();
            AddDefaultGenericTranslationsLWMessenger();
            (new LWMessenger(_languageStrings)).AddDefaultTranslations();
            (new LWMAbout(_languageStrings)).AddDefaultTranslations();
            (new EMailServerDetails(_languageStrings)).AddDefaultTranslations();
            (new RecipientDetails(_languageStrings)).AddDefaultTranslations();
            (new SMSIntelliSMSDetails(_languageStrings)).AddDefaultTranslations();
            (new SMSVonageDetails(_languageStrings)).AddDefaultTranslations();
            (new SMSTextMagicApiDetails(_languageStrings)).AddDefaultTranslations();
            (new SMSTextMagicEMailDetails(_languageStrings)).AddDefaultTranslations();
            (new SMSTwilioDetails(_languageStrings)).AddDefaultTranslations();
            (new UserDetails(_languageStrings)).AddDefaultTranslations();
            (new UserLogin(_languageStrings)).AddDefaultTranslations();
            (new SelectDateRange(_languageStrings)).AddDefaultTranslations();
            (new SourceDestInfo(_languageStrings)).AddDefaultTranslations();
            (new EMailSender(_languageStrings)).AddDefaultTranslations();
            (new SMSSender(_languageStrings)).AddDefaultTranslations();
            (new EMailServer(_languageStrings)).AddDefaultTranslations();
            (new BRATEVEL.BTD.NetworkSettings.NetworkSettingsDialog(_languageStrings)).AddDefaultTranslations();
            SettingsDBAddDefaultTranslations();
            SentMessagesAddDefaultTranslations();
        }
        /// <summary>
        /// Applies the current translations to this form, the generic strings and the settings
        /// database, then to each sender that exists. The senders and the queues can be null here
        /// and are skipped, so this can run before they are created.
        /// </summary>
        private void SetAllLanguageStrings()
        {
            SetLanguageStrings();
            SetGenericLanguageStrings();
            SettingsDBSetLanguageStrings();
            if (eMailSender != null)
            {
                eMailSender.SetLanguageStrings(_languageStrings);
            }
            if (sMSSender != null)
            {
                sMSSender.SetLanguageStrings(_languageStrings);
            }
            if (eMailServer != null)
            {
                eMailServer.SetLanguageStrings(_languageStrings);
            }
            SentMessagesSetLanguageStrings();
        }

        private void CheckLanguageDatabaseButton_Click(object sender, EventArgs e)
        {
            string current;
            int missingFallbacks, missingDefaults, missingFromCurrent;
            // A negative missingFromCurrent means that count was not produced, and it is shown as
            // "Not checked" rather than as a number.
            _languageStrings.CheckDatabase(out missingFallbacks, out missingDefaults, out missingFromCurrent);
            if (missingFromCurrent < 0)
            {
                current = "Not checked";
            }
            else
            {
                current = missingFromCurrent.ToString();
            }
            string more = "";
            // The pointer to the debug log is added only if a count is above zero. Example: counts
            // 0, 2 and -1 give "Not checked" for current, and the note still appears because 2 >
            // 0.
            if (missingFallbacks > 0 || missingDefaults > 0 || missingFromCurrent > 0)
            {
                more = Environment.NewLine + "See Sw Debug Log for list";
            }
            MessageBox.Show("Missing Fallbacks From Default = " + missingFallbacks.ToString() + Environment.NewLine + "Missing Defaults From Fallback (allowed) = " + missingDefaults.ToString() + Environment.NewLine + "Missing Defaults From Current (allowed) = " + current + more, "Check Database", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        /// <summary>
        /// Registers the tags that SentMessagesSetLanguageStrings later looks up through
        /// TranslateSentMessages. languageTagPrefix is assigned before any tag is added. Each call
        /// gives the tag, a note on where the text is used and the default English text.
        /// </summary>
        private void SentMessagesAddDefaultTranslations()
        {
            languageTagPrefix = LTPSentMessages;
            // Message bodies are shared by both channels; each event has an issued or detected
            // text and a cleared text.
            AddDefaultTranslation("LightningAlertIssued", "Body of emails and SMSs", "Lightning Alert Issued");
            AddDefaultTranslation("LightningAlertCleared", "Body of emails and SMSs", "Lightning Alert Cleared");
            AddDefaultTranslation("LightningWarningIssued", "Body of emails and SMSs", "Lightning  Warning Issued");
            AddDefaultTranslation("LightningWarningCleared", "Body of emails and SMSs", "Lightning  Warning Cleared");
            AddDefaultTranslation("SystemFaultDetected", "Body of emails and SMSs", "System Fault Detected");
            AddDefaultTranslation("SystemFaultCleared", "Body of emails and SMSs", "System Fault Cleared");

            // Activity-log texts are split by channel: the ViaSMS tags feed the SMS queues and the
            // ViaEMail tags feed the e-mail queues.
            AddDefaultTranslation("LightningAlertIssuedViaSMS", "Activity Log", "Lightning Alert Issued Via SMS");
            AddDefaultTranslation("LightningAlertClearedViaSMS", "Activity Log", "Lightning Alert Cleared Via SMS");
            AddDefaultTranslation("LightningWarningIssuedViaSMS", "Activity Log", "Lightning  Warning Issued Via SMS");
            AddDefaultTranslation("LightningWarningClearedViaSMS", "Activity Log", "Lightning  Warning Cleared Via SMS");
            AddDefaultTranslation("SystemFaultDetectedViaSMS", "Activity Log", "System Fault Detected Via SMS");
            AddDefaultTranslation("SystemFaultClearedViaSMS", "Activity Log", "System Fault Cleared Via SMS");
            AddDefaultTranslation("LightningAlertIssuedViaEMail", "Activity Log", "Lightning Alert Issued Via EMail");
            AddDefaultTranslation("LightningAlertClearedViaEMail", "Activity Log", "Lightning Alert Cleared Via EMail");
            AddDefaultTranslation("LightningWarningIssuedViaEMail", "Activity Log", "Lightning Warning Issued Via EMail");
            AddDefaultTranslation("LightningWarningClearedViaEMail", "Activity Log", "Lightning Warning Cleared Via EMail");
            AddDefaultTranslation("SystemFaultDetectedViaEMail", "Activity Log", "System Fault Detected Via EMail");
            AddDefaultTranslation("SystemFaultClearedViaEMail", "Activity Log", "System Fault Cleared Via EMail");
            AddDefaultTranslation("MessagesNotQueuedDueToAGlobalDisable", "Activity Log", "Messages not queued due to a global disable");
        }

        /// <summary>
        /// Gives each of the six queues that exists its issued and cleared body texts and its
        /// channel-specific activity-log texts. The alert, warning and fault queues differ only in
        /// which event's tags they receive; null queues are skipped.
        /// </summary>
        private void SentMessagesSetLanguageStrings()
        {
            if (sMSAlertQueues != null)
            {
                sMSAlertQueues.SetLanguageStrings(_languageStrings, TranslateSentMessages("LightningAlertIssued"), TranslateSentMessages("LightningAlertCleared"), TranslateSentMessages("LightningAlertIssuedViaSMS"), TranslateSentMessages("LightningAlertClearedViaSMS"));
            }
            if (sMSWarningQueues != null)
            {
                sMSWarningQueues.SetLanguageStrings(_languageStrings, TranslateSentMessages("LightningWarningIssued"), TranslateSentMessages("LightningWarningCleared"), TranslateSentMessages("LightningWarningIssuedViaSMS"), TranslateSentMessages("LightningWarningClearedViaSMS"));
            }
            if (sMSFaultQueues != null)
            {
                sMSFaultQueues.SetLanguageStrings(_languageStrings, TranslateSentMessages("SystemFaultDetected"), TranslateSentMessages("SystemFaultCleared"), TranslateSentMessages("SystemFaultDetectedViaSMS"), TranslateSentMessages("SystemFaultClearedViaSMS"));
            }
            if (eMailAlertQueues != null)
            {
                eMailAlertQueues.SetLanguageStrings(_languageStrings, TranslateSentMessages("LightningAlertIssued"), TranslateSentMessages("LightningAlertCleared"), TranslateSentMessages("LightningAlertIssuedViaEMail"), TranslateSentMessages("LightningAlertClearedViaEMail"));
            }
            if (eMailWarningQueues != null)
            {
                eMailWarningQueues.SetLanguageStrings(_languageStrings, TranslateSentMessages("LightningWarningIssued"), TranslateSentMessages("LightningWarningCleared"), TranslateSentMessages("LightningWarningIssuedViaEMail"), TranslateSentMessages("LightningWarningClearedViaEMail"));
            }
            if (eMailFaultQueues != null)
            {
                eMailFaultQueues.SetLanguageStrings(_languageStrings, TranslateSentMessages("SystemFaultDetected"), TranslateSentMessages("SystemFaultCleared"), TranslateSentMessages("SystemFaultDetectedViaEMail"), TranslateSentMessages("SystemFaultClearedViaEMail"));
            }
        }

        private void InitVersionInformation()
        {
            // For each module, every field not equal to "N/A" is set to "CN/C", while "N/A" fields
            // stay unchanged. Example: Version "1.2" becomes "CN/C" and PartNumber "N/A" stays
            // "N/A".
            for (int i = 0; i < ModuleInfo.ModuleInfos.Length; i++)
            {
                if (ModuleInfo.ModuleInfos[i].Version != "N/A")
                    ModuleInfo.ModuleInfos[i].Version = "CN/C";
                if (ModuleInfo.ModuleInfos[i].SerialNumber != "N/A")
                    ModuleInfo.ModuleInfos[i].SerialNumber = "CN/C";
                if (ModuleInfo.ModuleInfos[i].BuildDate != "N/A")
                    ModuleInfo.ModuleInfos[i].BuildDate = "CN/C";
                if (ModuleInfo.ModuleInfos[i].PartNumber != "N/A")
                    ModuleInfo.ModuleInfos[i].PartNumber = "CN/C";
            }
        }
        /// <summary>
        /// Clears the pending-reply flag and sets the next index to zero, so module info is
        /// requested again from the first module. LWServer receives this as a callback, and the
        /// About handler calls it before opening its dialog.
        /// </summary>
        public void RestartGetModuleInfos()
        {
            nextModuleInfoReplyPending = false;
            nextModuleInfoToGet = 0;
        }

        /// <summary>
        /// This handler and the control-change handlers below it only call
        /// MiscSettingsUpdateStatus; they do not save anything themselves.
        /// </summary>
        private void StartMinimisedOnAutoStartCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }
        private void MessageBTDLocationTextBox_TextChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }

        private void MessageExtraTextTextBox_TextChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }

        private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }

        private void SMSServiceProviderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }

        private void TimeControlUntilHoursComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }

        private void TimeControlUntilMinutesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }

        private void TimeControlFromMinutesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }

        private void TimeControlFromHoursComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MiscSettingsUpdateStatus();
        }

        /// <summary>
        /// Copies the retry-timeout and sending-disabled texts from each sender into its three
        /// queues. Unlike SentMessagesSetLanguageStrings there are no null checks, so both senders
        /// and all six queues must exist before this is called.
        /// </summary>
        private void SetSenderTranslations()
        {
            sMSAlertQueues.RetryTimeoutTranslation = sMSSender.SMSRetryTimeoutTranslation();
            sMSWarningQueues.RetryTimeoutTranslation = sMSSender.SMSRetryTimeoutTranslation();
            sMSFaultQueues.RetryTimeoutTranslation = sMSSender.SMSRetryTimeoutTranslation();
            eMailAlertQueues.RetryTimeoutTranslation = eMailSender.EMailRetryTimeoutTranslation();
            eMailWarningQueues.RetryTimeoutTranslation = eMailSender.EMailRetryTimeoutTranslation();
            eMailFaultQueues.RetryTimeoutTranslation = eMailSender.EMailRetryTimeoutTranslation();
            sMSAlertQueues.SendingHasBeenDisabledTranslation = sMSSender.SendingSMSsHasBeenDisabledTranslation();
            sMSWarningQueues.SendingHasBeenDisabledTranslation = sMSSender.SendingSMSsHasBeenDisabledTranslation();
            sMSFaultQueues.SendingHasBeenDisabledTranslation = sMSSender.SendingSMSsHasBeenDisabledTranslation();
            eMailAlertQueues.SendingHasBeenDisabledTranslation = eMailSender.SendingEMailsHasBeenDisabledTranslation();
            eMailWarningQueues.SendingHasBeenDisabledTranslation = eMailSender.SendingEMailsHasBeenDisabledTranslation();
            eMailFaultQueues.SendingHasBeenDisabledTranslation = eMailSender.SendingEMailsHasBeenDisabledTranslation();
        }
        public void AlignMeInside(Form Child)
        {
            // The screen is the one that holds this form, so a hidden main form still places its
            // child on the same monitor.
            Screen screen = Screen.FromControl(this);
            if (!Visible)
            {
                // While this form is hidden the child is centred in the working area. Example: top
                // 0 and height 1040 with a 200-high child gives Top = 0 + 520 - 100 = 420.
                Child.Top = screen.WorkingArea.Top + screen.WorkingArea.Height / 2 - Child.Height / 2;
                Child.Left = screen.WorkingArea.Left + screen.WorkingArea.Width / 2 - Child.Width / 2;
            }
            else
            {
                // While visible, the child is centred vertically on this form and its right edge
                // lines up with this form's right edge.
                Child.Top = Top + Height / 2 - Child.Height / 2;
                Child.Left = Right - Child.Width;
            }
        }

        private void FileNetworkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog is kept in the field while it is shown so CheckNetworkDialog can update
            // it, and the field is reset to null after disposal.
            networkSettingsDialog = new BRATEVEL.BTD.NetworkSettings.NetworkSettingsDialog(_languageStrings, _lWServer, "");
            networkSettingsDialog.ShowDialog();
            networkSettingsDialog.Dispose();
            networkSettingsDialog = null;
        }

        private void FileExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FileAboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Module infos are requested again from the start so the About dialog receives fresh
            // values.
            RestartGetModuleInfos();
            LWMAbout dlog = new LWMAbout(_languageStrings, this, adminMode, ActivationCode);
            DialogResult result = dlog.ShowDialog();
            if (result == DialogResult.Cancel)
            {
                // On Cancel the activation code and licence state are left as they were and
                // nothing is written.
                return;
            }
            ActivationCode = dlog.ActivationCode;
            // The licence is re-checked against the first module's serial number in upper case,
            // then the encrypted licence info is written and an error box is shown if that write
            // fails.
            LicenceActivated = ActivationCodeMatch(ModuleInfo.ModuleInfos[0].SerialNumber.ToUpper(), ActivationCode);
            if (!DBWriteEncryptedLicenceInfo())
            {
                MessageBoxDBWriteError();
            }
        }

        private void HelpInstallUpdatedLanguageFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing is reloaded if installing the file returns false.
            if (!(new BRATEVEL.BTD.Common.LanguageUtils()).InstallUpdatedLanguageFile(_languagesDBPath, _swDebugLogFile, GenericTranslate("InstallLanguage"), GenericTranslate("InvalidLanguageFile"), GenericTranslate("LanguageCopyError")))
            {
                return;
            }

            bool LangDataBaseError, LangMissingError;
            string languageName = miscSettings.LanguageName;
            SetupAndLoadLanguageTables(ref languageName, out LangDataBaseError, out LangMissingError);
            // The error message receives the name that was requested; only afterwards is
            // miscSettings updated with the name that SetupLanguageTables passed back through the
            // ref parameter.
            new BRATEVEL.BTD.Common.LanguageUtils().ShowLanguageLoadErrorMessages(LangDataBaseError, LangMissingError, miscSettings.LanguageName);
            miscSettings.LanguageName = languageName;
        }

        /// <summary>
        /// Replaces the LanguageStrings object with a new one and rebuilds everything from it.
        /// Defaults must be registered before SetupLanguageTables and strings applied after it. The
        /// combo box is filled last, so the selection uses the name that languageName holds after
        /// SetupLanguageTables.
        /// </summary>
        private void SetupAndLoadLanguageTables(ref string languageName, out bool LangDataBaseError, out bool LangMissingError)
        {
            _languageStrings = new LanguageStrings(_languagesDBPath, _swDebugLogFile);
            SetupAllDefaultTranslations();

            (new BRATEVEL.BTD.Common.LanguageUtils()).SetupLanguageTables(ref languageName, _languageStrings, out LangDataBaseError, out LangMissingError);
            SetAllLanguageStrings();
            LoadLanguageComboBox();
            SetLanguageIndex(languageName);
        }

        public void HandleMessageFromServer(string message)
        {
            // BeginInvoke posts the message to the UI thread and returns without waiting. This
            // lets the server callback run from a non-UI thread.
            BeginInvoke(new MessageHandlerDelegate(MessageHandler), new object[] { message });
        }

        private void CheckNetworkDialog()
        {
            // The field is copied to a local first, so a null set by the network-menu handler
            // between the check and the call cannot reach UpdateStatus.
            BRATEVEL.BTD.NetworkSettings.NetworkSettingsDialog dlog = networkSettingsDialog;
            if (dlog != null)
            {
                dlog.UpdateStatus();
            }
        }

        private void SetDefaultMiscSettings()
        {
            // Defaults stop all, SMS and e-mail messages and disable auto-start and fault popups.
            miscSettings.PopupOnFault = false;
            miscSettings.StopAllMessages = true;
            miscSettings.StopAllSMSMessages = true;
            miscSettings.StopAllEMailMessages = true;
            miscSettings.AutoStartProgram = false;
            miscSettings.AutoStartMinimised = false;
            miscSettings.MessageBTDLocation = "";
            miscSettings.MessageExtraText = "";
            // From is 21:00 and Until is 08:00, so Until is earlier in the day than From.
            miscSettings.TimeControlFrom = new TimeSpan(21, 0, 0);
            miscSettings.TimeControlUntil = new TimeSpan(8, 0, 0);
            miscSettings.SMSServiceProviderName = "";
        }

        private bool ReadSettingsXML()
        {
            // Wraps the whole read so that any exception is logged and treated as a
            // corrupt-settings initialisation error.
            XMLSettingsPlainText xmlSettingsPlainText = new XMLSettingsPlainText(_extraFilesPath, encryptionKey);
            try
            {
                // A failed migration is reported here, when settings are read, not when the
                // migration ran.
                if(xMLMigrationFailed)
                {
                    _swDebugLogFile.Write("Unable to migrate old configuration file to new location Using default settings.");
                    MessageBox.Show("Unable to migrate old configuration file to new location" + Environment.NewLine + "Using default settings.", "Migrating Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                bool XMLFailed;
                List<User> users = new List<User>();
                // Read fills miscSettings, the user list, the server's network settings and its
                // previous hosts in place. When XMLFailed is true the block below is skipped, but
                // the method still continues and returns true.
                xmlSettingsPlainText.Read(ref miscSettings, ref users, ref _lWServer._networkSettings, _lWServer.PreviousHosts, out XMLFailed);
                if (!XMLFailed)
                {
                    SMSBase sMSBase = null;
                    // Every combo item is compared, so if two share a provider name the later one
                    // is kept; with no match SMSServiceProvider is left unchanged and an error is
                    // logged.
                    foreach (SMSBase item in SMSServiceProviderComboBox.Items)
                    {
                        if (item.ProviderName == miscSettings.SMSServiceProviderName)
                        {
                            sMSBase = item;
                        }
                    }
                    if (sMSBase == null)
                    {
                        _swDebugLogFile.Write("Unknown SMS Service Provider: " + miscSettings.SMSServiceProviderName + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                    }
                    else
                    {
                        SMSServiceProvider = sMSBase;
                    }
                    // The first user is the system user and is kept apart; the rest go into the
                    // list view with each User object in its item's Tag. WriteSettingsXML writes
                    // them back in this order.
                    systemUser = users[0];
                    for (int i = 1; i < users.Count; i++)
                    {
                        UsersListView.Items.Add(new ListViewItem(new string[] { users[i].UserName })).Tag = users[i];
                    }
                }
            }
            catch (Exception ex)
            {
                string Reason = ex.Message;
                if(ex.InnerException!=null)
                {
                    Reason += ex.InnerException.Message;
                }
                // Newlines in the reason are replaced with ". " so the failure is written as one
                // log line.
                _swDebugLogFile.Write("Failed to read configuration file " + Path.GetFileName(XMLSettingsPlainText.XMLFilePath(_extraFilesPath)) + ". " + Reason.Replace(Environment.NewLine, ". "));
                InitialisationErrorReadingDBCorrupt();
                return false;
            }
            // These run after both a good read and an XMLFailed read, but not after an exception.
            _readLanguageName = miscSettings.LanguageName;
            _lWServer.ValidateNetworkSettings();
            return true;
        }
        /// <summary>
        /// Save the network settings to file. This function is a callback in the LWServer class.
        /// </summary>
        private bool WriteXMLNetworkSettings()
        {
            // Unlike the two wrappers below, this one also shows the write-error box before
            // returning false.
            if (!WriteSettingsXML())
            {
                MessageBoxDBWriteError();
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Both wrappers rewrite the whole file, so any change writes misc settings, users and
        /// network settings together.
        /// </summary>
        private bool WriteMiscSettingsXML()
        {
            return WriteSettingsXML();
        }
        private bool WriteUsersDetailsXML()
        {
            return WriteSettingsXML();
        }
        private bool WriteSettingsXML()
        {
            XMLSettingsPlainText xmlSettingsPlainText = new XMLSettingsPlainText(_extraFilesPath, encryptionKey);
            // Rebuilds the list in the order ReadSettingsXML expects: system user first, then the
            // list view Tags in order.
            List<User> users = new List<User>();
            users.Add(systemUser);
            for (int i = 0; i < UsersListView.Items.Count; i++)
            {
                users.Add(UsersListView.Items[i].Tag as User);
            }
            try
            {
                // Any exception during the write is logged with its inner message and the method
                // returns false rather than throwing.
                xmlSettingsPlainText.Write(miscSettings, users, _lWServer._networkSettings, _lWServer.PreviousHosts);
            }
            catch (Exception ex)
            {
                string Reason = ex.Message;
                if(ex.InnerException!=null)
                {
                    Reason += Environment.NewLine + ex.InnerException.Message;
                }
                _swDebugLogFile.Write("Failed to write configuration file " + Path.GetFileName(XMLSettingsPlainText.XMLFilePath(_extraFilesPath)) + ". " + Reason.Replace(Environment.NewLine, ". "));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The setter stores the raw value and mirrors it to OverrideFaultCheckBox. The getter also
        /// requires LicenceActivated, so setting true without a licence reads back false.
        /// </summary>
        public bool FaultActive
        {
            set
            {
                _FaultActive = value;
                OverrideFaultCheckBox.Checked = _FaultActive;
            }
            get
            {
                return _FaultActive && LicenceActivated;
            }
        }

        /// <summary>
        /// These read-only properties pass settings straight through from miscSettings.
        /// </summary>
        public bool StopAllEMailMessages { get { return miscSettings.StopAllEMailMessages; } }
        public bool StopAllSMSMessages { get { return miscSettings.StopAllSMSMessages; } }
        public bool StopAllMessages { get { return miscSettings.StopAllMessages; } }
        public string MessageBTDLocation { get { return miscSettings.MessageBTDLocation; } }
        public string MessageExtraText { get { return miscSettings.MessageExtraText; } }

        /// <summary>
        /// Migrate the old plain text settings database if it is present.
        /// </summary>
        private void MigratePlainTextSettingsDB()
        {
            // Runs only when the old database exists and the XML file does not, so once the XML
            // file is written this is skipped on later starts.
            if(File.Exists(settingsPlainTextDBPath)&&!File.Exists(XMLSettingsPlainText.XMLFilePath(_extraFilesPath)))
            {
                // Migrate data from SQLite to XML file.
                if (DBReadPlainText())
                {
                    // The migration counts as failed if either the read or the XML write fails.
                    xMLMigrationFailed = !WriteSettingsXML();
                }
                else
                {
                    xMLMigrationFailed = true;
                }
                // Delete the old plain text settings database once its settings are in the XML
                // file; after a failure it is kept for a later start.
                if (!xMLMigrationFailed)
                {
                    try
                    {
                        // An error while deleting is ignored; the XML file already exists, so the
                        // check above stays false next time.
                        File.Delete(settingsPlainTextDBPath);
                    }
                    catch (Exception) { }
                }
                // After a migration attempt, whether or not it worked, the misc settings, user
                // list and server are reset. ReadSettingsXML then loads values from the XML file
                // into this fresh state.
                SetDefaultMiscSettings();
                UsersListView.Items.Clear();
                // The new server receives the write, message, disconnect and module-info restart
                // callbacks defined in this class.
                _lWServer = new LWServer("MESSENGER", _swDebugLogFile, WriteXMLNetworkSettings, HandleMessageFromServer, InvokeServerDisconnected, RestartGetModuleInfos);
            }

        }
        private void ImportLanguageButton_Click(object sender, EventArgs e)
        {
            bool LangDataBaseError, LangMissingError;

            string languageName = miscSettings.LanguageName;
            (new BRATEVEL.BTD.Common.LanguageUtils()).ImportLanguage(_languagesDBPath, _swDebugLogFile);
            SetupAndLoadLanguageTables(ref languageName, out LangDataBaseError, out LangMissingError);
            new BRATEVEL.BTD.Common.LanguageUtils().ShowLanguageLoadErrorMessages(LangDataBaseError, LangMissingError, miscSettings.LanguageName);
            miscSettings.LanguageName = languageName;
        }

        private void CheckTranslateCallsButton_Click(object sender, EventArgs e)
        {
            (new BRATEVEL.BTD.Common.LanguageUtils(_swDebugLogFile)).CheckTranslateCalls(_languageStrings);
        }

        private void ListTagsWithSpacesButton_Click(object sender, EventArgs e)
        {
            (new BRATEVEL.BTD.Common.LanguageUtils(_swDebugLogFile)).ListTagsWithSpaces(_languageStrings);
            // The tags themselves go to the software debug log through the LanguageUtils instance;
            // the box only announces this.
            MessageBox.Show("Tags with spaces writtent to SW debug log", "List Tags With Spaces");
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on an explicit dispose, then lets
            // the base Form release the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
