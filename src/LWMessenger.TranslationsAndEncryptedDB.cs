/*
 * Supplies the form's per-tab user interface text and manages the encrypted SQLite settings file.
 * Each tab has an Add…DefaultTranslations method that registers default strings and a
 * Set…LanguageStrings method that applies the current language to the same controls; both set the
 * shared languageTagPrefix field first, so every lookup that follows runs under that tab's prefix.
 * For the database, DBCreateEncrypted builds a fresh file, DBReadEncrypted validates the header
 * and then loads each section in a fixed order, and RewriteEncryptedDBTables writes the in-memory
 * state back. Within one connection a single SQLiteCommand is passed from helper to helper, each
 * replacing its CommandText.
 */
using System;
using System.Diagnostics; // allows process run
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Net.Mail;
using Twilio;
using LW_Messenger.Properties;

namespace LW_Messenger
{
	#region LW_Messenger Main Window

	public partial class LWMessenger : Form, IFormAlignment
	{
		#region Activity Log Tab Handling

		/// <summary>
		/// The prefix is a field rather than a parameter, so it carries over between the tab
		/// methods; it is assigned before any translate call so these controls are looked up under
		/// the activity log prefix and not under whichever tab ran last.
		/// </summary>
		private void SetActivityLogTabLanguageStrings()
		{
			languageTagPrefix = LTPActivityLogTab;

			ControlTranslate( ActivityLogTabPage );
			ControlTranslate( ClearActivityLogButton );
			ControlTranslate( ExportActivityLogToFileButton );
			ControlTranslate( CloseFloatingActivityLogButton );
			ControlTranslate( FloatingActivityLogToFrontButton);
		}
		#endregion

		#region Recipients Tab Handling

		/// <summary>
		/// Controls and column headers are registered with an empty description, while keyed
		/// message strings carry a description for translators and the English default. The two
		/// "IfYouTry…" and "CheckAll…" keys are registered again in
		/// AddSettingsTabDefaultTranslations, but under the settings prefix, so they are separate
		/// entries.
		/// </summary>
		private void AddRecipientsTabDefaultTranslations()
		{
			languageTagPrefix = LTPRecipientsTab;

			AddDefaultControlTranslation( RecipientsTabPage , "Tab caption" );

			AddDefaultControlTranslation( SendTestToSelectedButton   , "" );
			AddDefaultControlTranslation( SendTestToAllButton        , "" );
			AddDefaultControlTranslation( EditRecipientButton        , "" );
			AddDefaultControlTranslation( DeleteRecipientButton      , "" );
			AddDefaultControlTranslation( AddRecipientButton         , "" );

			AddDefaultColumnHeaderTranslation( NameColumnHeader                 , "" );
			AddDefaultColumnHeaderTranslation( EnabledColumnHeader              , "" );
			AddDefaultColumnHeaderTranslation( AlertsColumnHeader               , "" );
			AddDefaultColumnHeaderTranslation( WarningsColumnHeader             , "" );
			AddDefaultColumnHeaderTranslation( FaultsColumnHeader               , "" );
			AddDefaultColumnHeaderTranslation( SMSColumnHeader                  , "" );
			AddDefaultColumnHeaderTranslation( EMailColumnHeader                , "" );
			AddDefaultColumnHeaderTranslation( TimeControlColumnHeader          , "" );
			AddDefaultColumnHeaderTranslation( JobDescriptionColumnHeader       , "" );
			AddDefaultColumnHeaderTranslation( MobilePhoneNumberColumnHeader    , "" );
			AddDefaultColumnHeaderTranslation( EmailAddressColumnHeader         , "" );
			AddDefaultColumnHeaderTranslation( NotesColumnHeader                , "" );

			AddDefaultTranslation( "AddRecipient"                                    , "MessageBox title", "Add Recipient" );

			AddDefaultTranslation( "EditRecipientDetails"                            , "MessageBox title", "Edit Recipient Details" );
			AddDefaultTranslation( "RecipientNameAlreadyInUse"                       , "MessageBox error message", "Recipient name already in use" );

			AddDefaultTranslation( "DeleteRecipient"                                 , "MessageBox title", "Delete Recipient" );

			AddDefaultTranslation( "SendTestMessageToRecipient"                      , "MessageBox title", "Send Test Message to Recipient" );
			AddDefaultTranslation( "Recipient"                                       , "MessageBox information line 1 before recipient name", "Recipient" );
			AddDefaultTranslation( "BTD200NotificationTestMessage"                   , "Message text that is sent", "BTD-200 Notification Test Message" );

			AddDefaultTranslation( "EMailMessageSentSuccessfully"                    , "MessageBox information", "EMail Message sent successfully" );
			AddDefaultTranslation( "EMailNetworkErrorFailedToSendMessage"            , "MessageBox error message", "EMail Network Error. Failed to send message" );
			AddDefaultTranslation( "IfYouTryAgainTheSendMaySucceedInDueCourse"       , "MessageBox information", "If you try again, the send may succeed in due course." );
			AddDefaultTranslation( "EMailSendErrorFailedToSendMessage"               , "MessageBox error message", "EMail Send Error. Failed to send message" );
			AddDefaultTranslation( "CheckAllConfigurationParameters"                 , "MessageBox instructions on error", "Check all configuration parameters" );

			AddDefaultTranslation( "SMSMessageSentSuccessfully"                      , "MessageBox information", "SMS Message sent successfully" );
			AddDefaultTranslation( "SMSNetworkErrorFailedToSendMessage"              , "MessageBox error message", "SMS Network Error. Failed to send message" );
			AddDefaultTranslation( "SMSSendErrorFailedToSendMessage"                 , "MessageBox error message", "SMS Send Error. Failed to send message" );

			AddDefaultTranslation( "SendTestMessageToAllRecipients"                  , "MessageBox title", "Send Test Message to all Recipients" );
			// "SPACES!" in the description flags that the leading space is part of the value, so a
			// translation has to keep it for the text to read correctly when it follows other
			// text.
			AddDefaultTranslation( "EMailsAnd"                                       , "SPACES! MessageBox information line 1", " EMails and" );
			AddDefaultTranslation( "SMSMessages"                                     , "SPACES! MessageBox line 2"," SMS messages" );		


			AddDefaultTranslation( "EMailServerDetailsHaveNotBeenFullySetup"         , "MessageBox error message", "EMail server details have not been fully setup" );
			AddDefaultTranslation( "SMSProviderDetailsHaveNotBeenFullySetup"         , "MessageBox error message", "SMS provider details have not been fully setup" );

			AddDefaultTranslation( "EMailsSentSuccessfully"                          , "SPACES! MessageBox information", " EMails sent successfully" );
			AddDefaultTranslation( "NetworkErrorFailedToSendMessageTo"               , "MessageBox error message", "Network Error. Failed to send message to" );
			AddDefaultTranslation( "AbortingSendingEMailsToAnyRemainingRecipients"   , "MessageBox error message", "Aborting sending emails to any remaining recipients" );
			AddDefaultTranslation( "RetryingTheSendMaySucceedInDueCourse"            , "MessageBox information", "Retrying the send may succeed in due course." );
			AddDefaultTranslation( "PermanentErrorFailedToSendMessageTo"             , "MessageBox error message", "Permanent Error. Failed to send message to" );

			AddDefaultTranslation( "SMSsSentSuccessfully"                            , "SPACES! MessageBox information", " SMS's sent successfully" );
			AddDefaultTranslation( "AbortingSendingSMSsToAnyRemainingRecipients"     , "MessageBox error message", "Aborting sending SMS's to any remaining recipients" );
		}

