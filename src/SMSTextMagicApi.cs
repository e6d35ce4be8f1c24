/*
 * Sends SMS messages through the TextMagic REST client and keeps its credentials in the encrypted
 * SQLite settings database. SendMessage and GetBalanceString each build a new Client from UserName
 * and ApiKey, and both refuse to run until IsSetup passes. Both pass any ClientException to
 * HandleTextMagicClientException, which turns error code 0 into a false return and rethrows
 * anything else. NetworkCheck reuses the balance query as a connectivity probe, and the last send
 * result is kept for LastMessageStatus. EditDetails shows the details dialog, which writes edited
 * values straight into this object, then saves them with DBWriteEncrypted; DBReadEncrypted loads
 * them back.
 */
using BRATEVEL.BTD.Common;
using LW_Messenger;
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using TextmagicRest;
using TextmagicRest.Model;

namespace LW_Messenger
{
    public class SMSTextMagicApi : SMSBase
    {

        /// <summary>
        /// IsSetup needs UserName and ApiKey to be non-empty; SenderID may stay empty and is passed
        /// as the From value of each message.
        /// </summary>
        public string UserName { get; set; } = "";
        public string ApiKey { get; set; } = "";
        public string SenderID { get; set; } = "";

        /// <summary>
        /// Holds the result of the most recent send that returned from the client and is null until
        /// then. A send that fails with code 0 leaves the earlier result in place, so
        /// LastMessageStatus can report an older message.
        /// </summary>
        private SendingResult sendingResult;

        public string DBTableName { get; } = "SMSTextMagicApi";

        public SMSTextMagicApi(GenericLogFile SwDebugLogFile) : base(SwDebugLogFile)
        {
        }

        public override string ProviderName { get { return "TextMagicApi"; } }

        public override bool SendMessage(string MessageText, Recipient recipient)
        {
            if (!IsSetup())
            {
                swDebugLogFile.Write("TextMagicAPI details have not been fully setup", ErrorCodes.ERROR);
                throw new ArgumentException("SMS Provider details have not been fully setup");
            }

            // Drops one leading '+', so "+441234" is sent as "441234"; the length test stops an
            // empty number from being indexed.
            string MobileNumber = recipient.MobilePhoneNumberStripped;
            if (MobileNumber.Length>0 && MobileNumber[0]=='+')
            {
                MobileNumber = MobileNumber.Substring(1);
            }

            // A new client is built for each call, so changes to UserName or ApiKey take effect on
            // the next send without any reset.
            Client client = new Client(UserName, ApiKey);
            SendingOptions options = new SendingOptions()
            {
                From = SenderID,
                Phones = new string[] { MobileNumber },
                Text = MessageText
            };


            try
            {
                sendingResult = client.SendMessage(options);
            }
            catch (ClientException ClientEx)
            {
                // Code 0 is reported as false; any other client error is rethrown inside the
                // handler, so the check below runs only after a send that did not throw.
                if (!HandleTextMagicClientException(ClientEx))
                {
                    return false;
                }
            }
            catch (Exception Ex)
            {
                swDebugLogFile.Write("TextMagicAPI Generic Exception:", Ex, ErrorCodes.ERROR);
                throw;
            }

            // The client can also report failure inside the result instead of throwing; that case
            // is logged and thrown too. A result with Success false and no exception attached
            // falls through and still returns true.
            if (!sendingResult.Success && sendingResult.ClientException != null)
            {
                swDebugLogFile.Write("TextMagicAPI Client Exception:", sendingResult.ClientException, ErrorCodes.ERROR);
                throw sendingResult.ClientException;
            }

            return true;
        }

        /// <summary>
        /// Logs every client error with its code, then returns false only for code 0 and throws for
        /// any other code, so this method never returns true.
        /// </summary>
        private bool HandleTextMagicClientException(ClientException Ex)
        {
            swDebugLogFile.Write("TextMagicAPI Client Exception: Code " + Ex.Code.ToString(System.Globalization.CultureInfo.InvariantCulture), Ex, ErrorCodes.ERROR);
            if (Ex.Code == 0)
            {
                // Code= 0; Message=System error. Request error.
                // signals we can't process cos the internet is down
                swDebugLogFile.Write("TextMagicAPI Code 0 - Network error - network break assumed", ErrorCodes.ERROR);
                return false;
            }

            throw Ex;
        }

