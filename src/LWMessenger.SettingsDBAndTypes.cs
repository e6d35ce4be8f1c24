/*
 * Loads and stores the messenger's settings in SQLite databases, and defines the value types,
 * enums and delegates the rest of the form uses. DBReadPlainText opens the plain-text settings
 * file and calls three readers in a fixed order: the header is validated first, then the users,
 * then the single miscellaneous row. Those readers fill systemUser, the UsersListView,
 * miscSettings and SMSServiceProvider. The two SetMiscSettingsControls methods then copy
 * miscSettings into the form's controls. MiscSettingsChanged later compares the controls against
 * miscSettings, but only once miscSettingsControlsReady has been set. DBWriteEncryptedLicenceInfo
 * writes the activation code, encrypted with encryptionKey, into a database built by
 * SetupEncryptedDatabase.
 */
using BRATEVEL.BTD.Common;
using BRATEVEL.XMLClientSettings;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.Ports;
using System.Timers;
using System.Linq;
using System.Windows.Forms;

namespace LW_Messenger
{
    public partial class LWMessenger : Form, IFormAlignment
    {
        #region Variables

        /// <summary>
        /// Static, so every instance of the form shares this value; it starts false.
        /// </summary>
        public static bool AutoColumnAdjust = false;

        public static bool AutoRowAdjust = false;

        /// <summary>
        /// Stays null until something assigns it, and DBWriteEncryptedLicenceInfo passes whatever
        /// it holds at call time to the Encryption constructor.
        /// </summary>
        public static byte[] encryptionKey = null;

        /// <summary>
        /// Starts empty; SetupEncryptedDatabase is the only connection factory for the encrypted
        /// store used in this file.
        /// </summary>
        public static string settingsEncryptedDBPath = "";

        public static int UserEncryptedKeyOrdinal = 0;

        /// <summary>
        /// Read by both SetupPlainTextDatabase and the existence check in DBReadPlainText, so it
        /// must be set before either is called.
        /// </summary>
        public static string settingsPlainTextDBPath = "";

        #endregion

        #region DB functions

        /// <summary>
        /// Returns true only when the activation code was stored; any SQLite or other exception is
        /// logged and turns into false. The connection and command are released in the finally
        /// block on every path, including the early return after a failed table creation.
        /// </summary>
        public Boolean DBWriteEncryptedLicenceInfo()
        {
            Encryption Encrypt = new Encryption(encryptionKey, true);

            // SetupEncryptedDatabase returns an unopened connection, and this method opens it
            // itself a few lines below.
            SQLiteConnection h_db = SetupEncryptedDatabase();
            SQLiteCommand sqlCmd = h_db.CreateCommand();

            try
            {
                h_db.Open();

                // When the LicenceInfo table is missing, it is created first. If that creation
                // reports failure, nothing is written and false is returned.
                if (DBEncryptedTableExists(sqlCmd, "LicenceInfo") == false)
                {
                    if (DBCreateEncryptedLicenceInfo(sqlCmd) == false)
                    {
                        return false;
                    }
                }

                sqlCmd.CommandText = "SELECT COUNT(*) FROM [LicenceInfo];";
                // COUNT(*) comes back from SQLite as a boxed Int64, so the cast must be to Int64.
                // A non-zero count switches to an UPDATE with no WHERE clause, which overwrites
                // ActivationCode in every existing row. An empty table gets one INSERT instead.
                if ((Int64)sqlCmd.ExecuteScalar() != 0)
                {
                    sqlCmd.CommandText = "UPDATE [LicenceInfo] SET [ActivationCode] = @ActivationCode;";
                }
                else
                {
                    sqlCmd.CommandText = "INSERT INTO [LicenceInfo] ([ActivationCode]) VALUES (@ActivationCode);";
                }

                // Both the UPDATE and the INSERT text use the same @ActivationCode parameter, so
                // one binding serves either branch. The stored value is the encrypted string,
                // never the raw ActivationCode.
                sqlCmd.Parameters.Add("@ActivationCode", DbType.String).Value = Encrypt.EncryptString(ActivationCode);

                sqlCmd.ExecuteNonQuery();

                // The connection is closed here on success, and the finally block closes it again.
                // A second Close on an already closed SQLiteConnection has no effect.
                h_db.Close();
            }
            catch (SQLiteException ex)
            {
                _swDebugLogFile.Write("SQlite Exception " + ex.ErrorCode.ToString(), ex, (ushort)DbgLogFile.Categories.Errors);
                return false;
            }
            catch (Exception ex)
            {
                _swDebugLogFile.Write("Generic Exception", ex, (ushort)DbgLogFile.Categories.Errors);
                return false;
            }
            finally
            {
                sqlCmd.Dispose();
                h_db.Close();
                GC.Collect();
            }

            return true;
        }