		/// <summary>
		/// The controls and headers translated here are the ones registered in
		/// AddRecipientsTabDefaultTranslations, so a control added to one list needs adding to the
		/// other. The list rows are rebuilt last, after the headers.
		/// </summary>
		private void SetRecipientsTabLanguageStrings()
		{
			languageTagPrefix = LTPRecipientsTab;

			ControlTranslate( RecipientsTabPage );
			ControlTranslate( SendTestToSelectedButton );
			ControlTranslate( SendTestToAllButton );
			ControlTranslate( EditRecipientButton );
			ControlTranslate( DeleteRecipientButton );
			ControlTranslate( AddRecipientButton );

			ColumnHeaderTranslate( NameColumnHeader );
			ColumnHeaderTranslate( EnabledColumnHeader );
			ColumnHeaderTranslate( AlertsColumnHeader );
			ColumnHeaderTranslate( WarningsColumnHeader );
			ColumnHeaderTranslate( FaultsColumnHeader );
			ColumnHeaderTranslate( SMSColumnHeader );
			ColumnHeaderTranslate( EMailColumnHeader );
			ColumnHeaderTranslate( TimeControlColumnHeader );
			ColumnHeaderTranslate( JobDescriptionColumnHeader );
			ColumnHeaderTranslate( MobilePhoneNumberColumnHeader );
			ColumnHeaderTranslate( EmailAddressColumnHeader );
			ColumnHeaderTranslate( NotesColumnHeader );

			ReloadRecipientList();
		}

		/// <summary>
		/// Replaces each row in place by index, so the row count and order stay the same, and the
		/// Recipient held in the old row's Tag is moved onto the new item. Every Tag must hold a
		/// Recipient or the cast throws; an empty list does nothing.
		/// </summary>
		private void ReloadRecipientList()
		{
			for (int i = 0; i < RecipientsListView.Items.Count; i++)
			{
				Recipient recipient = ( Recipient )RecipientsListView.Items[i].Tag;
				ListViewItem lvi = SetRecipientListViewItem( recipient );
				lvi.Tag = recipient;
				RecipientsListView.Items[i] = lvi;
			}
		}
		#endregion

		#region Settings Tab Handling

