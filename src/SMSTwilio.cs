/*
 * Sends SMS messages through the Twilio REST API and keeps the three Twilio credentials (account
 * SID, auth token, sender ID) for the SMSBase provider model, saving them encrypted in a
 * single-row SQLite table. SendMessage, GetBalanceString and LastMessageStatus each check IsSetup,
 * set TLS 1.2, initialise the static TwilioClient with the current property values and then make
 * one API call. The resource from the last successful send is kept in a field, so that
 * LastMessageStatus can fetch it again by its Sid. EditDetails shows the details dialog, which
 * writes the properties, and then DBWriteEncrypted saves them; DBReadEncrypted loads them back
 * from an already opened command.
 */
using BRATEVEL.BTD.Common;
using System;
using System.Data;
using System.Data.SQLite;
using System.Net;
using Twilio;
using Twilio.Exceptions;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace LW_Messenger
{
    public class SMSTwilio : SMSBase
    {
        /// <summary>
        /// Null until a send succeeds, which LastMessageStatus reports as "No previous message";
        /// each status fetch then replaces it with the newer copy.
        /// </summary>
        private MessageResource message;

        /// <summary>
        /// An empty string means "not set": IsSetup and DBReadEncrypted compare these against ""
        /// and do not test for null.
        /// </summary>
        public string AccountSID { get; set; } = "";
        public string AuthToken { get; set; } = "";
        public string SenderID { get; set; } = "";
        /// <summary>
        /// Used for the table-exists check and the row count in DBWriteEncrypted, while the CREATE,
        /// UPDATE, INSERT and SELECT statements write the table name out literally, so a rename has
        /// to change both.
        /// </summary>
        public string DBTableName { get; } = "SMSTwilio";

        public SMSTwilio(GenericLogFile SwDebugLogFile) : base(SwDebugLogFile)
        {
        }

        public override string ProviderName { get => "Twilio"; }

        /// <summary>
        /// Returns true once Twilio accepts the message. Missing credentials throw
        /// ArgumentException. API failures are logged and rethrown, except one
        /// CertificateValidationException case, which returns false.
        /// </summary>
        public override bool SendMessage(string MessageText, Recipient recipient)
        {
            if (!IsSetup())
            {
                swDebugLogFile.Write("Twilio details have not been fully setup", swEvtLogTypes.Error);
                throw new ArgumentException("SMS Provider details have not been fully setup");
            }

            // SecurityProtocol is a static, process-wide setting, so it also applies to any other
            // ServicePointManager connection the program opens afterwards.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                TwilioClient.ValidateSslCertificate();

                // Init stores the credentials statically on TwilioClient; calling it on every
                // request picks up any values changed through EditDetails since the last call.
                TwilioClient.Init(AccountSID, AuthToken);

                // The recipient's stripped number is the destination and SenderID is the sender;
                // the returned resource is kept for logging and for later status lookups.
                message = MessageResource.Create
                (
                    to: new PhoneNumber(recipient.MobilePhoneNumberStripped),
                    from: new PhoneNumber(SenderID),
                    body: MessageText
                );
            }
            catch (ApiConnectionException ace)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", ace, swEvtLogTypes.Error);
                // A bare throw rethrows the same exception object with its stack trace, so callers
                // see the original Twilio exception type after it has been logged.
                throw;
            }
            catch (ApiException ae)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", ae, swEvtLogTypes.Error);
                throw;
            }
            catch (AuthenticationException aue)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", aue, swEvtLogTypes.Error);
                throw;
            }
            catch (CertificateValidationException cve)
            {
                swDebugLogFile.Write("Twilio Certificate Validation Exception:", cve, swEvtLogTypes.Error);
                // Only this exact HResult turns a certificate failure into a false return; any
                // other HResult is rethrown like the other cases.
                if (cve.HResult == unchecked((int)0x80131500)) { return false; }
                throw;
            }
            catch (RestException re)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", re, swEvtLogTypes.Error);
                throw;
            }
            catch (TwilioException te)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", te, swEvtLogTypes.Error);
                throw;
            }
            catch (Exception e)
            {
                // The plain Exception clause has to stay last, because C# rejects any catch clause
                // placed after one that catches its base type.
                swDebugLogFile.Write("Twilio Generic Exception:", e, swEvtLogTypes.Error);
                throw;
            }

            // Reached only when Create returned without throwing, so message holds the new
            // resource here.
            swDebugLogFile.Write("Twilio message details: " + MsgResourceToString(message), swEvtLogTypes.MainI1);
            return true;
        }

        /// <summary>
        /// Uses a balance fetch as a round trip to Twilio and throws the balance text away, so it
        /// fails and throws in exactly the same cases as GetBalanceString.
        /// </summary>
        public override bool NetworkCheck()
        {
            string ResBal;
            return GetBalanceString(out ResBal);
        }

        public override bool GetBalanceString(out string BalanceString)
        {
            // The out parameter is assigned first, so it holds "" on the false return and whenever
            // an exception leaves the method.
            BalanceString = "";

            if (!IsSetup())
            {
                swDebugLogFile.Write("Twilio details have not been fully setup", swEvtLogTypes.Error);
                throw new ArgumentException("SMS Provider details have not been fully setup");
            }

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                TwilioClient.ValidateSslCertificate();

                TwilioClient.Init(AccountSID, AuthToken);

                // The balance is fetched for the configured account SID, which is also the user
                // name passed to Init.
                BalanceResource balance = BalanceResource.Fetch(pathAccountSid: AccountSID);

                swDebugLogFile.Write("Twilio balance: " + balance.Balance.ToString() + " " + balance.Currency.ToString());
                // With a Balance of 12.34 and a Currency of USD, this produces "12.34 USD".
                BalanceString = balance.Balance + " " + balance.Currency;
            }
            catch (ApiConnectionException ace)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", ace, swEvtLogTypes.Error);
                throw;
            }
            catch (ApiException ae)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", ae, swEvtLogTypes.Error);
                throw;
            }
            catch (AuthenticationException aue)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", aue, swEvtLogTypes.Error);
                throw;
            }
            catch (CertificateValidationException cve)
            {
                swDebugLogFile.Write("Twilio Certificate Validation Exception:", cve, swEvtLogTypes.Error);
                if (cve.HResult == unchecked((int)0x80131500)) { return false; }
                throw;
            }
            catch (RestException re)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", re, swEvtLogTypes.Error);
                throw;
            }
            catch (TwilioException te)
            {
                swDebugLogFile.Write("Twilio Connection Exception:", te, swEvtLogTypes.Error);
                throw;
            }
            catch (Exception e)
            {
                swDebugLogFile.Write("Twilio Generic Exception:", e, swEvtLogTypes.Error);
                throw;
            }
            return true;
        }

    /// <summary>
    /// Unlike SendMessage, this method does not throw for Twilio failures: each exception type
    /// becomes a returned status text, and on success it returns the message's fields, one per
    /// line.
    /// </summary>
    public override string LastMessageStatus()
        {
            if (!IsSetup())
            {
                return "Twilio details have not been fully setup";
            }

            if (message == null)
            {
                return "No previous message";
            }

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                TwilioClient.Init(AccountSID, AuthToken);

                // The fetched copy replaces the stored message, so later calls and
                // MsgResourceToString see the latest status, price and dates.
                message = MessageResource.Fetch(message.Sid);
            }
            catch (ApiConnectionException ace)
            {
                return "Twilio Connection Exception:" + Environment.NewLine + ace.Message;
            }
            catch (ApiException ae)
            {
                return "Twilio Connection Exception:" + Environment.NewLine + ae.Message;
            }
            catch (AuthenticationException aue)
            {
                return "Twilio Connection Exception:" + Environment.NewLine + aue.Message;
            }
            catch (CertificateValidationException cve)
            {
                return "Twilio Connection Exception:" + Environment.NewLine + cve.Message;
            }
            catch (RestException re)
            {
                return "Twilio Connection Exception:" + Environment.NewLine + re.Message;
            }
            catch (TwilioException te)
            {
                return "Twilio Connection Exception:" + Environment.NewLine + te.Message;
            }
            catch (Exception e)
            {
                return "Generic Exception: " + e.ToString() + Environment.NewLine + e.Message;
            }

            return MsgResourceToString(message);
        }

        /// <summary>
        /// Builds thirteen lines in a fixed order: Sid, From, To, Price, PriceUnit, Body, Status,
        /// the created, sent and updated dates, Direction, ErrorCode and ErrorMessage. Price, the
        /// three dates, ErrorCode and ErrorMessage print "Null" when they have no value.
        /// </summary>
        private string MsgResourceToString(MessageResource msg)
        {
            return
              msg.Sid.ToString(System.Globalization.CultureInfo.InvariantCulture) + Environment.NewLine +
             (msg.From.ToString()) + Environment.NewLine +
              msg.To.ToString() + Environment.NewLine +
             (msg.Price == null ? "Null" : msg.Price.ToString()) + Environment.NewLine +
              msg.PriceUnit.ToString() + Environment.NewLine +
              msg.Body.ToString() + Environment.NewLine +
             (msg.Status.ToString()) + Environment.NewLine +
            (!msg.DateCreated.HasValue ? "Null" : msg.DateCreated.ToString()) + Environment.NewLine +
            (!msg.DateSent.HasValue ? "Null" : msg.DateSent.ToString()) + Environment.NewLine +
            (!msg.DateUpdated.HasValue ? "Null" : msg.DateUpdated.ToString()) + Environment.NewLine +
             (msg.Direction.ToString()) + Environment.NewLine +
            (!msg.ErrorCode.HasValue ? "Null" : msg.ErrorCode.ToString()) + Environment.NewLine +
              (msg.ErrorMessage == null ? "Null" : msg.ErrorMessage.ToString());
        }

        /// <summary>
        /// Only checks that each value is non-empty; a whitespace-only value passes here, and the
        /// details dialog trims input before storing it.
        /// </summary>
        public override bool IsSetup()
        {
            if (AccountSID == "")
            {
                return false;
            }
            if (AuthToken == "")
            {
                return false;
            }
            if (SenderID == "")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The command must already be on an open connection. Returns true whenever the statement
        /// runs; a failure throws to the caller, and DBWriteEncrypted catches it.
        /// </summary>
        public override bool DBCreateEncrypted(SQLiteCommand sQCmd)
        {
            sQCmd.CommandText =
                @"CREATE TABLE IF NOT EXISTS 
                                            [SMSTwilio] (
                                                [AccountSID] VARCHAR(20),
                                                [AuthToken] VARCHAR(20),
                                                [SenderID] VARCHAR(20)
                                            );";
            sQCmd.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Keeps one settings row: it creates the table when it is missing, counts its rows, then
        /// runs either an UPDATE or an INSERT with each value encrypted before it is bound. Returns
        /// false on any SQLite or other exception after logging it.
        /// </summary>
        public override bool DBWriteEncrypted()
        {
            SQLiteConnection SQConnection;
            Encryption encryption = new Encryption(LWMessenger.encryptionKey, true);
            SQConnection = LWMessenger.SetupEncryptedDatabase();
            SQLiteCommand SQCmd = SQConnection.CreateCommand();
            try
            {
                SQConnection.Open();
                if (!LWMessenger.DBEncryptedTableExists(SQCmd, DBTableName))
                {
                    if (!DBCreateEncrypted(SQCmd))
                    {
                        return (false);
                    }
                }

                SQCmd.CommandText = "SELECT COUNT(*) FROM [" + DBTableName + "];";
                // SQLite returns COUNT(*) as a boxed 64-bit integer, so unboxing it straight to
                // int would throw InvalidCastException.
                Int64 RowCount = (Int64)SQCmd.ExecuteScalar();
                if (RowCount != 0)
                {
                    // The UPDATE has no WHERE clause, so it overwrites every row, which keeps the
                    // stored settings identical whatever the row count.
                    SQCmd.CommandText = @"UPDATE [SMSTwilio] SET [AccountSID]  = @AccountSID, [AuthToken] = @AuthToken, [SenderID] = @SenderID;";
                }
                else
                {
                    //insert
                    SQCmd.CommandText = @"INSERT INTO [SMSTwilio] ([AccountSID], [AuthToken], [SenderID]) VALUES (@AccountSID, @AuthToken, @SenderID);";
                }

                // The parameters are added after the statement is chosen; both the UPDATE and the
                // INSERT use the same three parameter names.
                SQCmd.Parameters.Add("@AccountSID", DbType.String).Value = encryption.EncryptString(AccountSID);
                SQCmd.Parameters.Add("@AuthToken", DbType.String).Value = encryption.EncryptString(AuthToken);
                SQCmd.Parameters.Add("@SenderID", DbType.String).Value = encryption.EncryptString(SenderID);
                SQCmd.ExecuteNonQuery();

                SQConnection.Close();
            }

            catch (SQLiteException e)
            {
                swDebugLogFile.Write("Twilio SQlite Exception " + e.ErrorCode.ToString(), e, swEvtLogTypes.SQLErrors);
                return false;
            }
            catch (Exception e)
            {
                swDebugLogFile.Write("Twilio Generic Exception", e, swEvtLogTypes.SQLErrors);
                return false;
            }
            finally
            {
                // The finally block also runs on the early return false when table creation fails,
                // so the command is disposed and the connection closed on every exit.
                SQCmd.Dispose();
                SQConnection.Close();
                GC.Collect();
            }
            return (true);
        }

        /// <summary>
        /// Returns true, leaving the properties unchanged, when the table is missing or empty. It
        /// returns false when there is a second row or when a decrypted value is empty, but the
        /// first row's values have already been assigned by then.
        /// </summary>
        public override bool DBReadEncrypted(SQLiteCommand SQCmd)
        {
            SQLiteDataReader sr;
            Encryption encryption = new Encryption(LWMessenger.encryptionKey, false);
            if (LWMessenger.DBEncryptedTableExists(SQCmd, "SMSTwilio"))
            {
                SQCmd.CommandText = "SELECT * FROM [SMSTwilio];";
                sr = SQCmd.ExecuteReader();
                try
                {
                    if (sr.Read())
                    {
                        AccountSID = encryption.DecryptString((string)sr["AccountSID"]);
                        AuthToken = encryption.DecryptString((string)sr["AuthToken"]);
                        SenderID = encryption.DecryptString((string)sr["SenderID"]);
                        // A second successful Read means the table holds more than one row, which
                        // the single-row rule in DBWriteEncrypted should prevent.
                        if (sr.Read())
                        {
                            swDebugLogFile.Write("Settings Encrypted Database has extra SMSTwilio rows during Read encrypted settings file", swEvtLogTypes.SQLErrors);
                            return (false);
                        }
                        if (AccountSID == "")
                        {
                            swDebugLogFile.Write("SMSTwilio Account SID not set during Read encrypted settings file", swEvtLogTypes.SQLErrors);
                            return (false);
                        }
                        if (AuthToken == "")
                        {
                            swDebugLogFile.Write("SMSTwilio Auth token not set during Read encrypted settings file", swEvtLogTypes.SQLErrors);
                            return (false);
                        }
                        if (SenderID == "")
                        {
                            swDebugLogFile.Write("SMSTwilio From phone number not set during Read encrypted settings file", swEvtLogTypes.SQLErrors);
                            return (false);
                        }
                    }
                }
                finally
                {
                    // Closing the reader in finally covers each early return false, so the
                    // caller's command can be used again afterwards.
                    sr.Close();
                }
            }
            return (true);
        }

        /// <summary>
        /// The dialog writes the new values into this object's properties before returning OK. If
        /// the save below fails, an error is shown but the in-memory values stay changed.
        /// </summary>
        public override void EditDetails(LanguageStrings languageStrings, LWMessenger mainForm)
        {
            using SMSTwilioDetails TwilioDetails = new SMSTwilioDetails(languageStrings, this, mainForm);
            if (TwilioDetails.ShowDialog(mainForm) == System.Windows.Forms.DialogResult.Cancel)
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
