/*
 * Holds the main form's background housekeeping and the logic that ties its settings to this PC. A
 * polled routine requests module information over the server connection one index at a time.
 * Another routine does one of four log-maintenance jobs per call, so each call stays short. The
 * settings database is bound to this PC through a GUID kept in the current user's registry:
 * SetNotNull writes it, CheckValid turns it into a secret, SetupDBForThisPC hashes that secret and
 * encrypts the encryption key with it, and ReadEncryptionKey later verifies the hash and decrypts
 * the key. The remaining code sets up, floats, exports and clears the two logs, places child
 * forms, hides the window to the tray, checks activation codes and reads hardware identifiers
 * through WMI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;


using LW_Messenger.Properties;

using Microsoft.Win32;

using BRATEVEL.BTD.Common;
using BRATEVEL.Common;

namespace LW_Messenger
{
    public partial class LWMessenger : System.Windows.Forms.Form, IFormAlignment
    {
        /// <summary>
        /// Meant to be called repeatedly. It sends at most one MODULE-INFO request per call, and
        /// nothing while an earlier request is still unanswered, so only one request is outstanding
        /// at a time. Once nextModuleInfoToGet has passed the last ModuleInfos entry, the sequence
        /// restarts in two cases. The first is when the licence is not activated and the first
        /// module's info is still awaited, which uses up one of LicenceGetRetriesLeft. The second
        /// is whenever the About data is still incomplete, and that case has no retry limit.
        /// </summary>
        private void ModuleInfoChecks()
        {
            if (!nextModuleInfoReplyPending)
            {
                if (nextModuleInfoToGet < ModuleInfo.ModuleInfos.Length)
                {
                    if (_lWServer.Connected)
                    {
                        // The index is formatted in invariant culture so the command text is the
                        // same under any regional settings. When the server is not connected,
                        // nothing is sent and the same index is tried again on a later call.
                        _lWServer.SendMiscCommand("MODULE-INFO," + nextModuleInfoToGet.ToString(CultureInfo.InvariantCulture));
                        nextModuleInfoReplyPending = true;
                    }
                }
                else
                {
                    if (BTDConnected)
                    {
                        if (!LicenceActivated &&
                            ModuleInfo.ModuleInfoWaiting(ModuleInfo.ModuleInfos[0].SerialNumber) &&
                            (LicenceGetRetriesLeft > 0))
                        {
                            RestartGetModuleInfos();
                            // Decrementing after each restart bounds this path. At zero, only the
                            // missing-About-data branch can restart the sequence.
                            LicenceGetRetriesLeft--;
                        }
                        else if (LWMAbout.MissingData())
                        {
                            RestartGetModuleInfos();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the start time of a new software debug file as local time with its UTC offset.
        /// </summary>
        private void SwLogNewFileTime()
        {
            DateTime RightNow = DateTime.Now;
            // The "u" format writes the DateTime as it stands, without converting it to UTC, but
            // still appends a Z. That Z is cut off and replaced by the real local offset from
            // "%K", so "13:05:00Z" becomes "13:05:00+01:00" on a PC one hour ahead of UTC.
            string RightNowString = RightNow.ToString("u", CultureInfo.InvariantCulture);
            RightNowString = RightNowString.Substring(0, RightNowString.Length - 1);
            RightNowString += RightNow.ToString("%K", CultureInfo.InvariantCulture);
            _swDebugLogFile.Write("New file started at local time: " + RightNowString, 1);
        }

        private void LogFileChecks()
        {
            // Does one job per call and then advances logFileRoundRobin. A full cycle takes four
            // calls: roll the debug file, roll the activity file, purge old debug files, purge old
            // activity files.
            switch (logFileRoundRobin) {
            case 0:
                // When a new file was started, the start time is written into it, so each debug
                // file begins with its own local-time stamp.
                _swDebugLogFile.NewFileCheck(out bool SwDebugFileChanged);
                if (SwDebugFileChanged)
                {
                    SwLogNewFileTime();
                }
                break;

            case 1:
                if (!activityLogFile.NewFileCheck(out bool ActivityFileChanged))
                {
                    // File output is switched off before the error is logged, so later writes to
                    // activityLogFile stop trying the file that could not be opened. The message
                    // is then written with only the remaining output settings.
                    _swDebugLogFile.Write("Unable to open activity log file", 1024);
                    activityLogFile.FileOptions = GenericLogFile.OptionFlags.None;
                    activityLogFile.Write(TranslateMainForm("UnableToOpenActivityLogFile"), (ushort)ActivityLoggingCategories.SeriousError);
                }
                break;

            case 2:
                try
                {
                    // Keeps thirty periods of files. With the default one-day period the offset is
                    // 86400 × 30 = 2,592,000 seconds, giving a cutoff thirty days before now. The
                    // seconds argument is an int, so this product must stay within int range.
                    _swDebugLogFile.DeleteOldFiles(DateTime.UtcNow - new TimeSpan(0, 0, 0, _swDebugLogFile.AutoNewFilePeriodSeconds * 30));
                }
                catch (Exception E)
                {
                    // A failure is only logged, so a purge error never stops the rotation; the
                    // next purge of this log comes four calls later.
                    _swDebugLogFile.Write("Error deleting old sw debug log files", E, 1024);
                }
                break;

            case 3:
                try
                {
                    // Uses the same thirty-period cutoff as the debug purge, but based on the
                    // activity log's own period.
                    activityLogFile.DeleteOldFiles(DateTime.UtcNow - new TimeSpan(0, 0, 0, activityLogFile.AutoNewFilePeriodSeconds * 30));
                }
                catch (Exception E)
                {
                    _swDebugLogFile.Write("Error deleting old activity log files", E, 1024);
                }
                break;
            }
            logFileRoundRobin = (logFileRoundRobin + 1) % 4;
        }

        /// <summary>
        /// Reveals the extra tab page only on a right click made while Alt alone is held, and only
        /// in admin mode. The Contains test stops the page from being added twice. The event
        /// arguments are cast to MouseEventArgs to read which button was pressed.
        /// </summary>
        private void BratevelLogoGreyBackgroundPictureBox_Click(object sender, EventArgs e)
        {
            if (!MainTabControl.TabPages.Contains(BratevelTabPage) &&
                ((MouseEventArgs)e).Button == MouseButtons.Right &&
                Control.ModifierKeys == Keys.Alt &&
                adminMode)
            {
                MainTabControl.TabPages.Add(BratevelTabPage);
                // The floating-log buttons are shown only while the BratevelTabPage is present,
                // and this check is repeated wherever that tab is added or removed.
                FloatingActivityLogToFrontButton.Visible = MainTabControl.TabPages["BratevelTabPage"] != null;
                CloseFloatingActivityLogButton.Visible = MainTabControl.TabPages["BratevelTabPage"] != null;
            }
        }

        private void HideBratevelTabButton_Click(object sender, EventArgs e)
        {
            // Removing the page also hides the two floating-log buttons, because their visibility
            // follows whether the page is present.
            MainTabControl.TabPages.Remove(BratevelTabPage);
            FloatingActivityLogToFrontButton.Visible = MainTabControl.TabPages["BratevelTabPage"] != null;
            CloseFloatingActivityLogButton.Visible = MainTabControl.TabPages["BratevelTabPage"] != null;
        }

        /// <summary>
        /// Binds the settings database to this PC. The registry-derived secret is hashed into
        /// systemUser.PasswordHash, the current encryptionKey is encrypted with it, and both are
        /// saved to the users XML. Returns false if the secret cannot be read, leaving the report
        /// to the caller, or if saving fails, which is reported here.
        /// </summary>
        private bool SetupDBForThisPC()
        {
            if (!CheckValid(out string Val))
            {
                return false;
            }
            // The hash and the encrypted key must come from the same Val. ReadEncryptionKey later
            // checks this hash against a freshly read Val before using that Val to decrypt the
            // key.
            systemUser.PasswordHash = GeneratePasswordHash(Val);
            systemUser.EncryptedEncryptionKey = Encryption.EncryptEncryptionKey(encryptionKey, Val);

            if (!WriteUsersDetailsXML())
            {
                InitialisationError(TranslateSettingsDB("ErrorWritingToSettingsDatabase"), TranslatedLWMessenger);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens or creates HKCU\SOFTWARE, then the intermediate key, then the EnglishLWMessenger
        /// key, and stores a brand-new GUID in the last one. Each call replaces the GUID, so a hash
        /// made from the old one no longer verifies until SetupDBForThisPC runs again.
        /// </summary>
        private void SetNotNull()
        {
            string RegKeyString = "SOFTWARE";
            // Opened writable because the subkeys below may need creating. Each failure is logged
            // and reported, and the method returns without writing a GUID.
            RegistryKey SoftwareRegKey = Registry.CurrentUser.OpenSubKey(RegKeyString, true);   // Open "SOFTWARE"
            if (SoftwareRegKey == null)
            {
                _swDebugLogFile.Write("Could not open Current user\\Software", 2048);
                InitialisationError(TranslateSettingsDB("UnableToConfigureDatabaseForThisPC"), TranslateSettingsDB("ReadingSettingsDatabase"));
                return;
            }

            // Open / create "BRATEVEL"
            RegKeyString = "BRATEVEL";
            RegistryKey RegKey = SoftwareRegKey.OpenSubKey(RegKeyString, true);
            if (RegKey == null)
            {
                RegKey = SoftwareRegKey.CreateSubKey(RegKeyString, true);
                if (RegKey == null)
                {
                    _swDebugLogFile.Write("Could not create Current user\\" + RegKeyString, 2048);
                    InitialisationError(TranslateSettingsDB("UnableToConfigureDatabaseForThisPC"), TranslateSettingsDB("ReadingSettingsDatabase"));
                    SoftwareRegKey.Close();
                    return;
                }
            }
            // Each parent key is closed as soon as its child is open, so only one handle is held
            // while walking down the path.
            SoftwareRegKey.Close();
            SoftwareRegKey = RegKey;

            // Open / create "Lightning Works Messenger"
            RegKeyString = EnglishLWMessenger;
            RegKey = SoftwareRegKey.OpenSubKey(RegKeyString, true);
            if (RegKey == null) {
                RegKey = SoftwareRegKey.CreateSubKey(RegKeyString, true);
                if (RegKey == null) {
                    _swDebugLogFile.Write("Could not create Current user\\" + RegKeyString, 2048);
                    InitialisationError(TranslateSettingsDB("UnableToConfigureDatabaseForThisPC"), TranslateSettingsDB("ReadingSettingsDatabase"));
                    SoftwareRegKey.Close();
                    return;
                }
            }
            SoftwareRegKey.Close();
            SoftwareRegKey = RegKey;

            // The registry has no native Guid type, so SetValue stores the GUID's string form: 36
            // characters including dashes. CheckValid relies on reading back a string of that
            // shape.
            SoftwareRegKey.SetValue("Guid", Guid.NewGuid());
            SoftwareRegKey.Close();
        }

        /// <summary>
        /// Turns the stored GUID into the per-PC secret. It returns false with Val empty when the
        /// key or value is missing or the value is not a string. If the text is not exactly 32
        /// characters once dashes are removed, it also returns false, but Val then holds that
        /// dashless text. On success, Val is PWHashLen characters starting at index 1, skipping the
        /// first character, which needs PWHashLen to be at most 31.
        /// </summary>
        private bool CheckValid(out string Val)
        {
            Val = "";
            using RegistryKey SoftwareRegKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\BRATEVEL\Lightning Works Messenger", false);
            if (SoftwareRegKey == null)
            {
                return false;
            }
            object ValObj = SoftwareRegKey.GetValue("Guid");
            if (ValObj == null)
            {
                return false;
            }
            if (ValObj.GetType() != typeof(string))
            {
                return false;
            }
            Val = (string)ValObj;
            Val = Val.Replace("-", "");
            if (Val.Length != 32)
            {
                return false;
            }
            Val = Val.Substring(1, PWHashLen);
            return true;
        }

        /// <summary>
        /// A lighter check than CheckValid: it only confirms that the GUID value exists and is a
        /// string, without checking its length.
        /// </summary>
        private bool CheckNotNull()
        {
            using RegistryKey SoftwareRegKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\BRATEVEL\Lightning Works Messenger", false);
            if (SoftwareRegKey == null)
            {
                return false;
            }
            object ValObj = SoftwareRegKey.GetValue("Guid");
            if (ValObj == null)
            {
                return false;
            }
            if (ValObj.GetType() != typeof(string))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the stored password hash against this PC's registry secret and, on a match,
        /// decrypts encryptionKey with that secret. A mismatch is treated as a database copied from
        /// another PC. The user is told, must pass an admin login, and then SetupDBForThisPC
        /// rebinds the database using whatever encryptionKey holds at that point. Returns false if
        /// the secret is unreadable, the login fails or the rebind fails.
        /// </summary>
        private bool ReadEncryptionKey()
        {
            if (!CheckValid(out string Val))
            {
                return false;
            }
            if (!VerifyPassword(Val, systemUser.PasswordHash))
            {
                InitialisationUserPrompt(TranslateSettingsDB("SettingsDatabaseHasBeenCopiedFromAnotherPC") + Environment.NewLine +
                                         TranslateSettingsDB("LoginToConfigureSettingsDatabaseForThisPC"), TranslateSettingsDB("VerifySettingsDatabase"));
                if (!AdminLoginNormal(true))
                {
                    return false;
                }
                if (!SetupDBForThisPC())
                {
                    return false;
                }
            }
            else
            {
                encryptionKey = Encryption.DecryptEncryptionKey(systemUser.EncryptedEncryptionKey, Val);
            }
            return true;
        }

        /// <summary>
        /// Returns the stored layout: a random salt of PWSaltLen bytes followed by PWHashLen bytes
        /// derived with PBKDF2 at 10000 iterations. A fresh salt each call means the same password
        /// gives a different array every time. The result is fixed at 36 bytes, so PWSaltLen +
        /// PWHashLen must not exceed 36 for both copies to fit.
        /// </summary>
        public byte[] GeneratePasswordHash(string Password)
        {
            RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();
            byte[] Salt = new byte[PWSaltLen];
            Rng.GetBytes(Salt);

            Rfc2898DeriveBytes Pbkdf2 = new Rfc2898DeriveBytes(Password, Salt, 10000);
            Password = "";
            byte[] Hash = Pbkdf2.GetBytes(PWHashLen);

            byte[] HashBytes = new byte[36];
            Array.Copy(Salt, 0, HashBytes, 0, PWSaltLen);
            Array.Copy(Hash, 0, HashBytes, PWSaltLen, PWHashLen);
            return HashBytes;
        }

        /// <summary>
        /// Places Child beside this form, trying right, left, above and below in that order. It
        /// takes the first position that fits the working area of this form's screen. If none fits,
        /// Child is centred over this form; if this form is hidden, Child is centred on the screen.
        /// Side positions test only horizontal fit, and above/below test only vertical fit.
        /// Example: with Right at 1200, a 400-wide child and a working area ending at 1920, 1600 ≤
        /// 1920, so Child goes to Left 1200, level with this form's top.
        /// </summary>
        public void AlignMe(Form Child)
        {
            Screen ChildScreen = Screen.FromControl(this);
            if (Visible)
            {
                if (Right + Child.Width <= ChildScreen.WorkingArea.Right)
                {
                    // To the right

                    Child.Top = Top;
                    Child.Left = Right;
                }
                else if (Left - Child.Width >= ChildScreen.WorkingArea.Left)
                {
                    // To the left

                    Child.Top = Top;
                    Child.Left = Left - Child.Width;
                }
                else if (Top - Child.Height >= ChildScreen.WorkingArea.Top)
                {
                    // Above

                    Child.Top = Top - Child.Height;
                    Child.Left = Left;
                }
                else if (Bottom + Child.Height <= ChildScreen.WorkingArea.Bottom)
                {
                    // Below

                    Child.Top = Bottom;
                    Child.Left = Left;
                }
                else
                {
                    // Centre above us

                    Child.Top = Top + Height / 2 - Child.Height / 2;
                    Child.Left = Left + Width / 2 - Child.Width / 2;
                }
            }
            else
            {
                // Centre screen

                Child.Top = ChildScreen.WorkingArea.Top + ChildScreen.WorkingArea.Height / 2 - Child.Height / 2;
                Child.Left = ChildScreen.WorkingArea.Left + ChildScreen.WorkingArea.Width / 2 - Child.Width / 2;
            }
        }

        /// <summary>
        /// Matches AlignMe's last two fallbacks: Child is centred over this form when it is
        /// visible, otherwise centred on this form's screen.
        /// </summary>
        public void CentreMe(Form Child)
        {
            Screen ChildScreen = Screen.FromControl(this);
            if (Visible)
            {
                Child.Top = Top + Height / 2 - Child.Height / 2;
                Child.Left = Left + Width / 2 - Child.Width / 2;
            }
            else
            {
                // Centre screen

                Child.Top = ChildScreen.WorkingArea.Top + ChildScreen.WorkingArea.Height / 2 - Child.Height / 2;
                Child.Left = ChildScreen.WorkingArea.Left + ChildScreen.WorkingArea.Width / 2 - Child.Width / 2;
            }
        }

        public void AlignMeCentreScreen()
        {
            // Moves this form itself to the centre of the working area of the screen it is on.
            Screen ChildScreen = Screen.FromControl(this);
            Top = ChildScreen.WorkingArea.Top + ChildScreen.WorkingArea.Height / 2 - Height / 2;
            Left = ChildScreen.WorkingArea.Left + ChildScreen.WorkingArea.Width / 2 - Width / 2;
        }

        /// <summary>
        /// Prints the first NBytes bytes as two-digit uppercase hex separated by spaces, then a
        /// newline; for example {0x0A, 0xFF} prints as "0A FF ". A count larger than the array is
        /// cut down to the array length.
        /// </summary>
        private void ConsoleWriteBytes(byte[] Bytes, int NBytes)
        {
            if (NBytes > Bytes.Length) {
                NBytes = Bytes.Length;
            }
            for (int i = 0; i < NBytes; i++) {
                Console.Write(Bytes[i].ToString("X2", CultureInfo.InvariantCulture) + " ");
            }
            Console.WriteLine();
        }

        private void ConsoleWriteBytes(byte[] Bytes)
        {
            ConsoleWriteBytes(Bytes, Bytes.Length);
        }

        private void RewriteEncryptedDBTablesButton_Click(object sender, EventArgs e)
        {
            // A false result from the rewrite is reported with the standard database write-error
            // box.
            if (!RewriteEncryptedDBTables())
            {
                MessageBoxDBWriteError();
            }
        }

        /// <summary>
        /// Builds the software debug log with default settings, applies the INI section, attaches
        /// the on-screen text box and opens a file stamped with the current UTC time. The start
        /// time is written last, once the file is open. A category mask of 0xFFFD passes every
        /// category bit except the value-2 bit.
        /// </summary>
        private void SetupSwDebugLogging()
        {
            _swDebugLogFile = new GenericLogFile {
                FileOptions = GenericLogFile.OptionFlags.OutputDateTime |
                              GenericLogFile.OptionFlags.DateTimeMessageLocalTime | GenericLogFile.OptionFlags.DateTimeFileLocalTime |
                              GenericLogFile.OptionFlags.VerboseExceptions,
                FileCategories = 0xFFFD,
                ConsoleOptions = GenericLogFile.OptionFlags.None,
                ConsoleCategories = 0xFFFF,
                TextBoxOptions = GenericLogFile.OptionFlags.Enabled | GenericLogFile.OptionFlags.ClearEnabled,
                TextBoxCategories = 0xFFFD,
                MessageBoxOptions = GenericLogFile.OptionFlags.None,
                MessageBoxCategories = 14,
                AutoNewFilePeriodSeconds = 24 * 60 * 60      // 1 day
            };
            // Runs after the object initializer, so any values the INI section sets replace the
            // defaults above.
            _swDebugLogFile.IniReadSettings(iniFile, "Software Debug Log File");
            _swDebugLogFile.SetOutputTextBox(SoftwareDebugTextBox);
            _swDebugLogFile.Open(swDebugLogFolderPath, "LWM Software Debug", DateTime.UtcNow);
            SwLogNewFileTime();
        }

        /// <summary>
        /// Ctrl+Shift+Alt+D toggles the software debug tab in admin mode. ModifierKeys must equal
        /// exactly those three keys, so holding any other modifier as well does nothing.
        /// </summary>
        private void LWMessenger_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.D && ModifierKeys == (Keys.Control | Keys.Shift | Keys.Alt) && adminMode)
            {
                if (MainTabControl.TabPages.Contains(SoftwareDebugLogTabPage))
                {
                    MainTabControl.TabPages.Remove(SoftwareDebugLogTabPage);
                }
                else
                {
                    MainTabControl.TabPages.Add(SoftwareDebugLogTabPage);
                }
            }
        }

        /// <summary>
        /// Works like the debug log setup with two differences. The file is opened at the period
        /// start returned by PeriodStart rather than the exact current time. A failed open falls
        /// back to no file output, the same way as in the rotation check. The text box mask 0xFBDD
        /// also leaves out the 0x20 and 0x400 bits.
        /// </summary>
        private void SetupActivityLogging()
        {
            activityLogFile = new GenericLogFile {
                FileOptions = GenericLogFile.OptionFlags.Enabled | GenericLogFile.OptionFlags.OutputDateTime |
                              GenericLogFile.OptionFlags.DateTimeMessageLocalTime | GenericLogFile.OptionFlags.DateTimeMessageLocalFormat |
                              GenericLogFile.OptionFlags.DateTimeFileLocalTime,
                FileCategories = 0xFFFD,
                ConsoleOptions = GenericLogFile.OptionFlags.None,
                ConsoleCategories = 0xFFFF,
                TextBoxOptions = GenericLogFile.OptionFlags.Enabled | GenericLogFile.OptionFlags.OutputDateTime |
                                 GenericLogFile.OptionFlags.DateTimeMessageLocalTime | GenericLogFile.OptionFlags.DateTimeMessageLocalFormat |
                                 GenericLogFile.OptionFlags.ClearEnabled,
                TextBoxCategories = 0xFBDD,
                MessageBoxOptions = GenericLogFile.OptionFlags.None,
                MessageBoxCategories = 0xFFFD,
                AutoNewFilePeriodSeconds = 24 * 60 * 60      // 1 day
            };
            activityLogFile.IniReadSettings(iniFile, "Activity Log File");
            activityLogFile.SetOutputTextBox(ActivityTextBox);

            DateTime UtcNow = DateTime.UtcNow;
            UtcNow = activityLogFile.PeriodStart(UtcNow);
            if (!activityLogFile.Open(activityLogFolderPath, "LWM Activity", UtcNow))
            {
                _swDebugLogFile.Write("Unable to open activity log file", 1024);
                activityLogFile.FileOptions = GenericLogFile.OptionFlags.None;
                activityLogFile.Write(TranslateMainForm("UnableToOpenActivityLogFile"), (ushort)ActivityLoggingCategories.SeriousError);
            }
        }

        /// <summary>
        /// For use from other threads. Invoke runs ServerDisconnected on the form's thread and
        /// waits for it to finish, so BTDConnected is only written on the UI thread.
        /// </summary>
        public void InvokeServerDisconnected()
        {
            Action action = ServerDisconnected;
            Invoke(action);
        }

        public void ServerDisconnected()
        {
            BTDConnected = false;
        }

        /// <summary>
        /// Reports a fault when bsStatus, bcbStatus, wasStatus or dfStatus is above 1, or when
        /// timeStatus equals 1. With masking on, bit 0x08 of dfStatus is replaced by 0x01 in
        /// systemStatus itself. So dfStatus 0x08 becomes 0x01 and no longer counts as a fault,
        /// while 0x0A becomes 0x03 and still does.
        /// </summary>
        private bool BTDHasFault()
        {
            if (MaskDFConfigFaultButton.Checked)
            {
                if ((systemStatus.dfStatus & 0x08) != 0)
                {
                    systemStatus.dfStatus &= ~0x08;
                    systemStatus.dfStatus |= 0x01;
                }
            }

            if (systemStatus.bsStatus > 1 || systemStatus.bcbStatus > 1 || systemStatus.wasStatus > 1 || systemStatus.dfStatus > 1 || systemStatus.timeStatus == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the text for the first faulty item, using the same order and thresholds as
        /// BTDHasFault, or an empty string when there is none. It does not apply the dfStatus mask
        /// itself, so its result agrees with BTDHasFault only after that method has run on the same
        /// status.
        /// </summary>
        private string BTDFaultDescription()
        {
            if (systemStatus.bsStatus > 1)
            {
                return TranslateMainForm("MainBoardFault");
            }
            if (systemStatus.bcbStatus > 1)
            {
                return TranslateMainForm("BaseControlBoxFault");
            }
            if (systemStatus.wasStatus > 1)
            {
                return TranslateMainForm("WideAreaSounderFault");
            }
            if (systemStatus.dfStatus > 1)
            {
                return TranslateMainForm("DirectionFinderFault");
            }
            if (systemStatus.timeStatus == 1)
            {
                return TranslateMainForm("TimeSynchronisationFault");
            }
            return "";
        }

        /// <summary>
        /// Starts every indicator lamp grey with an empty label, since no status is known yet.
        /// </summary>
        private void SetInitialIndicators()
        {
            AlertPictureBox.Image = Resources.LampGreyOn;
            WarningPictureBox.Image = Resources.LampGreyOn;
            ConnectionPictureBox.Image = Resources.LampGreyOn;
            BTDPictureBox.Image = Resources.LampGreyOn;
            SMSPictureBox.Image = Resources.LampGreyOn;
            EMailPictureBox.Image = Resources.LampGreyOn;

            AlertStatusLabel.Text = "";
            WarningStatusLabel.Text = "";
            ConnectionStatusLabel.Text = "";
            BTDStatusLabel.Text = "";
            SMSStatusLabel.Text = "";
            EMailStatusLabel.Text = "";
        }

        private void AllowConnectCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // programChange is set while the code itself changes the box, so those changes are not
            // passed to the server connection.
            if (programChange)
            {
                return;
            }
            if (AllowConnectCheckBox.Checked)
            {
                _lWServer.AllowConnect = true;
            }
            else
            {
                _lWServer.AllowConnect = false;
                // Unticking also drops any current connection; DoDisconnect gets false here,
                // unlike the true passed when the form closes.
                _lWServer.DoDisconnect(false);
            }
        }

        /// <summary>
        /// Closing is refused outright while MiscTabLeaveTimer is running. Otherwise, once startup
        /// is complete, the user must confirm, with Cancel as the default button. Closes caused by
        /// Windows shutdown or Task Manager skip the question.
        /// </summary>
        private void LWMessenger_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (MiscTabLeaveTimer.Enabled)
            {
                e.Cancel = true;
                return;
            }
            if ((e.CloseReason != CloseReason.WindowsShutDown) &&
                (e.CloseReason != CloseReason.TaskManagerClosing) &&
                StartupComplete)
            {
                if (MessageBox.Show(TranslateMainForm("NoSMSOrEMailMessagesWillBeSentWhen") + Environment.NewLine +
                                    TranslateMainForm("TheBTDDetectsLightning"),
                                    TranslateMainForm("ClosingLightningWorksMessenger"), MessageBoxButtons.OKCancel, 
                                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
            activityLogFile?.Write(TranslateMainForm("ApplicationClosingDown"), 1);
            if (_lWServer != null)
            {
                _lWServer.AllowConnect = false;
                // Adapted so that a string is always sent to the BTD prior to disconnecting.
                _lWServer.DoDisconnect(true);
                // Sleeping blocks the UI thread for delayAfterSendDisconnectToServerms, giving the
                // disconnect time to go out before the process ends.
                Thread.Sleep(delayAfterSendDisconnectToServerms);
            }
        }

        private void OverrideServerStatesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The individual override boxes can only be changed while the master override is
            // ticked.
            OverrideAlertCheckBox.Enabled = OverrideServerStatesCheckBox.Checked;
            OverrideWarningCheckBox.Enabled = OverrideServerStatesCheckBox.Checked;
            OverrideFaultCheckBox.Enabled = OverrideServerStatesCheckBox.Checked;
        }

        /// <summary>
        /// Each override box writes its state straight into the matching flag.
        /// </summary>
        private void OverrideAlertCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            AlertActive = OverrideAlertCheckBox.Checked;
        }

        private void OverrideWarningCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            WarningActive = OverrideWarningCheckBox.Checked;
        }

        private void OverrideFaultCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            FaultActive = OverrideFaultCheckBox.Checked;
        }

        /// <summary>
        /// Only one floating activity window exists at a time; a second click brings it to the
        /// front instead of creating another. SetTextBox moves the tab's ActivityTextBox into the
        /// new window, and the FormClosed handler puts it back.
        /// </summary>
        private void FloatingActivityLogToFront_Click(object sender, EventArgs e)
        {
            if (activityLoggingForm != null)
            {
                activityLoggingForm.BringToFront();
                return;
            }
            activityLoggingForm = new LoggingForm {
                Text = "Activity Log",
                Icon = Resources.LightningWorksMessengerLogIcon
            };
            activityLoggingForm.SetTextBox(ActivityTextBox, ActivityTextBox.Left);
            // While the log is floating, both buttons are shown whether or not the tab page is
            // present.
            FloatingActivityLogToFrontButton.Visible = true;
            CloseFloatingActivityLogButton.Visible = true;
            CloseFloatingActivityLogButton.Enabled = true;
            activityLoggingForm.MoveToTopRight();
            activityLoggingForm.FormClosed += delegate (object s, FormClosedEventArgs ev)
            {
                // We need to re-add the activity textbox to the form
                ActivityLogTabPage.Controls.Add(ActivityTextBox);
                // The saved margins are reused on both sides. The width leaves activityTextBoxLeft
                // at each edge. The height leaves a gap above the clear button equal to the top
                // margin: a top of 10 and a button top of 400 give a height of 380.
                ActivityTextBox.Left = activityTextBoxLeft;
                ActivityTextBox.Top = activityTextBoxTop;
                ActivityTextBox.Width = ActivityLogTabPage.ClientSize.Width - 2 * activityTextBoxLeft;
                ActivityTextBox.Height = ClearActivityLogButton.Top - 2 * ActivityTextBox.Top;
                // Button visibility goes back to following the tab page, and Close is disabled
                // because nothing is floating any more.
                FloatingActivityLogToFrontButton.Visible = MainTabControl.TabPages["BratevelTabPage"] != null;
                CloseFloatingActivityLogButton.Visible = MainTabControl.TabPages["BratevelTabPage"] != null;
                CloseFloatingActivityLogButton.Enabled = false;
                // Clearing the field lets the next click create a fresh window.
                activityLoggingForm = null;
            };
            activityLoggingForm.Show();
        }

        private void CloseFloatingActivityLogButton_Click(object sender, EventArgs e)
        {
            // Does nothing when no window is floating. Closing a window runs the handler that
            // restores the text box.
            activityLoggingForm?.Close();
        }

        private void CloseFloatingSwDebugLogButton_Click(object sender, EventArgs e)
        {
            softwareDebugLoggingForm?.Close();
        }

        /// <summary>
        /// Follows the same pattern as the floating activity log, but places the window bottom
        /// right and leaves button visibility unchanged.
        /// </summary>
        private void FloatingSwDebugLogToFront_Click(object sender, EventArgs e)
        {
            if (softwareDebugLoggingForm != null)
            {
                softwareDebugLoggingForm.BringToFront();
                return;
            }
            softwareDebugLoggingForm = new LoggingForm {
                Text = "Software Debug Log",
                Icon = Resources.LightningWorksMessengerLogIcon
            };
            softwareDebugLoggingForm.SetTextBox(SoftwareDebugTextBox, SoftwareDebugTextBox.Left);
            CloseFloatingSwDebugLogButton.Enabled = true;
            softwareDebugLoggingForm.MoveToBottomRight();
            softwareDebugLoggingForm.FormClosed += delegate (object s, FormClosedEventArgs ev)
            {
                // We need to re-add the textbox to the form
                SoftwareDebugLogTabPage.Controls.Add(SoftwareDebugTextBox);
                SoftwareDebugTextBox.Left = softwareDebugTextBoxLeft;
                SoftwareDebugTextBox.Top = softwareDebugTextBoxTop;
                SoftwareDebugTextBox.Width = SoftwareDebugLogTabPage.ClientSize.Width - 2 * softwareDebugTextBoxLeft;
                SoftwareDebugTextBox.Height = ClearSwDebugLogButton.Top - 2 * SoftwareDebugTextBox.Top;
                CloseFloatingSwDebugLogButton.Enabled = false;
                softwareDebugLoggingForm = null;
            };
            softwareDebugLoggingForm.Show();
        }

        /// <summary>
        /// Minimising hides the form to the tray: no taskbar button, no Alt+Tab entry, and a tray
        /// icon, plus a 3000 ms balloon if the form is visible. Restoring undoes this only when the
        /// tray icon is showing, so ordinary resizes leave these settings alone.
        /// </summary>
        private void LWMessenger_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                ShowInTaskbar = false;
                HideFromAltTab();
                AppNotifyIcon.Visible = true;
                if (Visible)
                {
                    AppNotifyIcon.ShowBalloonTip(3000);
                }
            }
            else if (AppNotifyIcon.Visible) {
                UnHideFromAltTab();
                ShowInTaskbar = true;
                AppNotifyIcon.Visible = false;
            }
        }

        private void AppNotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            WindowState = FormWindowState.Normal;
            LWMessenger_Resize(this, EventArgs.Empty); // Mono raises no Resize when the state is set in code
        }

        /// <summary>
        /// WS_EX_TOOLWINDOW is the Windows extended style that keeps a window out of the Alt+Tab
        /// list. The style is read, the bit is added, and the value is written back so other
        /// extended styles are kept.
        /// </summary>
        private void HideFromAltTab()
        {
            int TempExStyle = (int)GetWindowLong(Handle, GWL_EX_STYLE);
            TempExStyle |= WS_EX_TOOLWINDOW;
            _ = SetWindowLong(Handle, GWL_EX_STYLE, (IntPtr)TempExStyle);
        }

        /// <summary>
        /// Clears only that bit, which restores the normal Alt+Tab entry.
        /// </summary>
        private void UnHideFromAltTab()
        {
            int TempExStyle = (int)GetWindowLong(Handle, GWL_EX_STYLE);
            TempExStyle &= ~WS_EX_TOOLWINDOW;
            SetWindowLong(Handle, GWL_EX_STYLE, (IntPtr)TempExStyle);
        }

        /// <summary>
        /// Accepts ActCode only when its hex decodes to exactly the four bytes that PBKDF2 derives
        /// from SerialNumber with the fixed salt and 10000 iterations. An empty serial fails, as
        /// does a code of odd length or containing non-hex characters. An empty code decodes to no
        /// bytes, so the comparison fails.
        /// </summary>
        public static bool ActivationCodeMatch(string SerialNumber, string ActCode)
        {
            if (SerialNumber == "")
            {
                return false;
            }
            byte[] HardcodedSalt = Encoding.ASCII.GetBytes("ACTIVATION_SALT_PLACEHOLDER");
            byte[] Hash = (new Rfc2898DeriveBytes(SerialNumber, HardcodedSalt, 10000)).GetBytes(4);
            byte[] Check = HexStringToByteArray(ActCode);
            if (Check == null)
            {
                return false;
            }
            return Check.SequenceEqual(Hash);
        }

        /// <summary>
        /// Decodes pairs of hex digits in either case, so "0A1b" becomes {0x0A, 0x1B}. An odd
        /// length or an unparsable pair returns null, and an empty string gives an empty array.
        /// HexNumber also allows surrounding white space, so the pair " A" is read as 0x0A.
        /// </summary>
        public static byte[] HexStringToByteArray(string HexString)
        {
            if (HexString.Length % 2 != 0)
            {
                return null;
            }
            byte[] ByteArray = new byte[HexString.Length / 2];
            for (int i = 0; i < ByteArray.Length; i++)
            {
                if (!byte.TryParse(HexString.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ByteArray[i]))
                {
                    return null;
                }
            }
            return ByteArray;
        }

        private void MiscTestButton_Click(object sender, EventArgs e)
        {
            // GetLocalIPAddress throws when it finds no IPv4 address, and nothing here catches the
            // exception.
            MessageBox.Show(GetLocalIPAddress());
        }

        /// <summary>
        /// Returns the first non-empty processor ID among the WMI processor instances, or an empty
        /// string when none has one.
        /// </summary>
        public static string CPUID()
        {
            using ManagementClass Cpu = new ManagementClass("win32_processor");
            using ManagementObjectCollection Instances = Cpu.GetInstances();
            foreach (ManagementObject Item in Instances)
            {
                string Id = Convert.ToString(Item.GetPropertyValue("processorID"));
                if (Id != "")
                {
                    return Id;
                }
            }
            return "";
        }

        /// <summary>
        /// Looks up the WMI logical disk whose device ID is the letter followed by a colon, such as
        /// "C:", and returns its volume serial as text. A ManagementException while loading the
        /// disk gives an empty string.
        /// </summary>
        public static string HardDriveVolumeSerialNumber(string DriveLetter)
        {
            ManagementObject LogicalDisk = new ManagementObject("win32_logicaldisk.deviceid=\"" + DriveLetter + ":\"");
            try
            {
                LogicalDisk.Get();
            }
            catch (ManagementException)
            {
                return "";
            }
            return LogicalDisk["VolumeSerialNumber"].ToString();
        }

        // This IS the Hardware ID
        public static string HardwareID()
        {
            // Reads the C: volume serial as hex, inverts all its bits and swaps the two 16-bit
            // halves. Example: 1234ABCD inverts to EDCB5432, and the swap gives "5432EDCB". An
            // unreadable serial gives "Not available".
            if (!uint.TryParse(HardDriveVolumeSerialNumber("C"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint Val))
            {
                return "Not available";
            }
            Val = ~Val;
            Val = ((Val & 0xFFFF) << 16) | (Val >> 16);
            return Val.ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Applies the same transform as HardwareID but returns a number. An unreadable serial
        /// gives the fixed value 98765432 instead of a text marker.
        /// </summary>
        private uint HardwareIDUint()
        {
            if (!uint.TryParse(HardDriveVolumeSerialNumber("C"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint Val))
            {
                return 98765432;
            }
            Val = ~Val;
            return ((Val & 0xFFFF) << 16) | (Val >> 16);
        }

        private byte[] HardwareIDBytes()
        {
            // BitConverter uses the machine's byte order, so on little-endian PCs the low byte
            // comes first.
            return BitConverter.GetBytes(HardwareIDUint());
        }

        private void ExportSWDebugLogFileButton_Click(object sender, EventArgs e) {
        }

        /// <summary>
        /// Remembers the last chosen path so the dialog reopens in that folder with that file name.
        /// With no path yet, it starts in the user's documents folder with an empty name.
        /// </summary>
        private void ExportActivityLogToFileButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog SaveFileDialog = new SaveFileDialog();

            if (exportActivityLogPath.Trim() == "")
            {
                SaveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                SaveFileDialog.InitialDirectory = Path.GetDirectoryName(exportActivityLogPath);
            }
            SaveFileDialog.FileName = Path.GetFileName(exportActivityLogPath);
            SaveFileDialog.Filter = "(*.log)|*.log|(*.*)|*.*";
            SaveFileDialog.FilterIndex = 1;
            SaveFileDialog.RestoreDirectory = true;
            SaveFileDialog.OverwritePrompt = true;

            if (SaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                exportActivityLogPath = SaveFileDialog.FileName;
                activityLogFile.ExportActivityLogFile(exportActivityLogPath, _languageStrings, this);
            }
        }

        private void ClearActivityLogButton_Click(object sender, EventArgs e)
        {
            activityLogFile.Clear();
        }

        private void ClearSwDebugLogButton_Click(object sender, EventArgs e)
        {
            _swDebugLogFile.Clear();
        }

        /// <summary>
        /// Handles the dialog the same way as the activity export, with its own remembered path.
        /// The debug log is exported through the same ExportActivityLogFile call.
        /// </summary>
        private void ExportSwDebugLogToFileButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog SaveFileDialog = new SaveFileDialog();

            if (exportSWDebugLogPath.Trim() == "")
            {
                SaveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                SaveFileDialog.InitialDirectory = Path.GetDirectoryName(exportSWDebugLogPath);
            }
            SaveFileDialog.FileName = Path.GetFileName(exportSWDebugLogPath);
            SaveFileDialog.Filter = "(*.log)|*.log|(*.*)|*.*";
            SaveFileDialog.FilterIndex = 1;
            SaveFileDialog.RestoreDirectory = true;
            SaveFileDialog.OverwritePrompt = true;

            if (SaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                exportSWDebugLogPath = SaveFileDialog.FileName;
                _swDebugLogFile.ExportActivityLogFile(exportSWDebugLogPath, _languageStrings, this);
            }
        }
        /// <summary>
        /// Shows the operation that failed, the message, a pointer to the user guide and a notice
        /// that the program cannot continue. It only displays the box; stopping is left to the
        /// caller.
        /// </summary>
        public void InitialisationError(string Message, string DuringOperation)
        {
            MessageBox.Show(
                TranslateSettingsDB("InitialisationErrorDuring") + DuringOperation + Environment.NewLine +
                    Message + Environment.NewLine +
                TranslateSettingsDB("ReferToSoftwareUserGuide") + Environment.NewLine +
                TranslateSettingsDB("UnableToContinue"),
                TranslatedLWMessenger, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Like InitialisationError but without the user-guide and cannot-continue lines, for cases
        /// the user can resolve, such as by logging in.
        /// </summary>
        public void InitialisationUserPrompt(string Message, string DuringOperation)
        {
            MessageBox.Show(TranslateSettingsDB("InitialisationErrorDuring") + DuringOperation + Environment.NewLine +
                Message, TranslatedLWMessenger, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void GetModuleInfoButton_Click(object sender, EventArgs e)
        {
            RestartGetModuleInfos();
        }

        /// <summary>
        ///  To find the local IP address and print it to the logfile - needed for network settings to specify network interface
        /// </summary>

        public string GetLocalIPAddress()
        {
            // Logs the host name and each address it checks, and returns the first IPv4 address in
            // the order DNS lists them. IPv6 entries are logged and skipped, and an exception is
            // thrown when none of the addresses is IPv4.
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());

            _swDebugLogFile.Write(Dns.GetHostName());

            foreach (IPAddress ip in host.AddressList)
            {
                _swDebugLogFile.Write(ip.ToString() + " " + ip.AddressFamily.ToString());
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }
    }
}