		/// <summary>
		/// Same pattern as the recipients tab: controls with an empty description, then message box
		/// strings keyed by name under the settings prefix.
		/// </summary>
		private void AddSettingsTabDefaultTranslations()
		{
			languageTagPrefix = LTPSettingsTab;

			AddDefaultControlTranslation( SettingsTabPage , "Tab caption" );

			AddDefaultControlTranslation( MessageBTDLocationLabel                , "" );
			AddDefaultControlTranslation( MessageExtraTextLabel                  , "" );
			AddDefaultControlTranslation( AutoStartProgramOnStartupCheckBox      , "" );
			AddDefaultControlTranslation( StartMinimisedOnAutoStartCheckBox      , "" );
			AddDefaultControlTranslation( LanguageLabel                          , "" );
			AddDefaultControlTranslation( ExportRecipientListButton              , "" );
			AddDefaultControlTranslation( EditSMSServiceProviderButton           , "" );
			AddDefaultControlTranslation( EditEmailServerDetailsButton           , "" );
			AddDefaultControlTranslation( SMSCheckBalance                        , "" );
			AddDefaultControlTranslation( SettingsGroupBox                       , "" );
			AddDefaultControlTranslation( SMSServiceProviderLabel                , "" );
			AddDefaultControlTranslation( TimeControlGroupBox                    , "" );
			AddDefaultControlTranslation( DontSendMessages                       , "" );
			AddDefaultControlTranslation( InhibitUntilTimeLabel                  , "" );
			AddDefaultControlTranslation( InhibitFromTimeLabel                   , "" );

			AddDefaultTranslation( "DATAPROTECTIONWARNING"                       , "MessageBox title", "DATA PROTECTION WARNING" );
			// The three warning lines are registered as separate keys so each line can be
			// translated on its own.
			AddDefaultTranslation( "ExportRecipientsWarningLine1"                , "Warning MessageBox", "Exporting the recipient list will save the data in a plain format.");
			AddDefaultTranslation( "ExportRecipientsWarningLine2"                , "Warning MessageBox", "Do not proceed if this will violate any data protection");
			AddDefaultTranslation( "ExportRecipientsWarningLine3"                , "Warning MessageBox", "regulation rules of your country or organisation");

			AddDefaultTranslation( "ExportRecipientList"                         , "MessageBox title", "Export Recipient List" );
			AddDefaultTranslation( "IncludePhoneNumbersInExportedData"           , "Question MessageBox", "Include phone numbers in exported data ?" );
			AddDefaultTranslation( "ErrorOpeningFile"                            , "Error MessageBox", "Error opening file" );
			AddDefaultTranslation( "ErrorWritingToFile"                          , "Error MessageBox", "Error writing to file" );

			AddDefaultTranslation( "EditSMSServiceProvider"                      , "MessageBox title", "Edit SMS Service Provider");
			AddDefaultTranslation( "SMSServiceProviderSelectionHasNotBeenSaved"  , "MessageBox question line 1", "SMS Service Provider selection has not been saved");
			AddDefaultTranslation( "DoYouWantToSaveTheSettingsNow"               , "MessageBox question line 2","Do you want to save the settings now ?");
			AddDefaultTranslation( "SettingsHaveNotBeenSaved"                    , "MessageBox information line 1","Settings have not been saved");
			AddDefaultTranslation( "ContinuingWillLoseChanges"                   , "MessageBox information line 2","Continuing will lose changes");

			AddDefaultTranslation( "GetAccountBalance"                           , "MessageBox title", "Get Account Balance" ); 
			AddDefaultTranslation( "SMSNetworkErrorFailedToGetBalance"           , "MessageBox error message", "SMS Network Error. Failed to get balance" );
			AddDefaultTranslation( "IfYouTryAgainTheSendMaySucceedInDueCourse"   , "MessageBox information", "If you try again, the send may succeed in due course." );
			AddDefaultTranslation( "SMSGetBalanceError"                          , "MessageBox error message", "SMS get balance error." );
			AddDefaultTranslation( "CheckAllConfigurationParameters"             , "MessageBox instructions", "Check all configuration parameters" );
		}

		/// <summary>
		/// The controls translated here match those registered in
		/// AddSettingsTabDefaultTranslations, except the Save button.
		/// </summary>
		private void SetSettingsTabLanguageStrings()
		{
			languageTagPrefix = LTPSettingsTab;

			ControlTranslate( SettingsTabPage           );
			// The Save button is not registered for this tab; its text comes from the generic
			// "Save" entry added in AddDefaultGenericTranslationsAllApps.
			SaveSettingsButton.Text                 = GenericTranslate( "Save" );

			ControlTranslate( MessageBTDLocationLabel   );
			ControlTranslate( MessageExtraTextLabel     );
			ControlTranslate( AutoStartProgramOnStartupCheckBox );
			ControlTranslate( StartMinimisedOnAutoStartCheckBox );
			ControlTranslate( LanguageLabel             );
			ControlTranslate( ExportRecipientListButton );
			ControlTranslate( EditSMSServiceProviderButton );
			ControlTranslate( EditEmailServerDetailsButton );
			ControlTranslate( SMSCheckBalance );
			ControlTranslate( SettingsGroupBox );
			ControlTranslate( SMSServiceProviderLabel );
			ControlTranslate( TimeControlGroupBox );
			ControlTranslate( DontSendMessages );
			ControlTranslate( InhibitUntilTimeLabel );
			ControlTranslate( InhibitFromTimeLabel );
		}
		#endregion

