/*
 * Drives the running messenger through its forms with AppDriver to check e-mail: server details
 * are entered in Edit Email Server Details, recipients are added and selected in the Recipients
 * list, and test messages go to an SMTP server from the shared fixture. The helpers must be called
 * in the order a user would act: start the app, set the server, add recipients, then press a send
 * button. Each message box a click will raise is given an answer before that click, and an empty
 * app.Unanswered afterwards shows that every expected box appeared. LampShows polls because the
 * sender threads change their status on their own schedule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MimeKit;
using Xunit;

namespace LW_Messenger.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, so these tests take turns with the
    /// shared SMTP server, and xUnit passes the StandIns instance to the constructor.
    /// </summary>
    [Collection("Stand-ins")]
    public class EMailTests
    {
        /// <summary>Sender threads that start at once and check the network every second.</summary>
        internal const string QuickSenders = "[EMailSender]\nStartupDelayms=0\nNetworkCheckTimeSeconds=1\n" +
                                             "[SMSSender]\nStartupDelayms=0\nNetworkCheckTimeSeconds=1\n" +
                                             "[SMSProviders]\nSMSTextMagicEMailEnabled=true\n";

        readonly StandIns standIns;

        public EMailTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        /// <summary>
        /// A first run; right after it the Settings tab counts as unsaved (the start-up language is not yet the one
        /// read), so leaving the tab asks whether to drop the changes: yes.
        /// </summary>
        internal static AppDriver FirstRun(string ini = "")
        {
            // Answer returns the driver, so callers can chain further answers onto the one queued
            // here.
            return AppDriver.FirstRun(ini).Answer(AppDriver.Box("Settings have not been saved", DialogResult.Yes));
        }

        /// <summary>Edit Email Server Details, filled in and confirmed as a user does, after its first check.</summary>
        internal static void UseSmtp(AppDriver app, int port, string security = "None", string user = "", string password = "")
        {
            // The first action fills the dialog and the second empties FromMailboxNameTextBox, so
            // the dialog's first check meets a blank form before the filled values are confirmed.
            app.OkAfterBlank<EMailServerDetails>(d =>
            {
                d.FromMailboxNameTextBox.Text = "Site Alarm";
                d.FromMailboxAddressTextBox.Text = "alarm@example.com";
                d.SubjectTextTextBox.Text = "Lightning at the site";
                d.SMTPServerAddressTextBox.Text = "127.0.0.1";
                d.SMTPServerPortNumberTextBox.Text = port.ToString();
                ((ComboBox)AppDriver.Get(d, "SMTPConnectionSecurityComboBox")).SelectedItem = security;
                d.SMTPServerUserNameTextBox.Text = user;
                d.SMTPServerPasswordTextBox.Text = password;
            }, d => d.FromMailboxNameTextBox.Text = "");
            // The click comes last so that the dialog handling set up above is already in place
            // when the dialog opens.
            app.Click("EditEmailServerDetailsButton");
        }

        internal static void AddRecipient(AppDriver app, string name, string mobile, string eMail, bool enabled = true)
        {
            app.OkAfterBlank<RecipientDetails>(d =>
            {
                d.RecipientNameTextBox.Text = name;
                d.RecipientEnabledCheckBox.Checked = enabled;
                // A null mobile or e-mail turns that channel off and leaves its box empty.
                d.SendSMSCheckBox.Checked = mobile != null;
                d.MobilePhoneNumberTextBox.Text = mobile ?? "";
                d.SendEMailCheckBox.Checked = eMail != null;
                d.EMailAddressTextBox.Text = eMail ?? "";
            }, d => d.RecipientNameTextBox.Text = "");
            app.Click("AddRecipientButton");
        }

        internal static void Select(AppDriver app, string recipient)
        {
            // Runs on the UI thread. First throws if no item's text matches, so the recipient must
            // already have been added.
            app.Ui(() => app.Get<ListView>("RecipientsListView").Items.Cast<ListViewItem>().First(i => i.Text == recipient).Selected = true);
        }

        /// <summary>
        /// Waits until a sender thread's last status and the text beside its lamp are the expected ones; if they are not,
        /// the program's debug log says why.
        /// </summary>
        internal static void LampShows(AppDriver app, bool sms, string expected)
        {
            // Holds the last reading, so a failure reports what the lamp showed at the end of the
            // wait.
            string shown = "";
            // Polls every 100 ms for up to 15 seconds.
            for (DateTime end = DateTime.Now.AddSeconds(15); DateTime.Now < end; Thread.Sleep(100))
            {
                // Builds "status|label", for example "PermanentError|Permanent Error", or
                // "Success|" when the label is empty; the sender object is picked by channel.
                shown = app.Ui(() => AppDriver.Get(app.Get<object>(sms ? "sMSSender" : "eMailSender"), "LastSendStatus") + "|" +
                                     app.Get<Label>(sms ? "SMSStatusLabel" : "EMailStatusLabel").Text);
                if (shown == expected)
                {
                    break;
                }
            }
            // Lines still waiting in the debug log's buffer are added after the text box contents,
            // so the failure message shows the whole log.
            var pending = (StringBuilder)AppDriver.Get(app.Get<object>("_swDebugLogFile"), "textBoxPending");
            // The buffer is locked while it is turned into the message string.
            lock (pending)
            {
                Assert.True(shown == expected, "Lamp " + shown + " instead of " + expected + "; debug log:\n" +
                    app.Ui(() => app.Get<TextBox>("SoftwareDebugTextBox").Text) + pending);
            }
        }

        [Fact]
        public void ServerDetailsAreStoredEncryptedAndKeptAtStartAndLanguageChange()
        {
            // Disposing closes the app, so the settings file is complete before it is read below.
            using (AppDriver app = FirstRun())
            {
                UseSmtp(app, 2525, "STARTTLS", "alarm", "pass123");
                Assert.Empty(app.Unanswered);
            }
            // The subject must not appear as plain UTF-8 text anywhere in the settings database.
            Assert.DoesNotContain("Lightning at the site", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(AppDriver.DataFolder, "SettingsEncrypted.db"))));
            // A second start reads the saved settings instead of running the first-run set-up.
            using (AppDriver app = new AppDriver().Start())
            {
                EMailServer server = app.Get<EMailServer>("eMailServer");
                Func<string> details = () => string.Join("|", server.FromMailboxName, server.FromMailboxAddress, server.SubjectText,
                    server.SMTPServerAddress, server.SMTPServerPortNumber, server.SMTPConnectionSecurity, server.SMTPServerUserName, server.SMTPServerPassword);
                const string stored = "Site Alarm|alarm@example.com|Lightning at the site|127.0.0.1|2525|STARTTLS|alarm|pass123";
                Assert.Equal(stored, details());
                // What a change of language runs.
                app.Ui(() => app.Call("SetLanguageFromDBName"));
                // Reloading the language must leave every server detail unchanged.
                Assert.Equal(stored, details());
            }
        }

        [Theory]
        [InlineData("None", true)]
        [InlineData("STARTTLS", false)]
        [InlineData("SSL/TLS", false)]
        public void OnlyAServerWithoutSecurityIsSetUpWithoutUserNameAndPassword(string security, bool setUp)
        {
            // Built directly, without the UI; no user name or password is given.
            var server = new EMailServer(null)
            {
                FromMailboxName = "Site Alarm",
                FromMailboxAddress = "alarm@example.com",
                SMTPServerAddress = "127.0.0.1",
                SMTPServerPortNumber = 25,
                SMTPConnectionSecurity = security
            };
            // Without credentials, only the "None" row counts as set up; STARTTLS and SSL/TLS are
            // expected to be refused.
            Assert.Equal(setUp, server.IsSetup());
        }

        [Fact]
        public void SendTestToSelectedArrivesAtTheSmtpServer()
        {
            SmtpServer smtp = standIns.Smtp;
            // Empties messages left by earlier tests, because the server is shared.
            smtp.Clear();
            var seen = new List<string>();
            using (AppDriver app = FirstRun())
            {
                UseSmtp(app, smtp.Port);
                AddRecipient(app, "Ann", null, "ann@example.com");
                Select(app, "Ann");
                // The first answer confirms the send; the second accepts any text and records it
                // in seen.
                app.Answer(AppDriver.Box("Are you sure?", DialogResult.Yes)).Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("SendTestToSelectedButton");
                Assert.Empty(app.Unanswered);
            }
            Assert.Equal(new[] { "EMail Message sent successfully" }, seen);
            MimeMessage message = Assert.Single(smtp.Received);
            Assert.Equal("Site Alarm alarm@example.com", Mailbox(message.From));
            Assert.Equal("Ann ann@example.com", Mailbox(message.To));
            Assert.Equal("Lightning at the site", message.Subject);
            // The body is the fixed test sentence, then one more sentence without periods, ending
            // in ". ".
            Assert.Matches(@"^BTD-200 Notification Test Message\. [^.]+\. $", message.TextBody);
        }

        static string Mailbox(InternetAddressList list)
        {
            // Single throws unless the list holds exactly one mailbox.
            MailboxAddress address = list.Mailboxes.Single();
            return address.Name + " " + address.Address;
        }

        [Fact]
        public void SendTestToAllSendsToEachEnabledRecipient()
        {
            SmtpServer smtp = standIns.Smtp;
            smtp.Clear();
            var seen = new List<string>();
            using (AppDriver app = FirstRun())
            {
                UseSmtp(app, smtp.Port);
                AddRecipient(app, "Ann", null, "ann@example.com");
                // Bob is disabled, so his e-mail is not sent even though his address is set.
                AddRecipient(app, "Bob", "+44 7700 900124", "bob@example.com", false);
                AddRecipient(app, "Cid", null, "cid@example.com");
                app.Answer(AppDriver.Box("Are you sure?", DialogResult.Yes, seen)).Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("SendTestToAllButton");
                Assert.Empty(app.Unanswered);
            }
            // The confirmation counts 2 e-mails (Ann and Cid) and 0 SMS, although Bob has a mobile
            // number.
            Assert.StartsWith("2 EMails and" + Environment.NewLine + "0 SMS messages", seen[0]);
            Assert.Equal("2 EMails sent successfully", seen[1]);
            // Addresses are sorted because the send order is not fixed.
            Assert.Equal(new[] { "ann@example.com", "cid@example.com" }, smtp.Received.Select(m => m.To.Mailboxes.Single().Address).OrderBy(a => a));
        }

        /// <summary>
        /// The e-mail sender and TextMagic by e-mail check the SMTP server the same way: a server that answers is a
        /// success, a refused connection is not one of the socket errors the program retries, so it is a permanent
        /// error, and a failed TLS handshake is a network error.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NetworkCheckAndLampFollowTheSmtpServer(bool textMagicByEMail)
        {
            SmtpServer smtp = standIns.Smtp;
            using (AppDriver app = FirstRun(QuickSenders))
            {
                UseSmtp(app, smtp.Port);
                if (textMagicByEMail)
                {
                    // Routes SMS through TextMagic by e-mail, which uses the same SMTP server.
                    SmsTests.UseProvider(app, "TextMagicEMail", "alerts@example.com");
                }
                app.Click("StopAllMessagesCheckBox");
                app.Click(textMagicByEMail ? "StopAllSMSMessagesCheckBox" : "StopAllEMailMessagesCheckBox");
                LampShows(app, textMagicByEMail, "Success|");
                // A stopped server refuses connections, which the summary above maps to a
                // permanent error.
                smtp.Stop();
                try
                {
                    LampShows(app, textMagicByEMail, "PermanentError|Permanent Error");
                }
                finally
                {
                    // Restarted even if the wait fails, so later tests still have a server.
                    smtp.Start();
                }
                // This server takes plain connections, so asking for SSL/TLS fails the handshake,
                // which shows as a network error.
                UseSmtp(app, smtp.Port, "SSL/TLS", "alarm", "pass123");
                LampShows(app, textMagicByEMail, "NetworkError|Network Error");
                // Back to no security, the lamp must return to success.
                UseSmtp(app, smtp.Port);
                LampShows(app, textMagicByEMail, "Success|");
                Assert.Empty(app.Unanswered);
            }
        }
    }
}