        /// <summary>
        /// The balance query serves as an authenticated round trip. True means the account
        /// answered, and false means code 0. Other failures throw, as does an IsSetup failure.
        /// </summary>
        public override bool NetworkCheck()
        {
            string BalanceString;
            return GetBalanceString(out BalanceString);
        }

        public override bool GetBalanceString(out string BalanceString)
        {
            Client client = new Client(UserName, ApiKey);

            BalanceString = "";

            if (!IsSetup())
            {
                swDebugLogFile.Write("TextMagicAPI details have not been fully setup", ErrorCodes.ERROR);
                throw new ArgumentException("SMS Provider details have not been fully setup");
            }

            TextmagicRest.Model.User user;
            try
            {
                user = client.GetUser();
            }
            catch (ClientException ClientEx)
            {
                return HandleTextMagicClientException(ClientEx);
            }
            catch (Exception Ex)
            {
                swDebugLogFile.Write("TextMagicAPI Generic Exception:", Ex, ErrorCodes.ERROR);
                throw;
            }

            if (!user.Success && user.ClientException != null)
            {
                swDebugLogFile.Write("TextMagicAPI Client Exception:", user.ClientException, ErrorCodes.ERROR);
                throw user.ClientException;
            }

            // A balance of 12.5 gives "12.50", then a space and the currency id; the "0.00"
            // pattern always shows two decimals, using the current culture's separator.
            BalanceString = user.Balance.ToString("0.00") + " " + user.Currency.Id;
            swDebugLogFile.Write("TextMagicAPI balance: " + BalanceString);
            return true;
        }

        /// <summary>
        /// Setup is checked before the stored result, so an unconfigured provider reports that even
        /// when an earlier send exists.
        /// </summary>
        public override string LastMessageStatus()
        {
            if (!IsSetup())
            {
                return "TextMagicApi details have not been fully setup";
            }
            if (sendingResult == null)
            {
                return "No previous message";
            }
            else
            {
                return ResponseDetailToString(sendingResult);
            }
        }