		#region Users Tab Handling

		/// <summary>
		/// Registers the users tab strings under its own prefix; the two dialog caption keys have
		/// no description.
		/// </summary>
		private void AddUsersTabDefaultTranslations()
		{
			languageTagPrefix = LTPUsersTab;

			AddDefaultControlTranslation( UsersTabPage,      "Tab caption" );

			AddDefaultControlTranslation( EditUserButton     ,"" );
			AddDefaultControlTranslation( DeleteUserButton   ,"" );
			AddDefaultControlTranslation( AddUserButton      ,"" );

			AddDefaultColumnHeaderTranslation( UserNameColumnHeader ,"" );
		
			AddDefaultTranslation( "AddUser", "MessageBox title", "Add User" );

			AddDefaultTranslation( "EditUserDetails",      "MessageBox title", "Edit User Details" );
			AddDefaultTranslation( "UserNameAlreadyInUse", "Messagebox error message", "User name already in use" );

			AddDefaultTranslation( "DeleteUser", "MessageBox title", "Delete User" );
			AddDefaultTranslation( "NewUserDetailsDialogCaption", "", "New User Details" );
			AddDefaultTranslation( "ModifyUserDetailsDialogCaption", "", "Modify User Details" );
		}

		/// <summary>
		/// Applies the current language to the users tab controls and its single column header,
		/// matching what AddUsersTabDefaultTranslations registered.
		/// </summary>
		private void SetUsersTabLanguageStrings()
		{
			languageTagPrefix = LTPUsersTab;

			ControlTranslate( UsersTabPage );
			ControlTranslate( EditUserButton );
			ControlTranslate( DeleteUserButton );
			ControlTranslate( AddUserButton );

			ColumnHeaderTranslate( UserNameColumnHeader );
		}
		#endregion

		#region Generic Language String Handling

		/// <summary>
		/// Adds the default generic translation strings that are common to all applications.
		/// </summary>
		private void AddDefaultGenericTranslationsAllApps()
		{
			AddDefaultGenericTranslation( "Yes"                , "", "Yes");
			AddDefaultGenericTranslation( "No"                 , "", "No");
			AddDefaultGenericTranslation( "Save"               , "", "Save");
			AddDefaultGenericTranslation( "OkButton"           , "", "OK");
			AddDefaultGenericTranslation( "EscCancelButton"    , "", "Cancel");
			AddDefaultGenericTranslation( "UserNameLabel"      , "", "User Name");
			AddDefaultGenericTranslation( "PasswordLabel"      , "", "Password");
			AddDefaultGenericTranslation( "UnknownUserNameOrWrongPassword" , "MessageBox error message", "Unknown user name or wrong password");

			AddDefaultGenericTranslation( "AcceptEditDetails"  , "Validity check message box Title", "Accept Edit Details");
			AddDefaultGenericTranslation( "CancelEditDetails"  , "Cancel check message box Title", "Cancel Edit Details");
			AddDefaultGenericTranslation( "CancelAction"       , "Can be followed by thing being cancelled", "Cancel");
			AddDefaultGenericTranslation( "AreYouSure"         , "", "Are you sure?");
			AddDefaultGenericTranslation( "ValidateSettings"   , "", "Validate Settings");

			AddDefaultGenericTranslation( "NotAvailable"       , "Version information result", "Not available");

			AddDefaultGenericTranslation( "MobilePhoneNumberContainsInvalidCharacters" , "Validity check error", "Mobile phone number contains invalid characters" );

			AddDefaultGenericTranslation( "ValidMobileTitle"   , "Information text box title", "Valid Mobile Phone Numbers" );
			AddDefaultGenericTranslation( "ValidMobileLine1"   , "Valid text box information", "Number must be in international dialling format E.164.");
			AddDefaultGenericTranslation( "ValidMobileLine2"   , "Valid text box information", "That is digits for country, area and number.");
			AddDefaultGenericTranslation( "ValidMobileLine3"   , "Valid text box information", "Omit the National Direct Dialling prefix and International Direct Dialling Prefix.");
			AddDefaultGenericTranslation( "ValidMobileLine4"   , "Valid text box information", "Optionally prefix with '+'.");

			// Both separators default to ": " with a trailing space, which the "SPACES!"
			// description flags so translations keep it.
			AddDefaultGenericTranslation( "ActivityLineContinuation" , "SPACES! More info follows on next line", ": ");
			AddDefaultGenericTranslation( "ActivityLineSeparator"    , "SPACES! Follows the recipient name", ": ");
			AddDefaultGenericTranslation( "MessagesSent"             , "Activity Log", "Messages Sent");
			AddDefaultGenericTranslation( "RetrySuccess"             , "Activity Log", "Retry Success");
			// These two strings start with a space because, as their descriptions say, they follow
			// a number in the activity log.
			AddDefaultGenericTranslation( "NotSentDueToTimeControl"  , "SPACES! Activity Log. Follows a number"," messages not sent due to time control");
			AddDefaultGenericTranslation( "QueuedMessagesWillNotBeSent", "SPACES! Activity Log. Follows a number", " queued messages will not be sent" );

			// Menu items are keyed by their control Name, and their current Text becomes the
			// default. If this ran after the menu text had already been translated, the translated
			// text would be recorded as the default.
			AddDefaultGenericTranslation( FileToolStripMenuItem.Name,                              "", FileToolStripMenuItem.Text  );
			AddDefaultGenericTranslation( FileNetworkToolStripMenuItem.Name,                       "", FileNetworkToolStripMenuItem.Text   );
			AddDefaultGenericTranslation( FileExitToolStripMenuItem.Name,                          "", FileExitToolStripMenuItem.Text );
			AddDefaultGenericTranslation( HelpToolStripMenuItem.Name,                              "", HelpToolStripMenuItem.Text                   );
			AddDefaultGenericTranslation( HelpAboutToolStripMenuItem.Name,                         "", HelpAboutToolStripMenuItem.Text              );
			AddDefaultGenericTranslation( HelpInstallUpdatedLanguageFileToolStripMenuItem.Name, "", HelpInstallUpdatedLanguageFileToolStripMenuItem.Text );

			AddDefaultGenericTranslation( "InstallLanguage"       , "Message box Caption", "Install Language" );
			AddDefaultGenericTranslation( "InvalidLanguageFile"   , "", "Invalid Language File" );
			AddDefaultGenericTranslation( "LanguageCopyError"     , "", "Language File Copy Error" );
		}

