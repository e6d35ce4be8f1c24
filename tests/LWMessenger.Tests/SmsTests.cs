/*
 * Drives the messenger's SMS settings and sending through its UI against local SMS provider and
 * SMTP servers that the whole test collection shares. Every test goes through UseProvider first:
 * it picks a provider in Settings, saves, and fills in the details dialog that the save opens.
 * Account builds the values typed into that dialog from the account file that the provider server
 * also reads, so the server accepts them. The Routes table ties each route to the program field
 * holding its provider object, the server's provider key and the dialog's property names in typing
 * order. Sent texts and emails are then read back from the server's outbox and the SMTP maildir.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MimeKit;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LW_Messenger.Tests
{
    /// <summary>
    /// Joining this collection makes xUnit pass the shared fixture to the constructor and keeps
    /// these tests from running in parallel with the other classes of the collection, which use the
    /// same servers.
    /// </summary>
    [Collection("Stand-ins")]
    public class SmsTests
    {
        /// <summary>
        /// Shared by every test of the collection; the SMS server starts on the first read of Sms
        /// and the SMTP server on the first read of Smtp.
        /// </summary>
        readonly StandIns standIns;

        public SmsTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        /// <summary>Per route: the program's provider field, the stand-in's provider, the details dialog's fields.</summary>
        static readonly Dictionary<string, (string field, string provider, string[] properties)> Routes = new Dictionary<string, (string, string, string[])>
        {
            // Each property list follows the order of the dialog's text boxes and of the values
            // Account returns, so the first test can compare them element by element; the email
            // route has no provider key because it sends by email rather than to the HTTPS server.
            ["Twilio"] = ("sMSTwilio", "twilio", new[] { "AccountSID", "AuthToken", "SenderID" }),
            ["IntelliSMS"] = ("sMSIntelliSMS", "intellisms", new[] { "AccessKey", "SecretKey", "SenderID" }),
            ["Vonage"] = ("sMSVonage", "vonage", new[] { "ApiKey", "ApiSecret", "SenderID" }),
            ["TextMagicApi"] = ("sMSTextMagicApi", "textmagic", new[] { "UserName", "ApiKey", "SenderID" }),
            ["TextMagicEMail"] = ("sMSTextMagicEMail", null, new[] { "AllowedEMailAddress" }),
        };

        /// <summary>The details dialog's values for a route: the stand-in's account and a sender ID.</summary>
        string[] Account(string route, string wrongSecret = "")
        {
            // The email route has a single field, an allowed sender address, and no row in the
            // account file, so it is answered directly.
            if (route == "TextMagicEMail")
            {
                return new[] { "alerts@example.com" };
            }
            // An account row is provider, name, secret, credit, price, so [1] and [2] are the name
            // and secret that the server checks.
            string[] account = standIns.Sms.Account(Routes[route].provider);
            // Appending wrongSecret to the secret gives credentials the server rejects, which the
            // outage test uses; the sender is a phone number for Twilio and the text LWM for every
            // other route.
            return new[] { account[1], account[2] + wrongSecret, route == "Twilio" ? "+15005550006" : "LWM" };
        }

        /// <summary>Chooses the provider in Settings and saves, then fills in its details as a user does, after its first check.</summary>
        internal static void UseProvider(AppDriver app, string route, params string[] values)
        {
            app.Ui(() =>
            {
                ComboBox providers = app.Get<ComboBox>("SMSServiceProviderComboBox");
                // First throws if the combo box lists no provider whose ProviderName is the route.
                providers.SelectedItem = providers.Items.Cast<SMSBase>().First(p => p.ProviderName == route);
            });
            app.Click("SaveSettingsButton");
            // Saving a newly chosen provider opens its details dialog, matched by the last lambda
            // as any form whose type name starts with SMS and ends with Details; the middle lambda
            // empties its first text box, and the first lambda types the values into the boxes in
            // order, so values must follow the box order.
            app.OkAfterBlank<Form>(f =>
            {
                List<TextBox> boxes = AppDriver.TextBoxes(f);
                for (int i = 0; i < values.Length; i++)
                {
                    boxes[i].Text = values[i];
                }
            }, f => AppDriver.TextBoxes(f)[0].Text = "", f => f.GetType().Name.StartsWith("SMS") && f.GetType().Name.EndsWith("Details"));
            app.Click("EditSMSServiceProviderButton");
        }

        [Theory]
        [InlineData("Twilio")]
        [InlineData("IntelliSMS")]
        [InlineData("Vonage")]
        [InlineData("TextMagicApi")]
        [InlineData("TextMagicEMail")]
        public void DetailsDialogStoresTheAccountAndSettingsMoveTheSenderToIt(string route)
        {
            string[] values = Account(route);
            // The first block configures the route in a fresh program; the second starts a new
            // program on the same data folder, so whatever it reads back must have been saved to
            // disk.
            using (AppDriver app = EMailTests.FirstRun(EMailTests.QuickSenders))
            {
                UseProvider(app, route, values);
                // Assert.Same checks that the route's provider object and the SMS sender's
                // provider are one instance, not two equal objects.
                Assert.Same(app.Get<object>(Routes[route].field), AppDriver.Get(app.Get<object>("sMSSender"), "sMSProvider"));
                Assert.Empty(app.Unanswered);
            }
            // Once the program has closed, the encrypted settings file must not contain the first
            // typed value as plain UTF-8 text, which is the account name or, for the email route,
            // the address.
            Assert.DoesNotContain(values[0], Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(AppDriver.DataFolder, "SettingsEncrypted.db"))));
            using (AppDriver app = new AppDriver().Start())
            {
                object provider = app.Get<object>(Routes[route].field);
                Assert.Same(provider, app.Get<object>("SMSServiceProvider"));
                // After the restart, each property read by its name in Routes order must equal the
                // value typed at the same position.
                Assert.Equal(values, Routes[route].properties.Select(p => (string)AppDriver.Get(provider, p)));
            }
        }

        /// <summary>
        /// Only the HTTPS routes run here; the email route sends through SMTP and is covered by the
        /// next test.
        /// </summary>
        [Theory]
        [InlineData("Twilio")]
        [InlineData("IntelliSMS")]
        [InlineData("Vonage")]
        [InlineData("TextMagicApi")]
        public void SendTestBalanceAndLastStatusComeFromTheProvider(string route)
        {
            SmsProviders sms = standIns.Sms;
            string[] values = Account(route);
            var seen = new List<string>();
            JObject sent;
            using (AppDriver app = EMailTests.FirstRun())
            {
                UseProvider(app, route, values);
                EMailTests.AddRecipient(app, "Ann", "+44 7700 900123", null);
                EMailTests.Select(app, "Ann");
                // The outbox file is shared with earlier tests, so counting it before the send
                // lets Skip(before).Single() pick out exactly this test's message.
                int before = sms.Outbox.Count;
                // Answers are taken in order: the confirmation, then the result box, whose text
                // goes into seen; across the three clicks seen fills as [0] send result, [1]
                // balance, [2] last status.
                app.Answer(AppDriver.Box("Are you sure?", DialogResult.Yes)).Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("SendTestToSelectedButton");
                sent = sms.Outbox.Skip(before).Single();
                app.Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("SMSCheckBalance");
                app.Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("ShowLastSMSMessageStatusButton");
                Assert.Empty(app.Unanswered);
            }
            // The leading plus is trimmed from the recorded number so the check holds whether or
            // not the program sends it; the expected digits are the recipient's number without
            // spaces or plus.
            Assert.Equal(new[] { Routes[route].provider, values[0], values[2], "447700900123" },
                new[] { (string)sent["provider"], (string)sent["account"], (string)sent["from"], ((string)sent["to"]).TrimStart('+') });
            Assert.StartsWith("BTD-200 Notification Test Message. ", (string)sent["text"]);
            Assert.Equal("SMS Message sent successfully", seen[0]);
            // The balance box text starts with the amount followed by a space, e.g. "9.95 GBP"
            // gives 9.95; it must equal the file's credit less the price of each message in the
            // outbox for this account, this test's message included.
            Assert.Equal(sms.Balance(Routes[route].provider), decimal.Parse(seen[1].Split(' ')[0], CultureInfo.InvariantCulture));
            // The last-status box must contain the id the server gave this message.
            Assert.Contains((string)sent["id"], seen[2]);
        }

        [Fact]
        public void TextMagicByEMailSendsThroughTheSmtpServerAndReadsTheApiBalance()
        {
            SmtpServer smtp = standIns.Smtp;
            // The SMTP server is shared, so its maildir is emptied first and Assert.Single below
            // counts only this test's mail.
            smtp.Clear();
            SmsProviders sms = standIns.Sms;
            var seen = new List<string>();
            using (AppDriver app = EMailTests.FirstRun(EMailTests.QuickSenders))
            {
                EMailTests.UseSmtp(app, smtp.Port);
                // The API route is configured before the email route because the balance expected
                // below is the API account's.
                UseProvider(app, "TextMagicApi", Account("TextMagicApi"));
                UseProvider(app, "TextMagicEMail", Account("TextMagicEMail"));
                EMailTests.AddRecipient(app, "Ann", "+44 7700 900123", null);
                EMailTests.Select(app, "Ann");
                app.Answer(AppDriver.Box("Are you sure?", DialogResult.Yes)).Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("SendTestToSelectedButton");
                app.Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("SMSCheckBalance");
                app.Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("ShowLastSMSMessageStatusButton");
                Assert.Empty(app.Unanswered);
            }
            MimeMessage message = Assert.Single(smtp.Received);
            Assert.Equal("alerts@example.com", message.From.Mailboxes.Single().Address);
            // The mail goes from the allowed address to the recipient's number, spaces removed, at
            // the gateway domain.
            Assert.Equal("+447700900123@textmagic.com", message.To.Mailboxes.Single().Address);
            Assert.StartsWith("BTD-200 Notification Test Message. ", message.TextBody);
            // The balance is formatted with two decimals and the currency; the email route's last
            // status is a fixed text.
            Assert.Equal(new[] { "SMS Message sent successfully", sms.Balance("textmagic").ToString("0.00") + " GBP", "TextMagicEmail last status: not implemented" }, seen);
        }

        /// <summary>
        /// Nothing listening is a network error: the test send says so, and the sender thread retries its check until
        /// the provider answers again. Wrong credentials are a permanent error.
        /// </summary>
        [Theory]
        [InlineData("Twilio")]
        [InlineData("IntelliSMS")]
        [InlineData("Vonage")]
        [InlineData("TextMagicApi")]
        public void OutageIsRetriedAndWrongCredentialsArePermanent(string route)
        {
            SmsProviders sms = standIns.Sms;
            var seen = new List<string>();
            // No startup delay and a one-second retry interval make the sender thread check the
            // provider soon enough for the lamp waits to see each change.
            using (AppDriver app = EMailTests.FirstRun("[SMSSender]\nStartupDelayms=0\nRetryIntervalSeconds=1\n"))
            {
                UseProvider(app, route, Account(route));
                EMailTests.AddRecipient(app, "Ann", "+44 7700 900123", null);
                EMailTests.Select(app, "Ann");
                app.Click("StopAllMessagesCheckBox");
                app.Click("StopAllSMSMessagesCheckBox");
                // With the server still running, the sender's check lights the lamp with Success
                // before the server is stopped.
                EMailTests.LampShows(app, true, "Success|");
                // From here nothing listens on the server's port; the finally restarts the server
                // even if an assertion fails, so later tests of the collection find it on the same
                // port.
                sms.Stop();
                try
                {
                    app.Answer(AppDriver.Box("Are you sure?", DialogResult.Yes)).Answer(AppDriver.Box(null, DialogResult.OK, seen));
                    // With nothing listening, the test send fails as a network error, and its text
                    // becomes seen[0].
                    app.Click("SendTestToSelectedButton");
                    // Stopping and restarting SMS makes the sender check the provider at once.
                    app.Click("StopAllSMSMessagesCheckBox");
                    app.Click("StopAllSMSMessagesCheckBox");
                    EMailTests.LampShows(app, true, "NetworkError|Network Error");
                }
                finally
                {
                    SmsProviders.Up();
                }
                // Once the server is back, the sender's one-second retry returns the lamp to
                // Success without any click.
                EMailTests.LampShows(app, true, "Success|");

                // Saving the route again with a wrong secret makes the server reject the
                // credentials; the lamp shows a permanent error, and the next test send puts the
                // send-error text into seen[1].
                UseProvider(app, route, Account(route, "-wrong"));
                EMailTests.LampShows(app, true, "PermanentError|Permanent Error");
                app.Answer(AppDriver.Box("Are you sure?", DialogResult.Yes)).Answer(AppDriver.Box(null, DialogResult.OK, seen));
                app.Click("SendTestToSelectedButton");
                Assert.Empty(app.Unanswered);
            }
            Assert.StartsWith("SMS Network Error. Failed to send message", seen[0]);
            Assert.StartsWith("SMS Send Error. Failed to send message", seen[1]);
        }
    }
}
