/*
 * Holds one message recipient's settings and moves them between memory and an SQLite Recipients
 * table whose text columns are stored encrypted. DBCreateEncryptedRecipients builds the table on a
 * command the caller supplies. DBWriteEncrypted inserts or updates a row on its own connection,
 * and DBReadEncrypted fills the object from a row the caller's reader is positioned on.
 * DBDeleteEncryptedRecipientDetails removes the row matching ID, so ID has to come from a read or
 * an insert first. Write and delete errors, and a read that yields an empty name, go to the debug
 * log given to the constructor, and those methods then return false instead of throwing.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace LW_Messenger {
    public class Recipient {
        // language strings
        private const string languageTagPrefix = "LWM_Recipient_";

        /// <summary>
        /// Level value passed with every log write in this class.
        /// </summary>
        private const ushort LogAllLevels = 4096;

        /// <summary>
        /// Shared by reference with every copy made by Copy, so copies log to the same file.
        /// </summary>
        private readonly BRATEVEL.BTD.Common.GenericLogFile swDebugLogFile;

        //Recipient settings
        public int ID { get; set; } = 0;

        public string RecipientName { get; set; } = "";

        public bool RecipientEnabled { get; set; } = true;

        public bool SendAlerts { get; set; } = true;

        public bool SendWarnings { get; set; } = true;

        public bool SendFaults { get; set; } = false;

        /// <summary>
        /// Stored, copied and persisted, but not consulted by NotificationTypeEnabled; the same
        /// holds for SendEMail and TimeControl.
        /// </summary>
        public bool SendSMS { get; set; } = false;

        public bool SendEMail { get; set; } = false;

        public bool TimeControl { get; set; } = true;

        public string JobDescription { get; set; } = "";

        public string MobilePhoneNumber { get; set; } = "";

        public string EMailAddress { get; set; } = "";

        public string Notes { get; set; } = "";

        /// <summary>
        /// Recomputed on every get from the current MobilePhoneNumber, so it never goes stale after
        /// the number changes.
        /// </summary>
        public string MobilePhoneNumberStripped {
            get {
                return StripPhoneNumberIgnoredChars(MobilePhoneNumber);
            }
        }

        /// <summary>
        /// SetLanguageStrings is called here so the instance is ready as soon as it is constructed.
        /// </summary>
        public Recipient(BRATEVEL.BTD.Common.GenericLogFile SwDebugLogFile) {
            swDebugLogFile = SwDebugLogFile;
            SetLanguageStrings();
        }

        /// <summary>
        /// ID is not copied, so the copy keeps 0; writing it with DBWriteEncrypted(false) inserts
        /// it as a new row and gives it its own ID.
        /// </summary>
        public Recipient Copy() {
            return new Recipient(swDebugLogFile) {
                RecipientName = this.RecipientName,
                RecipientEnabled = this.RecipientEnabled,
                SendAlerts = this.SendAlerts,
                SendWarnings = this.SendWarnings,
                SendFaults = this.SendFaults,
                SendSMS = this.SendSMS,
                SendEMail = this.SendEMail,
                TimeControl = this.TimeControl,
                JobDescription = this.JobDescription,
                MobilePhoneNumber = this.MobilePhoneNumber,
                EMailAddress = this.EMailAddress,
                Notes = this.Notes
            };
        }

        /// <summary>
        /// The caller owns the command and its connection, which must already be open. IF NOT
        /// EXISTS leaves an existing table and its rows untouched on repeat calls. SQLite does not
        /// enforce the VARCHAR lengths, and they would apply to the encrypted text anyway.
        /// </summary>
        public void DBCreateEncryptedRecipients(SQLiteCommand sQCmd) {
            sQCmd.CommandText = @"CREATE TABLE IF NOT EXISTS 
                                            [Recipients] (
                                                [ID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                                                [RecipientName] VARCHAR(50), 
                                                [RecipientEnabled] BOOLEAN,
                                                [SendAlerts] BOOLEAN,
                                                [SendWarnings] BOOLEAN,
                                                [SendFaults] BOOLEAN,
                                                [SendSMS] BOOLEAN,
                                                [SendEMail] BOOLEAN,
                                                [TimeControl] BOOLEAN,
                                                [JobDescription] VARCHAR(50),
                                                [MobilePhoneNumber] VARCHAR(50),
                                                [EMailAddress] VARCHAR(50),
                                                [Notes] VARCHAR(200)
                                            );";

            sQCmd.ExecuteNonQuery();
        }

        public bool DBWriteEncrypted(bool Update) {
            Encryption E = new Encryption(LWMessenger.encryptionKey, true);
            // A fresh connection is created for each call and closed in the finally block.
            SQLiteConnection SQConnection = LWMessenger.SetupEncryptedDatabase();
            SQLiteCommand SQCmd = SQConnection.CreateCommand();

            try {
                SQConnection.Open();

                // An update needs ID to match an existing row; when none matches, zero rows change
                // and the method still returns true, because the affected-row count is not
                // checked.
                if (Update) {
                    SQCmd.CommandText = @"UPDATE [Recipients] SET [RecipientName]  = @RecipientName, RecipientEnabled = @RecipientEnabled, SendAlerts = @SendAlerts, SendWarnings = @SendWarnings, SendFaults = @SendFaults, SendSMS = @SendSMS, SendEMail = @SendEMail, TimeControl = @TimeControl, JobDescription = @JobDescription, MobilePhoneNumber = @MobilePhoneNumber, EMailAddress = @EMailAddress, Notes = @Notes WHERE ID = @ID;";
                    SQCmd.Parameters.Add("@ID", System.Data.DbType.Int32).Value = ID;
                }
                else {
                    SQCmd.CommandText = @"INSERT INTO [Recipients] ([RecipientName], [RecipientEnabled], [SendAlerts], [SendWarnings], [SendFaults], [SendSMS], [SendEMail], [TimeControl], [JobDescription], [MobilePhoneNumber], [EMailAddress], [Notes]) VALUES (@RecipientName, @RecipientEnabled, @SendAlerts, @SendWarnings, @SendFaults, @SendSMS, @SendEMail, @TimeControl, @JobDescription, @MobilePhoneNumber, @EMailAddress, @Notes);";
                }

                // Only the five string fields are encrypted; the seven booleans are stored as
                // plain values. DBReadEncrypted must decrypt exactly these same columns.
                SQCmd.Parameters.Add("@RecipientName", System.Data.DbType.String).Value = E.EncryptString(RecipientName);
                SQCmd.Parameters.Add("@RecipientEnabled", System.Data.DbType.Boolean).Value = RecipientEnabled;
                SQCmd.Parameters.Add("@SendAlerts", System.Data.DbType.Boolean).Value = SendAlerts;
                SQCmd.Parameters.Add("@SendWarnings", System.Data.DbType.Boolean).Value = SendWarnings;
                SQCmd.Parameters.Add("@SendFaults", System.Data.DbType.Boolean).Value = SendFaults;
                SQCmd.Parameters.Add("@SendSMS", System.Data.DbType.Boolean).Value = SendSMS;
                SQCmd.Parameters.Add("@SendEMail", System.Data.DbType.Boolean).Value = SendEMail;
                SQCmd.Parameters.Add("@TimeControl", System.Data.DbType.Boolean).Value = TimeControl;
                SQCmd.Parameters.Add("@JobDescription", System.Data.DbType.String).Value = E.EncryptString(JobDescription);
                SQCmd.Parameters.Add("@MobilePhoneNumber", System.Data.DbType.String).Value = E.EncryptString(MobilePhoneNumber);
                SQCmd.Parameters.Add("@EMailAddress", System.Data.DbType.String).Value = E.EncryptString(EMailAddress);
                SQCmd.Parameters.Add("@Notes", System.Data.DbType.String).Value = E.EncryptString(Notes);

                SQCmd.ExecuteNonQuery();

                // LastInsertRowId on this same connection yields the AUTOINCREMENT key just
                // assigned. It is narrowed to int and kept in ID so that later updates and deletes
                // can target the row.
                if (!Update) {
                    ID = (int)SQConnection.LastInsertRowId;
                }

                SQConnection.Close();
            }
            catch (SQLiteException ex) {
                swDebugLogFile.Write("SQlite Exception " + ex.ErrorCode.ToString(), ex, LogAllLevels);
                return false;
            }
            catch (Exception ex) {
                swDebugLogFile.Write("Generic Exception", ex, LogAllLevels);
                return false;
            }
            finally {
                // Runs on success and after either catch returns false, so the command is disposed
                // and the connection closed on every path.
                SQCmd.Dispose();
                SQConnection.Close();
                GC.Collect();
            }

            return true;
        }

        /// <summary>
        /// The path is used only for the existence check; the connection itself comes from
        /// SetupEncryptedDatabase. A missing file is logged and returns false without touching the
        /// database. Deleting an ID that has no row still returns true.
        /// </summary>
        public bool DBDeleteEncryptedRecipientDetails(string settingsEncryptedDBPath) {
            if (!File.Exists(settingsEncryptedDBPath)) {
                swDebugLogFile.Write("Encrypted Settings database file not found: " + settingsEncryptedDBPath + " during Delete recipient from encrypted settings file", LogAllLevels);
                return false;
            }
            SQLiteConnection SQConnection2 = LWMessenger.SetupEncryptedDatabase();
            SQLiteCommand SQCmd2 = SQConnection2.CreateCommand();

            try {
                SQConnection2.Open();
                SQCmd2.CommandText = "DELETE FROM [Recipients] WHERE ID = @ID;";
                SQCmd2.Parameters.Add("@ID", System.Data.DbType.Int32).Value = ID;
                SQCmd2.ExecuteNonQuery();
            }
            catch (SQLiteException ex) {
                swDebugLogFile.Write("SQlite Exception " + ex.ErrorCode.ToString(), ex, LogAllLevels);
                return false;
            }
            catch (Exception ex) {
                swDebugLogFile.Write("Generic Exception", ex, LogAllLevels);
                return false;
            }
            finally {
                SQCmd2.Dispose();
                SQConnection2.Close();
                GC.Collect();
            }

            return true;
        }

        /// <summary>
        /// The reader must already be positioned on a row. The casts throw InvalidCastException on
        /// a NULL column, and nothing here catches it.
        /// </summary>
        public bool DBReadEncrypted(SQLiteDataReader reader) {
            Encryption E = new Encryption(LWMessenger.encryptionKey, false);

            // SQLite returns INTEGER columns as Int64, so the value is unboxed as long before it
            // is narrowed to int.
            this.ID = (int)(long)reader["ID"];
            this.RecipientName = E.DecryptString((string)reader["RecipientName"]);
            this.RecipientEnabled = (bool)reader["RecipientEnabled"];
            this.SendAlerts = (bool)reader["SendAlerts"];
            this.SendWarnings = (bool)reader["SendWarnings"];
            this.SendFaults = (bool)reader["SendFaults"];
            this.SendSMS = (bool)reader["SendSMS"];
            this.SendEMail = (bool)reader["SendEMail"];
            this.TimeControl = (bool)reader["TimeControl"];
            this.JobDescription = E.DecryptString((string)reader["JobDescription"]);
            this.MobilePhoneNumber = E.DecryptString((string)reader["MobilePhoneNumber"]);
            this.EMailAddress = E.DecryptString((string)reader["EMailAddress"]);
            this.Notes = E.DecryptString((string)reader["Notes"]);

            // Every field has already been assigned by this point, so a false result still leaves
            // the object holding the row's decrypted values.
            if (this.RecipientName == "") {
                swDebugLogFile.Write("Recipient name not set during Read encrypted settings file", LogAllLevels);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the three notification kinds to their flags. Any other enum value returns false.
        /// </summary>
        public bool NotificationTypeEnabled(LWMessenger.NotificationTypes NotificationType) {
            switch (NotificationType) {
                case LWMessenger.NotificationTypes.Alert:
                    return this.SendAlerts;
                case LWMessenger.NotificationTypes.Warning:
                    return this.SendWarnings;
                case LWMessenger.NotificationTypes.Fault:
                    return this.SendFaults;
                default:
                    return false;
            }
        }

        public void AddDefaultTranslations() {
        }

        public void SetLanguageStrings() {
        }

        /// <summary>
        /// Method to strip not required characters from phone numbers
        /// </summary>
        /// <returns>Stripped phone number</returns>
        public static string StripPhoneNumberIgnoredChars(string PhoneNumber) {
            // Only spaces, hyphens and parentheses are removed; a plus sign, dots and letters
            // stay. For example, "+44 (0) 1234-567" becomes "+44(0)1234-567", then
            // "+44(0)1234567", and finally "+4401234567". A null argument throws on the first
            // Replace.
            PhoneNumber = PhoneNumber.Replace(" ", "");
            PhoneNumber = PhoneNumber.Replace("-", "");
            PhoneNumber = PhoneNumber.Replace("(", "");
            PhoneNumber = PhoneNumber.Replace(")", "");
            return PhoneNumber;
        }
    }
}