		/// <summary>
		/// Adds the product name as a generic string so SetGenericLanguageStrings can look it up.
		/// </summary>
		private void AddDefaultGenericTranslationsLWMessenger()
		{
			AddDefaultGenericTranslation( "LightningWorksMessenger" , "Product Name", "Lightning Works Messenger" );
		}

		/// <summary>
		/// Stores the translated product name in a field, so other code can use it without a lookup
		/// each time.
		/// </summary>
		private void SetGenericLanguageStrings()
		{
			TranslatedLWMessenger = GenericTranslate( "LightningWorksMessenger" );
		}

		/// <summary>
		/// Two special values are matched regardless of case by upper-casing both sides. For either
		/// one, the culture's native name is cut at the first '(' and trimmed: "English (United
		/// Kingdom)" splits into "English " and "United Kingdom)", giving "English". A name with no
		/// '(' is kept whole. Any other value is used as the language name unchanged.
		/// </summary>
		private void SelectStartupLanguage()
		{
			if ( StartupLanguageName.ToUpper() == "CurrentUICulture".ToUpper() )
			{
				String[] s = System.Globalization.CultureInfo.CurrentUICulture.NativeName.Trim().Split( '(' );

				miscSettings.LanguageName = s[0].Trim();
			}
			else if ( StartupLanguageName.ToUpper() == "CurrentCulture".ToUpper() )
			{
				String[] s = System.Globalization.CultureInfo.CurrentCulture.NativeName.Trim().Split( '(' );

				miscSettings.LanguageName = s[0].Trim();
			}
			else
			{
				miscSettings.LanguageName = StartupLanguageName;
			}
		}
		#endregion

		#region Settings - Additional Database Handling

		/// <summary>
		/// Returns a new connection that is not yet open; each caller opens it and closes it in its
		/// own finally block. The path comes from the static settingsEncryptedDBPath, and Version=3
		/// selects the SQLite 3 file format.
		/// </summary>
		public static System.Data.SQLite.SQLiteConnection SetupEncryptedDatabase()
		{
			return new System.Data.SQLite.SQLiteConnection( "Data Source=" + settingsEncryptedDBPath + ";Version=3;" );
		}

		/// <summary>
		/// Refuses to touch an existing file: it logs the path and returns false, so an existing
		/// settings database is never overwritten here. Any exception while creating tables is
		/// logged and turned into false, and the finally block always disposes the command and
		/// closes the connection.
		/// </summary>
		bool DBCreateEncrypted()
		{
			if ( File.Exists(settingsEncryptedDBPath) )
			{
				_swDebugLogFile.Write("Settings File already exists: " + settingsEncryptedDBPath + Environment.NewLine + "During Create Empty Settings Files" );
				return false;
			}

			System.Data.SQLite.SQLiteConnection sQConn = SetupEncryptedDatabase();
			System.Data.SQLite.SQLiteCommand sQCmd = sQConn.CreateCommand();
			
			try
			{
				sQConn.Open();

				// The header is written first, then the licence, recipients and e-mail server
				// tables, all through the same command object. A throw in any step skips the later
				// steps.
				DBCreateEncryptedHeader( sQCmd );
				DBCreateEncryptedLicenceInfo( sQCmd );

				new Recipient(_swDebugLogFile).DBCreateEncryptedRecipients( sQCmd );

				eMailServer.DBCreateEncryptedEMailServer( sQCmd );
			}
			catch ( System.Data.SQLite.SQLiteException ex )
			{
				_swDebugLogFile.Write( "SQlite Exception " + ex.ErrorCode.ToString() , ex );
				return false;
			}
			catch ( System.Exception ex )
			{
				_swDebugLogFile.Write( "Generic Exception", ex);
				return false;
			}
			finally
			{
				sQCmd.Dispose();
				sQConn.Close();
				GC.Collect();
			}
			return true;
		}