        /// <summary>
        /// Joins the result's fields one per line in a fixed order: exception message (or "Null"),
        /// the bulk, message, schedule and session ids, id, type, href, resource class and success
        /// flag.
        /// </summary>
        private string ResponseDetailToString(SendingResult SendingResult)
        {
                return "" +
                    (SendingResult.ClientException==null ?"Null": SendingResult.ClientException.Message) + System.Environment.NewLine +
                    SendingResult.BulkId.ToString(System.Globalization.CultureInfo.InvariantCulture) + System.Environment.NewLine + 
                    SendingResult.MessageId.ToString(System.Globalization.CultureInfo.InvariantCulture) + System.Environment.NewLine + 
                    SendingResult.ScheduleId.ToString(System.Globalization.CultureInfo.InvariantCulture) + System.Environment.NewLine + 
                    SendingResult.SessionId.ToString(System.Globalization.CultureInfo.InvariantCulture) + System.Environment.NewLine + 
                    SendingResult.Id.ToString(System.Globalization.CultureInfo.InvariantCulture)+System.Environment.NewLine + 
                    SendingResult.Type + System.Environment.NewLine + 
                    SendingResult.Href + System.Environment.NewLine + 
                    SendingResult.ResourceClass.ToString() + System.Environment.NewLine + 
                    SendingResult.Success.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Compares with "" only, so a value made of spaces counts as set here; the details dialog
        /// trims before assigning.
        /// </summary>
        public override bool IsSetup()
        {
            if (UserName == "")
            {
                return false;
            }
            if (ApiKey == "")
            {
                return false;
            }
            return true;
        }

        public override bool DBCreateEncrypted(SQLiteCommand sQCmd)
        {
            sQCmd.CommandText = @"CREATE TABLE IF NOT EXISTS 
                                            [SMSTextMagicApi] (
                                                [UserName] VARCHAR(20),
                                                [ApiKey] VARCHAR(20),
                                                [SenderID] VARCHAR(20)
                                            );";
            sQCmd.ExecuteNonQuery();

            return true;
        }
        /// <summary>
        /// Opens its own connection, creates the table on first use, then keeps a single row: it
        /// updates when any row exists and inserts otherwise. Any exception is logged and gives
        /// false, and the finally block disposes and closes on every path, including the early
        /// return.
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

                if (!LWMessenger.DBEncryptedTableExists(sQCmd, "SMSTextMagicApi"))
                {
                    // ie not exists
                    if (!DBCreateEncrypted(sQCmd))
                    {
                        return false;
                    }

                }

                // SQLite returns COUNT(*) as a long, hence the cast. The UPDATE below has no WHERE
                // clause, so it rewrites every row.
                sQCmd.CommandText = "SELECT COUNT(*) FROM [SMSTextMagicApi];";
                if ((long)sQCmd.ExecuteScalar() != 0)
                {
                    //rows exist so do update

                    sQCmd.CommandText = "UPDATE [SMSTextMagicApi] SET [UserName] = @UserName, [ApiKey]  = @ApiKey, [SenderID] = @SenderID;";
                }
                else
                {
                    // rows do not exist so insert
                    sQCmd.CommandText = "INSERT INTO [SMSTextMagicApi] ([UserName], [ApiKey], [SenderID]) VALUES (@UserName, @ApiKey, @SenderID);";
                }

                // Parameters are added after the command text is chosen because UPDATE and INSERT
                // share the same three names; each value is encrypted before storage.
                sQCmd.Parameters.Add("@UserName", DbType.String).Value = encryption.EncryptString(UserName);
                sQCmd.Parameters.Add("@ApiKey", DbType.String).Value = encryption.EncryptString(ApiKey);
                sQCmd.Parameters.Add("@SenderID", DbType.String).Value = encryption.EncryptString(SenderID);

                sQCmd.ExecuteNonQuery();

                sQConnection.Close();

            }
            catch (SQLiteException ex)
            {
                swDebugLogFile.Write("TextMagicAPI SQlite Exception " + ex.ErrorCode.ToString(), ex, ErrorCodes.SERIOUS_ERROR);
                return false;
            }
            catch (Exception ex)
            {
                swDebugLogFile.Write("TextMagicAPI Generic Exception", ex, ErrorCodes.SERIOUS_ERROR);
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
        /// Uses the caller's command and connection and leaves them open. A missing or empty table
        /// returns true with the properties unchanged. A second row, or an empty decrypted UserName
        /// or ApiKey, returns false after the first row's values are already assigned.
        /// </summary>
        public override bool DBReadEncrypted(SQLiteCommand SQCmd)
        {
            SQLiteDataReader reader;
            Encryption encryption = new Encryption(LWMessenger.encryptionKey, false);

            if (LWMessenger.DBEncryptedTableExists(SQCmd, "SMSTextMagicApi"))
            {
                SQCmd.CommandText = "SELECT * FROM [SMSTextMagicApi];";

                reader = SQCmd.ExecuteReader();

                try
                {
                    if (reader.Read())
                    {
                        UserName = encryption.DecryptString((string)reader["UserName"]);
                        ApiKey = encryption.DecryptString((string)reader["ApiKey"]);
                        SenderID = encryption.DecryptString((string)reader["SenderID"]);

                        if (reader.Read())
                        {
                            swDebugLogFile.Write("Settings Encrypted Database has extra SMSTextMagicApi rows during Read encrypted settings file", ErrorCodes.SERIOUS_ERROR);
                            return false;
                        }

                        if (UserName == "")
                        {
                            swDebugLogFile.Write("SMSTextMagicApi username not set during Read encrypted settings file", ErrorCodes.SERIOUS_ERROR);
                            return false;
                        }
                        if (ApiKey == "")
                        {
                            swDebugLogFile.Write("SMSTextMagicApi API key not set during Read encrypted settings file", ErrorCodes.SERIOUS_ERROR);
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
        /// The dialog copies accepted values into this object itself, so only the save is left
        /// here; Cancel returns first and leaves the properties as they were.
        /// </summary>
        public override void EditDetails(LanguageStrings languageStrings, LWMessenger mainForm)
        {
            using SMSTextMagicApiDetails TextMagicApiEditForm = new SMSTextMagicApiDetails(languageStrings, this, mainForm);

            if (TextMagicApiEditForm.ShowDialog(mainForm) == DialogResult.Cancel)
            {
                return;
            }

            // A failed save keeps the new values in memory but not on disk.
            if (!DBWriteEncrypted())
            {
                mainForm.MessageBoxDBWriteError();
                return;
            }
        }
    }
}
