/*
 * Holds SMTP sender settings, checks that they are complete, sends plain-text messages through
 * MailKit, and saves or loads the settings as one encrypted row in a SQLite table. SendMessage and
 * NetworkCheck refuse to run until IsSetup passes. They then connect with the mode named by
 * SMTPConnectionSecurity and authenticate unless it is "NONE". Certain network failures return
 * false, and the rest are logged and rethrown. DBWriteEncrypted updates the row if one exists and
 * inserts it otherwise, while DBReadEncrypted expects at most one row. Translated defaults for the
 * sender name and subject come from the LanguageStrings passed in.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using BRATEVEL.BTD.Common;
using MimeKit;
using MailKit;
using MailKit.Net;
using MailKit.Net.Smtp;
using MailKit.Security;

namespace LW_Messenger
{
    public class EMailServer
    {
        /// <summary>
        /// Not readonly because SetLanguageStrings replaces it.
        /// </summary>
        LanguageStrings _languageStrings;

        const string languageTagPrefix = @"LWM_EMailServer_";

        /// <summary>
        /// Severities passed to the log file: send, check and write failures use the first; invalid
        /// stored settings and delete failures use the second.
        /// </summary>
        const ushort SeverityLevelMessage = 128;
        const ushort SeverityLevelError = 4096;


        public string FromMailboxName { get; set; } = "";
        public string FromMailboxAddress { get; set; } = "";
        public string SubjectText { get; set; } = "";

        /// <summary>
        /// This default goes with the "SSL/TLS" default below, which the connect code treats as
        /// SslOnConnect.
        /// </summary>
        public int SMTPServerPortNumber { get; set; } = 465;
        /// <summary>
        /// Only "NONE" and "STARTTLS" are recognised, ignoring case; any other value, including
        /// this default, connects with SslOnConnect.
        /// </summary>
        public string SMTPConnectionSecurity { get; set; } = "SSL/TLS";
        public string SMTPServerAddress { get; set; } = "";
        public string SMTPServerUserName { get; set; } = "";
        public string SMTPServerPassword { get; set; } = "";

        /// <summary>
        /// Used in every SQL statement this class builds.
        /// </summary>
        public string DBTableName { get; } = "EMailServer";


        /// <summary>
        /// Set only by the two-argument constructor. SendMessage, NetworkCheck and the database
        /// methods write to it, so an object that uses them must come from that constructor.
        /// </summary>
        readonly GenericLogFile swDebugLogFile;


        /// <summary>
        /// Leaves FromMailboxName and SubjectText empty, because SetLanguageStrings is not called
        /// here.
        /// </summary>
        public EMailServer(LanguageStrings languageStrings)
        {
            _languageStrings = languageStrings;
        }

        /// <summary>
        /// SetLanguageStrings fills in FromMailboxName and SubjectText with translated defaults.
        /// </summary>
        public EMailServer(LanguageStrings languageStrings, GenericLogFile SwDebugLogFile) : 
            this(languageStrings)
        {
            // The chained constructor has already stored the language strings, which
            // SetLanguageStrings needs for Translate.
            swDebugLogFile = SwDebugLogFile;
            SetLanguageStrings(languageStrings);
        }

        /// <summary>
        /// The constructor first applies the translated defaults because FromMailboxAddress is
        /// still empty. The initializer then overwrites every setting, so the copy matches this
        /// object and shares its language strings and log file.
        /// </summary>
        public EMailServer Copy()
        {
            return new EMailServer(_languageStrings, swDebugLogFile)
            {
                FromMailboxName = FromMailboxName,
                FromMailboxAddress = FromMailboxAddress,
                SubjectText = SubjectText,
                SMTPServerPortNumber = SMTPServerPortNumber, 
                SMTPConnectionSecurity = SMTPConnectionSecurity,
                SMTPServerAddress = SMTPServerAddress,
                SMTPServerUserName = SMTPServerUserName,
                SMTPServerPassword = SMTPServerPassword
            };
        }
        /// <summary>
        /// Copies the settings only; the target keeps its own language strings and log file.
        /// </summary>
        public void CopyTo(EMailServer eMailServer)
        {
            eMailServer.FromMailboxName = FromMailboxName;
            eMailServer.FromMailboxAddress = FromMailboxAddress;
            eMailServer.SubjectText = SubjectText;
            eMailServer.SMTPServerPortNumber = SMTPServerPortNumber;
            eMailServer.SMTPConnectionSecurity = SMTPConnectionSecurity;
            eMailServer.SMTPServerAddress = SMTPServerAddress;
            eMailServer.SMTPServerUserName = SMTPServerUserName;
            eMailServer.SMTPServerPassword = SMTPServerPassword;
        }

        /// <summary>
        /// Returns true once the message is sent, false for an SSL handshake failure or one of four
        /// socket errors, and throws for anything else after logging it.
        /// </summary>
        public bool SendMessage(string Message, Recipient recipient)
        {
            if (!IsSetup())
            {
                swDebugLogFile.Write("EMail server details have not been fully setup", SeverityLevelMessage);
                throw new ArgumentException(Translate("EMailServerDetailsHaveNotBeenFullySetup"));
            }

            // Create the mime message to be sent
            MimeMessage mimeMessage = new MimeMessage();
            // With a null recipient the message stays empty and is never sent, so the call only
            // connects, authenticates and disconnects.
            if (recipient != null)
            {
                mimeMessage.From.Add(new MailboxAddress(FromMailboxName, FromMailboxAddress));
                mimeMessage.To.Add(new MailboxAddress(recipient.RecipientName, recipient.EMailAddress));
                mimeMessage.Subject = SubjectText;
                mimeMessage.Body = new TextPart("plain")
                {
                    Text = Message
                };
            }


            // Now to send the email

            using (var mailKitSmtpClient = new MailKit.Net.Smtp.SmtpClient()) // https://github.com/jstedfast/MailKit
            {
                try
                {
                    // For example, "StartTls" upper-cases to "STARTTLS" and uses StartTls,
                    // "SSL/TLS" falls to SslOnConnect, and "none" matches "NONE" and connects in
                    // plain text without authenticating.
                    if (SMTPConnectionSecurity.ToUpper() != "NONE")
                    {
                        if (SMTPConnectionSecurity.ToUpper() == "STARTTLS")
                            mailKitSmtpClient.Connect(SMTPServerAddress, SMTPServerPortNumber, MailKit.Security.SecureSocketOptions.StartTls);
                        else
                            mailKitSmtpClient.Connect(SMTPServerAddress, SMTPServerPortNumber, MailKit.Security.SecureSocketOptions.SslOnConnect);

                        // Credentials are sent only on secured connections, matching IsSetup,
                        // which requires them only when the mode is not "NONE".
                        mailKitSmtpClient.Authenticate(SMTPServerUserName, SMTPServerPassword);
                    }
                    else
                        mailKitSmtpClient.Connect(SMTPServerAddress, SMTPServerPortNumber, MailKit.Security.SecureSocketOptions.None);

                    if (recipient != null)
                    {
                        mailKitSmtpClient.Send(mimeMessage);
                    }

                    // Passing true sends QUIT to the server before the socket closes.
                    mailKitSmtpClient.Disconnect(true);
                }
                catch (SmtpCommandException comEx)
                {
                    // Command errors are rethrown so that the caller sees the server's rejection.
                    swDebugLogFile.Write("EMail SMTP Command Exception", comEx, SeverityLevelMessage);
                    throw;
                }
                catch (SmtpProtocolException protEx)
                {
                    swDebugLogFile.Write("EMail SMTP Protocol Exception", protEx, SeverityLevelMessage);
                    throw;
                }
                catch (MailKit.Security.SslHandshakeException sslEx)
                {
                    // A failed TLS handshake is reported as a plain false rather than an
                    // exception.
                    swDebugLogFile.Write("Mailkit security SSL handshake Exception", sslEx, SeverityLevelMessage);
                    return (false);
                }
                catch (System.Net.Sockets.SocketException socEx)
                {
                    // These four codes count as failing to reach the server and give false; any
                    // other socket error is rethrown.
                    swDebugLogFile.Write("EMail Sockets Exception: " + socEx.ErrorCode.ToString(CultureInfo.InvariantCulture), socEx, SeverityLevelMessage);
                    if (socEx.ErrorCode == (int)System.Net.Sockets.SocketError.HostNotFound) // failed to contact EMail Server
                        return (false);
                    if (socEx.ErrorCode == (int)System.Net.Sockets.SocketError.HostUnreachable) // failed to contact EMail Server
                        return (false);
                    if (socEx.ErrorCode == (int)System.Net.Sockets.SocketError.NoData) // failed to contact EMail Server
                        return (false);
                    if (socEx.ErrorCode == (int)System.Net.Sockets.SocketError.ConnectionAborted) // XMT Host Failure
                        return (false);
                    throw;
                }
                catch (Exception excpt)
                {
                    // Any exception not caught above is logged and passed on unchanged.
                    swDebugLogFile.Write("EMail Generic Exception", excpt, SeverityLevelMessage);
                    throw;
                }
                finally
                {
                    mailKitSmtpClient.Dispose();
                }
            }
            return (true);
        }

        /// <summary>
        /// Follows the same connect and authenticate path as SendMessage without building a
        /// message. One difference: an SMTP protocol error returns false here but is rethrown by
        /// SendMessage.
        /// </summary>
        public bool NetworkCheck()
        {
            if (!IsSetup())
            {
                swDebugLogFile.Write("EMail server details have not been fully setup", SeverityLevelMessage);
                throw new ArgumentException(Translate("EMailServerDetailsHaveNotBeenFullySetup"));
            }

            using (var mailKitSmtpClient = new MailKit.Net.Smtp.SmtpClient()) // https://github.com/jstedfast/MailKit
            {
                try
                {
                    if (SMTPConnectionSecurity.ToUpper() != "NONE")
                    {
                        if (SMTPConnectionSecurity.ToUpper() == "STARTTLS")
                            mailKitSmtpClient.Connect(SMTPServerAddress, SMTPServerPortNumber, MailKit.Security.SecureSocketOptions.StartTls);
                        else
                            mailKitSmtpClient.Connect(SMTPServerAddress, SMTPServerPortNumber, MailKit.Security.SecureSocketOptions.SslOnConnect);

                        mailKitSmtpClient.Authenticate(SMTPServerUserName, SMTPServerPassword);
                    }
                    else
                        mailKitSmtpClient.Connect(SMTPServerAddress, SMTPServerPortNumber, MailKit.Security.SecureSocketOptions.None);
                    
                    mailKitSmtpClient.Disconnect(true);
                    // Logged at the log file's default severity, since no severity is passed.
                    swDebugLogFile.Write("Email Network Check OK");
                }
                catch (SmtpCommandException comEx)
                {
                    swDebugLogFile.Write("EMail SMTP Command Exception", comEx, SeverityLevelMessage);
                    throw;
                }
                catch (SmtpProtocolException protEx)
                {
                    swDebugLogFile.Write("EMail SMTP Protocol Exception", protEx, SeverityLevelMessage);
                    return (false);
                }
                catch (MailKit.Security.SslHandshakeException sslEx)
                {
                    swDebugLogFile.Write("Mailkit security SSL handshake Exception", sslEx, SeverityLevelMessage);
                    return (false);
                }
                catch (System.Net.Sockets.SocketException socEx)
                {
                    swDebugLogFile.Write("EMail Sockets Exception: " + socEx.ErrorCode.ToString(CultureInfo.InvariantCulture), socEx, SeverityLevelMessage);
                    if (socEx.ErrorCode == (int)System.Net.Sockets.SocketError.HostNotFound) // failed to contact EMail Server
                        return (false);
                    if (socEx.ErrorCode == (int)System.Net.Sockets.SocketError.HostUnreachable) // failed to contact EMail Server
                        return (false);
                    if (socEx.ErrorCode == (int)System.Net.Sockets.SocketError.NoData) // failed to contact EMail Server
                        return (false);
                    if (socEx.ErrorCode == (int)System.Net.Sockets.SocketError.ConnectionAborted) // XMT Host Failure
                        return (false);
                    throw;
                }
                catch (Exception excpt)
                {
                    swDebugLogFile.Write("EMail Generic Exception", excpt, SeverityLevelMessage);
                    throw;
                }
                finally
                {
                    mailKitSmtpClient.Dispose();
                }          
            }
            return (true);
        }

        /// <summary>
        /// Empty strings and port 0 count as not set up. SubjectText is not required. Credentials
        /// are required unless security is "NONE", compared ignoring case like the connect code.
        /// </summary>
        public bool IsSetup()
        {
            if (FromMailboxName == "") return (false);
            if (FromMailboxAddress == "") return (false);
            if (SMTPServerPortNumber == 0) return (false);
            if (SMTPConnectionSecurity == "") return (false);
            if (SMTPServerAddress == "") return (false);
            if (SMTPConnectionSecurity.ToUpper() != "NONE")
            {
                if (SMTPServerUserName == "") return (false);
                if (SMTPServerPassword == "") return (false);
            }
            return (true);
        }


        /// <summary>
        /// Runs on the caller's command and connection. IF NOT EXISTS makes repeat calls harmless,
        /// and all columns but the port hold encrypted text.
        /// </summary>
        public void DBCreateEncryptedEMailServer(SQLiteCommand sQCmd)
        {
            sQCmd.CommandText = @"CREATE TABLE IF NOT EXISTS 
                                            [" + DBTableName + @"] (
                                                [FromMailboxName] VARCHAR(30),
                                                [FromMailboxAddress] VARCHAR(30),
                                                [SubjectText] VARCHAR(30),
                                                [SMTPServerPortNumber] INTEGER,
                                                [SMTPConnectionSecurity] VARCHAR(30),
                                                [SMTPServerAddress] VARCHAR(30),
                                                [SMTPServerUserName] VARCHAR(30),
                                                [SMTPServerPassword] VARCHAR(30)
                                            );";
            sQCmd.ExecuteNonQuery();
        }


        /// <summary>
        /// Opens its own connection from LWMessenger.SetupEncryptedDatabase and keeps the table to
        /// one record. It logs any failure and returns false instead of throwing.
        /// </summary>
        public bool DBWriteEncrypted()
        {
            SQLiteConnection sQLConnecton;

            Encryption encryption = new Encryption(LWMessenger.encryptionKey, true);
            sQLConnecton = LWMessenger.SetupEncryptedDatabase();
            SQLiteCommand sQLCmd = sQLConnecton.CreateCommand();
            try
            {
                sQLConnecton.Open();
                sQLCmd.CommandText = "SELECT COUNT(*) FROM [" + DBTableName + "];";
                // SQLite returns COUNT(*) as a long. An existing row is updated by an UPDATE with
                // no WHERE clause, which rewrites every row, so the table never gains a second
                // record.
                if ((long)sQLCmd.ExecuteScalar() != 0)
                {
                    sQLCmd.CommandText = "UPDATE [" + DBTableName + "] SET [FromMailboxName] = @FromMailboxName, [FromMailboxAddress] = @FromMailboxAddress, [SubjectText] = @SubjectText, [SMTPServerPortNumber] = @SMTPServerPortNumber, [SMTPConnectionSecurity] = @SMTPConnectionSecurity, [SMTPServerAddress] = @SMTPServerAddress, [SMTPServerUserName] = @SMTPServerUserName, [SMTPServerPassword] = @SMTPServerPassword"
                        + ";";
                }
                else
                {
                    sQLCmd.CommandText = "INSERT INTO [" + DBTableName + "] ([FromMailboxName], [FromMailboxAddress], [SubjectText], [SMTPServerPortNumber], [SMTPConnectionSecurity], [SMTPServerAddress], [SMTPServerUserName], [SMTPServerPassword]) VALUES (@FromMailboxName, @FromMailboxAddress, @SubjectText, @SMTPServerPortNumber, @SMTPConnectionSecurity, @SMTPServerAddress, @SMTPServerUserName, @SMTPServerPassword);";
                }

                // Both statements use the same parameter names, so one set of parameters serves
                // either. The port is the only value stored unencrypted.
                sQLCmd.Parameters.Add("@FromMailboxName", DbType.String).Value = encryption.EncryptString(FromMailboxName);
                sQLCmd.Parameters.Add("@FromMailboxAddress", DbType.String).Value = encryption.EncryptString(FromMailboxAddress);
                sQLCmd.Parameters.Add("@SubjectText", DbType.String).Value = encryption.EncryptString(SubjectText);
                sQLCmd.Parameters.Add("@SMTPServerPortNumber", DbType.Int32).Value = SMTPServerPortNumber;
                sQLCmd.Parameters.Add("@SMTPConnectionSecurity", DbType.String).Value = encryption.EncryptString(SMTPConnectionSecurity);
                sQLCmd.Parameters.Add("@SMTPServerAddress", DbType.String).Value = encryption.EncryptString(SMTPServerAddress);
                sQLCmd.Parameters.Add("@SMTPServerUserName", DbType.String).Value = encryption.EncryptString(SMTPServerUserName);
                sQLCmd.Parameters.Add("@SMTPServerPassword", DbType.String).Value = encryption.EncryptString(SMTPServerPassword);
                sQLCmd.ExecuteNonQuery();

                sQLConnecton.Close();
            }
            catch (SQLiteException SQLiteEx)
            {
                swDebugLogFile.Write("EMail SQlite Exception " + SQLiteEx.ErrorCode.ToString(CultureInfo.InvariantCulture), SQLiteEx, SeverityLevelMessage);
                return (false);
            }
            catch (Exception Excp)
            {
                swDebugLogFile.Write("EMail Generic Exception", Excp, SeverityLevelMessage);
                return (false);
            }
            finally
            {
                sQLCmd.Dispose();
                sQLConnecton.Close();
                GC.Collect();
            }
            return (true);
        }

        /// <summary>
        /// Uses the caller's command, so the caller opens and closes the connection. It loads and
        /// decrypts the first row and returns false after logging if a second row exists or a
        /// required value is invalid. With no rows the properties are left unchanged and the result
        /// is true.
        /// </summary>
        public bool DBReadEncrypted(SQLiteCommand sQCmd)
        {
            Encryption encryption = new Encryption(LWMessenger.encryptionKey, false);

            sQCmd.CommandText = "SELECT * FROM [" + DBTableName + "];";
            SQLiteDataReader sQReader = sQCmd.ExecuteReader();

            try
            {
                if (sQReader.Read())
                {
                    FromMailboxName = encryption.DecryptString((string)(sQReader["FromMailboxName"]));
                    FromMailboxAddress = encryption.DecryptString((string)(sQReader["FromMailboxAddress"]));
                    SubjectText = encryption.DecryptString((string)(sQReader["SubjectText"]));
                    // SQLite hands INTEGER columns back as a boxed long, which must be unboxed as
                    // long before narrowing; a direct int cast would throw InvalidCastException.
                    SMTPServerPortNumber = (int)(long)sQReader["SMTPServerPortNumber"];
                    SMTPConnectionSecurity = encryption.DecryptString((string)(sQReader["SMTPConnectionSecurity"]));
                    SMTPServerAddress = encryption.DecryptString((string)(sQReader["SMTPServerAddress"]));
                    SMTPServerUserName = encryption.DecryptString((string)(sQReader["SMTPServerUserName"]));
                    SMTPServerPassword = encryption.DecryptString((string)(sQReader["SMTPServerPassword"]));

                    // By this point the properties already hold the first row's values, even
                    // though false is returned.
                    if (sQReader.Read())
                    {
                        swDebugLogFile.Write("Extra line in SMTP settings table during Read encrypted settings file", SeverityLevelError);
                        return (false);
                    }

                    // These checks mirror IsSetup but skip the credentials and SubjectText, so a
                    // row with security "NONE" and a blank user name still loads.
                    if (FromMailboxName == "")
                    {
                        swDebugLogFile.Write("SMTP From mailbox name not set during Read encrypted settings file", SeverityLevelError);
                        return (false);
                    }
                    if (FromMailboxAddress == "")
                    {
                        swDebugLogFile.Write("SMTP From mailbox address not set during Read encrypted settings file", SeverityLevelError);
                        return (false);
                    }
                    // Valid ports run from 1 to IPEndPoint.MaxPort (65535); for example, a stored
                    // 0 or 70000 gives false.
                    if ((SMTPServerPortNumber <= 0) || (SMTPServerPortNumber > System.Net.IPEndPoint.MaxPort))
                    {
                        swDebugLogFile.Write("SMTP Server port number out of range during Read encrypted settings file", SeverityLevelError);
                        return (false);
                    }
                    if (SMTPConnectionSecurity == "")
                    {
                        swDebugLogFile.Write("SMTP Connection Security not set during Read encrypted settings file", SeverityLevelError);
                        return (false);
                    }
                    if (SMTPServerAddress == "")
                    {
                        swDebugLogFile.Write("SMTP Server Address not set during Read encrypted settings file", SeverityLevelError);
                        return (false);
                    }
                }
            }
            finally
            {
                // Closes the reader on every exit, including early returns and any exception from
                // decryption or casting, which then reaches the caller.
                sQReader.Close();
            }

            return (true);
        }

        /// <summary>
        /// Empties the table, so the next DBWriteEncrypted finds a count of zero and inserts.
        /// </summary>
        public bool DBDeleteEncrypted()
        {
            SQLiteConnection sQLConnecton = LWMessenger.SetupEncryptedDatabase();
            SQLiteCommand sQLcmd = sQLConnecton.CreateCommand();
            try
            {
                sQLConnecton.Open();
                sQLcmd.CommandText = "DELETE FROM [" + DBTableName + "];";
                sQLcmd.ExecuteNonQuery();
            }
            catch (SQLiteException SQLiteEx)
            {
                swDebugLogFile.Write("SQlite Exception during Delete EMail Server Details " + SQLiteEx.ErrorCode.ToString(), SQLiteEx, SeverityLevelError);
                return (false);
            }
            catch (Exception Excp)
            {
                swDebugLogFile.Write("EMail Generic Exception", Excp, SeverityLevelError);
                return (false);
            }
            finally
            {
                sQLcmd.Dispose();
                sQLConnecton.Close();
                GC.Collect();
            }
            return (true);
        }


        private void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        /// <summary>
        /// Form-specific tags get the class prefix, while GenericTranslate below looks up shared
        /// tags unchanged.
        /// </summary>
        private string Translate(string Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        private string GenericTranslate(string tag)
        {
            return _languageStrings.GenericTranslate(tag);
        }

        /// <summary>
        /// Registers the two defaults that SetLanguageStrings reads and the message that
        /// SendMessage and NetworkCheck throw when setup is incomplete.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultTranslation("BTDLightningWorksMessenger", @"EMail Server default dialog field", @"BTD Lightning Works Messenger");
            AddDefaultTranslation("LightningDetectorMessage", @"EMail Server default dialog field", @"Lightning Detector Message");
            AddDefaultTranslation("EMailServerDetailsHaveNotBeenFullySetup", "Error message", "EMail server details have not been fully setup");
        }

        /// <summary>
        /// Sets FromMailboxName and SubjectText to translated defaults while the server has not
        /// been set up (no From address), so stored values are kept.
        /// </summary>
        public void SetLanguageStrings(LanguageStrings languageStrings)
        {
            _languageStrings = languageStrings;
            if (FromMailboxAddress != "") return;
            FromMailboxName = Translate("BTDLightningWorksMessenger");
            SubjectText = Translate("LightningDetectorMessage");
        }
    }
}