		/// <summary>
		/// Writes the single header row. The three values are formatted with the invariant culture
		/// so the SQL contains plain digits whatever the user's locale. FileMagic is the primary
		/// key, so running this a second time on the same file would fail with a constraint error
		/// rather than add a second row.
		/// </summary>
		void DBCreateEncryptedHeader( System.Data.SQLite.SQLiteCommand sQCmd )
		{
			sQCmd.CommandText = "CREATE TABLE IF NOT EXISTS \r\n" +
												"[Header] (\r\n" +
												"[FileMagic] INTEGER NOT NULL PRIMARY KEY,\r\n" +
												"[FileType] INTEGER NOT NULL,\r\n" +
												"[FileVersion] INTEGER NOT NULL);";
			sQCmd.ExecuteNonQuery();
			
			sQCmd.CommandText = "INSERT INTO [Header] ([FileMagic], [FileType], [FileVersion]) " +
													"VALUES (" +
													dBBratevelFileMagicNumber.ToString(CultureInfo.InvariantCulture) + ", " + 
													((uint)dBFileTypeEncrypted).ToString(CultureInfo.InvariantCulture) + ", " +
													dBFileVersionEncrypted.ToString(CultureInfo.InvariantCulture) + ");";
			sQCmd.ExecuteNonQuery();
		}

		/// <summary>
		/// The activation code is stored encrypted: Encryption is built here with true, and
		/// DBReadEncryptedLicenceInfo builds it with false to decrypt the same column. SQLite does
		/// not enforce the VARCHAR(30) length. The method always returns true; failures reach
		/// DBCreateEncrypted as exceptions.
		/// </summary>
		bool DBCreateEncryptedLicenceInfo( System.Data.SQLite.SQLiteCommand sQCmd )
		{
			Encryption encryptor = new Encryption( encryptionKey, true );

			sQCmd.CommandText = "CREATE TABLE IF NOT EXISTS \r\n" +
													"[LicenceInfo] (\r\n" +
													"[ActivationCode] VARCHAR(30) NOT NULL\r\n" +
													");";
			sQCmd.ExecuteNonQuery();

			sQCmd.CommandText = "INSERT INTO [LicenceInfo] ([ActivationCode]) VALUES (@ActivationCode);";
			sQCmd.Parameters.Add( "@ActivationCode", System.Data.DbType.String ).Value = encryptor.EncryptString(ActivationCode);

			sQCmd.ExecuteNonQuery();

			return true;
		}