        public static SQLiteConnection SetupPlainTextDatabase()
        {
            // Only builds the connection object; callers open and close it. Version=3 selects the
            // SQLite 3 file format.
            return new SQLiteConnection($"Data Source={settingsPlainTextDBPath};Version=3;");

        }

        /// <summary>
        /// Returns false, after logging, if the file is missing, if any of the three section
        /// readers fails, or if an exception escapes them. One command object is reused by all
        /// three readers, each of which replaces its CommandText.
        /// </summary>
        private Boolean DBReadPlainText()
        {
            // The check runs before the connection is built because opening a SQLite connection on
            // a missing path would normally create a new empty database file rather than fail.
            if (File.Exists(settingsPlainTextDBPath) == false)
            {
                _swDebugLogFile.Write("Settings database file not found: " + settingsPlainTextDBPath + " " + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                return false;
            }

            SQLiteConnection h_db = SetupPlainTextDatabase();
            SQLiteCommand sqlCmd = h_db.CreateCommand();

            try
            {
                h_db.Open();

                // The header is checked before any users or settings are loaded. A file with the
                // wrong magic, type or version is therefore rejected before it touches the list
                // view or miscSettings.
                if (DBReadPlainTextHeader(sqlCmd) == false)
                {
                    return false;
                }

                if (DBReadPlainTextUsers(sqlCmd) == false)
                {
                    return false;
                }

                if (DBReadPlainTextMisc(sqlCmd) == false)
                {
                    return false;
                }
            }
            catch (SQLiteException ex)
            {
                _swDebugLogFile.Write("SQlite Exception during Read plain text DB: " + ex.ErrorCode.ToString(), ex, (ushort)DbgLogFile.Categories.Errors);
                return false;
            }
            catch (Exception ex)
            {
                _swDebugLogFile.Write("Generic Exception", ex, (ushort)DbgLogFile.Categories.Errors);
                return false;
            }
            finally
            {
                sqlCmd.Dispose();
                h_db.Close();
                GC.Collect();
            }

            return true;
        }


        /// <summary>
        /// Requires exactly one Header row. The magic number, file type and version must each match
        /// the expected constants, and every mismatch is logged with its own message. The reader is
        /// closed in the finally block before the checks run, so the command is free for the next
        /// query.
        /// </summary>
        private Boolean DBReadPlainTextHeader(SQLiteCommand sQCmd)
        {
            sQCmd.CommandText = 
                    @"SELECT
                    [FileMagic],
                    [FileType],
                    [FileVersion]
                    FROM [Header];";

            SQLiteDataReader reader = sQCmd.ExecuteReader();
            UInt32 FileMagic;
            UInt32 FileType;
            UInt32 FileVersion;

            try
            {
                if (reader.Read() == false)
                {
                    _swDebugLogFile.Write("Settings plain text database missing header row" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                    return false;
                }

                // SQLite integers arrive boxed as Int64. Unboxing straight to UInt32 would throw
                // InvalidCastException, so the value is first unboxed to Int64 and then converted.
                // In the default unchecked context, values above the UInt32 range wrap around
                // instead of throwing.
                FileMagic = (UInt32)(Int64)reader["FileMagic"];
                FileType = (UInt32)(Int64)reader["FileType"];
                FileVersion = (UInt32)(Int64)reader["FileVersion"];

                // A second row makes the header ambiguous, so the file is rejected even though the
                // first row was valid.
                if (reader.Read() == true)
                {
                    _swDebugLogFile.Write("Settings plain text database has extra header rows" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                    return false;
                }
            }
            finally
            {
                reader.Close();
            }

            // DB date checks

            if (FileMagic != dBBratevelFileMagicNumber)
            {
                _swDebugLogFile.Write("Settings plain text database is not a Bratevel database file" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                return false;
            }

            if (FileType != (uint)dBFileTypePlainText)
            {
                _swDebugLogFile.Write("Settings plain text database wrong file type" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                return false;
            }

            if (FileVersion != dBFileVersionPlainText)
            {
                _swDebugLogFile.Write("Settings plain text database unsupported file version" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// The first row returned must parse and must carry the user name "System". That user goes
        /// to systemUser and never into the list view, while each later row becomes one
        /// UsersListView item. An empty table, a bad first row, or any later row that fails to
        /// parse returns false.
        /// </summary>
        private bool DBReadPlainTextUsers(SQLiteCommand sQCmd)
        {
            sQCmd.CommandText =
                    @"SELECT
                    *
                    FROM [Users]
                    [ORDER BY ID ASC];";

            SQLiteDataReader reader = sQCmd.ExecuteReader();
            try
            {
                if (reader.Read() == false)
                {
                    _swDebugLogFile.Write("Settings plain text database has no entries" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                    return false;
                }

                User newUser = new User();
                // Parsing of the row's columns is left to User.DBReadPlainTextUsers, which reads
                // from the reader's current row.
                if (newUser.DBReadPlainTextUsers(reader) == false)
                {
                    return false;
                }

                if (newUser.UserName != "System")
                {
                    _swDebugLogFile.Write("Database missing system user entry" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                    return false;
                }

                // Assigned before the other rows are read. If a later row fails, systemUser stays
                // set and any items already added to UsersListView stay in the list.
                systemUser = newUser;

                while (reader.Read() == true)
                {
                    User user = new User();
                    if (user.DBReadPlainTextUsers(reader) == false)
                    {
                        return false;
                    }

                    ListViewItem newItem = UsersListView.Items.Add(new ListViewItem(
                                                    new[] { user.UserName }));

                    // The Tag holds the full User object, so code handling a selection can get the
                    // user back from the ListViewItem.
                    newItem.Tag = user;
                }
            }
            finally
            {
                reader.Close();
            }

            return true;
        }


        /// <summary>
        /// Reads exactly one Miscellaneous row into miscSettings and into the SMS provider fields.
        /// A missing row or a second row returns false. An unknown SMS provider name is only logged
        /// and leaves SMSServiceProvider as it was.
        /// </summary>
        private bool DBReadPlainTextMisc(SQLiteCommand sQCmd)
        {
            sQCmd.CommandText =
                @"SELECT
                    *
                    FROM [Miscellaneous];";

            SQLiteDataReader reader = sQCmd.ExecuteReader();
            try
            {
                if (reader.Read() == false)
                {
                    _swDebugLogFile.Write("Settings plain text database missing miscellaneous row" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                    return false;
                }

                // DateTime store hours in day, etc.

                miscSettings.PopupOnFault = (Boolean)reader["PopupOnFault"];
                // Direct unboxing: each column must come back as a Boolean, or the cast throws and
                // DBReadPlainText reports a generic exception.
                miscSettings.StopAllMessages = (Boolean)reader["StopAllMessages"];
                miscSettings.StopAllSMSMessages = (Boolean)reader["StopAllSMSMessages"];
                miscSettings.StopAllEMailMessages = (Boolean)reader["StopAllEMailMessages"];
                miscSettings.AutoStartProgram = (Boolean)reader["AutoStartProgram"];
                miscSettings.AutoStartMinimised = (Boolean)reader["AutoStartMinimised"];
                // The column is named Language while the field is LanguageName. A NULL value would
                // arrive as DBNull and make this string cast throw.
                miscSettings.LanguageName = (string)reader["Language"];
                miscSettings.MessageBTDLocation = (string)reader["MessageBTDLocation"];
                miscSettings.MessageExtraText = (string)reader["MessageExtraText"];

                DateTime DT = reader.GetDateTime(reader.GetOrdinal("TimeControlFrom"));
                // Only the time of day is kept: the date part and any fraction of a second are
                // dropped. For example, a stored 07:30:15.500 becomes a TimeSpan of 07:30:15.
                miscSettings.TimeControlFrom = new TimeSpan(DT.Hour, DT.Minute, DT.Second);

                DT = reader.GetDateTime(reader.GetOrdinal("TimeControlUntil"));
                miscSettings.TimeControlUntil = new TimeSpan(DT.Hour, DT.Minute, DT.Second);

                // The ordinal is stored in a field as well as tested here. The provider is looked
                // up only when the ordinal is non-negative.
                SMSServiceProviderOrdinal = reader.GetOrdinal("SMSServiceProvider");
                if(SMSServiceProviderOrdinal >= 0)
                {
                    String SMSServiceProviderName = (string)reader["SMSServiceProvider"];

                    SMSBase ReadSMSBase = null;

                    // Matches by exact, case-sensitive ProviderName among the combo box's items,
                    // so the combo must already be filled before this runs. There is no break, so
                    // if several items share the name, the last one wins.
                    foreach (SMSBase Provider in SMSServiceProviderComboBox.Items)
                    {
                        if (Provider.ProviderName == SMSServiceProviderName)
                        {
                            ReadSMSBase = Provider;
                        }
                    }

                    if (ReadSMSBase == null)
                    {
                        _swDebugLogFile.Write("Unknown SMS Service Provider: " + SMSServiceProviderName + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                    }
                    else
                    {
                        SMSServiceProvider = ReadSMSBase;
                        // miscSettings takes the name from the matched provider object rather than
                        // from the raw column value, though after an exact match the two are
                        // equal.
                        miscSettings.SMSServiceProviderName = SMSServiceProvider.ProviderName;
                    }
                }

                if (reader.Read() == true)
                {
                    _swDebugLogFile.Write("Settings plain text database has extra header rows" + DuringReadPlainTextMessage, (ushort)DbgLogFile.Categories.Errors);
                    return false;
                }
            }
            finally
            {
                reader.Close();
            }


            return true;
        }
        #endregion

        #region Initialisation

        /// <summary>
        /// Shows the corrupt-database initialisation error, using the translated message and the
        /// translated operation description.
        /// </summary>
        private void InitialisationErrorReadingDBCorrupt()
        {
            InitialisationError(TranslateSettingsDB("SettingsDatabaseCorrupt"),
                                        TranslateSettingsDB("ReadingSettingsDatabase"));                           
        }

        /// <summary>
        /// Shows a modal error box with an OK button, titled with the translated program name.
        /// Callers show it after a failed write.
        /// </summary>
        public void MessageBoxDBWriteError()
        {
            System.Windows.Forms.MessageBox.Show(TranslateSettingsDB("ErrorWritingToSettingsDatabase"), TranslatedLWMessenger, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void MessageBoxDBDeleteError()
        {
            System.Windows.Forms.MessageBox.Show(TranslateSettingsDB("ErrorDeletingFromSettingsDatabase"), TranslatedLWMessenger,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        /// <summary>
        /// Matches case-insensitively with the invariant culture, selects the first matching combo
        /// item and stops. If no language names are loaded, nothing happens. If no item matches,
        /// only a warning is logged and the current selection is kept.
        /// </summary>
        void SetLanguageIndex(String languageName)
        {
            if (_languageStrings._languageNames.Count > 0)
            {
                for (int index = 0; index < LanguageComboBox.Items.Count; index++)
                {
                    if (languageName.Equals(LanguageComboBox.Items[index].ToString(), StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        LanguageComboBox.SelectedIndex = index;
                        return;
                    }
                }

                _swDebugLogFile.Write("Language name not found in ComboboxSetting Language", (ushort)DbgLogFile.Categories.Warnings);
            }
        }

        /// <summary>
        /// Sets only the main dialog's checkboxes. programChange is true for the whole span in
        /// which the checkboxes are set from code and false again afterwards.
        /// </summary>
        private void SetMiscSettingsControlsMainDialog()
        {
            programChange = true;

            PopupMessageOnFaultCheckBox.Checked = miscSettings.PopupOnFault;

            StopAllMessagesCheckBox.Checked = miscSettings.StopAllMessages;
            StopAllSMSMessagesCheckBox.Checked = miscSettings.StopAllSMSMessages;
            StopAllEMailMessagesCheckBox.Checked = miscSettings.StopAllEMailMessages;

            programChange = false;
        }

        /// <summary>
        /// Copies miscSettings into the miscellaneous tab's controls with programChange raised. It
        /// ends by setting miscSettingsControlsReady and calling MiscSettingsUpdateStatus, and that
        /// order lets MiscSettingsChanged do real comparisons from then on.
        /// </summary>
        private void SetMiscSettingsControlsMiscTab()
        {
            programChange = true;

            AutoStartProgramOnStartupCheckBox.Checked = miscSettings.AutoStartProgram;
            StartMinimisedOnAutoStartCheckBox.Checked = miscSettings.AutoStartMinimised;

            MessageBTDLocationTextBox.Text = miscSettings.MessageBTDLocation;
            MessageExtraTextTextBox.Text = miscSettings.MessageExtraText;

            // The hours are written as two-digit text, for example 7 becomes "07", rather than
            // selected by index.
            TimeControlFromHoursComboBox.Text = miscSettings.TimeControlFrom.Hours.ToString("00");

            // The minute is zero-padded so that comparing strings orders it the same way as
            // comparing numbers against two-digit combo items.
            String MinuteString = miscSettings.TimeControlFrom.Minutes.ToString("00");
            int MinutesIndex = 0;

            // Find first minute combo index greater than or equal to
            for (; MinutesIndex < TimeControlFromMinutesComboBox.Items.Count - 1; ++MinutesIndex)
            {
                // Chooses the first item not below the stored minute. With items 00, 15, 30, 45
                // and a minute of 20, "20" is above "00" and "15" but below "30", so index 2 (30)
                // is selected. Because the loop stops at Count - 1, a minute of 50 ends on the
                // last item (45). If the combo had no items, the index would stay 0 and setting it
                // would throw.
                if (String.Compare(MinuteString, TimeControlFromMinutesComboBox.Items[MinutesIndex].ToString()) <= 0)
                {
                    break;
                }
            }

            TimeControlFromMinutesComboBox.SelectedIndex = MinutesIndex;

            TimeControlUntilHoursComboBox.Text = miscSettings.TimeControlUntil.Hours.ToString("00");

            // Same rounding-up search as for the From minutes, applied to the Until combo.
            MinuteString = miscSettings.TimeControlUntil.Minutes.ToString("00");
            MinutesIndex = 0;

            // Find first minute combo index greater than or equal to
            for (; MinutesIndex < TimeControlUntilMinutesComboBox.Items.Count - 1; ++MinutesIndex)
            {
                if (String.Compare(MinuteString, TimeControlUntilMinutesComboBox.Items[MinutesIndex].ToString()) <= 0)
                {
                    break;
                }
            }

            TimeControlUntilMinutesComboBox.SelectedIndex = MinutesIndex;

            SetSMSServiceProviderIndex();

            programChange = false;

            miscSettingsControlsReady = true;

            MiscSettingsUpdateStatus();
        }

        /// <summary>
        /// Shows the current provider's name in the combo, or empty text when no provider is set.
        /// </summary>
        private void SetSMSServiceProviderIndex()
        {
            if(SMSServiceProvider != null)
            {
                SMSServiceProviderComboBox.Text = SMSServiceProvider.ProviderName;

                // Setting Text may fail to select an item, leaving SelectedIndex at -1. In that
                // case the first item is selected instead.
                if (SMSServiceProviderComboBox.SelectedIndex < 0)
                {
                    SMSServiceProviderComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                SMSServiceProviderComboBox.Text = "";
            }

        }

        /// <summary>
        /// Always returns false until the misc tab has been filled. After that it returns true at
        /// the first difference it finds between a control and miscSettings.
        /// </summary>
        private Boolean MiscSettingsChanged()
        {
            if (miscSettingsControlsReady)
            {
                if (AutoStartProgramOnStartupCheckBox.Checked != miscSettings.AutoStartProgram)
                {
                    return true;
                }

                if (StartMinimisedOnAutoStartCheckBox.Checked != miscSettings.AutoStartMinimised)
                {
                    return true;
                }

                // The language combo is only compared when language names are loaded. The
                // comparison ignores case, so "english" against "English" is not counted as a
                // change.
                if ((_languageStrings._languageNames.Count > 0) && (miscSettings.LanguageName.Equals(LanguageComboBox.Text, StringComparison.InvariantCultureIgnoreCase)== false))
                {
                    return true;
                }

                // Also counts as a change when miscSettings.LanguageName differs from
                // _readLanguageName, even if the combo matches miscSettings.
                if (miscSettings.LanguageName != _readLanguageName)
                {
                    return true;
                }

                if (MessageBTDLocationTextBox.Text != miscSettings.MessageBTDLocation)
                {
                    return true;
                }

                if (MessageExtraTextTextBox.Text != miscSettings.MessageExtraText)
                {
                    return true;
                }

                // int.Parse throws if the hour or minute combo text is not a number. Seconds are
                // fixed at 0, while the value read from the database keeps its seconds, so a
                // stored 07:30:15 always differs from a control value of 07:30.
                TimeSpan TimeControlFrom = new TimeSpan(int.Parse(TimeControlFromHoursComboBox.Text), int.Parse(TimeControlFromMinutesComboBox.Text), 0);
                if (TimeControlFrom != miscSettings.TimeControlFrom)
                {
                    return true;
                }

                TimeSpan TimeControlUntil = new TimeSpan(int.Parse(TimeControlUntilHoursComboBox.Text), int.Parse(TimeControlUntilMinutesComboBox.Text), 0);
                if (TimeControlUntil != miscSettings.TimeControlUntil)
                {
                    return true;
                }

                // With no provider set, the SMS combo text is never compared, so changing it alone
                // does not count as a change.
                if(SMSServiceProvider != null)
                {
                    if (SMSServiceProvider.ProviderName != SMSServiceProviderComboBox.Text)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Registers the built-in English texts for the settings database messages. Each call
        /// passes a key, a description and the default text.
        /// </summary>
        private void SettingsDBAddDefaultTranslations()
        {
            // The prefix is set before any of the translations below are added.
            languageTagPrefix = LTPSettingsDB;

            // Initialisation errors

            AddDefaultTranslation("ReadingSettingsDatabase", "Initialisation error operation description", "Reading settings database");
            AddDefaultTranslation("SettingsDatabaseCorrupt", "Initialisation error message", "Settings database corrupt");
            AddDefaultTranslation("SettingsDatabaseFileNotFound", "Initialisation error message", "Settings database file not found");
            AddDefaultTranslation("SettingsDatabaseReadError", "Initialisation error message", "Settings database read error");
            AddDefaultTranslation("CreatingSettingsDatabaseForTheFirstTime", "Initialisation error operation description", "Creating settings database for the first time");
            AddDefaultTranslation("ErrorCreatingSettingsDatabase", "Initialisation error message", "Error creating settings database");
            AddDefaultTranslation("InstallationCheck", "Initialisation error operation description", "Installation Check");
            AddDefaultTranslation("SoftwareHasNotBeenInstalledProperlyOnThisPC", "Initialisation error message", "Software has not been installed properly on this PC");
            AddDefaultTranslation("UnableToConfigureDatabaseForThisPC", "Initialisation error message", "Unable to configure database for this PC");

            // The default text ends in a space, and the description starts with SPACES! so that
            // translations keep it. The operation description is appended straight after this
            // text.
            AddDefaultTranslation("InitialisationErrorDuring", "SPACES! Initialisation error common text", "Initialisation error during ");
            AddDefaultTranslation("ReferToSoftwareUserGuide", "Initialisation error common text", "Refer to software user guide");
            AddDefaultTranslation("UnableToContinue", "Initialisation error common text", "Unable to continue");

            AddDefaultTranslation("VerifySettingsDatabase", "Initialisation Prompt", "Verify settings database");
            AddDefaultTranslation("SettingsDatabaseHasBeenCopiedFromAnotherPC", "Initialisation Prompt", "Settings Database has been copied from another PC");
            AddDefaultTranslation("LoginToConfigureSettingsDatabaseForThisPC", "Initialisation Prompt", "Login to configure settings database for this PC");

            AddDefaultTranslation("ErrorWritingToSettingsDatabase", "", "Error writing to settings database");
            AddDefaultTranslation("ErrorDeletingFromSettingsDatabase", "", "Error deleting from settings database");
        }

        /// <summary>
        /// Empty; it exists alongside SettingsDBAddDefaultTranslations but sets nothing.
        /// </summary>
        private void SettingsDBSetLanguageStrings()
        {
        }

        #region Public types

        /// <summary>
        /// A plain value type for one device configuration; ranges, sensitivities and periods use
        /// the units given in the field comments.
        /// </summary>
        public struct BTDInfoStruct
        {
            public byte configFlags;  /* LSb: 0 if Rainfall is NOT Cumulative, 1 if Cumulative
                                                  LSb+1: 0 if ALL signals are used to calculate N and I for BNbTG
                                                         1 if Only Self Signals(Protected Area) are USED for N and I Calculation for BNbTG
                                               MSb-3:  X X X X
                                               MSb-2:  X X X X
                                               MSb-1:  X X X X
                                                MSb:   
                                                       1 - Df (wind direction) board installed  
                                                       0 - Df board NOT installed                                                                       */

            public Int32 ohRange;  //Overhead range in Kilometers
            public Int32 vRange;   //Vicinity (cloud-to-Ground) range in Kilometers
            public Int32 dRange;   //Direct-Strike range in Kilometers
            public Double latitude;
            public Double longitude;
            public Int32 pSnrSens; //Sferic Positive signal-to-noise ratio in dB
            public Int32 sSnrSens; //Sferic Self signal-to-noise ratio in dB
            public Int32 PSRatioSens;  //Sferic Absolute Positive-to-self ratio in dB
            public Int32 chargedRainSens;  //Charged rain sensitivity in V/m
            public Int32 elecFieldSens;  //Electric field sensitivity in V/m
            public Int32 dfSens;  //N/A(df not supported)
            public Int32 vicinFlashPerWarning; //number of vicinity (cloud-to-ground) flashes for lightning warning
            public Int32 distFlashPerWarning;  //number of direct flashes for lightning warning
            public Int32 warningDelayPeriod;   //delay in seconds after Lightning is set inactive before removing lightning warning
            public Int32 selfTestRelayOnTime;   //relay slef test on time in seconds
            public Int32 selfTestRelayOffTime;  //relay slef test off time in seconds

            /*Relay 1 Configuration*/
            public Int32 relayMode;    //0 - disabled, 1 - Mode 1, 2 - Mode 2
            public Int32 mode1WarningActiveOn;  //For Relay 1; Activation glitch to avoid spurious activations
            public Int32 mode1WarningActiveOff; //For Relay 1; Deactivation glitch to ignore spurious changes in status
            public Int32 mode1WarningPersPeriod;    //duration in seconds for warning condition to persist after storm decayed
            public Int32 mode1AlertActiveOn;    //Relay activation glitch to avoid spurious activations
            public Int32 mode1AlertActiveOff;   //Relay deactivation glitch to ignore spurious changes in status
            public Int32 mode1AlertPersPeriod;  //duration in seconds for alert condition to persist after storm decayed

            /*Relay 2 Configuration*/
            public Int32 mode2WarningPersPeriod;    //duration in seconds for Relay 2 warning condition to persist after storm decayed
            public Int32 mode2AlertPersPeriod;  //duration in seconds for Relay 2 alert condition to persist after storm decayed

            /*Light Configurations*/
            public Int32 cancellationOpLimit;   //optical trigger level limit cancellation
            public DateTime relayInactiveStartTime;   //time of day to start relay inactivity mode
            public DateTime relayInactiveStopTime;   //time of day to stop relay inactivity mode

            /*Security*/
            public Int32 sensorID; //BTD unique ID
            public string adminPasswordHash; // string admin password
            public Int32 operatingMode;   //configuration version 8.4.1: Operating mode for BTD

            /*Calibration*/
            public float siteCorrection; //site calibration value

            /// <summary>
            /// Tests bit 0x80, the most significant bit of configFlags, described above as the Df
            /// board flag. For example, 0x81 gives true and 0x01 gives false.
            /// </summary>
            public Boolean DfFitted { get { return (configFlags & 0x80) != 0; } }
        }

        /// <summary>
        /// Each category except None, All and AllButLogging has one bit, so they can be combined
        /// with bitwise OR. AllButLogging is All with LoggingError cleared: 0xFFFF with bit 0x0002
        /// removed gives 0xFFFD.
        /// </summary>
        public enum ActivityLoggingCategories
        {
            None = 0x0000,
            General = 0x0001,
            LoggingError = 0x0002,
            Event = 0x0004,
            Queued = 0x0008,
            RemovedFromQueue = 0x0010,
            Sent = 0x0020,
            SeriousError = 0x0040,
            NotQueued = 0x0080,
            TemporaryError = 0x0100,
            PermanentSendError = 0x0200,
            NetworkCheckSent = 0x0400,
            ResendSuccess = 0x0800,
            All = 0xFFFF,
            AllButLogging = 0xFFFD
        };

        /// <summary>
        /// Takes the already split parts of a command line and returns a bool result.
        /// </summary>
        public delegate bool CmdHandler(string[] splitStrings);

        /// <summary>
        /// Pairs a command name with its expected parameter count and the handler to call for it.
        /// </summary>
        private struct CommandDef
        {
            public string CmdName;
            public Int32 NParams;
            public CmdHandler CmdHandler;
        }

        /// <summary>
        /// The flash time is held as a DateTime plus a separate millisecond count.
        /// </summary>
        public struct FlashInfoStruct
        {
            public DateTime flashTime;
            public Int32 flashMillisec;
            public Int32 flashDistance;
            public Int32 flashDirection;
        }

        /// <summary>
        /// Takes a single message string and returns nothing.
        /// </summary>
        public delegate void MessageHandlerDelegate(string Message);

        public enum NotificationTypes
        {
            Alert,
            Warning,
            Fault
        };

        /// <summary>
        /// Each field is an Int32 status value for one part of the system, as described in its
        /// comment.
        /// </summary>
        public struct StatusInfoStruct
        {
            public Int32 system;	//A bitmap of Sensor and All
            public Int32 bsStatus;	//Battery Supervisor Board Status
            public Int32 uicsStatus;	//User Interface Communication Status
            public Int32 bcbStatus;	    //Base Control Board Status
            public Int32 dfStatus;   	//Direction Finder Board Status
            public Int32 wasStatus;	    //Weather Analysis System Status
            public Int32 timeStatus;	//Time Status
        }

        #endregion
    }
}
