/*
 * Sends SMS messages as e-mails to the TextMagic e-mail gateway, using the shared EMailServer for
 * delivery and the SMSTextMagicApi object for balance queries. SendMessage works on copies of the
 * server and the recipient, and changes the sender, subject and target address only on those
 * copies. The one stored setting, the allowed sender address, is kept in the encrypted SQLite
 * settings database. It uses the same single-row write and read steps as the API provider, and
 * EditDetails shows its dialog and then saves.
 */
using BRATEVEL.BTD.Common;
using LW_Messenger;
using System;
using System.Data;
using System.Data.SQLite;
using System.Net.Mail;


namespace LW_Messenger
{
    public class SMSTextMagicEMail : SMSBase
    {
        /// <summary>
        /// Both are handed in by the caller and shared; this class calls their methods but alters
        /// only copies of the server.
        /// </summary>
        private readonly EMailServer eMailServer;
        private readonly SMSTextMagicApi sMSTextMagicApi;

        public override string ProviderName { get { return "TextMagicEMail"; } }

        /// <summary>
        /// The From address for every gateway e-mail, and the only setting IsSetup checks.
        /// </summary>
        public string AllowedEMailAddress { get; set; } = "";

        public string DBTableName { get; } = "SMSTextMagicEMail";

        public SMSTextMagicEMail(GenericLogFile SwDebugLogFile, EMailServer EMailServer,SMSTextMagicApi SMSTextMagicApi) : base(SwDebugLogFile)
        {
            eMailServer = EMailServer;
            sMSTextMagicApi = SMSTextMagicApi;
        }

        public override bool SendMessage(string MessageText, Recipient recipient)
        {
            if (!IsSetup())
            {
                swDebugLogFile.Write("TextMagicEMail details have not been fully setup", ErrorCodes.ERROR);
                throw new ArgumentException("SMS Provider details have not been fully setup");
            }
            if (!eMailServer.IsSetup())
            {
                swDebugLogFile.Write("EMail details have not been fully setup", ErrorCodes.ERROR);
                throw new ArgumentException("EMail details have not been fully setup");
            }

            // Copying keeps the shared server's From address and subject unchanged for other
            // senders.
            EMailServer Server = eMailServer.Copy();

            Server.FromMailboxAddress = AllowedEMailAddress;
            Server.SubjectText = "";

            Recipient Recipient = recipient.Copy();
            Recipient.EMailAddress = recipient.MobilePhoneNumberStripped + "@textmagic.com";

            return Server.SendMessage(MessageText, Recipient);
        }

        /// <summary>
        /// Probes only the e-mail server, not the TextMagic account.
        /// </summary>
        public override bool NetworkCheck()
        {
            return eMailServer.NetworkCheck();
        }

        /// <summary>
        /// These checks cover this object and the e-mail server, but the balance comes from the API
        /// provider, which throws ArgumentException itself when its own user name or key is empty.
        /// </summary>
        public override bool GetBalanceString(out string BalanceString)
        {
            if (!IsSetup())
            {
                swDebugLogFile.Write("TextMagicEMail details have not been fully setup", ErrorCodes.ERROR);
                throw new ArgumentException("SMS Provider details have not been fully setup");
            }
            if (!eMailServer.IsSetup())
            {
                swDebugLogFile.Write("EMail details have not been fully setup", ErrorCodes.ERROR);
                throw new ArgumentException("EMail details have not been fully setup");
            }

            return sMSTextMagicApi.GetBalanceString(out BalanceString);
        }

        public override string LastMessageStatus()
        {
            if (!IsSetup())
            {
                return "TextMagicEMail details have not been fully setup";
            }
            // There is no simple way to do this so we'll not process anything here. 
            return "TextMagicEmail last status: not implemented";
        }

        public override bool IsSetup()
        {
            if (AllowedEMailAddress == "")
            {
                return false;
            }            
            return true;
        }

