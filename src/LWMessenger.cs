/*
 * Builds and runs the main window: Load reads the ini file, sets up the debug log, server link,
 * language tables, activity log, SMS and e-mail objects and the six notification queues, then
 * reads the settings database and starts the server, e-mail and SMS handlers. The order matters
 * because later steps take objects made by earlier ones. For example, the debug log goes into the
 * server, e-mail server and providers, and the queues go into the senders. The form shares
 * miscSettings, _languageStrings and the two log files with every later step. StartupComplete and
 * IsDisposed stop the Load and Shown handlers from running on a repeated or closed form. The file
 * also handles the recipient CSV export and the admin-mode toggle.
 */
using BRATEVEL.BTD.Common;
using BRATEVEL.BTD.NetworkSettings;
using BRATEVEL.BTD.Server;
using BRATEVEL.Common;
using BRATEVEL.XMLClientSettings;
using MimeKit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace LW_Messenger
{
    public partial class LWMessenger : System.Windows.Forms.Form,IFormAlignment
    {
        bool programChange = false;
        bool miscSettingsControlsReady = false;
        /// <summary>
        /// Started only at the end of a successful Load, so it measures time since the window was
        /// first shown, not since the process started.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch TimeSinceAppStart = new System.Diagnostics.Stopwatch();
        private string ActivationCode = "";

        public BTDInfoStruct btdConfiguration;
        StatusInfoStruct systemStatus;

        bool nextModuleInfoToGetPending = true;
        bool nextModuleInfoReplyPending = false;
        int nextModuleInfoToGet = 0;
        /// <summary>
        /// Default of 3, replaced in IniReadSettings by the "licenceRetriesMax" key in the "Delays"
        /// section when that key is present.
        /// </summary>
        int licenceRetriesMax = 3;
        int LicenceGetRetriesLeft = 0;

        private const int maxUsers = 5;
        private const int maxRecipients = 50;

        public const int PWHashLen = 20;
        public const int PWSaltLen = 16;

        private const UInt32 dBBratevelFileMagicNumber = 0xE9392D9B;  // Chosen at random. 
        private const int dBFileTypePlainText = 1;                // type of plaintext file
        private const int dBFileVersionPlainText = 1;             // version of plaintext file
        private const int dBFileTypeEncrypted = 2;                // type of encrypted file
        private const int dBFileVersionEncrypted = 1;             // version of encrypted file

        /// <summary>
        /// Both suffixes begin with a space so they can be added straight onto the end of another
        /// message.
        /// </summary>
        public const string DuringReadEncryptedMessage = " during Read encrypted settings file";
        public const string DuringReadPlainTextMessage = " during Read plain text settings file";

        #region PrivateVariables

        private IniFile iniFile;

        /// <summary>
        /// Starts false; SetAdminMode changes it during Load and AdminModeButton_Click flips it.
        /// </summary>
        private bool adminMode = false;
        private int lastFormHeight = 0;

        /// <summary>
        /// Default of 7200 seconds, which is two hours. IniReadSettings may replace it from
        /// Delays/ClearQueueSeconds, and Load passes it to each of the six SourceDestInfo queues.
        /// </summary>
        private int clearQueueSeconds = 7200;
        /// <summary>
        /// Default of 500, replaced from Delays/DelayAfterSendDisconnectToServerms when the ini
        /// file has that key.
        /// </summary>
        private int delayAfterSendDisconnectToServerms = 500;
        private bool tooManyClients = false;
        private User systemUser;

        private string exportActivityLogPath = "";
        private string exportRecipientsPath = "";
        private string exportSWDebugLogPath = "";
        private string lastLoginUserName =  "";
        private string swDebugLogFolderPath =  "";
        private string activityLogFolderPath = "";
        /// <summary>
        /// Name of the tab that Shown selects. It can be replaced from Debug/StartupTabPage. If no
        /// tab of that name is left in MainTabControl, for example because IniReadSettings removed
        /// it, Shown selects ActivityLogTabPage instead.
        /// </summary>
        private string startupTabPage = "ActivityLogTabPage";
        private string _languagesDBPath = "";
        /// <summary>
        /// Default value that IniReadSettings keeps unless the Defaults/StartupLanguageName key is
        /// present.
        /// </summary>
        private string StartupLanguageName = "CurrentUICulture";
        private string _readLanguageName = "";
        private string _extraFilesPath = "";

        public string EnglishLWMessenger = "Lightning Works Messenger";
        public string TranslatedLWMessenger = "";

        /// <summary>
        /// Starts empty, apart from the fixed LTP prefixes below that name each area's language
        /// tags.
        /// </summary>
        private string languageTagPrefix = "";
        private readonly string LTPMainForm = "LWM_MainForm_";
        private readonly string LTPSettingsDB = "LWM_SettingsDB_";
        private readonly string LTPActivityLogTab = "LWM_ActivityLogTab_";
        private readonly string LTPRecipientsTab = "LWM_RecipientsTab_";
        private readonly string LTPSettingsTab = "LWM_SettingsTab_";
        private readonly string LTPUsersTab = "LWM_UsersTab_";
        private readonly string LTPSentMessages = "LWM_SentMessages_";

        public string settingsPlainTextXMLPath = "";

        LanguageStrings _languageStrings;
        
        MiscSettings miscSettings;

        /// <summary>
        /// Load assigns this several times in a row, so after Load it refers to sMSTwilio. That
        /// same object is then handed to sMSSender.
        /// </summary>
        public SMSBase SMSServiceProvider;
        private int SMSServiceProviderOrdinal;

        SMSTwilio sMSTwilio = null;
        SMSIntelliSMS sMSIntelliSMS = null;
        SMSVonage sMSVonage = null;
        SMSTextMagicApi sMSTextMagicApi = null;
        SMSTextMagicEMail sMSTextMagicEMail = null;
        /// <summary>
        /// Read from SMSProviders/SMSTextMagicEMailEnabled in the ini file and false unless that
        /// key sets it.
        /// </summary>
        bool sMSTextMagicEMailEnabled = false;
        EMailServer eMailServer;

        GenericLogFile _swDebugLogFile;          // Programme Debug Log File. Not translatable.
        GenericLogFile activityLogFile;          // Activity log file. Names and content are translatable.

        LWServer _lWServer;
        EMailSender eMailSender;
        SMSSender sMSSender;

        bool flashOn;
        /// <summary>
        /// Set true only as the last step of a successful Load, so a repeated Load event returns at
        /// once. A Load that throws or closes the form leaves it false.
        /// </summary>
        bool StartupComplete;

        /// <summary>
        /// There are three SMS queues and three e-mail queues, one for each NotificationTypes
        /// value. The SMS queues go to sMSSender and the e-mail queues to eMailSender.
        /// </summary>
        SourceDestInfo sMSAlertQueues;
        SourceDestInfo sMSWarningQueues;
        SourceDestInfo sMSFaultQueues;

        SourceDestInfo eMailAlertQueues;
        SourceDestInfo eMailWarningQueues;
        SourceDestInfo eMailFaultQueues;

        bool GlobalDisableLastAlertActive;
        bool GlobalDisableLastWarningActive;
        bool GlobalDisableLastFaultActive;

        bool PopupLastLWServerConnectionFault;
        bool PopupLastBTDConnectionFault;
        bool PopupLastBTDFault;
        SMSSender.SendStatus PopupLastSMSSendStatus;
        EMailSender.SendStatus PopupLastEMailSendStatus;

        private LoggingForm activityLoggingForm;
        private int activityTextBoxLeft;
        private int activityTextBoxTop;

        private LoggingForm softwareDebugLoggingForm;
        private int softwareDebugTextBoxLeft;
        private int softwareDebugTextBoxTop;

        private int logFileRoundRobin;

        bool GoodBTDStatusReceived;
        bool LicenceActivated;

        private NetworkSettingsDialog networkSettingsDialog;
        private bool xMLMigrationFailed;

        private bool _AlertActive;
        private bool _WarningActive;
        private bool _FaultActive;


        // DLL Imports

        #region DLL Functions

        [System.Runtime.InteropServices.DllImport("USER32.DLL", EntryPoint = "GetWindowLong")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("USER32.DLL", EntryPoint = "SetWindowLong")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
        /// <summary>
        /// Win32 index of the extended window style, for use with GetWindowLong and SetWindowLong.
        /// </summary>
        private const int GWL_EX_STYLE = -20;
        /// <summary>
        /// Win32 extended-style flag for a tool window.
        /// </summary>
        private const int WS_EX_TOOLWINDOW = 0x80;

        #endregion DLL Functions

        #endregion PrivateVariables

        #region Controls

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip FormTopMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem FileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FileExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FileNetworkToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpAboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpInstallUpdatedLanguageFileToolStripMenuItem;
        private System.Windows.Forms.PictureBox AlertPictureBox;
        private System.Windows.Forms.PictureBox EMailPictureBox;
        private System.Windows.Forms.PictureBox SMSPictureBox;
        private System.Windows.Forms.PictureBox BTDPictureBox;
        private System.Windows.Forms.PictureBox ConnectionPictureBox;
        private System.Windows.Forms.PictureBox WarningPictureBox;
        private System.Windows.Forms.Label AlertStatusLabel;
        private System.Windows.Forms.Label EMailStatusLabel;
        private System.Windows.Forms.Label SMSStatusLabel;
        private System.Windows.Forms.Label BTDStatusLabel;
        private System.Windows.Forms.Label ConnectionStatusLabel;
        private System.Windows.Forms.Label WarningStatusLabel;
        private System.Windows.Forms.ListView RecipientsListView;
        private System.Windows.Forms.ColumnHeader NameColumnHeader;
        private System.Windows.Forms.ColumnHeader EnabledColumnHeader;
        private System.Windows.Forms.ColumnHeader AlertsColumnHeader;
        private System.Windows.Forms.ColumnHeader WarningsColumnHeader;
        private System.Windows.Forms.ColumnHeader FaultsColumnHeader;
        private System.Windows.Forms.ColumnHeader SMSColumnHeader;
        private System.Windows.Forms.ColumnHeader EMailColumnHeader;
        private System.Windows.Forms.ColumnHeader TimeControlColumnHeader;
        private System.Windows.Forms.ColumnHeader JobDescriptionColumnHeader;
        private System.Windows.Forms.ColumnHeader MobilePhoneNumberColumnHeader;
        private System.Windows.Forms.ColumnHeader EmailAddressColumnHeader;
        private System.Windows.Forms.ColumnHeader NotesColumnHeader;
        private System.Windows.Forms.CheckBox StopAllEMailMessagesCheckBox;
        private System.Windows.Forms.CheckBox StopAllSMSMessagesCheckBox;
        private System.Windows.Forms.CheckBox StopAllMessagesCheckBox;
        private System.Windows.Forms.CheckBox AutoStartProgramOnStartupCheckBox;
        private System.Windows.Forms.Button AdminModeButton;
        private System.Windows.Forms.CheckBox StartMinimisedOnAutoStartCheckBox;
        private System.Windows.Forms.CheckBox PopupMessageOnFaultCheckBox;
        private System.Windows.Forms.Label LanguageLabel;
        private System.Windows.Forms.ComboBox LanguageComboBox;
        private System.Windows.Forms.Button ExportRecipientListButton;
        private System.Windows.Forms.Button EditSMSServiceProviderButton;
        private System.Windows.Forms.Button EditEmailServerDetailsButton;
        private System.Windows.Forms.TabControl MainTabControl;
        private System.Windows.Forms.TabPage SettingsTabPage;
        private System.Windows.Forms.TabPage RecipientsTabPage;
        private System.Windows.Forms.TabPage UsersTabPage;
        private System.Windows.Forms.TabPage BratevelTabPage;
        private System.Windows.Forms.Button EditRecipientButton;
        private System.Windows.Forms.Button DeleteRecipientButton;
        private System.Windows.Forms.Button AddRecipientButton;
        private System.Windows.Forms.Button EditUserButton;
        private System.Windows.Forms.Button DeleteUserButton;
        private System.Windows.Forms.Button AddUserButton;
        private System.Windows.Forms.ListView UsersListView;
        private System.Windows.Forms.ColumnHeader UserNameColumnHeader;
        private System.Windows.Forms.TextBox MessageBTDLocationTextBox;
        private System.Windows.Forms.Label MessageBTDLocationLabel;
        private System.Windows.Forms.TextBox MessageExtraTextTextBox;
        private System.Windows.Forms.Label MessageExtraTextLabel;
        private System.Windows.Forms.PictureBox LightningWorksMessengerHeaderPictureBox;
        private System.Windows.Forms.PictureBox BratevelLogoGreyBackgroundPictureBox;
        private System.Windows.Forms.Button SaveSettingsButton;
        private System.Windows.Forms.GroupBox SettingsGroupBox;
        private System.Windows.Forms.Timer MiscTabLeaveTimer;
        private System.Windows.Forms.Button SendTestToAllButton;
        private System.Windows.Forms.Button SendTestToSelectedButton;
        private System.Windows.Forms.Button ShowLastSMSMessageStatusButton;
        private System.Windows.Forms.Button SMSCheckBalance;
        private System.Windows.Forms.GroupBox TimeControlGroupBox;
        private System.Windows.Forms.Label InhibitUntilTimeColonLabel;
        private System.Windows.Forms.Label InhibitFromTimeColonLabel;
        private System.Windows.Forms.ComboBox TimeControlUntilMinutesComboBox;
        private System.Windows.Forms.ComboBox TimeControlUntilHoursComboBox;
        private System.Windows.Forms.ComboBox TimeControlFromMinutesComboBox;
        private System.Windows.Forms.ComboBox TimeControlFromHoursComboBox;
        private System.Windows.Forms.Label InhibitUntilTimeLabel;
        private System.Windows.Forms.Label InhibitFromTimeLabel;
        private System.Windows.Forms.Label DontSendMessages;
        private System.Windows.Forms.Label SMSIndicatorLabel;
        private System.Windows.Forms.Label EMailIndicatorLabel;
        private System.Windows.Forms.Label ServerIndicatorLabel;
        private System.Windows.Forms.Label BTDIndicatorLabel;
        private System.Windows.Forms.Label WarningIndicatorLabel;
        private System.Windows.Forms.Label AlertIndicatorLabel;
        private System.Windows.Forms.Label TimeControlPeriodLabel;
        private System.Windows.Forms.Timer StatusUpdateTimer;
        private System.Windows.Forms.Label SMSServiceProviderLabel;
        private System.Windows.Forms.ComboBox SMSServiceProviderComboBox;
        private System.Windows.Forms.Button HideBratevelTabButton;
        private System.Windows.Forms.Button GetModuleInfoButton;
        private System.Windows.Forms.Button MiscTestButton;
        private System.Windows.Forms.Button RewriteEncryptedDBTablesButton;
        private System.Windows.Forms.TabPage SoftwareDebugLogTabPage;
        private System.Windows.Forms.TextBox SoftwareDebugTextBox;
        private System.Windows.Forms.TabPage ActivityLogTabPage;
        private System.Windows.Forms.TextBox ActivityTextBox;
        private System.Windows.Forms.CheckBox AllowConnectCheckBox;
        private System.Windows.Forms.CheckBox OverrideAlertCheckBox;
        private System.Windows.Forms.CheckBox OverrideWarningCheckBox;
        private System.Windows.Forms.CheckBox OverrideFaultCheckBox;
        private System.Windows.Forms.CheckBox OverrideServerStatesCheckBox;
        private System.Windows.Forms.Button CloseFloatingActivityLogButton;
        private System.Windows.Forms.Button FloatingActivityLogToFrontButton;
        private System.Windows.Forms.Button CloseFloatingSwDebugLogButton;
        private System.Windows.Forms.Button FloatingSwDebugToFrontButton;
        private System.Windows.Forms.NotifyIcon AppNotifyIcon;
        private System.Windows.Forms.Button ClearActivityLogButton;
        private System.Windows.Forms.Button ExportActivityLogToFileButton;
        private System.Windows.Forms.Button ClearSwDebugLogButton;
        private System.Windows.Forms.Button ExportSwDebugLogToFileButton;
        private System.Windows.Forms.CheckBox MaskDFConfigFaultButton;
        private System.Windows.Forms.CheckBox FreezeTextBoxUpdateSwDebugLogCheckBox;
        private System.Windows.Forms.Button CreateLanguageDatabaseButton;
        private System.Windows.Forms.Button CheckLanguageDatabaseButton;
        private System.Windows.Forms.Button ImportLanguageButton;
        private System.Windows.Forms.Button ListTagsWithSpacesButton;
        private System.Windows.Forms.Button CheckTranslateCallsButton;

        #endregion Controls


        // ##########################################################################################################
        // ##########################################################################################################
        //                                CONSTRUCTORS & MAIN FORM
        // ##########################################################################################################

        #region Constructors


        public LWMessenger()
        {
            // Any exception from building the controls is shown in a message box and then the
            // application exits, so the form is never used half-built.
            try
            {
                // Must run before SetColumnHeaderNames, because that method sets properties on
                // column headers that InitializeComponent creates.
                InitializeComponent();

                SetColumnHeaderNames();

            }
            catch (System.Exception EE)
            {
                // Plain English text is used here because the translation functions are not
                // available this early.
                MessageBox.Show("Unhandled Exception during form Initialization :" +
                                 Environment.NewLine + EE.ToString(), "Program Aborting",
                                 MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }


        /// <summary>
        /// Unlike the parameterless constructor, this one has no try/catch, so exceptions reach the
        /// caller. It stores the language strings before the controls are built.
        /// </summary>
        public LWMessenger( LanguageStrings languageStrings)
        {
            _languageStrings = languageStrings;
            InitializeComponent();

            SetColumnHeaderNames();
        }

        /// <summary>
        /// Gives each column header a fixed Name. ExportRecipientList then finds the mobile phone
        /// column by Name rather than by its position or its translated Text.
        /// </summary>
        private void SetColumnHeaderNames()
        {
            UserNameColumnHeader.Name =           "UserNameColumnHeader";
            NameColumnHeader.Name =               "NameColumnHeader";
            EnabledColumnHeader.Name =            "EnabledColumnHeader";
            AlertsColumnHeader.Name =             "AlertsColumnHeader";
            WarningsColumnHeader.Name =           "WarningsColumnHeader";
            FaultsColumnHeader.Name =             "FaultsColumnHeader";
            SMSColumnHeader.Name =                "SMSColumnHeader";
            EMailColumnHeader.Name =              "EMailColumnHeader";
            TimeControlColumnHeader.Name =        "TimeControlColumnHeader";
            JobDescriptionColumnHeader.Name =     "JobDescriptionColumnHeader";
            MobilePhoneNumberColumnHeader.Name =  "MobilePhoneNumberColumnHeader";
            EmailAddressColumnHeader.Name =       "EmailAddressColumnHeader";
            NotesColumnHeader.Name =              "NotesColumnHeader";
        }


        /// <summary>
        /// Static handler for unhandled UI-thread exceptions. The finally block makes
        /// Application.Exit run even when showing the message box throws.
        /// </summary>
        public static void LWMessenger_UIThreadException(object sender, ThreadExceptionEventArgs t)
        {
            try
            {
                MessageBox.Show("Unhandled Exception:" +
                                 Environment.NewLine + t.Exception.ToString(), "Program Aborting",
                                 MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
            finally
            {
                Application.Exit();
            }
        }
        #endregion Constructors

        // ##########################################################################################################
        // ##########################################################################################################
        //                                       FORM LOAD
        // ##########################################################################################################

        #region FormLoad

        private void LWMessenger_Load(object sender, System.EventArgs e)
        {
            // Mono raises Load again when setting ShowInTaskbar re-creates the shown window.
            if (StartupComplete)
            {
                // Returns before any object is created again, so the server, senders and queues
                // from the first Load are kept.
                return;
            }

            bool LanguageFault = false;
            bool LanguageMissing = false;
            // Records the form height as designed, before IniReadSettings and the centring change
            // anything.
            lastFormHeight = this.Height;


            // Runs first because it creates iniFile, removes the optional tab pages and loads the
            // delay values that later steps use.
            IniReadSettings();

            AlignMeCentreScreen();

            // Keeps the window hidden while the rest of setup runs; it is made visible again near
            // the end of the try block.
            Visible = false;

            try
            {

                DBSetPaths();

                // Must come before the LWServer, EMailServer and SMS provider objects are built,
                // because each of them is given _swDebugLogFile.
                SetupSwDebugLogging();

                // Default settings are filled in before the language steps below, which read and
                // may rewrite miscSettings.LanguageName.
                SetDefaultMiscSettings();
                // Create LW Server object
                _lWServer = new LWServer("MESSENGER",_swDebugLogFile,WriteXMLNetworkSettings,HandleMessageFromServer, InvokeServerDisconnected, RestartGetModuleInfos);

                // Runs once the debug log and server object exist, and before the language is
                // chosen.
                MigratePlainTextSettingsDB();                                                                  

                SelectStartupLanguage();

                // Passed by ref, so loading the tables can change the language name held in
                // miscSettings. The two out flags tell a database fault apart from a language that
                // is missing.
                SetupAndLoadLanguageTables(ref miscSettings.LanguageName, out LanguageFault, out LanguageMissing );

                // The activity log is created only after the language tables, because its names
                // and content are translated. Its first entry follows right after.
                SetupActivityLogging();

                activityLogFile.Write(TranslateMainForm("ApplicationStarted"),   (ushort)(GenericLogFile.LogMessageTag.INFO ));

                // A database fault shows a message box and writes a WARNING to the activity log. A
                // missing language is only noted in the debug log here, and SetLanguageFromDBName
                // handles it again after the settings database is read.
                if (LanguageFault)
                {
                    new LanguageUtils().ShowLanguageLoadErrorMessages(true, false, miscSettings.LanguageName);
                    activityLogFile.Write("Language Database Error.Default language strings will be used", (ushort)(GenericLogFile.LogMessageTag.WARNING));
                }
                else if (LanguageMissing)
                {
                    _swDebugLogFile.Write("Language Missing from database Error.Language changed to " + miscSettings.LanguageName, (ushort)(GenericLogFile.LogMessageTag.WARNING));
                }

                // Built-in user with null password hash and key, named "System".
                systemUser = new User { UserName = "System", PasswordHash = null, EncryptedEncryptionKey = null };

                // Created before the providers because sMSTextMagicEMail is built with it.
                eMailServer = new EMailServer(_languageStrings,_swDebugLogFile);

       

                sMSTextMagicApi = new SMSTextMagicApi(_swDebugLogFile);
                // Needs both eMailServer and sMSTextMagicApi, so those two are constructed first.
                sMSTextMagicEMail = new SMSTextMagicEMail(_swDebugLogFile, eMailServer, sMSTextMagicApi);

                SMSServiceProvider = sMSTextMagicApi;

                sMSVonage = new SMSVonage(_swDebugLogFile);
                SMSServiceProvider = sMSVonage;

                sMSIntelliSMS = new SMSIntelliSMS(_swDebugLogFile);
                SMSServiceProvider = sMSIntelliSMS;

                sMSTwilio = new SMSTwilio(_swDebugLogFile);
                SMSServiceProvider = sMSTwilio;              



                // Copies the name from whichever provider was assigned last, which here is
                // sMSTwilio.
                miscSettings.SMSServiceProviderName = SMSServiceProvider.ProviderName;

                // Applies translated text to the controls before the provider and time combo boxes
                // are filled.
                SetAllLanguageStrings();

                LoadSMSServiceProviderComboBox();

                LoadTimesComboBoxes();

                // When CheckNotNull reports false, SetNotNull runs before the settings database is
                // read.
                if (!CheckNotNull())
                    {
                        SetNotNull();
                    }

                // If the settings database cannot be read, the form is closed and Load returns.
                // StartupComplete, the status timer and all three handlers are then never started,
                // and Shown returns because the form is disposed.
                if (!ReadSettingsDatabase())
                {
                    this.Close();
                    return;
                }

                CheckAutoStart();

                // Runs after the database read, because the language name saved in the database
                // may differ from the startup language chosen earlier.
                SetLanguageFromDBName();

                SetAdminMode(adminMode);



                // Turns admin mode on only when a debugger is attached and the machine name equals
                // one fixed value.
                if( Debugger.IsAttached && (Environment.MachineName == "DEVDESK.example"))
                {
                    SetAdminMode(true);
                }

                // The second argument is false for the three SMS queues and true for the three
                // e-mail queues. Every queue gets the same clearQueueSeconds value and writes to
                // activityLogFile.
                sMSAlertQueues = new SourceDestInfo(_languageStrings, false,NotificationTypes.Alert, 
                                                    clearQueueSeconds, activityLogFile );
                sMSWarningQueues = new SourceDestInfo(_languageStrings, false, NotificationTypes.Warning, 
                                                    clearQueueSeconds, activityLogFile);
                sMSFaultQueues = new SourceDestInfo(_languageStrings, false, NotificationTypes.Fault, 
                                                    clearQueueSeconds, activityLogFile);
                eMailAlertQueues = new SourceDestInfo(_languageStrings, true, NotificationTypes.Alert,
                                                    clearQueueSeconds, activityLogFile); ;
                eMailWarningQueues = new SourceDestInfo(_languageStrings, true, NotificationTypes.Warning, 
                                                    clearQueueSeconds, activityLogFile);
                eMailFaultQueues = new SourceDestInfo(_languageStrings, true, NotificationTypes.Fault, 
                                                    clearQueueSeconds, activityLogFile);

                SentMessagesSetLanguageStrings();


                UpdateUserControlsStatus();
                UpdateRecipientControlsStatus();


                SetInitialIndicators();

                MessageHandlerInit();

                // The server reads its own ini settings before its handler starts, so the handler
                // starts with those values.
                _lWServer.IniReadSettings(iniFile);

                _lWServer.StartServerHandler();                     

 
                eMailSender = new EMailSender(_languageStrings, this, _swDebugLogFile,activityLogFile);
                eMailSender.IniReadSettings(iniFile);

                // The three e-mail queues and eMailServer are handed over here, so they must
                // already exist.
                eMailSender.StartEMailSenderHandler(eMailAlertQueues, eMailWarningQueues, eMailFaultQueues, eMailServer);

                sMSSender = new SMSSender(_languageStrings, this, _swDebugLogFile, activityLogFile ); ;
                sMSSender.IniReadSettings(iniFile);

                // The provider is set on the sender and then passed again when the handler starts;
                // both calls use the object chosen above.
                sMSSender.ChangeSMSProvider(SMSServiceProvider);

                sMSSender.StartSMSSenderHandler(sMSAlertQueues, sMSWarningQueues, sMSFaultQueues, SMSServiceProvider);

                SetSenderTranslations();          


                SetMiscSettingsControlsMiscTab();

                SetMiscSettingsControlsMainDialog();


                InitVersionInformation();

                // Saves the activity text box's starting position on its tab page.
                activityTextBoxLeft = ActivityTextBox.Left;
                activityTextBoxTop = ActivityTextBox.Top;

                // The floating activity log buttons show only when BratevelTabPage is still in the
                // tab control. IniReadSettings removes that page unless Debug/ShowBratevelTabPage
                // is true.
                FloatingActivityLogToFrontButton.Visible = (MainTabControl.TabPages["BratevelTabPage"] != null);
                CloseFloatingActivityLogButton.Visible = (MainTabControl.TabPages["BratevelTabPage"] != null);
                CloseFloatingActivityLogButton.Enabled = false;

                softwareDebugTextBoxLeft = SoftwareDebugTextBox.Left;
                softwareDebugTextBoxTop = SoftwareDebugTextBox.Top;

                CloseFloatingSwDebugLogButton.Enabled = false;

                // The check box starts out matching whether the debug log's text box options
                // already include FreezeTextBoxUpdate.
                FreezeTextBoxUpdateSwDebugLogCheckBox.Checked = _swDebugLogFile.TextBoxOptions.HasFlag(GenericLogFile.OptionFlags.FreezeTextBoxUpdate);

                if (miscSettings.AutoStartProgram && miscSettings.AutoStartMinimised)
                {
                    BeginInvoke((Action)(() => WindowState = FormWindowState.Minimized)); // after the show: Mono hangs showing a minimised window
                }

                // The window becomes visible, timing starts and the periodic status timer is
                // switched on only after every object it may use has been created.
                Visible = true;
                TimeSinceAppStart.Start();
                StatusUpdateTimer.Enabled = true;
                StartupComplete = true;

            }   
            catch (System.Exception EE)
            {
                // The debug log may not exist yet if the exception happened before
                // SetupSwDebugLogging, so it is checked for null before writing.
                if (_swDebugLogFile != null)
                {
                    _swDebugLogFile.Write("Unhandled Exception - Program Aborting", EE, (ushort)(GenericLogFile.LogMessageTag.EXCEPTION));
                }
                MessageBox.Show("Unhandled Exception during form load:" +
                             Environment.NewLine + EE.ToString(), "Program Aborting",
                             MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }



#endregion FormLoad

        private void LWMessenger_Shown(object sender, EventArgs e)
        {
            // Mono raises Shown even when Load has closed (and so disposed) the form.
            if (IsDisposed)
            {
                return;
            }
            // TabPages[name] returns null for a name that was never added or was removed in
            // IniReadSettings, so the fallback is the activity log tab.
            if (MainTabControl.TabPages[startupTabPage] != null)
            {
                MainTabControl.SelectedTab = MainTabControl.TabPages[startupTabPage];
            }
            else
            {
                MainTabControl.SelectedTab = ActivityLogTabPage;
            }

            MainTabControl.SelectedTab.Focus();

            // Validation is switched on and its handler attached only after the window is shown,
            // so the SettingsTabPage check does not run during setup.
            this.SettingsTabPage.CausesValidation = true;
            SettingsTabPage.Validating += new CancelEventHandler(SettingsTabPageValidating);

        }

        #region Messages
        private void SetLanguageFromDBName()
        {
            // With no language names in the database, the whole block is skipped and only the
            // control texts are refreshed.
            if (_languageStrings._languageNames.Count > 0)
            {
                // If the saved name is not in the database, the first name in the list is used and
                // the fallback strings are made current. For example, a saved name that is no
                // longer present becomes _languageNames[0], and that change is written to the
                // activity log.
                if (!_languageStrings.NameExists(miscSettings.LanguageName))
                {
                    new LanguageUtils().ShowLanguageLoadErrorMessages(false, true, miscSettings.LanguageName);
                    miscSettings.LanguageName = _languageStrings._languageNames[0];
                    _languageStrings.SetCurrentToFallback();
                    activityLogFile.Write("Language Missing from database Error.Language changed to " + miscSettings.LanguageName, (ushort)(GenericLogFile.LogMessageTag.WARNING));
                }
                else if (!_languageStrings.SetLanguage(miscSettings.LanguageName))
                {
                    new LanguageUtils().ShowLanguageLoadErrorMessages(true, false, miscSettings.LanguageName);
                    activityLogFile.Write("Language Database Error.Default language strings will be used", (ushort)(GenericLogFile.LogMessageTag.WARNING));
                }
                // Runs in both error cases too, so the combo box selection always matches
                // miscSettings.LanguageName.
                SetLanguageIndex(miscSettings.LanguageName);
            }

            SetAllLanguageStrings();
        }

#endregion Messages

        #region IniFunctions

        private void IniReadSettings()
        {
            // The ini file takes the executable's base name with an .ini extension and lives in
            // the folder from IniFileFolderPath. For example, App.exe uses App.ini.
            iniFile = new IniFile(Path.Combine( IniFileFolderPath(), Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".ini"));

            // Read mode 2 reads the startup language name as Unicode, 1 reads it as ANSI, and any
            // other value, including the default 0, uses plain ReadString.
            switch (iniFile.ReadInt("Defaults", "StartupLanguageReadMode", 0, false))
            {
                case (2):
                    StartupLanguageName = iniFile.ReadStringUnicode("Defaults", "StartupLanguageName", StartupLanguageName, false);
                    break;
                case (1):
                    StartupLanguageName = iniFile.ReadStringAnsi("Defaults", "StartupLanguageName", StartupLanguageName, false);
                    break;
                default:
                    StartupLanguageName = iniFile.ReadString("Defaults", "StartupLanguageName", StartupLanguageName, false);
                    break;
            }


            // Each flag is true only when the ini value equals one particular number. The defaults
            // of 100 and 20 leave both flags false.
            AutoColumnAdjust = (iniFile.ReadInt("Misc", "ColumnWidth", 100, false) == 9284);
            AutoRowAdjust = (iniFile.ReadInt("Misc", "RowHeight", 20, false) == 27223);


            // Optional debug tab pages are removed unless the ini file asks for them. Removing
            // them here, before Load and Shown, makes later lookups of those pages by name return
            // null.
            if (!iniFile.ReadBool("Debug", "ShowBratevelTabPage",false, false))
            {
                   MainTabControl.TabPages.Remove(BratevelTabPage);
            }

            if (!iniFile.ReadBool("Debug", "ShowSoftwareDebugLogTabPage", false, false))
            {
                MainTabControl.TabPages.Remove(SoftwareDebugLogTabPage);
            }

            startupTabPage = iniFile.ReadString("Debug", "StartupTabPage", startupTabPage, false);

            clearQueueSeconds = iniFile.ReadInt("Delays", "ClearQueueSeconds", clearQueueSeconds,true);
            delayAfterSendDisconnectToServerms = iniFile.ReadInt("Delays", "DelayAfterSendDisconnectToServerms", delayAfterSendDisconnectToServerms,true);

            licenceRetriesMax = iniFile.ReadInt("Delays", "licenceRetriesMax", licenceRetriesMax,true);

            sMSTextMagicEMailEnabled = iniFile.ReadBool("SMSProviders", "SMSTextMagicEMailEnabled", sMSTextMagicEMailEnabled, false);

        }

#endregion IniFunctions

#region SystemOptionsControls

        private void LoadLanguageComboBox()
        {
            // The selection is cleared before new items are added. In the filled case
            // SelectedIndex stays -1 until SetLanguageIndex picks an entry.
            LanguageComboBox.Items.Clear();
            LanguageComboBox.SelectedIndex = -1;
            // With no languages in the database, a single "Default" item is shown selected and the
            // box is disabled so it cannot be changed.
            if (_languageStrings._languageNames.Count == 0)
            {
                LanguageComboBox.Items.Add("Default");
                LanguageComboBox.Enabled = false;
                LanguageComboBox.SelectedIndex = 0;
            }
            else
            {
                for (int i = 0; i < _languageStrings._languageNames.Count; i++)
                {
                    LanguageComboBox.Items.Add(_languageStrings._languageNames[i]);
                }
                LanguageComboBox.Enabled = true;
            }
        }

#endregion SystemOptionsControls

   

        #region CommandTable

        private Dictionary<string, CommandDef> commandTable;

        #endregion  CommandTable

        #region BTDConnection

        private bool _btdConnected = false;


        #endregion BTDConnection

        #region ButtonClicks
        // ############################################# Import/Export Button clicks  ##############################################

        // Export Recipient List Button
        private void ExportRecipientListButton_Click(object sender, System.EventArgs e)
        {
            // Starts false, so phone numbers are left out unless the user chooses Yes in the
            // second dialog.
            bool SavePhoneNumbers = false;      // Default to NOT saving the phone numbers in clear

            // The warning's default button is Cancel (Button2), so pressing Enter stops the
            // export.
            if (MessageBox.Show(TranslateSettingsTab("ExportRecipientsWarningLine1") +
                    Environment.NewLine + TranslateSettingsTab("ExportRecipientsWarningLine2") 
                    + Environment.NewLine + TranslateSettingsTab("ExportRecipientsWarningLine3"), TranslateSettingsTab("DATAPROTECTIONWARNING"),
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)
                    == DialogResult.Cancel)
            {
                return;
            }
            // The question defaults to No, so pressing Enter exports without phone numbers.
            switch (MessageBox.Show(TranslateSettingsTab("IncludePhoneNumbersInExportedData"),
                            TranslateSettingsTab("ExportRecipientList"),MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            {
                    case DialogResult.Cancel:
                        return;                                      // Cancel Export
                   case DialogResult.Yes:
                        SavePhoneNumbers = true;                     // Include Recipient Phone numbers in clear in csv
                        break;
                    case DialogResult.No:
                        SavePhoneNumbers = false;                    // Do not include Recipient Phone numbers in csv
                        break;
            }

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            // On the first export, when no path has been remembered, the dialog opens in the
            // user's Personal folder. After that it opens in the folder of the last export.
            if (exportRecipientsPath.Trim() == "")
            {
                saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                saveFileDialog1.InitialDirectory = Path.GetDirectoryName(exportRecipientsPath);
            }

            // Offers the last exported file name again, or an empty name if there has been no
            // export yet.
            saveFileDialog1.FileName = Path.GetFileName(exportRecipientsPath);
            saveFileDialog1.Filter = "(*.csv)|*.csv|(*.*)|*.*";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.OverwritePrompt = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The chosen path is remembered before writing, so the next export offers it even
                // if this one fails.
                this.exportRecipientsPath = saveFileDialog1.FileName;
                ExportRecipientList(exportRecipientsPath, SavePhoneNumbers);
            }

        }

        // Export Recipient List To CSV File                                            
        private void ExportRecipientList(string FilePath, bool SavePhoneNumbers)
        {
            // Set only once the StreamWriter has been created. The catch block uses it to report
            // an opening error when it is false and a writing error when it is true.
            bool fileOpened = false;

            // Index of the Mobile Phone Number column or -1 if removed at change language
            int MobilePhoneColumnIndex = -1;


            try
            {
                // The false argument overwrites any existing file instead of adding to it.
                using (StreamWriter outputFile = new StreamWriter(FilePath, false))
                {
                    fileOpened = true;
                    // Column Headings. Put a comma after each heading except the last one.

                    for (int i = 0; i < this.RecipientsListView.Columns.Count - 1; i++)
                    {
                        // The index is found by Name in the header pass, and the header at that
                        // same index is skipped in the same iteration. With 13 columns and the
                        // phone column at index 10, headers 0–9 and 11 are written with trailing
                        // commas, and header 12 ends the line.
                        if (this.RecipientsListView.Columns[i].Name == "MobilePhoneNumberColumnHeader")
                        {
                            MobilePhoneColumnIndex = i;
                        }

                        if ((i != MobilePhoneColumnIndex) || SavePhoneNumbers)
                        {
                            // Every field is wrapped in double quotes and any quote inside it is
                            // doubled, following the usual CSV quoting. For example, the text Say
                            // "hi" becomes "Say ""hi""".
                            outputFile.Write("\"" + RecipientsListView.Columns[i].Text.Replace("\"", "\"\"") + "\",");
                        }
                    }
                    // Don't put a comma after the last heading, follow with a carriage return/line feed
                    // Skip mobile number if flag says so
                    if (this.RecipientsListView.Columns[RecipientsListView.Columns.Count - 1].Name == "MobilePhoneNumberColumnHeader")
                    {
                        // The last column is checked separately because the loop above stops one
                        // short of it. The last column is written without a comma and followed by
                        // a line ending.
                        MobilePhoneColumnIndex = RecipientsListView.Columns.Count - 1;
                    }

                    if ((RecipientsListView.Columns.Count - 1 != MobilePhoneColumnIndex) || SavePhoneNumbers)
                    {
                        outputFile.WriteLine("\"" + RecipientsListView.Columns[RecipientsListView.Columns.Count - 1].Text.Replace("\"", "\"\"") + "\"");
                    }
                    // Recipient Display List
                    for (int j = 0; j < this.RecipientsListView.Items.Count; j++)
                    {
                        // Each row uses the phone column index found during the header pass, and
                        // SubItems[i] is expected to hold the value for column i.
                        ListViewItem LV = this.RecipientsListView.Items[j];
                        for (int i = 0; i < this.RecipientsListView.Columns.Count - 1; i++)
                        {
                            if ((i != MobilePhoneColumnIndex) || SavePhoneNumbers)
                            {
                                outputFile.Write("\"" + LV.SubItems[i].Text.Replace("\"", "\"\"") + "\",");
                            }
                        }
                        if ((RecipientsListView.Columns.Count - 1 != MobilePhoneColumnIndex) || SavePhoneNumbers)
                        {
                            outputFile.WriteLine("\"" + LV.SubItems[RecipientsListView.Columns.Count - 1].Text.Replace("\"", "\"\"") + "\"");
                        }
                    }
                    outputFile.Close();
                }
            }
            catch (Exception EE)
            {
                // Any exception ends the export, and its message is shown together with the file
                // path.
                if (!fileOpened)
                {
                    MessageBox.Show(TranslateSettingsTab("ErrorOpeningFile") + Environment.NewLine + FilePath +
                        Environment.NewLine + EE.Message, TranslateSettingsTab("ExportRecipientList"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(TranslateSettingsTab("ErrorWritingToFile") + Environment.NewLine + FilePath +
                        Environment.NewLine + EE.Message, TranslateSettingsTab("ExportRecipientList"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void AdminModeButton_Click(object sender, System.EventArgs e)
        {
            // When not in admin mode, entry goes through AdminLoginNormal. When already in admin
            // mode, SetAdminMode(false) leaves it without any prompt.
            if (!adminMode)
            {
                AdminLoginNormal(false);
            }
            else
            {
                SetAdminMode(!adminMode);
            }
            // Both control groups are refreshed after either branch, so their enabled state
            // follows the current admin mode.
            UpdateUserControlsStatus();
            UpdateRecipientControlsStatus();
        }
#endregion ButtonClicks
    }

}