		/// <summary>
		/// A missing file is reported with translated initialisation error text. Otherwise the
		/// sections are read in a fixed order and the first one that returns false stops the load
		/// with the "corrupt" error. Sections read before the failure, such as recipients already
		/// added to the list view, stay loaded. SQLite, decryption and any other exceptions are
		/// logged separately but all show the same read error to the user.
		/// </summary>
		bool DBReadEncrypted()
		{
			if ( !System.IO.File.Exists(settingsEncryptedDBPath) )
			{
				_swDebugLogFile.Write( "Encrypted Settings database file not found: " + settingsEncryptedDBPath );
				InitialisationError( TranslateSettingsDB( "SettingsDatabaseFileNotFound" ), TranslateSettingsDB( "ReadingSettingsDatabase" ) );
				return false;
			}

			System.Data.SQLite.SQLiteConnection sQConn = SetupEncryptedDatabase();
			System.Data.SQLite.SQLiteCommand sQCmd = sQConn.CreateCommand();

			try
			{
				sQConn.Open();

				// The header check runs first, so a file with the wrong magic number, type or
				// version is rejected before any of its data is read.
				if ( !DBReadEncryptedHeader( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
				if ( !DBReadEncryptedLicenceInfo( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
				if ( !DBReadEncryptedRecipients( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
				if ( !sMSTwilio.DBReadEncrypted( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
				if ( !sMSIntelliSMS.DBReadEncrypted( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
				if ( !sMSVonage.DBReadEncrypted( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
				if ( !sMSTextMagicApi.DBReadEncrypted( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
				if ( !sMSTextMagicEMail.DBReadEncrypted( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
				if ( !eMailServer.DBReadEncrypted( sQCmd ) ) { InitialisationErrorReadingDBCorrupt(); return false; }
			}
			catch ( System.Data.SQLite.SQLiteException ex )
			{
				_swDebugLogFile.Write( "SQlite Exception during Read encrypted settings file " + ex.ErrorCode.ToString() , ex );
				InitialisationError( TranslateSettingsDB( "SettingsDatabaseReadError" ), TranslateSettingsDB( "ReadingSettingsDatabase" ) );
				return false;
			}
			catch ( System.Security.Cryptography.CryptographicException cex)
			{
				_swDebugLogFile.Write( "Decryption error during Read encrypted settings file", cex );
				InitialisationError( TranslateSettingsDB( "SettingsDatabaseReadError" ), TranslateSettingsDB( "ReadingSettingsDatabase" ) );
				return false;
			}
			catch ( System.Exception ex )
			{
				_swDebugLogFile.Write( "Generic Exception during Read encrypted settings file " , ex );
				InitialisationError( TranslateSettingsDB( "SettingsDatabaseReadError" ), TranslateSettingsDB( "ReadingSettingsDatabase" ) );
				return false;
			}
			finally
			{
				sQCmd.Dispose();
				sQConn.Close();
				GC.Collect();
			}
			return true;
		}

		/// <summary>
		/// Requires exactly one header row: none, or more than one, returns false. The reader is
		/// closed in the finally block before the values are compared.
		/// </summary>
		bool DBReadEncryptedHeader( System.Data.SQLite.SQLiteCommand SQCmd )
		{
			SQCmd.CommandText = "SELECT\r\n" +
													"[FileMagic],\r\n" +
													"[FileType],\r\n" +
													"[FileVersion]\r\n" +
													"FROM [Header];";

			System.Data.SQLite.SQLiteDataReader sQReader = SQCmd.ExecuteReader();
			UInt32 filemagic;
			UInt32 filetype;
			UInt32 fileversion;

			try
			{
				if ( !sQReader.Read() )
				{
					_swDebugLogFile.Write( "Settings Encrypted Database missing header row during Read encrypted settings file" );
					return false;
				}

				// SQLite INTEGER values come back boxed as Int64, so they are unboxed to Int64
				// first; unboxing straight to UInt32 would throw InvalidCastException. The
				// narrowing cast to UInt32 is unchecked by default, so an out-of-range stored
				// value wraps instead of throwing.
				filemagic = ( UInt32 ) ( Int64 ) sQReader["FileMagic"];
				filetype = ( UInt32 ) ( Int64 ) sQReader["FileType"];
				fileversion = ( UInt32 ) ( Int64 ) sQReader["FileVersion"];

				if ( sQReader.Read() )
				{
					_swDebugLogFile.Write( "Settings Encrypted Database has extra header rows during Read encrypted settings file" );
					return false;
				}
			}
			finally
			{
				sQReader.Close();
			}

			// Magic number, file type and version must each equal the values
			// DBCreateEncryptedHeader writes, so a file created by this code passes all three
			// checks.
			if ( filemagic != dBBratevelFileMagicNumber )
			{
				_swDebugLogFile.Write( "Settings Encrypted Database is not a Bratevel database file during Read encrypted settings file" );
				return false;
			}

			if ( filetype != (uint)dBFileTypeEncrypted )
			{
				_swDebugLogFile.Write( "Settings Encrypted Database wrong file type during Read encrypted settings file" );
				return false;
			}
			// Only version 1 is accepted, matching the version written by DBCreateEncryptedHeader;
			// both use dBFileVersionEncrypted.
			if ( fileversion != dBFileVersionEncrypted )
			{
				_swDebugLogFile.Write( "Settings Encrypted Database unsupported file version during Read encrypted settings file" );
				return false;
			}
			return true;
		}

		/// <summary>
		/// The LicenceInfo table is optional. If it is absent, or present but empty, this returns
		/// true and leaves ActivationCode and LicenceActivated as they were.
		/// </summary>
		bool DBReadEncryptedLicenceInfo( System.Data.SQLite.SQLiteCommand SQCmd )
		{
			System.Data.SQLite.SQLiteDataReader sQReader;
			Encryption decryptor = new Encryption(encryptionKey,false);

			if ( DBEncryptedTableExists( SQCmd, "LicenceInfo" ) )
			{
				SQCmd.CommandText = "SELECT * FROM [LicenceInfo];";

				sQReader = SQCmd.ExecuteReader();
				try
				{
					if ( sQReader.Read() )
					{
						// The stored code is decrypted and compared against the first module's
						// serial number, upper-cased. A decryption failure throws
						// CryptographicException, which DBReadEncrypted catches.
						ActivationCode = decryptor.DecryptString( ( string ) sQReader["ActivationCode"] );
						LicenceActivated = ActivationCodeMatch( BRATEVEL.BTD.Common.ModuleInfo.ModuleInfos[0].SerialNumber.ToUpper(), ActivationCode );

						// Only one licence row is allowed; a second row makes the whole read fail.
						if ( sQReader.Read() )
						{
							_swDebugLogFile.Write( "Settings Encrypted Database has extra LicenceInfo rows during Read encrypted settings file" );
							return false;
						}
					}
				}
				finally
				{
					sQReader.Close();
				}
			}
			return true;
		}

		/// <summary>
		/// Each row becomes a new Recipient appended to the list view, with the Recipient kept in
		/// the item's Tag, where ReloadRecipientList and RewriteEncryptedDBTables cast it back.
		/// Existing items are not cleared first, so a second call would add every recipient again.
		/// Errors surface as exceptions; the method itself always returns true.
		/// </summary>
		bool DBReadEncryptedRecipients( System.Data.SQLite.SQLiteCommand SQCmd )
		{
			System.Data.SQLite.SQLiteDataReader sQReader;

			SQCmd.CommandText = "SELECT * FROM [Recipients]\r\n" +
													"[ORDER BY ID ASC];";

			sQReader = SQCmd.ExecuteReader();

			try
			{
				while ( sQReader.Read() )
				{
					Recipient recipient = new Recipient(_swDebugLogFile);
					recipient.DBReadEncrypted( sQReader );
					ListViewItem lvi = SetRecipientListViewItem( recipient );

					lvi.Tag = recipient;
					RecipientsListView.Items.Add( lvi );
				}
			}
			finally
			{
				sQReader.Close();
			}
			return true;
		}

		public static bool DBEncryptedTableExists( System.Data.SQLite.SQLiteCommand sQCmd, string TableName )
		{
			sQCmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name=@TableName;";
			sQCmd.Parameters.AddWithValue( "@TableName", TableName );

			System.Data.SQLite.SQLiteDataReader sQReader = sQCmd.ExecuteReader();

			try
			{
				return sQReader.Read();
			}
			finally
			{
				sQReader.Close();
				sQCmd.Parameters.RemoveAt( "@TableName" );
			}
		}

		/// <summary>
		/// Opens its own connection for a single check. Any exception is logged and returned as
		/// false, so callers such as RewriteEncryptedDBTables cannot tell a missing table from a
		/// failed check.
		/// </summary>
		public bool DBEncryptedTableExists( string TableName )
		{
			System.Data.SQLite.SQLiteConnection sQConn = SetupEncryptedDatabase();
			System.Data.SQLite.SQLiteCommand sQCmd = sQConn.CreateCommand();

			try
			{
				sQConn.Open();

				if ( !DBEncryptedTableExists( sQCmd, TableName ) )
				{
					return false;
				}
			}
			catch ( System.Data.SQLite.SQLiteException ex )
			{
				_swDebugLogFile.Write( "SQlite Exception " + ex.ErrorCode.ToString() , ex );
				return false;
			}
			catch ( System.Exception ex )
			{
				_swDebugLogFile.Write( "Generic Exception", ex);
				return false;
			}
			finally
			{
				// The command is disposed and the connection closed, as in the create and read paths.
				sQCmd.Dispose();
				sQConn.Close();
				GC.Collect();
			}
			return true;
		}

		/// <summary>
		/// Writes in a fixed order: recipients, then the licence, then each SMS provider whose
		/// table already exists, then the e-mail server. It returns false at the first failed
		/// write, and writes already made are not undone by this method. Each existence check opens
		/// and closes a separate connection.
		/// </summary>
		bool RewriteEncryptedDBTables()
		{
			// Write/overwrite the recipients details. Overwrite since added/modified tags may have been changed
			for (int i = 0; i < RecipientsListView.Items.Count; i++)
			{
				if ( !( ( Recipient )RecipientsListView.Items[i].Tag ).DBWriteEncrypted(true) ) return false;
			}

			if ( !DBWriteEncryptedLicenceInfo() ) return false;

			if ( DBEncryptedTableExists(sMSTwilio.DBTableName) )
			{
				if ( !sMSTwilio.DBWriteEncrypted() ) return false;
			}
			if ( DBEncryptedTableExists(sMSIntelliSMS.DBTableName) )
			{
				if ( !sMSIntelliSMS.DBWriteEncrypted() ) return false;
			}
			if ( DBEncryptedTableExists( sMSVonage.DBTableName ) )
			{
				if ( !sMSVonage.DBWriteEncrypted() ) return false;
			}
			if ( DBEncryptedTableExists( sMSTextMagicApi.DBTableName ) )
			{
				if ( !sMSTextMagicApi.DBWriteEncrypted() ) return false;
			}
			if ( DBEncryptedTableExists( sMSTextMagicEMail.DBTableName ) )
			{
				if ( !sMSTextMagicEMail.DBWriteEncrypted() ) return false;
			}

			// An empty sender address skips the e-mail server write, so a server that has not been
			// set up is not written.
			if ( eMailServer.FromMailboxAddress != "" )
			{
				if ( !eMailServer.DBWriteEncrypted() ) return false;
			}

			return true;
		}

		#endregion
	}
	#endregion
}
