/*
 * Sends SMS messages and reads the account balance through the Vonage SDK, and keeps the API key,
 * secret and sender ID encrypted in a one-row SQLite table. Every network call first checks
 * IsSetup, forces TLS 1.2 and builds a fresh VonageClient from the current properties. The last
 * send response is kept in a field so that LastMessageStatus can report it later.
 * AggregateExceptions whose inner exceptions are all recognised network breaks become a false
 * return; other errors are logged and rethrown. EditDetails runs the details dialog, which writes
 * the edited values into this object, and then persists them with DBWriteEncrypted.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using System.Data.SQLite;
using Vonage;
using Vonage.Accounts;
using Vonage.Messaging;
using Vonage.Request;

namespace LW_Messenger
{
    public class SMSVonage : SMSBase
    {
        public string ApiKey { get; set; } = "";
        public string ApiSecret { get; set; } = "";
        public string SenderID { get; set; } = "";

        /// <summary>
        /// Response of the most recent SendAnSms call. It is assigned before it is checked, so
        /// LastMessageStatus also reports a send that failed its status check. It stays null until
        /// the first send returns.
        /// </summary>
        private SendSmsResponse results;

        /// <summary>
        /// Name of the SQLite table that holds the credentials. It is concatenated into the SQL
        /// text inside brackets rather than passed as a parameter.
        /// </summary>
        public string DBTableName { get; } = "SMSNexmo";

        public SMSVonage(GenericLogFile SwDebugLogFile) : base(SwDebugLogFile) { }

        public override string ProviderName { get { return "Vonage"; } }

        public override bool SendMessage(string MessageText, Recipient recipient)
        {
            // This check sits before the try, so this ArgumentException reaches the caller without
            // the generic-exception log entry below.
            if (!IsSetup())
            {
                swDebugLogFile.Write("Vonage details have not been fully setup", GenericLogFile.ErrorType.Error);
                throw new ArgumentException("SMS Provider details have not been fully setup");
            }

            //Force modern TLS
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                // A new client is built on every call from the current properties, so values
                // edited in the details dialog are used on the next send.
                var client = new VonageClient(Vonage.Request.Credentials.FromApiKeyAndSecret(ApiKey, ApiSecret));
                results = client.SmsClient.SendAnSms(new SendSmsRequest
                {
                    From = SenderID,
                    To = recipient.MobilePhoneNumberStripped,
                    Type = SmsType.Unicode,
                    Text = MessageText
                });
                // The ArgumentExceptions thrown inside this try are caught by the generic handler
                // below, which logs them a second time and rethrows them to the caller.
                if ((results == null) || results.Messages.Length < 1)
                {
                    swDebugLogFile.Write("Vonage No previous message", GenericLogFile.ErrorType.Error);
                    throw new ArgumentException("Vonage No previous message");
                }

                // Only the first message part of the response is inspected.
                var message = results.Messages[0];
                swDebugLogFile.Write("Vonage response detail: " + ResponseDetailToString(message), GenericLogFile.ErrorType.Debug);

                int statuscode;
                // Status arrives as a string. NumberStyles.None rejects signs, spaces and
                // separators, so "0" parses to 0, while " 0" or "-1" lands in the error branch.
                if (!int.TryParse(message.Status, NumberStyles.None, CultureInfo.InvariantCulture, out statuscode))
                {
                    swDebugLogFile.Write("Vonage SMS result status code not numeric", GenericLogFile.ErrorType.Error);
                    throw new ArgumentException("Vonage SMS result status code not numeric");
                }

                // Zero is the only status treated as success. For example, a parsed 2 throws here
                // and is then logged and rethrown by the catch below.
                if (statuscode != 0)
                    throw new ArgumentException("Vonage SMS API returned an error");
            }
            catch (AggregateException aex)
            {
                // Returns false when every inner exception is a recognised network break;
                // otherwise Handle throws a new AggregateException.
                return HandleAggregateException(aex);
            }
            catch (Exception ex)
            {
                swDebugLogFile.Write("Vonage Generic Exception: ", ex, GenericLogFile.ErrorType.Error);
                // The bare throw keeps the original stack trace. Callers see ArgumentException for
                // an empty response, a non-numeric status or a non-zero status, as well as any
                // other SDK error.
                throw;
            }
            return true;
        }

        /// <summary>
        /// Classifies the inner exceptions of an AggregateException raised by the SDK.
        /// AggregateException.Handle calls the lambda once per inner exception and throws a new
        /// AggregateException holding every exception for which it returned false. The method
        /// therefore either returns false, when all inner exceptions were network breaks, or
        /// throws.
        /// </summary>
        bool HandleAggregateException(AggregateException ae)
        {
            swDebugLogFile.Write("Vonage System AggregateException: ", ae, GenericLogFile.ErrorType.Error);
            ae.Handle(ex =>
            {
                // The matched chain is an HttpRequestException wrapping a WebException. That
                // WebException either wraps an IOException over a SocketException, or carries a
                // WebExceptionStatus itself.
                if (ex is HttpRequestException)
                {
                    var wex = ex.InnerException as WebException;
                    if (wex != null)
                    {
                        if (wex.InnerException is IOException)
                        {
                            var netsockex = wex.InnerException.InnerException as SocketException;
                            if (netsockex != null)
                            {
                                // Host not found, host unreachable and aborted connections count
                                // as a network break; any other socket error code falls through to
                                // false.
                                if (netsockex.ErrorCode == (int)SocketError.HostNotFound)
                                {
                                    swDebugLogFile.Write("Vonage SocketException host not found - assuming network break", GenericLogFile.ErrorType.Error);
                                    return true;
                                }
                                else if (netsockex.ErrorCode == (int)SocketError.HostUnreachable)
                                {
                                    swDebugLogFile.Write("Vonage SocketException host unreachable - assuming network break", GenericLogFile.ErrorType.Error);
                                    return true;
                                }
                                else if (netsockex.ErrorCode == (int)SocketError.ConnectionAborted)
                                {
                                    swDebugLogFile.Write("Vonage SocketException Connection Aborted - assuming network break", GenericLogFile.ErrorType.Error);
                                    return true;
                                };
                            }
                        }
                        else
                        {
                            // Reached when the WebException's inner exception is not an
                            // IOException; only name-resolution and connect failures are accepted
                            // here.
                            if (wex.Status == WebExceptionStatus.NameResolutionFailure)
                            {
                                swDebugLogFile.Write("Vonage WebException host not found - assuming network break", GenericLogFile.ErrorType.Error);
                                return true;
                            }
                            else if (wex.Status == WebExceptionStatus.ConnectFailure)
                            { //There is the potential for long timeouts here
                                swDebugLogFile.Write("Vonage WebException connection failure - assuming network break", GenericLogFile.ErrorType.Error);
                                return true;
                            };
                        }
                    }
                }
                return false; // Let anything else stop the application.
            });

            // Reached only if every inner exception was accepted, so a network break is reported
            // as a failed send or balance query rather than as an exception.
            return false;

        }

        /// <summary>
        /// Uses a balance query as the connectivity probe and discards the balance text. Like
        /// GetBalanceString, it throws when the key or secret is empty.
        /// </summary>
        public override bool NetworkCheck()
        {
            string str;

            return GetBalanceString(out str);
        }

        public override bool GetBalanceString(out string BalanceString)
        {
            // Set before any check so that the out parameter is assigned on every path, including
            // the exceptions below.
            BalanceString = "";

            if (!IsSetup())
            {
                swDebugLogFile.Write("Vonage details have not been fully setup", GenericLogFile.ErrorType.Error);
                throw new ArgumentException("SMS Provider details have not been fully setup");
            }

            //Force modern TLS
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                var client = new VonageClient(Vonage.Request.Credentials.FromApiKeyAndSecret(ApiKey, ApiSecret));
                Balance balance = client.AccountClient.GetAccountBalance();
                // "EUR" is fixed text appended to the SDK's value, and ToString formats the number
                // with the current culture.
                BalanceString = balance.Value.ToString() + " EUR";
                swDebugLogFile.Write("Vonage balance: " + BalanceString);

                return true;
            }
            catch (AggregateException aex)
            {
                return HandleAggregateException(aex);
            }
            catch (Exception ex)
            {
                swDebugLogFile.Write("Vonage Generic Exception: ", ex, GenericLogFile.ErrorType.Error);
                throw;
            }
        }

        /// <summary>
        /// Reads the field filled by SendMessage without calling the API, so it reflects only sends
        /// made by this instance.
        /// </summary>
        public override String LastMessageStatus()
        {
            if (!IsSetup())
            {
                return "Vonage details have not been fully setup";
            }

            if ((results == null) || results.Messages.Length < 1)
            {
                return "No previous message";
            }

            return ResponseDetailToString(results.Messages[0]);
        }

        /// <summary>
        /// Concatenates the fields in this order with no separators, so adjacent values run
        /// together in the log and in LastMessageStatus.
        /// </summary>
        String ResponseDetailToString(SmsResponseMessage res)
        {
            return ""
                + res.MessageId
                + res.MessagePrice
                + res.ErrorText
                + res.AccountRef
                + res.Network
                + res.RemainingBalance
                + res.Status
                + res.To;
        }


        /// <summary>
        /// Only the key and secret are required here. SenderID is not checked, although the dialog
        /// and DBReadEncrypted both reject an empty one.
        /// </summary>
        public override bool IsSetup()
        {
            if (ApiKey == "")
            {
                return false;
            }
            if (ApiSecret == "")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Three VARCHAR(20) columns. SQLite does not enforce VARCHAR lengths, so longer encrypted
        /// strings are still stored in full.
        /// </summary>
        public override bool DBCreateEncrypted(SQLiteCommand sQCmd)
        {
            sQCmd.CommandText = "CREATE TABLE IF NOT EXISTS " +
                "[" + DBTableName + "] (" +
                "[ApiKey] VARCHAR(20)," +
                "[ApiSecret] VARCHAR(20)," +
                "[SenderID] VARCHAR(20)" +
                ");";

            sQCmd.ExecuteNonQuery();

            return true;
        }

        public override bool DBWriteEncrypted()
        {
            // This instance is created with true and the one in DBReadEncrypted with false. Both
            // use LWMessenger.encryptionKey, and the values are written with EncryptString and
            // read back with DecryptString.
            Encryption Encryption = new Encryption(LWMessenger.encryptionKey, true);
            SQLiteConnection sQConn = LWMessenger.SetupEncryptedDatabase();
            SQLiteCommand sQCmd = sQConn.CreateCommand();

            try
            {
                sQConn.Open();

                // Creates the table on the first save. A false return from creation exits early
                // and still passes through finally.
                if (!LWMessenger.DBEncryptedTableExists(sQCmd, DBTableName))             //does the table already exist
                {
                    if (!DBCreateEncrypted(sQCmd))
                    {
                        return false;
                    }
                }

                // Keeps the table to one row. An existing row is overwritten by an UPDATE with no
                // WHERE clause, while an empty table gets a single INSERT.
                sQCmd.CommandText = "SELECT COUNT(*) FROM [" + DBTableName + "];"; //get number of rows in table
                Int64 n = (Int64)sQCmd.ExecuteScalar();

                if (n != 0)
                {
                    sQCmd.CommandText = "UPDATE [" + DBTableName + "] " +
                        "SET [ApiKey]  = @ApiKey, [ApiSecret] = @ApiSecret, [SenderID] = @SenderID;";
                }
                else
                {
                    sQCmd.CommandText = "INSERT INTO [" + DBTableName + "] (" +
                        "[ApiKey], [ApiSecret], [SenderID]" +
                        ") VALUES" +
                        "(" +
                        "@ApiKey, @ApiSecret, @SenderID" +
                        ");";
                }

                // Parameters are added after CommandText is chosen. Both statements use the same
                // three names, so one set of parameters serves either path.
                sQCmd.Parameters.Add("@ApiKey", System.Data.DbType.String).Value = Encryption.EncryptString(ApiKey);
                sQCmd.Parameters.Add("@ApiSecret", System.Data.DbType.String).Value = Encryption.EncryptString(ApiSecret);
                sQCmd.Parameters.Add("@SenderID", System.Data.DbType.String).Value = Encryption.EncryptString(SenderID);

                sQCmd.ExecuteNonQuery();

                sQConn.Close();
            }
            catch (SQLiteException sqlex)
            {
                // Failures are logged as Critical and turned into a false return, which
                // EditDetails reports through MessageBoxDBWriteError.
                swDebugLogFile.Write("Vonage SQlite Exception " + sqlex.ErrorCode.ToString(), sqlex, GenericLogFile.ErrorType.Critical);
                return false;
            }
            catch (Exception ex)
            {
                swDebugLogFile.Write("Vonage Generic Exception", ex, GenericLogFile.ErrorType.Critical);
                return false;
            }
            finally
            {
                // Runs on every exit. Closing here covers the exception and early-return paths,
                // where the Close inside try is not reached.
                sQCmd.Dispose();
                sQConn.Close();
                GC.Collect();
            }

            return true;
        }

        /// <summary>
        /// Reads through the caller's command and does not open or close its connection. Returns
        /// true when the table is missing or empty, leaving the current property values unchanged.
        /// </summary>
        public override bool DBReadEncrypted(SQLiteCommand SQCmd)
        {
            Encryption encryption = new Encryption(LWMessenger.encryptionKey, false);

            if (LWMessenger.DBEncryptedTableExists(SQCmd, DBTableName))
            { //Vonage data 
                SQCmd.CommandText = "SELECT * FROM [" + DBTableName + "];";
                SQLiteDataReader sQReader = SQCmd.ExecuteReader();

                try
                {
                    if (sQReader.Read())
                    {
                        ApiKey = encryption.DecryptString((String)sQReader["ApiKey"]);
                        ApiSecret = encryption.DecryptString((String)sQReader["ApiSecret"]);
                        SenderID = encryption.DecryptString((String)sQReader["SenderID"]);

                        // A second row makes the stored settings ambiguous, so it is reported as a
                        // failure.
                        if (sQReader.Read())
                        {
                            swDebugLogFile.Write("Settings Encrypted Database has extra SMSVonage rows during Read encrypted settings file", GenericLogFile.ErrorType.Critical);
                            return false;
                        }

                        // The properties are already assigned when these checks fail, so a false
                        // return can leave empty values in this object.
                        if (ApiKey == "")
                        {
                            swDebugLogFile.Write("SMSVonage API key not set during Read encrypted settings file", GenericLogFile.ErrorType.Critical);
                            return false;
                        };
                        if (ApiSecret == "")
                        {
                            swDebugLogFile.Write("SMSVonage API secret not set during Read encrypted settings file", GenericLogFile.ErrorType.Critical);
                            return false;
                        }
                        if (SenderID == "")
                        {
                            swDebugLogFile.Write("SMSVonage Sender ID not set during Read encrypted settings file", GenericLogFile.ErrorType.Critical);
                            return false;
                        }
                    }
                }
                finally
                { //try..finally to ensure the reader is closed
                    sQReader.Close();
                };
            }
            return true;
        }
        /// <summary>
        /// The dialog writes accepted values straight into this object's properties in its OK
        /// handler, and only a Cancel result skips saving. If the database write fails, the edited
        /// values still stay in memory.
        /// </summary>
        public override void EditDetails(LanguageStrings languageStrings, LWMessenger mainForm)
        {
            using SMSVonageDetails SMSVonageSetupForm = new SMSVonageDetails(languageStrings, this, mainForm);

            if (SMSVonageSetupForm.ShowDialog(mainForm) == DialogResult.Cancel)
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
