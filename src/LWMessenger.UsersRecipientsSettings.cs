/*
 * Manages the admin side of the messenger form: logging in to admin mode, keeping the user and
 * recipient lists, and editing and saving the miscellaneous settings. Each user is a User object
 * stored as the Tag of a list-view row, so these list views are the source that logins check and
 * that WriteUsersDetailsXML writes out. Recipients and the e-mail server write their own encrypted
 * database records instead. ReadSettingsDatabase either runs first-time setup or loads the XML and
 * encrypted database. Settings checkboxes write at once unless programChange is set, and a timer
 * pulls the user back to the Settings tab when they leave it with unsaved changes and choose not
 * to discard them.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using BRATEVEL.BTD.Common;
using BRATEVEL.BTD.Server;
using BRATEVEL.XMLClientSettings;
using MimeKit;
using MailKit;
using MailKit.Net.Smtp;

namespace LW_Messenger
{
	public partial class LWMessenger : Form, IFormAlignment
	{
		/// <summary>
		/// Shows the login dialog again until it is cancelled or the fixed default credentials in
		/// DefaultUserNamePasswordOk pass; each wrong entry shows a warning first. The result is
		/// adminMode, so cancelling returns whatever admin state was already set.
		/// </summary>
		bool AdminLoginFirstTime()
		{
			UserLogin userLogin = new UserLogin(_languageStrings, this, TranslateMainForm("FirstTimeMessengerAdministratorLoginDialogCaption"), lastLoginUserName, true, true);
			while (true)
			{
				if (userLogin.ShowDialog(this) == DialogResult.Cancel)
				{
					break;
				}
				if (DefaultUserNamePasswordOk(userLogin.UserName, userLogin.ReturnedPassword))
				{
					lastLoginUserName = userLogin.UserName;
					SetAdminMode(true);
					break;
				}
				MessageBox.Show(GenericTranslate("UnknownUserNameOrWrongPassword"), TranslateMainForm("MessengerAdministratorLoginDialogCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			userLogin.Dispose();
			return adminMode;
		}
		/// <summary>
		/// Works like AdminLoginFirstTime but checks the stored users. With SetEncryptionKey true,
		/// the matched user's wrapped key is opened with the typed password and becomes
		/// encryptionKey before admin mode is entered.
		/// </summary>
		bool AdminLoginNormal(bool SetEncryptionKey)
		{
			UserLogin userLogin = new UserLogin(_languageStrings, this, TranslateMainForm("MessengerAdministratorLoginDialogCaption"), lastLoginUserName, true, true);
			while (true)
			{
				if (userLogin.ShowDialog(this) == DialogResult.Cancel)
				{
					break;
				}
				if (UserNamePasswordOk(userLogin.UserName, userLogin.ReturnedPassword, out User MatchedUser))
				{
					if (SetEncryptionKey)
					{
						// The password was just accepted by VerifyPassword for this same user, so
						// it is the one the key was wrapped with in AddUser or EditUser.
						encryptionKey = Encryption.DecryptEncryptionKey(MatchedUser.EncryptedEncryptionKey, userLogin.ReturnedPassword);
					}
					lastLoginUserName = userLogin.UserName;
					SetAdminMode(true);
					break;
				}
				MessageBox.Show(GenericTranslate("UnknownUserNameOrWrongPassword"), TranslateMainForm("MessengerAdministratorLoginDialogCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			userLogin.Dispose();
			return adminMode;
		}
		bool DefaultUserNamePasswordOk(string UserName, string Password)
		{
			// The user name is compared ignoring case, the password exactly.
			if (UserName.Equals("Admin", StringComparison.InvariantCultureIgnoreCase) && Password == "admin")
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Users are matched by list-view text, ignoring case. If several rows share a name, each
		/// row's hash is tried in turn and the first one that verifies wins. A user stored without
		/// a hash never matches.
		/// </summary>
		bool UserNamePasswordOk(string UserName, string Password, out User MatchedUser)
		{
			User User;
			MatchedUser = null;
			for (int Index = 0; Index < UsersListView.Items.Count; Index++)
			{
				if (UserName.Equals(UsersListView.Items[Index].Text, StringComparison.InvariantCultureIgnoreCase))
				{
					// Each user row carries its User object in Tag, put there by AddUser, EditUser
					// or the settings read.
					User = (User)UsersListView.Items[Index].Tag;
					if (User.PasswordHash != null && VerifyPassword(Password, User.PasswordHash))
					{
						MatchedUser = User;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// The stored array is the salt followed by the hash: the first PWSaltLen bytes are the
		/// salt and the next PWHashLen bytes the hash. For example, with a 16-byte salt and a
		/// 20-byte hash, bytes 0 to 15 are the salt and bytes 16 to 35 the hash. The password is
		/// derived again with PBKDF2 (Rfc2898DeriveBytes, 10000 iterations, default HMAC-SHA1) and
		/// the bytes are compared. An array shorter than the two lengths together makes Array.Copy
		/// throw.
		/// </summary>
		bool VerifyPassword(string Password, byte[] PasswordSaltHash)
		{
			byte[] PasswordHash = new byte[PWHashLen];
			byte[] PasswordSalt = new byte[PWSaltLen];
			Array.Copy(PasswordSaltHash, 0, PasswordSalt, 0, PWSaltLen);
			var pbkdf2 = new Rfc2898DeriveBytes(Password, PasswordSalt, 10000);
			Password = "";
			Array.Copy(PasswordSaltHash, PWSaltLen, PasswordHash, 0, PWHashLen);
			return pbkdf2.GetBytes(PWHashLen).SequenceEqual(PasswordHash);
		}
		/// <summary>
		/// Sets the button caption and the admin-only controls, then grows or collapses the window.
		/// Leaving admin mode saves the height in lastFormHeight and shrinks the form so the client
		/// area ends at the tab control's top. For example, with a client height of 500 and the tab
		/// control at 120, Height drops by 380. Entering admin mode restores the saved height.
		/// </summary>
		void SetAdminMode(bool AdminMode)
		{
			adminMode = AdminMode;
			if (adminMode)
			{
				AdminModeButton.Text = TranslateMainForm(AdminModeButton.Name + "_ExitAdminMode");
			}
			else
			{
				AdminModeButton.Text = TranslateMainForm(AdminModeButton.Name + "_EnterAdminMode");
			}
			FileNetworkToolStripMenuItem.Enabled = adminMode;
			HelpInstallUpdatedLanguageFileToolStripMenuItem.Enabled = adminMode;
			PopupMessageOnFaultCheckBox.Enabled = adminMode;
			StopAllMessagesCheckBox.Enabled = adminMode;
			StopAllSMSMessagesCheckBox.Enabled = adminMode;
			StopAllEMailMessagesCheckBox.Enabled = adminMode;
			MainTabControl.Visible = adminMode;
			if (adminMode)
			{
				// Uses the height saved by the last exit from admin mode, or whatever
				// lastFormHeight was set to before.
				Height = lastFormHeight;
				// For Mono, which lays out the tab control hidden at the first show against the collapsed window.
				MainTabControl.Height = ClientSize.Height - MainTabControl.Top - MainTabControl.Left;
			}
			else
			{
				lastFormHeight = Height;
				Height -= ClientSize.Height - MainTabControl.Top;
			}
			if (adminMode)
			{
				// Focus goes to the tab control only after it is visible again.
				MainTabControl.Focus();
			}
		}
		private void AddUserButton_Click(object sender, EventArgs e)
		{
			AddUser("", false);
		}
		/// <summary>
		/// With CreateDBsWithUser set, this also creates the system user, a new encryption key and
		/// the encrypted database for first-time setup. Any failure there disposes the dialog and
		/// returns at once. Passwords must be 6 to 12 characters.
		/// </summary>
		bool AddUser(string UserName, bool CreateDBsWithUser)
		{
			User newUser = new User();
			UserDetails userDetails = null;

			bool Result = false;
			newUser.UserName = UserName;
			// Only the name is passed in; the other user fields are set below from the dialog's
			// results.
			userDetails = new UserDetails(_languageStrings, this, TranslateUsersTab("NewUserDetailsDialogCaption"), newUser.UserName, true, null, true, false, 6, 12, UserDetails.PasswordRules.MinimumLength | UserDetails.PasswordRules.MaximumLength);
			while (true)
			{
				if (userDetails.ShowDialog(this) == DialogResult.Cancel)
				{
					break;
				}
				newUser.UserName = userDetails.UserName;
				// Passing Items.Count as the index to skip means no existing row is skipped, so
				// the new name is checked against every user.
				if (UserNameUnique(newUser.UserName, UsersListView.Items.Count))
				{
					if (CreateDBsWithUser)
					{
						// This must run first because it creates the encryptionKey that the next
						// lines wrap with the admin's password.
						if (!SetupSystemUser())
						{
							userDetails.Dispose();
							return false;
						}
						newUser.PasswordHash = GeneratePasswordHash(userDetails.ReturnedNewPassword);
						newUser.EncryptedEncryptionKey = Encryption.EncryptEncryptionKey(encryptionKey, userDetails.ReturnedNewPassword);
						// The row is added before the write, because WriteUsersDetailsXML saves
						// what is in the list view.
						UsersListView.Items.Add(new ListViewItem(new string[] { newUser.UserName })).Tag = newUser;

						if (!WriteUsersDetailsXML())
						{
							InitialisationError(TranslateSettingsDB("ErrorCreatingSettingsDatabase"), TranslateSettingsDB("CreatingSettingsDatabaseForTheFirstTime"));
							userDetails.Dispose();
							return false;
						}
						if (!DBCreateEncrypted())
						{
							InitialisationError(TranslateSettingsDB("ErrorCreatingSettingsDatabase"), TranslateSettingsDB("CreatingSettingsDatabaseForTheFirstTime"));
							userDetails.Dispose();
							return false;
						}
					}
					else
					{
						// With a blank password the user is saved with no hash and no wrapped key.
						if (userDetails.ReturnedNewPassword != "")
						{
							newUser.PasswordHash = GeneratePasswordHash(userDetails.ReturnedNewPassword);
							newUser.EncryptedEncryptionKey = Encryption.EncryptEncryptionKey(encryptionKey, userDetails.ReturnedNewPassword);
						}
						UsersListView.Items.Add(new ListViewItem(new string[] { newUser.UserName })).Tag = newUser;
						if (!WriteUsersDetailsXML())
						{
							MessageBoxDBWriteError();
							userDetails.Dispose();
							return false;
						}
					}
					Result = true;
					break;
				}
				// After a name clash the loop shows the dialog again.
				MessageBox.Show(TranslateUsersTab("UserNameAlreadyInUse") + Environment.NewLine + newUser.UserName, TranslateUsersTab("AddUser"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			userDetails.Dispose();
			// The user count may now have reached maxUsers, which disables the Add button.
			UpdateUserControlsStatus();
			return Result;
		}
		/// <summary>
		/// CheckValid supplies the system password and fails when the installation check fails. A
		/// fresh encryption key is created, replacing any key held before. The system user gets
		/// both the password hash and the key wrapped with that password.
		/// </summary>
		bool SetupSystemUser()
		{
			// Add system login
			if (!CheckValid(out string SystemPassword))
			{
				InitialisationError(TranslateSettingsDB("SoftwareHasNotBeenInstalledProperlyOnThisPC"), TranslateSettingsDB("InstallationCheck"));
				return false;
			}
			systemUser.PasswordHash = GeneratePasswordHash(SystemPassword);
			encryptionKey = Encryption.CreateEncryptionKey();

			systemUser.EncryptedEncryptionKey = Encryption.EncryptEncryptionKey(encryptionKey, SystemPassword);
			return true;
		}
		/// <summary>
		/// The name "System" is reserved in any letter case. CurrentIndex is the one row left out
		/// of the comparison, so a user being edited may keep their own name. For example, renaming
		/// row 2 from Bob to bob passes when CurrentIndex is 2.
		/// </summary>
		bool UserNameUnique(string NewUserName, int CurrentIndex)
		{
			if (NewUserName.Equals("System", StringComparison.InvariantCultureIgnoreCase))
			{
				return false;
			}
			for (int Index = 0; Index < UsersListView.Items.Count; Index++)
			{
				if (Index != CurrentIndex)
				{
					if (NewUserName.Equals(UsersListView.Items[Index].Text, StringComparison.InvariantCultureIgnoreCase))
					{
						return false;
					}
				}
			}
			return true;
		}
		private void EditUserButton_Click(object sender, EventArgs e)
		{
			EditUser();
		}
		private void UsersListView_DoubleClick(object sender, EventArgs e)
		{
			EditUser();
		}
		/// <summary>
		/// Only acts when exactly one row is selected. The dialog changes a copy of the tagged
		/// User, so a cancelled edit leaves the row's object untouched.
		/// </summary>
		void EditUser()
		{
			if (UsersListView.SelectedIndices.Count != 1)
			{
				return;
			}
			int SelectedItemIndex = UsersListView.SelectedIndices[0];
			ListViewItem listViewItem = UsersListView.Items[SelectedItemIndex];
			User User = ((User)listViewItem.Tag).Copy();
			UserDetails userDetails = new UserDetails(_languageStrings, this, TranslateUsersTab("ModifyUserDetailsDialogCaption"), User.UserName, false, null, true, false, 6, 12, UserDetails.PasswordRules.MinimumLength | UserDetails.PasswordRules.MaximumLength);
			while (true)
			{
				if (userDetails.ShowDialog(this) == DialogResult.Cancel)
				{
					break;
				}
				User.UserName = userDetails.UserName;
				if (UserNameUnique(User.UserName, SelectedItemIndex))
				{
					// A blank new password keeps the existing hash and wrapped key.
					if (userDetails.ReturnedNewPassword != "")
					{
						User.PasswordHash = GeneratePasswordHash(userDetails.ReturnedNewPassword);
						User.EncryptedEncryptionKey = Encryption.EncryptEncryptionKey(encryptionKey, userDetails.ReturnedNewPassword);
					}
					// Both the row text and the tag are replaced, so the list and the XML written
					// next show the new name.
					listViewItem.Text = User.UserName;
					listViewItem.Tag = User;
					if (!WriteUsersDetailsXML())
					{
						MessageBoxDBWriteError();
						return;
					}
					break;
				}
				MessageBox.Show(TranslateUsersTab("UserNameAlreadyInUse") + Environment.NewLine + User.UserName, TranslateUsersTab("EditUserDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			userDetails.Dispose();
		}
		/// <summary>
		/// The confirmation box defaults to No (Button2). The row is removed and then the whole
		/// user list is written out again.
		/// </summary>
		private void DeleteUserButton_Click(object sender, EventArgs e)
		{
			if (UsersListView.SelectedIndices.Count != 1)
			{
				return;
			}
			int SelectedItemIndex = UsersListView.SelectedIndices[0];
			if (MessageBox.Show(UsersListView.Items[SelectedItemIndex].Text + Environment.NewLine + GenericTranslate("AreYouSure"), TranslateUsersTab("DeleteUser"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				return;
			}
			UsersListView.Items.RemoveAt(SelectedItemIndex);
			if (!WriteUsersDetailsXML())
			{
				MessageBoxDBDeleteError();
				return;
			}
			UpdateUserControlsStatus();
		}
		void UpdateUserControlsStatus()
		{
			// Delete needs at least two users, so this button can never empty the user list and
			// leave no one able to log in.
			AddUserButton.Enabled = UsersListView.Items.Count < maxUsers;
			EditUserButton.Enabled = UsersListView.SelectedIndices.Count == 1;
			DeleteUserButton.Enabled = UsersListView.SelectedIndices.Count == 1 && UsersListView.Items.Count > 1;
		}
		void UsersListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateUserControlsStatus();
		}
		/// <summary>
		/// Builds the same per-user folder that DBSetPaths uses for _extraFilesPath.
		/// </summary>
		string IniFileFolderPath()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.CompanyName, Application.ProductName);
		}
		/// <summary>
		/// All settings files, logs and the language database sit under one per-user folder: local
		/// application data, then company name, then product name. These paths must be set before
		/// ReadSettingsDatabase checks for the files.
		/// </summary>
		void DBSetPaths()
		{
			_extraFilesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.CompanyName, Application.ProductName);
			settingsPlainTextDBPath = Path.Combine(_extraFilesPath, "SettingsPlainText.db");
			settingsPlainTextXMLPath = XMLSettingsPlainText.XMLFilePath(_extraFilesPath);
			settingsEncryptedDBPath = Path.Combine(_extraFilesPath, "SettingsEncrypted.db");
			swDebugLogFolderPath = Path.Combine(_extraFilesPath, "Software Debug Logs");
			activityLogFolderPath = Path.Combine(_extraFilesPath, "Activity Logs");
			_languagesDBPath = Path.Combine(_extraFilesPath, "Languages.db");
		}
		/// <summary>
		/// With neither settings file present, this runs first-time setup: the default admin login,
		/// then AddUser creating Admin together with the databases. Cancelling either step closes
		/// the form and returns false. If only one of the two files exists, it is treated as
		/// corruption. With both present, the plain-text XML and the key are read, defaults are
		/// set, and then the server, the XML again and the encrypted database.
		/// </summary>
		bool ReadSettingsDatabase()
		{
			if (!File.Exists(settingsPlainTextXMLPath) && !File.Exists(settingsEncryptedDBPath))
			{
				if (!AdminLoginFirstTime())
				{
					Close();
					return false;
				}
				// Add new user Admin
				if (!AddUser("Admin", true))
				{
					Close();
					return false;
				}
			}
			else
			{
				if (!File.Exists(settingsPlainTextXMLPath))
				{
					_swDebugLogFile.Write("Settings database file not found: " + settingsPlainTextXMLPath + "  during Read plain text settings file", (ushort)DbgLogFile.Categories.Errors);
					InitialisationErrorReadingDBCorrupt();
					return false;
				}
				if (!File.Exists(settingsEncryptedDBPath))
				{
					_swDebugLogFile.Write("Settings database file not found: " + settingsEncryptedDBPath + "  during Read encrypted settings file", (ushort)DbgLogFile.Categories.Errors);
					InitialisationErrorReadingDBCorrupt();
					return false;
				}
				if (!ReadSettingsXML())
				{
					return false;
				}
				// encryptionKey has to be set here, before DBReadEncrypted reads the encrypted
				// data.
				if (!ReadEncryptionKey())
				{
					return false;
				}
				SetDefaultMiscSettings();

				// Clears the user rows, so the reads that follow start from an empty user list.
				UsersListView.Items.Clear();
				_lWServer = new LWServer("MESSENGER", _swDebugLogFile, WriteXMLNetworkSettings, HandleMessageFromServer, InvokeServerDisconnected, RestartGetModuleInfos);
				if (!ReadSettingsXML())
				{
					return false;
				}
				if (!DBReadEncrypted())
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// The dialog edits the new Recipient in place. Uniqueness is checked against every row by
		/// passing Count, and the row is added only after the encrypted write succeeds.
		/// </summary>
		private void AddRecipientButton_Click(object sender, EventArgs e)
		{
			Recipient recipient = new Recipient(_swDebugLogFile);
			RecipientDetails recipientDetails = new RecipientDetails(_languageStrings, recipient, this);
			while (true)
			{
				if (recipientDetails.ShowDialog(this) == DialogResult.Cancel)
				{
					break;
				}
				// The name is taken from the dialog's text box here, while EditRecipient reads
				// recipient.RecipientName.
				if (RecipientNameUnique(recipientDetails.RecipientNameTextBox.Text, RecipientsListView.Items.Count))
				{
					// false is passed for a new recipient; EditRecipient passes true for an
					// existing one.
					if (!recipient.DBWriteEncrypted(false))
					{
						MessageBoxDBWriteError();
						break;
					}
					ListViewItem listViewItem = SetRecipientListViewItem(recipient);
					listViewItem.Tag = recipient;
					RecipientsListView.Items.Add(listViewItem);
					break;
				}
				MessageBox.Show(TranslateRecipientsTab("RecipientNameAlreadyInUse") + Environment.NewLine + recipientDetails.RecipientNameTextBox.Text, TranslateRecipientsTab("AddRecipient"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			recipientDetails.Dispose();
			UpdateRecipientControlsStatus();
		}
		void UpdateRecipientControlsStatus()
		{
			// Unlike users, any single recipient can be deleted, so the list may become empty;
			// SendTestToAll is then disabled.
			AddRecipientButton.Enabled = RecipientsListView.Items.Count < maxRecipients;
			EditRecipientButton.Enabled = RecipientsListView.SelectedIndices.Count == 1;
			DeleteRecipientButton.Enabled = RecipientsListView.SelectedIndices.Count == 1;
			SendTestToSelectedButton.Enabled = RecipientsListView.SelectedIndices.Count == 1;
			SendTestToAllButton.Enabled = RecipientsListView.Items.Count > 0;
		}
		void RecipientsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateRecipientControlsStatus();
		}
		/// <summary>
		/// Compares against column 0, which SetRecipientListViewItem fills with RecipientName.
		/// There are no reserved names here.
		/// </summary>
		bool RecipientNameUnique(string NewRecipientName, int CurrentIndex)
		{
			for (int Index = 0; Index < RecipientsListView.Items.Count; Index++)
			{
				if (Index != CurrentIndex)
				{
					if (NewRecipientName.Equals(RecipientsListView.Items[Index].SubItems[0].Text, StringComparison.InvariantCultureIgnoreCase))
					{
						return false;
					}
				}
			}
			return true;
		}
		private void EditRecipientButton_Click(object sender, EventArgs e)
		{
			EditRecipient();
		}
		void EditRecipient()
		{
			if (RecipientsListView.SelectedIndices.Count != 1)
			{
				return;
			}
			int SelectedItemIndex = RecipientsListView.SelectedIndices[0];
			ListViewItem listViewItem = RecipientsListView.Items[SelectedItemIndex];
			// The dialog works on a copy with the same ID. The list row is only replaced after the
			// write, so a cancelled edit or a duplicate name leaves the stored recipient unchanged.
			Recipient recipient = ((Recipient)listViewItem.Tag).Copy();
			recipient.ID = ((Recipient)listViewItem.Tag).ID;
			RecipientDetails recipientDetails = new RecipientDetails(_languageStrings, recipient, this);
			while (true)
			{
				if (recipientDetails.ShowDialog(this) == DialogResult.Cancel)
				{
					break;
				}
				if (RecipientNameUnique(recipient.RecipientName, SelectedItemIndex))
				{
					if (!recipient.DBWriteEncrypted(true))
					{
						MessageBoxDBWriteError();
						break;
					}
					listViewItem = SetRecipientListViewItem(recipient);
					listViewItem.Tag = recipient;
					// Replacing the row at the same index keeps its place in the list.
					RecipientsListView.Items[SelectedItemIndex] = listViewItem;
					break;
				}
				MessageBox.Show(TranslateRecipientsTab("RecipientNameAlreadyInUse") + Environment.NewLine + recipient.RecipientName, TranslateRecipientsTab("EditRecipientDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			recipientDetails.Dispose();
		}
		/// <summary>
		/// The order of the cells must match the list view's columns: the name, seven Yes/No flags,
		/// then job description, phone, e-mail address and notes.
		/// </summary>
		ListViewItem SetRecipientListViewItem(Recipient recipient)
		{
			return new ListViewItem(new string[]
			{
				recipient.RecipientName,
				ToYesNoString(recipient.RecipientEnabled),
				ToYesNoString(recipient.SendAlerts),
				ToYesNoString(recipient.SendWarnings),
				ToYesNoString(recipient.SendFaults),
				ToYesNoString(recipient.SendSMS),
				ToYesNoString(recipient.SendEMail),
				ToYesNoString(recipient.TimeControl),
				recipient.JobDescription,
				recipient.MobilePhoneNumber,
				recipient.EMailAddress,
				recipient.Notes
			});
		}
		/// <summary>
		/// The Yes and No words are translated in the current language when the row is built.
		/// </summary>
		string ToYesNoString(bool Value)
		{
			if (!Value)
			{
				return GenericTranslate("No");
			}
			return GenericTranslate("Yes");
		}
		/// <summary>
		/// The recipient is deleted from the encrypted database first. Its row is removed only if
		/// that succeeds, so a failed delete leaves the recipient listed.
		/// </summary>
		private void DeleteRecipientButton_Click(object sender, EventArgs e)
		{
			if (RecipientsListView.SelectedIndices.Count != 1)
			{
				return;
			}
			int SelectedItemIndex = RecipientsListView.SelectedIndices[0];
			Recipient recipient = (Recipient)RecipientsListView.Items[SelectedItemIndex].Tag;
			if (MessageBox.Show(recipient.RecipientName + Environment.NewLine + GenericTranslate("AreYouSure"), TranslateRecipientsTab("DeleteRecipient"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				return;
			}
			if (!recipient.DBDeleteEncryptedRecipientDetails(settingsEncryptedDBPath))
			{
				MessageBoxDBDeleteError();
				return;
			}
			RecipientsListView.Items.RemoveAt(SelectedItemIndex);
			UpdateRecipientControlsStatus();
		}
		void RecipientsListView_DoubleClick(object sender, EventArgs e)
		{
			EditRecipient();
		}
		void EditSMSServiceProviderButton_Click(object sender, EventArgs e)
		{
			// When the combo box differs from the active provider, the user is offered a save
			// first. Yes saves, which makes the selected provider active. No edits the current
			// active provider unchanged. Cancel aborts without editing.
			if (SMSServiceProvider.ProviderName != SMSServiceProviderComboBox.Text)
			{
				switch (MessageBox.Show(TranslateSettingsTab("SMSServiceProviderSelectionHasNotBeenSaved") + Environment.NewLine + TranslateSettingsTab("DoYouWantToSaveTheSettingsNow"), TranslateSettingsTab("EditSMSServiceProvider"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information))
				{
					case DialogResult.Yes:
						SaveSettings();
						break;
					case DialogResult.Cancel:
						return;
				}
			}
			SMSServiceProvider.EditDetails(_languageStrings, this);
			// Tells the SMS sender that its settings may have changed after the edit.
			sMSSender.EnableSettingsChanged();
		}
		void EditEmailServerDetailsButton_Click(object sender, EventArgs e)
		{
			EditEMailServerDetails();
			sMSSender.EnableSettingsChanged();
		}
		void EditEMailServerDetails()
		{
			using EMailServerDetails eMailServerDetails = new EMailServerDetails(_languageStrings, eMailServer, this);
			if (eMailServerDetails.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// An empty From address deletes the stored e-mail server record instead of writing it.
			if (eMailServer.FromMailboxAddress != "")
			{
				if (!eMailServer.DBWriteEncrypted())
				{
					MessageBoxDBWriteError();
					return;
				}
			}
			else
			{
				if (!eMailServer.DBDeleteEncrypted())
				{
					MessageBoxDBWriteError();
					return;
				}
			}
		}
		private void SaveSettingsButton_Click(object sender, EventArgs e)
		{
			SaveSettings();
		}
		/// <summary>
		/// Copies the form controls into miscSettings, applies a language change and the SMS
		/// provider swap, writes the XML, and then updates the Run registry entry. A failed XML
		/// write shows an error but the registry step still runs.
		/// </summary>
		void SaveSettings()
		{
			RegistryKey StartUpKey;
			object StartUpKeyValue;

			miscSettings.AutoStartProgram = AutoStartProgramOnStartupCheckBox.Checked;
			miscSettings.AutoStartMinimised = StartMinimisedOnAutoStartCheckBox.Checked;
			if (miscSettings.LanguageName != LanguageComboBox.Text)
			{
				miscSettings.LanguageName = LanguageComboBox.Text;
				SetLanguageFromDBName();
			}
			_readLanguageName = miscSettings.LanguageName;
			miscSettings.MessageBTDLocation = MessageBTDLocationTextBox.Text;
			miscSettings.MessageExtraText = MessageExtraTextTextBox.Text;
			// The hour and minute combo texts must parse as integers; for example, 07 and 30 give
			// a TimeSpan of 07:30:00.
			miscSettings.TimeControlFrom = new TimeSpan(int.Parse(TimeControlFromHoursComboBox.Text), int.Parse(TimeControlFromMinutesComboBox.Text), 0);
			miscSettings.TimeControlUntil = new TimeSpan(int.Parse(TimeControlUntilHoursComboBox.Text), int.Parse(TimeControlUntilMinutesComboBox.Text), 0);
			SMSServiceProvider = (SMSBase)SMSServiceProviderComboBox.SelectedItem;
			miscSettings.SMSServiceProviderName = SMSServiceProvider.ProviderName;
			sMSSender.ChangeSMSProvider(SMSServiceProvider);
			if (!WriteMiscSettingsXML())
			{
				MessageBoxDBWriteError();
			}
			// CreateSubKey opens the current user's Run key, creating it if absent. The value
			// named EnglishLWMessenger is written only when it is missing or holds a different
			// executable path. It is removed when autostart is off; the false argument means a
			// missing value raises no error.
			StartUpKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
			StartUpKeyValue = StartUpKey.GetValue(EnglishLWMessenger);
			if (miscSettings.AutoStartProgram)
			{
				string AppPath = Application.ExecutablePath;
				if (StartUpKeyValue == null || StartUpKeyValue.ToString() != AppPath)
				{
					StartUpKey.SetValue(EnglishLWMessenger, AppPath);
				}
			}
			else
			{
				if (StartUpKeyValue != null)
				{
					StartUpKey.DeleteValue(EnglishLWMessenger, false);
				}
			}
			StartUpKey.Close();
			// Recomputes the Save button state against the values just stored.
			MiscSettingsUpdateStatus();
		}
		/// <summary>
		/// Makes the stored setting follow the Run key in both directions. Only whether the value
		/// exists is checked, not the path it holds.
		/// </summary>
		void CheckAutoStart()
		{
			RegistryKey StartUpKey;
			object StartUpKeyValue;

			StartUpKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
			StartUpKeyValue = StartUpKey.GetValue(EnglishLWMessenger);
			StartUpKey.Close();
			if (miscSettings.AutoStartProgram)
			{
				if (StartUpKeyValue == null)
				{
					miscSettings.AutoStartProgram = false; // autostart removed outside of this program - e.g. by user or an installation program
				}
			}
			else
			{
				if (StartUpKeyValue != null)
				{
					miscSettings.AutoStartProgram = true; // autostart added outside of this program - e.g. by an installation program
				}
			}
		}
		void AutoStartProgramOnStartupCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Start minimised only applies to autostart, so it is enabled only while autostart is
			// ticked.
			StartMinimisedOnAutoStartCheckBox.Enabled = AutoStartProgramOnStartupCheckBox.Checked;
			MiscSettingsUpdateStatus();
		}
		void MiscSettingsUpdateStatus()
		{
			SaveSettingsButton.Enabled = MiscSettingsChanged();
		}
		void MainTabControl_Leave(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// On unsaved changes, No turns on MiscTabLeaveTimer, which selects the Settings tab again
		/// once the current switch has finished. Yes throws away the edits by reloading the
		/// controls from miscSettings.
		/// </summary>
		private void SettingsTabPageValidating(Object Sender, System.ComponentModel.CancelEventArgs e)
		{
			if (MiscSettingsChanged())
			{
				if (MessageBox.Show(null, TranslateSettingsTab("SettingsHaveNotBeenSaved") + Environment.NewLine + TranslateSettingsTab("ContinuingWillLoseChanges") + Environment.NewLine + GenericTranslate("AreYouSure"), GenericTranslate("CancelEditDetails"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				{
					MiscTabLeaveTimer.Enabled = true;
					return;
				}
				SetMiscSettingsControlsMiscTab();
			}
		}
		void MainTabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			MainTabControl.SelectedTab.Focus();
			// Setting CausesValidation makes leaving this page raise its Validating event.
			MainTabControl.SelectedTab.CausesValidation = true;
		}
		private void MiscTabLeaveTimer_Tick(object sender, EventArgs e)
		{
			// Stops the timer first so the tab switch happens only once.
			MiscTabLeaveTimer.Enabled = false;
			MainTabControl.SelectedTab = SettingsTabPage;
			SettingsTabPage.Focus();
		}
		void PopupMessageOnFaultCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The setting is copied before the check, so changes made by the program still update
			// miscSettings without writing the XML.
			miscSettings.PopupOnFault = PopupMessageOnFaultCheckBox.Checked;
			if (programChange)
			{
				return;
			}
			if (!WriteMiscSettingsXML())
			{
				MessageBoxDBWriteError();
				return;
			}
		}
		void StopAllMessagesCheckBox_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			miscSettings.StopAllMessages = StopAllMessagesCheckBox.Checked;
			if (programChange)
			{
				return;
			}
			// Stopping all messages affects both senders, so both are told; the SMS and e-mail
			// checkboxes below each tell only their own sender.
			eMailSender.EnableSettingsChanged();
			sMSSender.EnableSettingsChanged();
			if (!WriteMiscSettingsXML())
			{
				MessageBoxDBWriteError();
				return;
			}
		}
		void StopAllSMSMessagesCheckBox_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			miscSettings.StopAllSMSMessages = StopAllSMSMessagesCheckBox.Checked;
			if (programChange)
			{
				return;
			}
			sMSSender.EnableSettingsChanged();
			if (!WriteMiscSettingsXML())
			{
				MessageBoxDBWriteError();
				return;
			}
		}
		void StopAllEMailMessagesCheckBox_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			miscSettings.StopAllEMailMessages = StopAllEMailMessagesCheckBox.Checked;
			if (programChange)
			{
				return;
			}
			eMailSender.EnableSettingsChanged();
			if (!WriteMiscSettingsXML())
			{
				MessageBoxDBWriteError();
				return;
			}
		}
	}
}