        public override bool DBCreateEncrypted(SQLiteCommand sQCmd)
        {
            sQCmd.CommandText = @"CREATE TABLE IF NOT EXISTS 
                                            [SMSTextMagicEMail] (
                                                [AllowedEMailAddress] VARCHAR(20)
                                            );";
            sQCmd.ExecuteNonQuery();

            return true;
        }
        /// <summary>
        /// Same steps as the API provider's write: open a new connection, create the table if
        /// missing, update every row when any exists or insert one, and encrypt the address. Any
        /// exception is logged and gives false, and the finally block disposes and closes on every
        /// path.
        /// </summary>
        public override bool DBWriteEncrypted()
        {
            SQLiteConnection sQConnection;
            Encryption encryption = new Encryption(LWMessenger.encryptionKey, true);
            sQConnection = LWMessenger.SetupEncryptedDatabase();
            SQLiteCommand sQCmd = sQConnection.CreateCommand();
            try
            {
                sQConnection.Open();

                if (!LWMessenger.DBEncryptedTableExists(sQCmd, "SMSTextMagicEMail"))
                {
                    // ie not exists
                    if (!DBCreateEncrypted(sQCmd))
                    {
                        return false;
                    }

                }

                // SQLite returns COUNT(*) as a long, hence the cast.
                sQCmd.CommandText = "SELECT COUNT(*) FROM [SMSTextMagicEMail];";
                if ((long)sQCmd.ExecuteScalar() != 0)
                {
                    //rows exist so do update

                    sQCmd.CommandText = "UPDATE [SMSTextMagicEMail] SET [AllowedEMailAddress] = @AllowedEMailAddress;";
                }
                else
                {
                    // rows do not exist so insert
                    sQCmd.CommandText = "INSERT INTO [SMSTextMagicEMail] ([AllowedEMailAddress]) VALUES (@AllowedEMailAddress);";
                }

                sQCmd.Parameters.Add("@AllowedEMailAddress", DbType.String).Value = encryption.EncryptString(AllowedEMailAddress);

                sQCmd.ExecuteNonQuery();

                sQConnection.Close();
            }
                catch (SQLiteException ex)
                {
                    swDebugLogFile.Write("TextMagicEMail SQlite Exception " + ex.ErrorCode.ToString(), ex, ErrorCodes.SERIOUS_ERROR);
                    return false;
                }
                catch (Exception ex)
                {
                    swDebugLogFile.Write("TextMagicEMail Generic Exception", ex, ErrorCodes.SERIOUS_ERROR);
                    return false;
                }
                finally
                {
                    sQCmd.Dispose();
                    sQConnection.Close();
                    GC.Collect();
                }
            

            return true;
        }

        /// <summary>
        /// Reads through the caller's open command. A missing or empty table returns true with the
        /// address unchanged. A second row, or an empty decrypted address, returns false after the
        /// first row's value is already assigned.
        /// </summary>
        public override bool DBReadEncrypted(SQLiteCommand SQCmd)
        {
            SQLiteDataReader reader;
            Encryption encryption = new Encryption(LWMessenger.encryptionKey, false);

            if (LWMessenger.DBEncryptedTableExists(SQCmd, "SMSTextMagicEMail"))
            {
                SQCmd.CommandText = "SELECT * FROM [SMSTextMagicEMail];";

                reader = SQCmd.ExecuteReader();

                try
                {
                    if (reader.Read())
                    {
                        AllowedEMailAddress = encryption.DecryptString((string)reader["AllowedEMailAddress"]);

                        if (reader.Read())
                        {
                            swDebugLogFile.Write("Settings Encrypted Database has extra SMSTextMagicEMail rows during Read encrypted settings file", ErrorCodes.SERIOUS_ERROR);
                            return false;
                        }
                        if (AllowedEMailAddress == "")
                        {
                            swDebugLogFile.Write("SMSTextMagicEMail allowed EMail address not set during Read encrypted settings file", ErrorCodes.SERIOUS_ERROR);
                            return false;
                        }
                    }
                }
                finally
                {
                    reader.Close();
                } 
            }

            return true;
        }

        /// <summary>
        /// Cancel returns without saving. Any other result saves the current AllowedEMailAddress
        /// and shows the main form's write-error message if that fails.
        /// </summary>
        public override void EditDetails(LanguageStrings languageStrings, LWMessenger mainForm)
        {
            using SMSTextMagicEMailDetails TextMagicEMailEditForm = new SMSTextMagicEMailDetails(languageStrings, this, mainForm);

            if (TextMagicEMailEditForm.ShowDialog(mainForm) == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            if (!DBWriteEncrypted())
            {
                mainForm.MessageBoxDBWriteError();
                return;
            }
        }

    }
}
