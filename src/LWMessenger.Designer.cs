namespace LW_Messenger
{
    using BRATEVEL.BTD.Common;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public partial class LWMessenger : Form, IFormAlignment
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LWMessenger));
            this.FormTopMenuStrip = new System.Windows.Forms.MenuStrip();
            this.FileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FileNetworkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FileExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpAboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpInstallUpdatedLanguageFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AlertPictureBox = new System.Windows.Forms.PictureBox();
            this.WarningPictureBox = new System.Windows.Forms.PictureBox();
            this.ConnectionPictureBox = new System.Windows.Forms.PictureBox();
            this.BTDPictureBox = new System.Windows.Forms.PictureBox();
            this.SMSPictureBox = new System.Windows.Forms.PictureBox();
            this.EMailPictureBox = new System.Windows.Forms.PictureBox();
            this.AlertStatusLabel = new System.Windows.Forms.Label();
            this.WarningStatusLabel = new System.Windows.Forms.Label();
            this.ConnectionStatusLabel = new System.Windows.Forms.Label();
            this.BTDStatusLabel = new System.Windows.Forms.Label();
            this.SMSStatusLabel = new System.Windows.Forms.Label();
            this.EMailStatusLabel = new System.Windows.Forms.Label();
            this.RecipientsListView = new System.Windows.Forms.ListView();
            this.NameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.EnabledColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.AlertsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.WarningsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.FaultsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SMSColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.EMailColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.TimeControlColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.JobDescriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.MobilePhoneNumberColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.EmailAddressColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.NotesColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.StopAllEMailMessagesCheckBox = new System.Windows.Forms.CheckBox();
            this.StopAllSMSMessagesCheckBox = new System.Windows.Forms.CheckBox();
            this.StopAllMessagesCheckBox = new System.Windows.Forms.CheckBox();
            this.AutoStartProgramOnStartupCheckBox = new System.Windows.Forms.CheckBox();
            this.AdminModeButton = new System.Windows.Forms.Button();
            this.StartMinimisedOnAutoStartCheckBox = new System.Windows.Forms.CheckBox();
            this.PopupMessageOnFaultCheckBox = new System.Windows.Forms.CheckBox();
            this.LanguageLabel = new System.Windows.Forms.Label();
            this.LanguageComboBox = new System.Windows.Forms.ComboBox();
            this.ExportRecipientListButton = new System.Windows.Forms.Button();
            this.EditSMSServiceProviderButton = new System.Windows.Forms.Button();
            this.EditEmailServerDetailsButton = new System.Windows.Forms.Button();
            this.MainTabControl = new System.Windows.Forms.TabControl();
            this.ActivityLogTabPage = new System.Windows.Forms.TabPage();
            this.ClearActivityLogButton = new System.Windows.Forms.Button();
            this.ExportActivityLogToFileButton = new System.Windows.Forms.Button();
            this.CloseFloatingActivityLogButton = new System.Windows.Forms.Button();
            this.FloatingActivityLogToFrontButton = new System.Windows.Forms.Button();
            this.ActivityTextBox = new System.Windows.Forms.TextBox();
            this.RecipientsTabPage = new System.Windows.Forms.TabPage();
            this.SendTestToSelectedButton = new System.Windows.Forms.Button();
            this.SendTestToAllButton = new System.Windows.Forms.Button();
            this.EditRecipientButton = new System.Windows.Forms.Button();
            this.DeleteRecipientButton = new System.Windows.Forms.Button();
            this.AddRecipientButton = new System.Windows.Forms.Button();
            this.SettingsTabPage = new System.Windows.Forms.TabPage();
            this.SMSCheckBalance = new System.Windows.Forms.Button();
            this.SettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.SMSServiceProviderLabel = new System.Windows.Forms.Label();
            this.SMSServiceProviderComboBox = new System.Windows.Forms.ComboBox();
            this.TimeControlGroupBox = new System.Windows.Forms.GroupBox();
            this.InhibitUntilTimeColonLabel = new System.Windows.Forms.Label();
            this.InhibitFromTimeColonLabel = new System.Windows.Forms.Label();
            this.TimeControlUntilMinutesComboBox = new System.Windows.Forms.ComboBox();
            this.TimeControlUntilHoursComboBox = new System.Windows.Forms.ComboBox();
            this.TimeControlFromMinutesComboBox = new System.Windows.Forms.ComboBox();
            this.TimeControlFromHoursComboBox = new System.Windows.Forms.ComboBox();
            this.InhibitUntilTimeLabel = new System.Windows.Forms.Label();
            this.InhibitFromTimeLabel = new System.Windows.Forms.Label();
            this.DontSendMessages = new System.Windows.Forms.Label();
            this.MessageBTDLocationTextBox = new System.Windows.Forms.TextBox();
            this.SaveSettingsButton = new System.Windows.Forms.Button();
            this.MessageBTDLocationLabel = new System.Windows.Forms.Label();
            this.MessageExtraTextTextBox = new System.Windows.Forms.TextBox();
            this.MessageExtraTextLabel = new System.Windows.Forms.Label();
            this.UsersTabPage = new System.Windows.Forms.TabPage();
            this.EditUserButton = new System.Windows.Forms.Button();
            this.DeleteUserButton = new System.Windows.Forms.Button();
            this.AddUserButton = new System.Windows.Forms.Button();
            this.UsersListView = new System.Windows.Forms.ListView();
            this.UserNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.BratevelTabPage = new System.Windows.Forms.TabPage();
            this.ListTagsWithSpacesButton = new System.Windows.Forms.Button();
            this.CheckTranslateCallsButton = new System.Windows.Forms.Button();
            this.ImportLanguageButton = new System.Windows.Forms.Button();
            this.CheckLanguageDatabaseButton = new System.Windows.Forms.Button();
            this.CreateLanguageDatabaseButton = new System.Windows.Forms.Button();
            this.MaskDFConfigFaultButton = new System.Windows.Forms.CheckBox();
            this.OverrideAlertCheckBox = new System.Windows.Forms.CheckBox();
            this.OverrideWarningCheckBox = new System.Windows.Forms.CheckBox();
            this.OverrideFaultCheckBox = new System.Windows.Forms.CheckBox();
            this.OverrideServerStatesCheckBox = new System.Windows.Forms.CheckBox();
            this.AllowConnectCheckBox = new System.Windows.Forms.CheckBox();
            this.RewriteEncryptedDBTablesButton = new System.Windows.Forms.Button();
            this.MiscTestButton = new System.Windows.Forms.Button();
            this.GetModuleInfoButton = new System.Windows.Forms.Button();
            this.HideBratevelTabButton = new System.Windows.Forms.Button();
            this.ShowLastSMSMessageStatusButton = new System.Windows.Forms.Button();
            this.SoftwareDebugLogTabPage = new System.Windows.Forms.TabPage();
            this.FreezeTextBoxUpdateSwDebugLogCheckBox = new System.Windows.Forms.CheckBox();
            this.ClearSwDebugLogButton = new System.Windows.Forms.Button();
            this.ExportSwDebugLogToFileButton = new System.Windows.Forms.Button();
            this.CloseFloatingSwDebugLogButton = new System.Windows.Forms.Button();
            this.FloatingSwDebugToFrontButton = new System.Windows.Forms.Button();
            this.SoftwareDebugTextBox = new System.Windows.Forms.TextBox();
            this.LightningWorksMessengerHeaderPictureBox = new System.Windows.Forms.PictureBox();
            this.BratevelLogoGreyBackgroundPictureBox = new System.Windows.Forms.PictureBox();
            this.MiscTabLeaveTimer = new System.Windows.Forms.Timer(this.components);
            this.SMSIndicatorLabel = new System.Windows.Forms.Label();
            this.EMailIndicatorLabel = new System.Windows.Forms.Label();
            this.ServerIndicatorLabel = new System.Windows.Forms.Label();
            this.BTDIndicatorLabel = new System.Windows.Forms.Label();
            this.WarningIndicatorLabel = new System.Windows.Forms.Label();
            this.AlertIndicatorLabel = new System.Windows.Forms.Label();
            this.TimeControlPeriodLabel = new System.Windows.Forms.Label();
            this.StatusUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.AppNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.FormTopMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AlertPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.WarningPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectionPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BTDPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SMSPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EMailPictureBox)).BeginInit();
            this.MainTabControl.SuspendLayout();
            this.ActivityLogTabPage.SuspendLayout();
            this.RecipientsTabPage.SuspendLayout();
            this.SettingsTabPage.SuspendLayout();
            this.SettingsGroupBox.SuspendLayout();
            this.TimeControlGroupBox.SuspendLayout();
            this.UsersTabPage.SuspendLayout();
            this.BratevelTabPage.SuspendLayout();
            this.SoftwareDebugLogTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LightningWorksMessengerHeaderPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BratevelLogoGreyBackgroundPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // FormTopMenuStrip
            // 
            this.FormTopMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileToolStripMenuItem,
            this.HelpToolStripMenuItem});
            this.FormTopMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.FormTopMenuStrip.Name = "FormTopMenuStrip";
            this.FormTopMenuStrip.Size = new System.Drawing.Size(864, 24);
            this.FormTopMenuStrip.TabIndex = 19;
            this.FormTopMenuStrip.Text = "menuStrip1";
            // 
            // FileToolStripMenuItem
            // 
            this.FileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileNetworkToolStripMenuItem,
            this.FileExitToolStripMenuItem});
            this.FileToolStripMenuItem.Name = "FileToolStripMenuItem";
            this.FileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.FileToolStripMenuItem.Text = "File";
            // 
            // FileNetworkToolStripMenuItem
            // 
            this.FileNetworkToolStripMenuItem.Name = "FileNetworkToolStripMenuItem";
            this.FileNetworkToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.FileNetworkToolStripMenuItem.Text = "Network";
            this.FileNetworkToolStripMenuItem.Click += new System.EventHandler(this.FileNetworkToolStripMenuItem_Click);
            // 
            // FileExitToolStripMenuItem
            // 
            this.FileExitToolStripMenuItem.Name = "FileExitToolStripMenuItem";
            this.FileExitToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.FileExitToolStripMenuItem.Text = "Exit";
            this.FileExitToolStripMenuItem.Click += new System.EventHandler(this.FileExitToolStripMenuItem_Click);
            // 
            // HelpToolStripMenuItem
            // 
            this.HelpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HelpAboutToolStripMenuItem,
            this.HelpInstallUpdatedLanguageFileToolStripMenuItem});
            this.HelpToolStripMenuItem.Name = "HelpToolStripMenuItem";
            this.HelpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.HelpToolStripMenuItem.Text = "Help";
            // 
            // HelpAboutToolStripMenuItem
            // 
            this.HelpAboutToolStripMenuItem.Name = "HelpAboutToolStripMenuItem";
            this.HelpAboutToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.HelpAboutToolStripMenuItem.Text = "About";
            this.HelpAboutToolStripMenuItem.Click += new System.EventHandler(this.FileAboutToolStripMenuItem_Click);
            // 
            // HelpInstallUpdatedLanguageFileToolStripMenuItem
            // 
            this.HelpInstallUpdatedLanguageFileToolStripMenuItem.Name = "HelpInstallUpdatedLanguageFileToolStripMenuItem";
            this.HelpInstallUpdatedLanguageFileToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.HelpInstallUpdatedLanguageFileToolStripMenuItem.Text = "Install Updated Language File";
            this.HelpInstallUpdatedLanguageFileToolStripMenuItem.Click += new System.EventHandler(this.HelpInstallUpdatedLanguageFileToolStripMenuItem_Click);
            // 
            // AlertPictureBox
            // 
            this.AlertPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("AlertPictureBox.Image")));
            this.AlertPictureBox.Location = new System.Drawing.Point(226, 98);
            this.AlertPictureBox.Name = "AlertPictureBox";
            this.AlertPictureBox.Size = new System.Drawing.Size(35, 35);
            this.AlertPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.AlertPictureBox.TabIndex = 1;
            this.AlertPictureBox.TabStop = false;
            // 
            // WarningPictureBox
            // 
            this.WarningPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("WarningPictureBox.Image")));
            this.WarningPictureBox.Location = new System.Drawing.Point(226, 168);
            this.WarningPictureBox.Name = "WarningPictureBox";
            this.WarningPictureBox.Size = new System.Drawing.Size(35, 35);
            this.WarningPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.WarningPictureBox.TabIndex = 2;
            this.WarningPictureBox.TabStop = false;
            // 
            // ConnectionPictureBox
            // 
            this.ConnectionPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("ConnectionPictureBox.Image")));
            this.ConnectionPictureBox.Location = new System.Drawing.Point(426, 98);
            this.ConnectionPictureBox.Name = "ConnectionPictureBox";
            this.ConnectionPictureBox.Size = new System.Drawing.Size(35, 35);
            this.ConnectionPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ConnectionPictureBox.TabIndex = 3;
            this.ConnectionPictureBox.TabStop = false;
            // 
            // BTDPictureBox
            // 
            this.BTDPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("BTDPictureBox.Image")));
            this.BTDPictureBox.Location = new System.Drawing.Point(426, 168);
            this.BTDPictureBox.Name = "BTDPictureBox";
            this.BTDPictureBox.Size = new System.Drawing.Size(35, 35);
            this.BTDPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BTDPictureBox.TabIndex = 4;
            this.BTDPictureBox.TabStop = false;
            // 
            // SMSPictureBox
            // 
            this.SMSPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("SMSPictureBox.Image")));
            this.SMSPictureBox.Location = new System.Drawing.Point(626, 98);
            this.SMSPictureBox.Name = "SMSPictureBox";
            this.SMSPictureBox.Size = new System.Drawing.Size(35, 35);
            this.SMSPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.SMSPictureBox.TabIndex = 5;
            this.SMSPictureBox.TabStop = false;
            // 
            // EMailPictureBox
            // 
            this.EMailPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("EMailPictureBox.Image")));
            this.EMailPictureBox.Location = new System.Drawing.Point(626, 168);
            this.EMailPictureBox.Name = "EMailPictureBox";
            this.EMailPictureBox.Size = new System.Drawing.Size(35, 35);
            this.EMailPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.EMailPictureBox.TabIndex = 6;
            this.EMailPictureBox.TabStop = false;
            // 
            // AlertStatusLabel
            // 
            this.AlertStatusLabel.Location = new System.Drawing.Point(276, 96);
            this.AlertStatusLabel.Name = "AlertStatusLabel";
            this.AlertStatusLabel.Size = new System.Drawing.Size(140, 40);
            this.AlertStatusLabel.TabIndex = 8;
            this.AlertStatusLabel.Text = "AlertStatusLabel";
            this.AlertStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WarningStatusLabel
            // 
            this.WarningStatusLabel.Location = new System.Drawing.Point(276, 166);
            this.WarningStatusLabel.Name = "WarningStatusLabel";
            this.WarningStatusLabel.Size = new System.Drawing.Size(140, 40);
            this.WarningStatusLabel.TabIndex = 10;
            this.WarningStatusLabel.Text = "WarningStatusLabel";
            this.WarningStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConnectionStatusLabel
            // 
            this.ConnectionStatusLabel.Location = new System.Drawing.Point(476, 96);
            this.ConnectionStatusLabel.Name = "ConnectionStatusLabel";
            this.ConnectionStatusLabel.Size = new System.Drawing.Size(140, 40);
            this.ConnectionStatusLabel.TabIndex = 12;
            this.ConnectionStatusLabel.Text = "ServerStatusLabel";
            this.ConnectionStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BTDStatusLabel
            // 
            this.BTDStatusLabel.Location = new System.Drawing.Point(476, 166);
            this.BTDStatusLabel.Name = "BTDStatusLabel";
            this.BTDStatusLabel.Size = new System.Drawing.Size(140, 40);
            this.BTDStatusLabel.TabIndex = 14;
            this.BTDStatusLabel.Text = "BTDStatusLabel";
            this.BTDStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SMSStatusLabel
            // 
            this.SMSStatusLabel.Location = new System.Drawing.Point(676, 96);
            this.SMSStatusLabel.Name = "SMSStatusLabel";
            this.SMSStatusLabel.Size = new System.Drawing.Size(140, 40);
            this.SMSStatusLabel.TabIndex = 16;
            this.SMSStatusLabel.Text = "SMSStatusLabel";
            this.SMSStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EMailStatusLabel
            // 
            this.EMailStatusLabel.Location = new System.Drawing.Point(676, 166);
            this.EMailStatusLabel.Name = "EMailStatusLabel";
            this.EMailStatusLabel.Size = new System.Drawing.Size(140, 40);
            this.EMailStatusLabel.TabIndex = 18;
            this.EMailStatusLabel.Text = "EMailStatusLabel";
            this.EMailStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RecipientsListView
            // 
            this.RecipientsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RecipientsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumnHeader,
            this.EnabledColumnHeader,
            this.AlertsColumnHeader,
            this.WarningsColumnHeader,
            this.FaultsColumnHeader,
            this.SMSColumnHeader,
            this.EMailColumnHeader,
            this.TimeControlColumnHeader,
            this.JobDescriptionColumnHeader,
            this.MobilePhoneNumberColumnHeader,
            this.EmailAddressColumnHeader,
            this.NotesColumnHeader});
            this.RecipientsListView.FullRowSelect = true;
            this.RecipientsListView.HideSelection = false;
            this.RecipientsListView.Location = new System.Drawing.Point(3, 39);
            this.RecipientsListView.MultiSelect = false;
            this.RecipientsListView.Name = "RecipientsListView";
            this.RecipientsListView.Size = new System.Drawing.Size(826, 236);
            this.RecipientsListView.TabIndex = 5;
            this.RecipientsListView.UseCompatibleStateImageBehavior = false;
            this.RecipientsListView.View = System.Windows.Forms.View.Details;
            this.RecipientsListView.SelectedIndexChanged += new System.EventHandler(this.RecipientsListView_SelectedIndexChanged);
            this.RecipientsListView.DoubleClick += new System.EventHandler(this.RecipientsListView_DoubleClick);
            // 
            // NameColumnHeader
            // 
            this.NameColumnHeader.Text = "Name";
            this.NameColumnHeader.Width = 200;
            // 
            // EnabledColumnHeader
            // 
            this.EnabledColumnHeader.Text = "Enabled";
            // 
            // AlertsColumnHeader
            // 
            this.AlertsColumnHeader.Text = "Alerts";
            // 
            // WarningsColumnHeader
            // 
            this.WarningsColumnHeader.Text = "Warnings";
            // 
            // FaultsColumnHeader
            // 
            this.FaultsColumnHeader.Text = "Faults";
            // 
            // SMSColumnHeader
            // 
            this.SMSColumnHeader.Text = "SMS";
            // 
            // EMailColumnHeader
            // 
            this.EMailColumnHeader.Text = "Email";
            // 
            // TimeControlColumnHeader
            // 
            this.TimeControlColumnHeader.Text = "Time Control";
            // 
            // JobDescriptionColumnHeader
            // 
            this.JobDescriptionColumnHeader.Text = "Job Description";
            this.JobDescriptionColumnHeader.Width = 200;
            // 
            // MobilePhoneNumberColumnHeader
            // 
            this.MobilePhoneNumberColumnHeader.Text = "Mobile Phone Number";
            this.MobilePhoneNumberColumnHeader.Width = 150;
            // 
            // EmailAddressColumnHeader
            // 
            this.EmailAddressColumnHeader.Text = "Email Address";
            this.EmailAddressColumnHeader.Width = 200;
            // 
            // NotesColumnHeader
            // 
            this.NotesColumnHeader.Text = "Notes";
            this.NotesColumnHeader.Width = 400;
            // 
            // StopAllEMailMessagesCheckBox
            // 
            this.StopAllEMailMessagesCheckBox.Location = new System.Drawing.Point(14, 148);
            this.StopAllEMailMessagesCheckBox.Name = "StopAllEMailMessagesCheckBox";
            this.StopAllEMailMessagesCheckBox.Size = new System.Drawing.Size(200, 30);
            this.StopAllEMailMessagesCheckBox.TabIndex = 4;
            this.StopAllEMailMessagesCheckBox.Text = "Stop All EMail Messages";
            this.StopAllEMailMessagesCheckBox.UseVisualStyleBackColor = true;
            this.StopAllEMailMessagesCheckBox.CheckedChanged += new System.EventHandler(this.StopAllEMailMessagesCheckBox_CheckedChanged);
            // 
            // StopAllSMSMessagesCheckBox
            // 
            this.StopAllSMSMessagesCheckBox.Location = new System.Drawing.Point(14, 118);
            this.StopAllSMSMessagesCheckBox.Name = "StopAllSMSMessagesCheckBox";
            this.StopAllSMSMessagesCheckBox.Size = new System.Drawing.Size(200, 30);
            this.StopAllSMSMessagesCheckBox.TabIndex = 3;
            this.StopAllSMSMessagesCheckBox.Text = "Stop All SMS Messages";
            this.StopAllSMSMessagesCheckBox.UseVisualStyleBackColor = true;
            this.StopAllSMSMessagesCheckBox.CheckedChanged += new System.EventHandler(this.StopAllSMSMessagesCheckBox_CheckedChanged);
            // 
            // StopAllMessagesCheckBox
            // 
            this.StopAllMessagesCheckBox.Location = new System.Drawing.Point(14, 88);
            this.StopAllMessagesCheckBox.Name = "StopAllMessagesCheckBox";
            this.StopAllMessagesCheckBox.Size = new System.Drawing.Size(200, 30);
            this.StopAllMessagesCheckBox.TabIndex = 2;
            this.StopAllMessagesCheckBox.Text = "Stop All Messages";
            this.StopAllMessagesCheckBox.UseVisualStyleBackColor = true;
            this.StopAllMessagesCheckBox.CheckedChanged += new System.EventHandler(this.StopAllMessagesCheckBox_CheckedChanged);
            // 
            // AutoStartProgramOnStartupCheckBox
            // 
            this.AutoStartProgramOnStartupCheckBox.AutoSize = true;
            this.AutoStartProgramOnStartupCheckBox.Location = new System.Drawing.Point(15, 18);
            this.AutoStartProgramOnStartupCheckBox.Name = "AutoStartProgramOnStartupCheckBox";
            this.AutoStartProgramOnStartupCheckBox.Size = new System.Drawing.Size(167, 17);
            this.AutoStartProgramOnStartupCheckBox.TabIndex = 0;
            this.AutoStartProgramOnStartupCheckBox.Text = "Auto Start Program on Startup";
            this.AutoStartProgramOnStartupCheckBox.UseVisualStyleBackColor = true;
            this.AutoStartProgramOnStartupCheckBox.CheckedChanged += new System.EventHandler(this.AutoStartProgramOnStartupCheckBox_CheckedChanged);
            // 
            // AdminModeButton
            // 
            this.AdminModeButton.Location = new System.Drawing.Point(14, 30);
            this.AdminModeButton.Name = "AdminModeButton";
            this.AdminModeButton.Size = new System.Drawing.Size(180, 23);
            this.AdminModeButton.TabIndex = 0;
            this.AdminModeButton.Text = "Admin Mode";
            this.AdminModeButton.UseVisualStyleBackColor = true;
            this.AdminModeButton.Click += new System.EventHandler(this.AdminModeButton_Click);
            // 
            // StartMinimisedOnAutoStartCheckBox
            // 
            this.StartMinimisedOnAutoStartCheckBox.AutoSize = true;
            this.StartMinimisedOnAutoStartCheckBox.Enabled = false;
            this.StartMinimisedOnAutoStartCheckBox.Location = new System.Drawing.Point(15, 41);
            this.StartMinimisedOnAutoStartCheckBox.Name = "StartMinimisedOnAutoStartCheckBox";
            this.StartMinimisedOnAutoStartCheckBox.Size = new System.Drawing.Size(162, 17);
            this.StartMinimisedOnAutoStartCheckBox.TabIndex = 1;
            this.StartMinimisedOnAutoStartCheckBox.Text = "Start Minimised on Auto Start";
            this.StartMinimisedOnAutoStartCheckBox.UseVisualStyleBackColor = true;
            this.StartMinimisedOnAutoStartCheckBox.CheckedChanged += new System.EventHandler(this.StartMinimisedOnAutoStartCheckBox_CheckedChanged);
            // 
            // PopupMessageOnFaultCheckBox
            // 
            this.PopupMessageOnFaultCheckBox.Location = new System.Drawing.Point(14, 58);
            this.PopupMessageOnFaultCheckBox.Name = "PopupMessageOnFaultCheckBox";
            this.PopupMessageOnFaultCheckBox.Size = new System.Drawing.Size(200, 30);
            this.PopupMessageOnFaultCheckBox.TabIndex = 1;
            this.PopupMessageOnFaultCheckBox.Text = "Popup Message on Fault";
            this.PopupMessageOnFaultCheckBox.UseVisualStyleBackColor = true;
            this.PopupMessageOnFaultCheckBox.CheckedChanged += new System.EventHandler(this.PopupMessageOnFaultCheckBox_CheckedChanged);
            // 
            // LanguageLabel
            // 
            this.LanguageLabel.AutoSize = true;
            this.LanguageLabel.Location = new System.Drawing.Point(17, 154);
            this.LanguageLabel.Name = "LanguageLabel";
            this.LanguageLabel.Size = new System.Drawing.Size(55, 13);
            this.LanguageLabel.TabIndex = 6;
            this.LanguageLabel.Text = "Language";
            // 
            // LanguageComboBox
            // 
            this.LanguageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LanguageComboBox.FormattingEnabled = true;
            this.LanguageComboBox.Location = new System.Drawing.Point(15, 170);
            this.LanguageComboBox.Name = "LanguageComboBox";
            this.LanguageComboBox.Size = new System.Drawing.Size(180, 21);
            this.LanguageComboBox.TabIndex = 7;
            this.LanguageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
            // 
            // ExportRecipientListButton
            // 
            this.ExportRecipientListButton.Location = new System.Drawing.Point(565, 19);
            this.ExportRecipientListButton.Name = "ExportRecipientListButton";
            this.ExportRecipientListButton.Size = new System.Drawing.Size(246, 44);
            this.ExportRecipientListButton.TabIndex = 1;
            this.ExportRecipientListButton.Text = "Export Recipient List";
            this.ExportRecipientListButton.UseVisualStyleBackColor = true;
            this.ExportRecipientListButton.Click += new System.EventHandler(this.ExportRecipientListButton_Click);
            // 
            // EditSMSServiceProviderButton
            // 
            this.EditSMSServiceProviderButton.Location = new System.Drawing.Point(565, 66);
            this.EditSMSServiceProviderButton.Name = "EditSMSServiceProviderButton";
            this.EditSMSServiceProviderButton.Size = new System.Drawing.Size(246, 44);
            this.EditSMSServiceProviderButton.TabIndex = 2;
            this.EditSMSServiceProviderButton.Text = "Edit SMS Service Provider";
            this.EditSMSServiceProviderButton.UseVisualStyleBackColor = true;
            this.EditSMSServiceProviderButton.Click += new System.EventHandler(this.EditSMSServiceProviderButton_Click);
            // 
            // EditEmailServerDetailsButton
            // 
            this.EditEmailServerDetailsButton.Location = new System.Drawing.Point(565, 113);
            this.EditEmailServerDetailsButton.Name = "EditEmailServerDetailsButton";
            this.EditEmailServerDetailsButton.Size = new System.Drawing.Size(246, 44);
            this.EditEmailServerDetailsButton.TabIndex = 3;
            this.EditEmailServerDetailsButton.Text = "Edit Email Server Details";
            this.EditEmailServerDetailsButton.UseVisualStyleBackColor = true;
            this.EditEmailServerDetailsButton.Click += new System.EventHandler(this.EditEmailServerDetailsButton_Click);
            // 
            // MainTabControl
            // 
            this.MainTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MainTabControl.Controls.Add(this.ActivityLogTabPage);
            this.MainTabControl.Controls.Add(this.RecipientsTabPage);
            this.MainTabControl.Controls.Add(this.SettingsTabPage);
            this.MainTabControl.Controls.Add(this.UsersTabPage);
            this.MainTabControl.Controls.Add(this.BratevelTabPage);
            this.MainTabControl.Controls.Add(this.SoftwareDebugLogTabPage);
            this.MainTabControl.Location = new System.Drawing.Point(12, 227);
            this.MainTabControl.Name = "MainTabControl";
            this.MainTabControl.SelectedIndex = 0;
            this.MainTabControl.Size = new System.Drawing.Size(840, 304);
            this.MainTabControl.TabIndex = 6;
            this.MainTabControl.SelectedIndexChanged += new System.EventHandler(this.MainTabControl_SelectedIndexChanged);
            this.MainTabControl.Leave += new System.EventHandler(this.MainTabControl_Leave);
            // 
            // ActivityLogTabPage
            // 
            this.ActivityLogTabPage.Controls.Add(this.ClearActivityLogButton);
            this.ActivityLogTabPage.Controls.Add(this.ExportActivityLogToFileButton);
            this.ActivityLogTabPage.Controls.Add(this.CloseFloatingActivityLogButton);
            this.ActivityLogTabPage.Controls.Add(this.FloatingActivityLogToFrontButton);
            this.ActivityLogTabPage.Controls.Add(this.ActivityTextBox);
            this.ActivityLogTabPage.Location = new System.Drawing.Point(4, 22);
            this.ActivityLogTabPage.Name = "ActivityLogTabPage";
            this.ActivityLogTabPage.Size = new System.Drawing.Size(832, 278);
            this.ActivityLogTabPage.TabIndex = 5;
            this.ActivityLogTabPage.Text = "Activity Log";
            this.ActivityLogTabPage.UseVisualStyleBackColor = true;
            // 
            // ClearActivityLogButton
            // 
            this.ClearActivityLogButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ClearActivityLogButton.Location = new System.Drawing.Point(10, 252);
            this.ClearActivityLogButton.Name = "ClearActivityLogButton";
            this.ClearActivityLogButton.Size = new System.Drawing.Size(140, 23);
            this.ClearActivityLogButton.TabIndex = 1;
            this.ClearActivityLogButton.Text = "Clear";
            this.ClearActivityLogButton.UseVisualStyleBackColor = true;
            this.ClearActivityLogButton.Click += new System.EventHandler(this.ClearActivityLogButton_Click);
            // 
            // ExportActivityLogToFileButton
            // 
            this.ExportActivityLogToFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ExportActivityLogToFileButton.Location = new System.Drawing.Point(170, 252);
            this.ExportActivityLogToFileButton.Name = "ExportActivityLogToFileButton";
            this.ExportActivityLogToFileButton.Size = new System.Drawing.Size(140, 23);
            this.ExportActivityLogToFileButton.TabIndex = 2;
            this.ExportActivityLogToFileButton.Text = "Export To File";
            this.ExportActivityLogToFileButton.UseVisualStyleBackColor = true;
            this.ExportActivityLogToFileButton.Click += new System.EventHandler(this.ExportActivityLogToFileButton_Click);
            // 
            // CloseFloatingActivityLogButton
            // 
            this.CloseFloatingActivityLogButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CloseFloatingActivityLogButton.Location = new System.Drawing.Point(490, 252);
            this.CloseFloatingActivityLogButton.Name = "CloseFloatingActivityLogButton";
            this.CloseFloatingActivityLogButton.Size = new System.Drawing.Size(140, 23);
            this.CloseFloatingActivityLogButton.TabIndex = 4;
            this.CloseFloatingActivityLogButton.Text = "Close Floating Log";
            this.CloseFloatingActivityLogButton.UseVisualStyleBackColor = true;
            this.CloseFloatingActivityLogButton.Click += new System.EventHandler(this.CloseFloatingActivityLogButton_Click);
            // 
            // FloatingActivityLogToFrontButton
            // 
            this.FloatingActivityLogToFrontButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.FloatingActivityLogToFrontButton.Location = new System.Drawing.Point(330, 252);
            this.FloatingActivityLogToFrontButton.Name = "FloatingActivityLogToFrontButton";
            this.FloatingActivityLogToFrontButton.Size = new System.Drawing.Size(140, 23);
            this.FloatingActivityLogToFrontButton.TabIndex = 3;
            this.FloatingActivityLogToFrontButton.Text = "Floating Log to Front";
            this.FloatingActivityLogToFrontButton.UseVisualStyleBackColor = true;
            this.FloatingActivityLogToFrontButton.Click += new System.EventHandler(this.FloatingActivityLogToFront_Click);
            // 
            // ActivityTextBox
            // 
            this.ActivityTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ActivityTextBox.Location = new System.Drawing.Point(3, 3);
            this.ActivityTextBox.MaxLength = int.MaxValue;
            this.ActivityTextBox.Multiline = true;
            this.ActivityTextBox.Name = "ActivityTextBox";
            this.ActivityTextBox.Size = new System.Drawing.Size(826, 243);
            this.ActivityTextBox.TabIndex = 0;
            // 
            // RecipientsTabPage
            // 
            this.RecipientsTabPage.Controls.Add(this.SendTestToSelectedButton);
            this.RecipientsTabPage.Controls.Add(this.SendTestToAllButton);
            this.RecipientsTabPage.Controls.Add(this.EditRecipientButton);
            this.RecipientsTabPage.Controls.Add(this.DeleteRecipientButton);
            this.RecipientsTabPage.Controls.Add(this.AddRecipientButton);
            this.RecipientsTabPage.Controls.Add(this.RecipientsListView);
            this.RecipientsTabPage.Location = new System.Drawing.Point(4, 22);
            this.RecipientsTabPage.Name = "RecipientsTabPage";
            this.RecipientsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.RecipientsTabPage.Size = new System.Drawing.Size(832, 278);
            this.RecipientsTabPage.TabIndex = 0;
            this.RecipientsTabPage.Text = "Recipients";
            this.RecipientsTabPage.UseVisualStyleBackColor = true;
            // 
            // SendTestToSelectedButton
            // 
            this.SendTestToSelectedButton.Location = new System.Drawing.Point(397, 10);
            this.SendTestToSelectedButton.Name = "SendTestToSelectedButton";
            this.SendTestToSelectedButton.Size = new System.Drawing.Size(170, 23);
            this.SendTestToSelectedButton.TabIndex = 4;
            this.SendTestToSelectedButton.Text = "Send Test To Selected";
            this.SendTestToSelectedButton.UseVisualStyleBackColor = true;
            this.SendTestToSelectedButton.Click += new System.EventHandler(this.SendTestToSelectedButton_Click);
            // 
            // SendTestToAllButton
            // 
            this.SendTestToAllButton.Location = new System.Drawing.Point(242, 10);
            this.SendTestToAllButton.Name = "SendTestToAllButton";
            this.SendTestToAllButton.Size = new System.Drawing.Size(150, 23);
            this.SendTestToAllButton.TabIndex = 3;
            this.SendTestToAllButton.Text = "Send Test To All";
            this.SendTestToAllButton.UseVisualStyleBackColor = true;
            this.SendTestToAllButton.Click += new System.EventHandler(this.SendTestToAllButton_Click);
            // 
            // EditRecipientButton
            // 
            this.EditRecipientButton.Location = new System.Drawing.Point(82, 10);
            this.EditRecipientButton.Name = "EditRecipientButton";
            this.EditRecipientButton.Size = new System.Drawing.Size(75, 23);
            this.EditRecipientButton.TabIndex = 1;
            this.EditRecipientButton.Text = "Edit";
            this.EditRecipientButton.UseVisualStyleBackColor = true;
            this.EditRecipientButton.Click += new System.EventHandler(this.EditRecipientButton_Click);
            // 
            // DeleteRecipientButton
            // 
            this.DeleteRecipientButton.Location = new System.Drawing.Point(162, 10);
            this.DeleteRecipientButton.Name = "DeleteRecipientButton";
            this.DeleteRecipientButton.Size = new System.Drawing.Size(75, 23);
            this.DeleteRecipientButton.TabIndex = 2;
            this.DeleteRecipientButton.Text = "Delete";
            this.DeleteRecipientButton.UseVisualStyleBackColor = true;
            this.DeleteRecipientButton.Click += new System.EventHandler(this.DeleteRecipientButton_Click);
            // 
            // AddRecipientButton
            // 
            this.AddRecipientButton.Location = new System.Drawing.Point(2, 10);
            this.AddRecipientButton.Name = "AddRecipientButton";
            this.AddRecipientButton.Size = new System.Drawing.Size(75, 23);
            this.AddRecipientButton.TabIndex = 0;
            this.AddRecipientButton.Text = "Add";
            this.AddRecipientButton.UseVisualStyleBackColor = true;
            this.AddRecipientButton.Click += new System.EventHandler(this.AddRecipientButton_Click);
            // 
            // SettingsTabPage
            // 
            this.SettingsTabPage.Controls.Add(this.SMSCheckBalance);
            this.SettingsTabPage.Controls.Add(this.SettingsGroupBox);
            this.SettingsTabPage.Controls.Add(this.EditEmailServerDetailsButton);
            this.SettingsTabPage.Controls.Add(this.EditSMSServiceProviderButton);
            this.SettingsTabPage.Controls.Add(this.ExportRecipientListButton);
            this.SettingsTabPage.Location = new System.Drawing.Point(4, 22);
            this.SettingsTabPage.Name = "SettingsTabPage";
            this.SettingsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.SettingsTabPage.Size = new System.Drawing.Size(832, 278);
            this.SettingsTabPage.TabIndex = 1;
            this.SettingsTabPage.Text = "Settings";
            this.SettingsTabPage.UseVisualStyleBackColor = true;
            // 
            // SMSCheckBalance
            // 
            this.SMSCheckBalance.Location = new System.Drawing.Point(565, 160);
            this.SMSCheckBalance.Name = "SMSCheckBalance";
            this.SMSCheckBalance.Size = new System.Drawing.Size(246, 44);
            this.SMSCheckBalance.TabIndex = 4;
            this.SMSCheckBalance.Text = "SMS Check Balance";
            this.SMSCheckBalance.UseVisualStyleBackColor = true;
            this.SMSCheckBalance.Click += new System.EventHandler(this.SMSCheckBalance_Click);
            // 
            // SettingsGroupBox
            // 
            this.SettingsGroupBox.Controls.Add(this.SMSServiceProviderLabel);
            this.SettingsGroupBox.Controls.Add(this.SMSServiceProviderComboBox);
            this.SettingsGroupBox.Controls.Add(this.TimeControlGroupBox);
            this.SettingsGroupBox.Controls.Add(this.StartMinimisedOnAutoStartCheckBox);
            this.SettingsGroupBox.Controls.Add(this.MessageBTDLocationTextBox);
            this.SettingsGroupBox.Controls.Add(this.SaveSettingsButton);
            this.SettingsGroupBox.Controls.Add(this.MessageBTDLocationLabel);
            this.SettingsGroupBox.Controls.Add(this.MessageExtraTextTextBox);
            this.SettingsGroupBox.Controls.Add(this.LanguageLabel);
            this.SettingsGroupBox.Controls.Add(this.MessageExtraTextLabel);
            this.SettingsGroupBox.Controls.Add(this.LanguageComboBox);
            this.SettingsGroupBox.Controls.Add(this.AutoStartProgramOnStartupCheckBox);
            this.SettingsGroupBox.Location = new System.Drawing.Point(6, 10);
            this.SettingsGroupBox.Name = "SettingsGroupBox";
            this.SettingsGroupBox.Size = new System.Drawing.Size(530, 241);
            this.SettingsGroupBox.TabIndex = 0;
            this.SettingsGroupBox.TabStop = false;
            this.SettingsGroupBox.Text = "Settings";
            // 
            // SMSServiceProviderLabel
            // 
            this.SMSServiceProviderLabel.AutoSize = true;
            this.SMSServiceProviderLabel.Location = new System.Drawing.Point(340, 154);
            this.SMSServiceProviderLabel.Name = "SMSServiceProviderLabel";
            this.SMSServiceProviderLabel.Size = new System.Drawing.Size(111, 13);
            this.SMSServiceProviderLabel.TabIndex = 10;
            this.SMSServiceProviderLabel.Text = "SMS Service Provider";
            // 
            // SMSServiceProviderComboBox
            // 
            this.SMSServiceProviderComboBox.DisplayMember = "ProviderName";
            this.SMSServiceProviderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SMSServiceProviderComboBox.FormattingEnabled = true;
            this.SMSServiceProviderComboBox.Location = new System.Drawing.Point(338, 170);
            this.SMSServiceProviderComboBox.Name = "SMSServiceProviderComboBox";
            this.SMSServiceProviderComboBox.Size = new System.Drawing.Size(180, 21);
            this.SMSServiceProviderComboBox.TabIndex = 11;
            this.SMSServiceProviderComboBox.SelectedIndexChanged += new System.EventHandler(this.SMSServiceProviderComboBox_SelectedIndexChanged);
            // 
            // TimeControlGroupBox
            // 
            this.TimeControlGroupBox.Controls.Add(this.InhibitUntilTimeColonLabel);
            this.TimeControlGroupBox.Controls.Add(this.InhibitFromTimeColonLabel);
            this.TimeControlGroupBox.Controls.Add(this.TimeControlUntilMinutesComboBox);
            this.TimeControlGroupBox.Controls.Add(this.TimeControlUntilHoursComboBox);
            this.TimeControlGroupBox.Controls.Add(this.TimeControlFromMinutesComboBox);
            this.TimeControlGroupBox.Controls.Add(this.TimeControlFromHoursComboBox);
            this.TimeControlGroupBox.Controls.Add(this.InhibitUntilTimeLabel);
            this.TimeControlGroupBox.Controls.Add(this.InhibitFromTimeLabel);
            this.TimeControlGroupBox.Controls.Add(this.DontSendMessages);
            this.TimeControlGroupBox.Location = new System.Drawing.Point(339, 20);
            this.TimeControlGroupBox.Name = "TimeControlGroupBox";
            this.TimeControlGroupBox.Size = new System.Drawing.Size(178, 113);
            this.TimeControlGroupBox.TabIndex = 9;
            this.TimeControlGroupBox.TabStop = false;
            this.TimeControlGroupBox.Text = "Time Control";
            // 
            // InhibitUntilTimeColonLabel
            // 
            this.InhibitUntilTimeColonLabel.AutoSize = true;
            this.InhibitUntilTimeColonLabel.Location = new System.Drawing.Point(99, 80);
            this.InhibitUntilTimeColonLabel.Name = "InhibitUntilTimeColonLabel";
            this.InhibitUntilTimeColonLabel.Size = new System.Drawing.Size(10, 13);
            this.InhibitUntilTimeColonLabel.TabIndex = 7;
            this.InhibitUntilTimeColonLabel.Text = ":";
            // 
            // InhibitFromTimeColonLabel
            // 
            this.InhibitFromTimeColonLabel.AutoSize = true;
            this.InhibitFromTimeColonLabel.Location = new System.Drawing.Point(99, 52);
            this.InhibitFromTimeColonLabel.Name = "InhibitFromTimeColonLabel";
            this.InhibitFromTimeColonLabel.Size = new System.Drawing.Size(10, 13);
            this.InhibitFromTimeColonLabel.TabIndex = 3;
            this.InhibitFromTimeColonLabel.Text = ":";
            // 
            // TimeControlUntilMinutesComboBox
            // 
            this.TimeControlUntilMinutesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TimeControlUntilMinutesComboBox.FormattingEnabled = true;
            this.TimeControlUntilMinutesComboBox.Location = new System.Drawing.Point(111, 80);
            this.TimeControlUntilMinutesComboBox.Name = "TimeControlUntilMinutesComboBox";
            this.TimeControlUntilMinutesComboBox.Size = new System.Drawing.Size(42, 21);
            this.TimeControlUntilMinutesComboBox.TabIndex = 8;
            this.TimeControlUntilMinutesComboBox.SelectedIndexChanged += new System.EventHandler(this.TimeControlUntilMinutesComboBox_SelectedIndexChanged);
            // 
            // TimeControlUntilHoursComboBox
            // 
            this.TimeControlUntilHoursComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TimeControlUntilHoursComboBox.FormattingEnabled = true;
            this.TimeControlUntilHoursComboBox.Location = new System.Drawing.Point(53, 80);
            this.TimeControlUntilHoursComboBox.Name = "TimeControlUntilHoursComboBox";
            this.TimeControlUntilHoursComboBox.Size = new System.Drawing.Size(42, 21);
            this.TimeControlUntilHoursComboBox.TabIndex = 6;
            this.TimeControlUntilHoursComboBox.SelectedIndexChanged += new System.EventHandler(this.TimeControlUntilHoursComboBox_SelectedIndexChanged);
            // 
            // TimeControlFromMinutesComboBox
            // 
            this.TimeControlFromMinutesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TimeControlFromMinutesComboBox.FormattingEnabled = true;
            this.TimeControlFromMinutesComboBox.Location = new System.Drawing.Point(111, 50);
            this.TimeControlFromMinutesComboBox.Name = "TimeControlFromMinutesComboBox";
            this.TimeControlFromMinutesComboBox.Size = new System.Drawing.Size(42, 21);
            this.TimeControlFromMinutesComboBox.TabIndex = 4;
            this.TimeControlFromMinutesComboBox.SelectedIndexChanged += new System.EventHandler(this.TimeControlFromMinutesComboBox_SelectedIndexChanged);
            // 
            // TimeControlFromHoursComboBox
            // 
            this.TimeControlFromHoursComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TimeControlFromHoursComboBox.FormattingEnabled = true;
            this.TimeControlFromHoursComboBox.Location = new System.Drawing.Point(53, 50);
            this.TimeControlFromHoursComboBox.Name = "TimeControlFromHoursComboBox";
            this.TimeControlFromHoursComboBox.Size = new System.Drawing.Size(42, 21);
            this.TimeControlFromHoursComboBox.TabIndex = 2;
            this.TimeControlFromHoursComboBox.SelectedIndexChanged += new System.EventHandler(this.TimeControlFromHoursComboBox_SelectedIndexChanged);
            // 
            // InhibitUntilTimeLabel
            // 
            this.InhibitUntilTimeLabel.AutoSize = true;
            this.InhibitUntilTimeLabel.Location = new System.Drawing.Point(3, 83);
            this.InhibitUntilTimeLabel.Name = "InhibitUntilTimeLabel";
            this.InhibitUntilTimeLabel.Size = new System.Drawing.Size(28, 13);
            this.InhibitUntilTimeLabel.TabIndex = 5;
            this.InhibitUntilTimeLabel.Text = "Until";
            // 
            // InhibitFromTimeLabel
            // 
            this.InhibitFromTimeLabel.AutoSize = true;
            this.InhibitFromTimeLabel.Location = new System.Drawing.Point(3, 53);
            this.InhibitFromTimeLabel.Name = "InhibitFromTimeLabel";
            this.InhibitFromTimeLabel.Size = new System.Drawing.Size(30, 13);
            this.InhibitFromTimeLabel.TabIndex = 1;
            this.InhibitFromTimeLabel.Text = "From";
            // 
            // DontSendMessages
            // 
            this.DontSendMessages.AutoSize = true;
            this.DontSendMessages.Location = new System.Drawing.Point(3, 20);
            this.DontSendMessages.Name = "DontSendMessages";
            this.DontSendMessages.Size = new System.Drawing.Size(111, 13);
            this.DontSendMessages.TabIndex = 0;
            this.DontSendMessages.Text = "Don\'t Send Messages";
            // 
            // MessageBTDLocationTextBox
            // 
            this.MessageBTDLocationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MessageBTDLocationTextBox.Location = new System.Drawing.Point(15, 78);
            this.MessageBTDLocationTextBox.MaxLength = 30;
            this.MessageBTDLocationTextBox.Name = "MessageBTDLocationTextBox";
            this.MessageBTDLocationTextBox.Size = new System.Drawing.Size(314, 20);
            this.MessageBTDLocationTextBox.TabIndex = 2;
            this.MessageBTDLocationTextBox.TextChanged += new System.EventHandler(this.MessageBTDLocationTextBox_TextChanged);
            // 
            // SaveSettingsButton
            // 
            this.SaveSettingsButton.Location = new System.Drawing.Point(15, 203);
            this.SaveSettingsButton.Name = "SaveSettingsButton";
            this.SaveSettingsButton.Size = new System.Drawing.Size(180, 23);
            this.SaveSettingsButton.TabIndex = 8;
            this.SaveSettingsButton.Text = "Save Settings";
            this.SaveSettingsButton.UseVisualStyleBackColor = true;
            this.SaveSettingsButton.Click += new System.EventHandler(this.SaveSettingsButton_Click);
            // 
            // MessageBTDLocationLabel
            // 
            this.MessageBTDLocationLabel.AutoSize = true;
            this.MessageBTDLocationLabel.Location = new System.Drawing.Point(12, 62);
            this.MessageBTDLocationLabel.Name = "MessageBTDLocationLabel";
            this.MessageBTDLocationLabel.Size = new System.Drawing.Size(119, 13);
            this.MessageBTDLocationLabel.TabIndex = 3;
            this.MessageBTDLocationLabel.Text = "Message BTD Location";
            // 
            // MessageExtraTextTextBox
            // 
            this.MessageExtraTextTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MessageExtraTextTextBox.Location = new System.Drawing.Point(15, 124);
            this.MessageExtraTextTextBox.MaxLength = 90;
            this.MessageExtraTextTextBox.Name = "MessageExtraTextTextBox";
            this.MessageExtraTextTextBox.Size = new System.Drawing.Size(314, 20);
            this.MessageExtraTextTextBox.TabIndex = 5;
            this.MessageExtraTextTextBox.TextChanged += new System.EventHandler(this.MessageExtraTextTextBox_TextChanged);
            // 
            // MessageExtraTextLabel
            // 
            this.MessageExtraTextLabel.AutoSize = true;
            this.MessageExtraTextLabel.Location = new System.Drawing.Point(12, 108);
            this.MessageExtraTextLabel.Name = "MessageExtraTextLabel";
            this.MessageExtraTextLabel.Size = new System.Drawing.Size(101, 13);
            this.MessageExtraTextLabel.TabIndex = 4;
            this.MessageExtraTextLabel.Text = "Message Extra Text";
            // 
            // UsersTabPage
            // 
            this.UsersTabPage.Controls.Add(this.EditUserButton);
            this.UsersTabPage.Controls.Add(this.DeleteUserButton);
            this.UsersTabPage.Controls.Add(this.AddUserButton);
            this.UsersTabPage.Controls.Add(this.UsersListView);
            this.UsersTabPage.Location = new System.Drawing.Point(4, 22);
            this.UsersTabPage.Name = "UsersTabPage";
            this.UsersTabPage.Size = new System.Drawing.Size(832, 278);
            this.UsersTabPage.TabIndex = 3;
            this.UsersTabPage.Text = "Users";
            this.UsersTabPage.UseVisualStyleBackColor = true;
            // 
            // EditUserButton
            // 
            this.EditUserButton.Location = new System.Drawing.Point(82, 10);
            this.EditUserButton.Name = "EditUserButton";
            this.EditUserButton.Size = new System.Drawing.Size(75, 23);
            this.EditUserButton.TabIndex = 1;
            this.EditUserButton.Text = "Edit";
            this.EditUserButton.UseVisualStyleBackColor = true;
            this.EditUserButton.Click += new System.EventHandler(this.EditUserButton_Click);
            // 
            // DeleteUserButton
            // 
            this.DeleteUserButton.Location = new System.Drawing.Point(162, 10);
            this.DeleteUserButton.Name = "DeleteUserButton";
            this.DeleteUserButton.Size = new System.Drawing.Size(75, 23);
            this.DeleteUserButton.TabIndex = 2;
            this.DeleteUserButton.Text = "Delete";
            this.DeleteUserButton.UseVisualStyleBackColor = true;
            this.DeleteUserButton.Click += new System.EventHandler(this.DeleteUserButton_Click);
            // 
            // AddUserButton
            // 
            this.AddUserButton.Location = new System.Drawing.Point(2, 10);
            this.AddUserButton.Name = "AddUserButton";
            this.AddUserButton.Size = new System.Drawing.Size(75, 23);
            this.AddUserButton.TabIndex = 0;
            this.AddUserButton.Text = "Add";
            this.AddUserButton.UseVisualStyleBackColor = true;
            this.AddUserButton.Click += new System.EventHandler(this.AddUserButton_Click);
            // 
            // UsersListView
            // 
            this.UsersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.UserNameColumnHeader});
            this.UsersListView.FullRowSelect = true;
            this.UsersListView.HideSelection = false;
            this.UsersListView.Location = new System.Drawing.Point(3, 39);
            this.UsersListView.MultiSelect = false;
            this.UsersListView.Name = "UsersListView";
            this.UsersListView.Size = new System.Drawing.Size(826, 236);
            this.UsersListView.TabIndex = 3;
            this.UsersListView.UseCompatibleStateImageBehavior = false;
            this.UsersListView.View = System.Windows.Forms.View.Details;
            this.UsersListView.SelectedIndexChanged += new System.EventHandler(this.UsersListView_SelectedIndexChanged);
            this.UsersListView.DoubleClick += new System.EventHandler(this.UsersListView_DoubleClick);
            // 
            // UserNameColumnHeader
            // 
            this.UserNameColumnHeader.Text = "User Name";
            this.UserNameColumnHeader.Width = 200;
            // 
            // BratevelTabPage
            // 
            this.BratevelTabPage.Controls.Add(this.ListTagsWithSpacesButton);
            this.BratevelTabPage.Controls.Add(this.CheckTranslateCallsButton);
            this.BratevelTabPage.Controls.Add(this.ImportLanguageButton);
            this.BratevelTabPage.Controls.Add(this.CheckLanguageDatabaseButton);
            this.BratevelTabPage.Controls.Add(this.CreateLanguageDatabaseButton);
            this.BratevelTabPage.Controls.Add(this.MaskDFConfigFaultButton);
            this.BratevelTabPage.Controls.Add(this.OverrideAlertCheckBox);
            this.BratevelTabPage.Controls.Add(this.OverrideWarningCheckBox);
            this.BratevelTabPage.Controls.Add(this.OverrideFaultCheckBox);
            this.BratevelTabPage.Controls.Add(this.OverrideServerStatesCheckBox);
            this.BratevelTabPage.Controls.Add(this.AllowConnectCheckBox);
            this.BratevelTabPage.Controls.Add(this.RewriteEncryptedDBTablesButton);
            this.BratevelTabPage.Controls.Add(this.MiscTestButton);
            this.BratevelTabPage.Controls.Add(this.GetModuleInfoButton);
            this.BratevelTabPage.Controls.Add(this.HideBratevelTabButton);
            this.BratevelTabPage.Controls.Add(this.ShowLastSMSMessageStatusButton);
            this.BratevelTabPage.Location = new System.Drawing.Point(4, 22);
            this.BratevelTabPage.Name = "BratevelTabPage";
            this.BratevelTabPage.Size = new System.Drawing.Size(832, 278);
            this.BratevelTabPage.TabIndex = 2;
            this.BratevelTabPage.Text = "Bratevel";
            this.BratevelTabPage.UseVisualStyleBackColor = true;
            // 
            // ListTagsWithSpacesButton
            // 
            this.ListTagsWithSpacesButton.Location = new System.Drawing.Point(210, 200);
            this.ListTagsWithSpacesButton.Name = "ListTagsWithSpacesButton";
            this.ListTagsWithSpacesButton.Size = new System.Drawing.Size(180, 23);
            this.ListTagsWithSpacesButton.TabIndex = 47;
            this.ListTagsWithSpacesButton.Text = "List Tags with Spaces";
            this.ListTagsWithSpacesButton.UseVisualStyleBackColor = true;
            this.ListTagsWithSpacesButton.Click += new System.EventHandler(this.ListTagsWithSpacesButton_Click);
            // 
            // CheckTranslateCallsButton
            // 
            this.CheckTranslateCallsButton.Location = new System.Drawing.Point(210, 170);
            this.CheckTranslateCallsButton.Name = "CheckTranslateCallsButton";
            this.CheckTranslateCallsButton.Size = new System.Drawing.Size(180, 23);
            this.CheckTranslateCallsButton.TabIndex = 46;
            this.CheckTranslateCallsButton.Text = "Check Translate Calls";
            this.CheckTranslateCallsButton.UseVisualStyleBackColor = true;
            this.CheckTranslateCallsButton.Click += new System.EventHandler(this.CheckTranslateCallsButton_Click);
            // 
            // ImportLanguageButton
            // 
            this.ImportLanguageButton.Location = new System.Drawing.Point(13, 230);
            this.ImportLanguageButton.Name = "ImportLanguageButton";
            this.ImportLanguageButton.Size = new System.Drawing.Size(180, 23);
            this.ImportLanguageButton.TabIndex = 7;
            this.ImportLanguageButton.Text = "Import Language";
            this.ImportLanguageButton.UseVisualStyleBackColor = true;
            this.ImportLanguageButton.Click += new System.EventHandler(this.ImportLanguageButton_Click);
            // 
            // CheckLanguageDatabaseButton
            // 
            this.CheckLanguageDatabaseButton.Location = new System.Drawing.Point(13, 200);
            this.CheckLanguageDatabaseButton.Name = "CheckLanguageDatabaseButton";
            this.CheckLanguageDatabaseButton.Size = new System.Drawing.Size(180, 23);
            this.CheckLanguageDatabaseButton.TabIndex = 6;
            this.CheckLanguageDatabaseButton.Text = "Check Language Database";
            this.CheckLanguageDatabaseButton.UseVisualStyleBackColor = true;
            this.CheckLanguageDatabaseButton.Click += new System.EventHandler(this.CheckLanguageDatabaseButton_Click);
            // 
            // CreateLanguageDatabaseButton
            // 
            this.CreateLanguageDatabaseButton.Location = new System.Drawing.Point(13, 170);
            this.CreateLanguageDatabaseButton.Name = "CreateLanguageDatabaseButton";
            this.CreateLanguageDatabaseButton.Size = new System.Drawing.Size(180, 23);
            this.CreateLanguageDatabaseButton.TabIndex = 5;
            this.CreateLanguageDatabaseButton.Text = "Create Language Database";
            this.CreateLanguageDatabaseButton.UseVisualStyleBackColor = true;
            this.CreateLanguageDatabaseButton.Click += new System.EventHandler(this.CreateLanguageDatabaseButton_Click);
            // 
            // MaskDFConfigFaultButton
            // 
            this.MaskDFConfigFaultButton.AutoSize = true;
            this.MaskDFConfigFaultButton.Location = new System.Drawing.Point(410, 174);
            this.MaskDFConfigFaultButton.Name = "MaskDFConfigFaultButton";
            this.MaskDFConfigFaultButton.Size = new System.Drawing.Size(128, 17);
            this.MaskDFConfigFaultButton.TabIndex = 13;
            this.MaskDFConfigFaultButton.Text = "Mask DF Config Fault";
            this.MaskDFConfigFaultButton.UseVisualStyleBackColor = true;
            // 
            // OverrideAlertCheckBox
            // 
            this.OverrideAlertCheckBox.AutoSize = true;
            this.OverrideAlertCheckBox.Enabled = false;
            this.OverrideAlertCheckBox.Location = new System.Drawing.Point(410, 84);
            this.OverrideAlertCheckBox.Name = "OverrideAlertCheckBox";
            this.OverrideAlertCheckBox.Size = new System.Drawing.Size(90, 17);
            this.OverrideAlertCheckBox.TabIndex = 10;
            this.OverrideAlertCheckBox.Text = "Override Alert";
            this.OverrideAlertCheckBox.UseVisualStyleBackColor = true;
            this.OverrideAlertCheckBox.CheckedChanged += new System.EventHandler(this.OverrideAlertCheckBox_CheckedChanged);
            // 
            // OverrideWarningCheckBox
            // 
            this.OverrideWarningCheckBox.AutoSize = true;
            this.OverrideWarningCheckBox.Enabled = false;
            this.OverrideWarningCheckBox.Location = new System.Drawing.Point(410, 114);
            this.OverrideWarningCheckBox.Name = "OverrideWarningCheckBox";
            this.OverrideWarningCheckBox.Size = new System.Drawing.Size(109, 17);
            this.OverrideWarningCheckBox.TabIndex = 11;
            this.OverrideWarningCheckBox.Text = "Override Warning";
            this.OverrideWarningCheckBox.UseVisualStyleBackColor = true;
            this.OverrideWarningCheckBox.CheckedChanged += new System.EventHandler(this.OverrideWarningCheckBox_CheckedChanged);
            // 
            // OverrideFaultCheckBox
            // 
            this.OverrideFaultCheckBox.AutoSize = true;
            this.OverrideFaultCheckBox.Enabled = false;
            this.OverrideFaultCheckBox.Location = new System.Drawing.Point(410, 144);
            this.OverrideFaultCheckBox.Name = "OverrideFaultCheckBox";
            this.OverrideFaultCheckBox.Size = new System.Drawing.Size(92, 17);
            this.OverrideFaultCheckBox.TabIndex = 12;
            this.OverrideFaultCheckBox.Text = "Override Fault";
            this.OverrideFaultCheckBox.UseVisualStyleBackColor = true;
            this.OverrideFaultCheckBox.CheckedChanged += new System.EventHandler(this.OverrideFaultCheckBox_CheckedChanged);
            // 
            // OverrideServerStatesCheckBox
            // 
            this.OverrideServerStatesCheckBox.AutoSize = true;
            this.OverrideServerStatesCheckBox.Location = new System.Drawing.Point(410, 54);
            this.OverrideServerStatesCheckBox.Name = "OverrideServerStatesCheckBox";
            this.OverrideServerStatesCheckBox.Size = new System.Drawing.Size(133, 17);
            this.OverrideServerStatesCheckBox.TabIndex = 9;
            this.OverrideServerStatesCheckBox.Text = "Override Server States";
            this.OverrideServerStatesCheckBox.UseVisualStyleBackColor = true;
            this.OverrideServerStatesCheckBox.CheckedChanged += new System.EventHandler(this.OverrideServerStatesCheckBox_CheckedChanged);
            // 
            // AllowConnectCheckBox
            // 
            this.AllowConnectCheckBox.AutoSize = true;
            this.AllowConnectCheckBox.Checked = true;
            this.AllowConnectCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AllowConnectCheckBox.Location = new System.Drawing.Point(410, 24);
            this.AllowConnectCheckBox.Name = "AllowConnectCheckBox";
            this.AllowConnectCheckBox.Size = new System.Drawing.Size(94, 17);
            this.AllowConnectCheckBox.TabIndex = 8;
            this.AllowConnectCheckBox.Text = "Allow Connect";
            this.AllowConnectCheckBox.UseVisualStyleBackColor = true;
            this.AllowConnectCheckBox.CheckedChanged += new System.EventHandler(this.AllowConnectCheckBox_CheckedChanged);
            // 
            // RewriteEncryptedDBTablesButton
            // 
            this.RewriteEncryptedDBTablesButton.Location = new System.Drawing.Point(13, 80);
            this.RewriteEncryptedDBTablesButton.Name = "RewriteEncryptedDBTablesButton";
            this.RewriteEncryptedDBTablesButton.Size = new System.Drawing.Size(180, 23);
            this.RewriteEncryptedDBTablesButton.TabIndex = 2;
            this.RewriteEncryptedDBTablesButton.Text = "Rewrite Encrypted DB Tables";
            this.RewriteEncryptedDBTablesButton.UseVisualStyleBackColor = true;
            this.RewriteEncryptedDBTablesButton.Click += new System.EventHandler(this.RewriteEncryptedDBTablesButton_Click);
            // 
            // MiscTestButton
            // 
            this.MiscTestButton.Location = new System.Drawing.Point(13, 140);
            this.MiscTestButton.Name = "MiscTestButton";
            this.MiscTestButton.Size = new System.Drawing.Size(180, 23);
            this.MiscTestButton.TabIndex = 4;
            this.MiscTestButton.Text = "Misc Test";
            this.MiscTestButton.UseVisualStyleBackColor = true;
            this.MiscTestButton.Click += new System.EventHandler(this.MiscTestButton_Click);
            // 
            // GetModuleInfoButton
            // 
            this.GetModuleInfoButton.Location = new System.Drawing.Point(13, 110);
            this.GetModuleInfoButton.Name = "GetModuleInfoButton";
            this.GetModuleInfoButton.Size = new System.Drawing.Size(180, 23);
            this.GetModuleInfoButton.TabIndex = 3;
            this.GetModuleInfoButton.Text = "Get Module Info";
            this.GetModuleInfoButton.UseVisualStyleBackColor = true;
            this.GetModuleInfoButton.Click += new System.EventHandler(this.GetModuleInfoButton_Click);
            // 
            // HideBratevelTabButton
            // 
            this.HideBratevelTabButton.Location = new System.Drawing.Point(13, 20);
            this.HideBratevelTabButton.Name = "HideBratevelTabButton";
            this.HideBratevelTabButton.Size = new System.Drawing.Size(180, 23);
            this.HideBratevelTabButton.TabIndex = 0;
            this.HideBratevelTabButton.Text = "Hide Bratevel Tab";
            this.HideBratevelTabButton.UseVisualStyleBackColor = true;
            this.HideBratevelTabButton.Click += new System.EventHandler(this.HideBratevelTabButton_Click);
            // 
            // ShowLastSMSMessageStatusButton
            // 
            this.ShowLastSMSMessageStatusButton.Location = new System.Drawing.Point(13, 50);
            this.ShowLastSMSMessageStatusButton.Name = "ShowLastSMSMessageStatusButton";
            this.ShowLastSMSMessageStatusButton.Size = new System.Drawing.Size(180, 23);
            this.ShowLastSMSMessageStatusButton.TabIndex = 1;
            this.ShowLastSMSMessageStatusButton.Text = "Show Last SMS Message Status";
            this.ShowLastSMSMessageStatusButton.UseVisualStyleBackColor = true;
            this.ShowLastSMSMessageStatusButton.Click += new System.EventHandler(this.ShowLastSMSMessageStatusButton_Click);
            // 
            // SoftwareDebugLogTabPage
            // 
            this.SoftwareDebugLogTabPage.Controls.Add(this.FreezeTextBoxUpdateSwDebugLogCheckBox);
            this.SoftwareDebugLogTabPage.Controls.Add(this.ClearSwDebugLogButton);
            this.SoftwareDebugLogTabPage.Controls.Add(this.ExportSwDebugLogToFileButton);
            this.SoftwareDebugLogTabPage.Controls.Add(this.CloseFloatingSwDebugLogButton);
            this.SoftwareDebugLogTabPage.Controls.Add(this.FloatingSwDebugToFrontButton);
            this.SoftwareDebugLogTabPage.Controls.Add(this.SoftwareDebugTextBox);
            this.SoftwareDebugLogTabPage.Location = new System.Drawing.Point(4, 22);
            this.SoftwareDebugLogTabPage.Name = "SoftwareDebugLogTabPage";
            this.SoftwareDebugLogTabPage.Size = new System.Drawing.Size(832, 278);
            this.SoftwareDebugLogTabPage.TabIndex = 4;
            this.SoftwareDebugLogTabPage.Text = "S/W Debug Log";
            this.SoftwareDebugLogTabPage.UseVisualStyleBackColor = true;
            // 
            // FreezeTextBoxUpdateSwDebugLogCheckBox
            // 
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.AutoSize = true;
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.Location = new System.Drawing.Point(650, 256);
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.Name = "FreezeTextBoxUpdateSwDebugLogCheckBox";
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.Size = new System.Drawing.Size(117, 17);
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.TabIndex = 5;
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.Text = "Freeze Log Update";
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.UseVisualStyleBackColor = true;
            this.FreezeTextBoxUpdateSwDebugLogCheckBox.CheckedChanged += new System.EventHandler(this.FreezeTextBoxUpdateSwDebugLogCheckBox_CheckedChanged);
            // 
            // ClearSwDebugLogButton
            // 
            this.ClearSwDebugLogButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ClearSwDebugLogButton.Location = new System.Drawing.Point(10, 252);
            this.ClearSwDebugLogButton.Name = "ClearSwDebugLogButton";
            this.ClearSwDebugLogButton.Size = new System.Drawing.Size(140, 23);
            this.ClearSwDebugLogButton.TabIndex = 1;
            this.ClearSwDebugLogButton.Text = "Clear";
            this.ClearSwDebugLogButton.UseVisualStyleBackColor = true;
            this.ClearSwDebugLogButton.Click += new System.EventHandler(this.ClearSwDebugLogButton_Click);
            // 
            // ExportSwDebugLogToFileButton
            // 
            this.ExportSwDebugLogToFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ExportSwDebugLogToFileButton.Location = new System.Drawing.Point(170, 252);
            this.ExportSwDebugLogToFileButton.Name = "ExportSwDebugLogToFileButton";
            this.ExportSwDebugLogToFileButton.Size = new System.Drawing.Size(140, 23);
            this.ExportSwDebugLogToFileButton.TabIndex = 2;
            this.ExportSwDebugLogToFileButton.Text = "Export To File";
            this.ExportSwDebugLogToFileButton.UseVisualStyleBackColor = true;
            this.ExportSwDebugLogToFileButton.Click += new System.EventHandler(this.ExportSwDebugLogToFileButton_Click);
            // 
            // CloseFloatingSwDebugLogButton
            // 
            this.CloseFloatingSwDebugLogButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CloseFloatingSwDebugLogButton.Location = new System.Drawing.Point(490, 252);
            this.CloseFloatingSwDebugLogButton.Name = "CloseFloatingSwDebugLogButton";
            this.CloseFloatingSwDebugLogButton.Size = new System.Drawing.Size(140, 23);
            this.CloseFloatingSwDebugLogButton.TabIndex = 4;
            this.CloseFloatingSwDebugLogButton.Text = "Close Floating Log";
            this.CloseFloatingSwDebugLogButton.UseVisualStyleBackColor = true;
            this.CloseFloatingSwDebugLogButton.Click += new System.EventHandler(this.CloseFloatingSwDebugLogButton_Click);
            // 
            // FloatingSwDebugToFrontButton
            // 
            this.FloatingSwDebugToFrontButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.FloatingSwDebugToFrontButton.Location = new System.Drawing.Point(330, 252);
            this.FloatingSwDebugToFrontButton.Name = "FloatingSwDebugToFrontButton";
            this.FloatingSwDebugToFrontButton.Size = new System.Drawing.Size(140, 23);
            this.FloatingSwDebugToFrontButton.TabIndex = 3;
            this.FloatingSwDebugToFrontButton.Text = "Floating Log to Front";
            this.FloatingSwDebugToFrontButton.UseVisualStyleBackColor = true;
            this.FloatingSwDebugToFrontButton.Click += new System.EventHandler(this.FloatingSwDebugLogToFront_Click);
            // 
            // SoftwareDebugTextBox
            // 
            this.SoftwareDebugTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SoftwareDebugTextBox.Location = new System.Drawing.Point(3, 3);
            this.SoftwareDebugTextBox.MaxLength = int.MaxValue;
            this.SoftwareDebugTextBox.Multiline = true;
            this.SoftwareDebugTextBox.Name = "SoftwareDebugTextBox";
            this.SoftwareDebugTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.SoftwareDebugTextBox.Size = new System.Drawing.Size(826, 243);
            this.SoftwareDebugTextBox.TabIndex = 0;
            // 
            // LightningWorksMessengerHeaderPictureBox
            // 
            this.LightningWorksMessengerHeaderPictureBox.Image = global::LW_Messenger.Properties.Resources.LightningWorksMessengerHeader;
            this.LightningWorksMessengerHeaderPictureBox.Location = new System.Drawing.Point(226, 34);
            this.LightningWorksMessengerHeaderPictureBox.Name = "LightningWorksMessengerHeaderPictureBox";
            this.LightningWorksMessengerHeaderPictureBox.Size = new System.Drawing.Size(401, 19);
            this.LightningWorksMessengerHeaderPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.LightningWorksMessengerHeaderPictureBox.TabIndex = 24;
            this.LightningWorksMessengerHeaderPictureBox.TabStop = false;
            // 
            // BratevelLogoGreyBackgroundPictureBox
            // 
            this.BratevelLogoGreyBackgroundPictureBox.Image = global::LW_Messenger.Properties.Resources.GaldetixLogo;
            this.BratevelLogoGreyBackgroundPictureBox.Location = new System.Drawing.Point(670, 30);
            this.BratevelLogoGreyBackgroundPictureBox.Name = "BratevelLogoGreyBackgroundPictureBox";
            this.BratevelLogoGreyBackgroundPictureBox.Size = new System.Drawing.Size(175, 49);
            this.BratevelLogoGreyBackgroundPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BratevelLogoGreyBackgroundPictureBox.TabIndex = 25;
            this.BratevelLogoGreyBackgroundPictureBox.TabStop = false;
            this.BratevelLogoGreyBackgroundPictureBox.Click += new System.EventHandler(this.BratevelLogoGreyBackgroundPictureBox_Click);
            // 
            // MiscTabLeaveTimer
            // 
            this.MiscTabLeaveTimer.Interval = 10;
            this.MiscTabLeaveTimer.Tick += new System.EventHandler(this.MiscTabLeaveTimer_Tick);
            // 
            // SMSIndicatorLabel
            // 
            this.SMSIndicatorLabel.AutoSize = true;
            this.SMSIndicatorLabel.Location = new System.Drawing.Point(626, 82);
            this.SMSIndicatorLabel.Name = "SMSIndicatorLabel";
            this.SMSIndicatorLabel.Size = new System.Drawing.Size(30, 13);
            this.SMSIndicatorLabel.TabIndex = 15;
            this.SMSIndicatorLabel.Text = "SMS";
            // 
            // EMailIndicatorLabel
            // 
            this.EMailIndicatorLabel.AutoSize = true;
            this.EMailIndicatorLabel.Location = new System.Drawing.Point(626, 152);
            this.EMailIndicatorLabel.Name = "EMailIndicatorLabel";
            this.EMailIndicatorLabel.Size = new System.Drawing.Size(33, 13);
            this.EMailIndicatorLabel.TabIndex = 17;
            this.EMailIndicatorLabel.Text = "EMail";
            // 
            // ServerIndicatorLabel
            // 
            this.ServerIndicatorLabel.AutoSize = true;
            this.ServerIndicatorLabel.Location = new System.Drawing.Point(426, 82);
            this.ServerIndicatorLabel.Name = "ServerIndicatorLabel";
            this.ServerIndicatorLabel.Size = new System.Drawing.Size(61, 13);
            this.ServerIndicatorLabel.TabIndex = 11;
            this.ServerIndicatorLabel.Text = "Connection";
            // 
            // BTDIndicatorLabel
            // 
            this.BTDIndicatorLabel.AutoSize = true;
            this.BTDIndicatorLabel.Location = new System.Drawing.Point(426, 152);
            this.BTDIndicatorLabel.Name = "BTDIndicatorLabel";
            this.BTDIndicatorLabel.Size = new System.Drawing.Size(29, 13);
            this.BTDIndicatorLabel.TabIndex = 13;
            this.BTDIndicatorLabel.Text = "BTD";
            // 
            // WarningIndicatorLabel
            // 
            this.WarningIndicatorLabel.AutoSize = true;
            this.WarningIndicatorLabel.Location = new System.Drawing.Point(225, 152);
            this.WarningIndicatorLabel.Name = "WarningIndicatorLabel";
            this.WarningIndicatorLabel.Size = new System.Drawing.Size(47, 13);
            this.WarningIndicatorLabel.TabIndex = 9;
            this.WarningIndicatorLabel.Text = "Warning";
            // 
            // AlertIndicatorLabel
            // 
            this.AlertIndicatorLabel.AutoSize = true;
            this.AlertIndicatorLabel.Location = new System.Drawing.Point(226, 82);
            this.AlertIndicatorLabel.Name = "AlertIndicatorLabel";
            this.AlertIndicatorLabel.Size = new System.Drawing.Size(28, 13);
            this.AlertIndicatorLabel.TabIndex = 7;
            this.AlertIndicatorLabel.Text = "Alert";
            // 
            // TimeControlPeriodLabel
            // 
            this.TimeControlPeriodLabel.Location = new System.Drawing.Point(14, 188);
            this.TimeControlPeriodLabel.Name = "TimeControlPeriodLabel";
            this.TimeControlPeriodLabel.Size = new System.Drawing.Size(200, 30);
            this.TimeControlPeriodLabel.TabIndex = 5;
            this.TimeControlPeriodLabel.Text = "Time Control Period Active";
            // 
            // StatusUpdateTimer
            // 
            this.StatusUpdateTimer.Interval = 1000;
            this.StatusUpdateTimer.Tick += new System.EventHandler(this.StatusUpdateTimer_Tick);
            // 
            // AppNotifyIcon
            // 
            this.AppNotifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.AppNotifyIcon.BalloonTipText = "Click to Open";
            this.AppNotifyIcon.BalloonTipTitle = "Lightning Works Messenger";
            this.AppNotifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("AppNotifyIcon.Icon")));
            this.AppNotifyIcon.Text = "Lightning Works Messenger";
            this.AppNotifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.AppNotifyIcon_MouseClick);
            // 
            // LWMessenger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(864, 543);
            this.Controls.Add(this.FormTopMenuStrip);
            this.Controls.Add(this.TimeControlPeriodLabel);
            this.Controls.Add(this.AlertIndicatorLabel);
            this.Controls.Add(this.WarningIndicatorLabel);
            this.Controls.Add(this.BTDIndicatorLabel);
            this.Controls.Add(this.ServerIndicatorLabel);
            this.Controls.Add(this.EMailIndicatorLabel);
            this.Controls.Add(this.SMSIndicatorLabel);
            this.Controls.Add(this.BratevelLogoGreyBackgroundPictureBox);
            this.Controls.Add(this.LightningWorksMessengerHeaderPictureBox);
            this.Controls.Add(this.MainTabControl);
            this.Controls.Add(this.PopupMessageOnFaultCheckBox);
            this.Controls.Add(this.AdminModeButton);
            this.Controls.Add(this.StopAllMessagesCheckBox);
            this.Controls.Add(this.StopAllSMSMessagesCheckBox);
            this.Controls.Add(this.StopAllEMailMessagesCheckBox);
            this.Controls.Add(this.WarningStatusLabel);
            this.Controls.Add(this.ConnectionStatusLabel);
            this.Controls.Add(this.BTDStatusLabel);
            this.Controls.Add(this.SMSStatusLabel);
            this.Controls.Add(this.EMailStatusLabel);
            this.Controls.Add(this.AlertStatusLabel);
            this.Controls.Add(this.WarningPictureBox);
            this.Controls.Add(this.ConnectionPictureBox);
            this.Controls.Add(this.BTDPictureBox);
            this.Controls.Add(this.SMSPictureBox);
            this.Controls.Add(this.EMailPictureBox);
            this.Controls.Add(this.AlertPictureBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "LWMessenger";
            this.Text = "Lightning Works Messenger";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LWMessenger_FormClosing);
            this.Load += new System.EventHandler(this.LWMessenger_Load);
            this.Shown += new System.EventHandler(this.LWMessenger_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LWMessenger_KeyDown);
            this.Resize += new System.EventHandler(this.LWMessenger_Resize);
            this.FormTopMenuStrip.ResumeLayout(false);
            this.FormTopMenuStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AlertPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.WarningPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectionPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BTDPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SMSPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EMailPictureBox)).EndInit();
            this.MainTabControl.ResumeLayout(false);
            this.ActivityLogTabPage.ResumeLayout(false);
            this.ActivityLogTabPage.PerformLayout();
            this.RecipientsTabPage.ResumeLayout(false);
            this.SettingsTabPage.ResumeLayout(false);
            this.SettingsGroupBox.ResumeLayout(false);
            this.SettingsGroupBox.PerformLayout();
            this.TimeControlGroupBox.ResumeLayout(false);
            this.TimeControlGroupBox.PerformLayout();
            this.UsersTabPage.ResumeLayout(false);
            this.BratevelTabPage.ResumeLayout(false);
            this.BratevelTabPage.PerformLayout();
            this.SoftwareDebugLogTabPage.ResumeLayout(false);
            this.SoftwareDebugLogTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LightningWorksMessengerHeaderPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BratevelLogoGreyBackgroundPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
