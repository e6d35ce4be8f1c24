using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using BRATEVEL.XMLClientSettings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LW_Messenger.Tests
{
    /// <summary>
    /// Server states into the six queues. The sender threads are held back (their start-up delay outlasts the test), so
    /// what the status timer queues stays to be seen.
    /// </summary>
    public class NotificationTests
    {
        /// <summary>
        /// Start-up delays of 600000 ms (ten minutes) for both senders, appended to the test's ini
        /// text.
        /// </summary>
        const string HeldSenders = "[EMailSender]\nStartupDelayms=600000\n[SMSSender]\nStartupDelayms=600000\n";
        /// <summary>
        /// Field names of the six SourceDestInfo objects: one per channel (SMS, e-mail) and
        /// notification type (alert, warning, fault).
        /// </summary>
        static readonly string[] AllQueues = { "sMSAlertQueues", "sMSWarningQueues", "sMSFaultQueues", "eMailAlertQueues", "eMailWarningQueues", "eMailFaultQueues" };

        /// <summary>The names in a queue, e.g. "sMSAlertQueues" "On".</summary>
        static string Queue(AppDriver app, string queues, string onOff)
        {
            // Reads the private On or Off queue by name and joins the names in queue order with
            // commas, so an empty queue reads as "".
            return app.Ui(() => string.Join(",", ((BlockingCollection<Recipient>)AppDriver.Get(app.Get<SourceDestInfo>(queues), onOff + "Queue")).Select(r => r.RecipientName)));
        }

        /// <summary>Connected, the three stop boxes (ticked after a first run) unticked, the time control window open or shut.</summary>
        internal static void Ready(AppDriver app, BtdStandIn server, bool licence, bool timeControlActive)
        {
            // With the licence, ConnectActivated is used. Otherwise a plain connect, followed by a
            // wait until the connection shows.
            if (licence)
            {
                Detector.ConnectActivated(app, server);
            }
            else
            {
                Detector.Connect(app, server);
                app.Until(() => Detector.Connected(app));
            }
            // One click each unticks the three stop boxes, which a first run leaves ticked.
            foreach (string stop in new[] { "StopAllMessagesCheckBox", "StopAllSMSMessagesCheckBox", "StopAllEMailMessagesCheckBox" })
            {
                app.Click(stop);
            }
            TimeControlWindow(app, timeControlActive);
        }

        /// <summary>The Don't-send From-Until window set around this hour, or set empty.</summary>
        internal static void TimeControlWindow(AppDriver app, bool active)
        {
            app.Ui(() =>
            {
                MiscSettings settings = app.Get<MiscSettings>("miscSettings");
                // The window starts at the top of the current hour. Until is two hours later
                // modulo 24, so at 23:00 the window runs from 23:00 to 01:00 across midnight.
                // Inactive sets both ends to 00:00.
                TimeSpan now = new TimeSpan(DateTime.Now.Hour, 0, 0);
                settings.TimeControlFrom = active ? now : new TimeSpan(0, 0, 0);
                settings.TimeControlUntil = active ? new TimeSpan((now.Hours + 2) % 24, 0, 0) : new TimeSpan(0, 0, 0);
                // The changed settings are written back into the form's field by name, so the next
                // status tick uses them.
                app.Set("miscSettings", settings);
            });
        }

        /// <summary>Waits until each queue ("sMSAlertQueues On=Ann,Bob") holds the names given.</summary>
        static void Expect(AppDriver app, params string[] queues)
        {
            // Expected values are the text after '=', e.g. "sMSAlertQueues On=Ann,Bob" gives
            // "Ann,Bob", and "sMSWarningQueues On=" gives "".
            string[] expected = queues.Select(q => q.Substring(q.IndexOf('=') + 1)).ToArray();
            string[] found = null;
            try
            {
                // Each spec is split: the word before the space is the field name, and the word
                // between the space and '=' picks On or Off. found keeps the last reading, polled
                // with a limit of 5000.
                app.Until(() => (found = queues.Select(q => Queue(app, q.Split(' ')[0], q.Split(' ', '=')[1])).ToArray()).SequenceEqual(expected), 5000);
            }
            catch (Exception)
            {
                // When the wait fails, comparing the last reading shows which queue differed
                // instead of only a timeout.
                Assert.Equal(expected, found);
            }
        }

        [Fact]
        public void ServerStatesQueueTheRecipientsWithMatchingFlagsAndClearThemLater()
        {
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = Detector.Start(HeldSenders + "[Delays]\nClearQueueSeconds=3\n"))
            {
                // Licensed, with the time control window open around the current hour.
                Ready(app, server, true, true);
                // Worked through the rules below: alert SMS gets the first two recipients. The
                // third is disabled, the fourth has time control inside the open window, and the
                // fifth has alerts off and no SMS. Alert e-mail gets only the first, and warnings
                // skip the second, which has warnings off.
                Detector.AddRecipient(app, "Ann", r => { r.SendSMS = r.SendEMail = r.SendFaults = true; });
                Detector.AddRecipient(app, "Bob", r => { r.SendSMS = true; r.SendWarnings = false; });
                Detector.AddRecipient(app, "Cy", r => { r.SendSMS = r.SendEMail = r.SendFaults = true; r.RecipientEnabled = false; });
                Detector.AddRecipient(app, "Di", r => { r.SendSMS = r.SendEMail = r.SendFaults = true; r.TimeControl = true; });
                Detector.AddRecipient(app, "Ed", r => { r.SendEMail = r.SendFaults = true; r.SendAlerts = r.SendWarnings = false; });

                server.Send("alert on");
                // The empty specs check that an alert alone leaves the warning and fault queues
                // untouched.
                Expect(app, "sMSAlertQueues On=Ann,Bob", "eMailAlertQueues On=Ann", "sMSWarningQueues On=", "sMSFaultQueues On=", "eMailFaultQueues On=");
                server.Send("warning on");
                Expect(app, "sMSWarningQueues On=Ann", "eMailWarningQueues On=Ann");
                server.Send("fault main 2");
                // The fault goes by e-mail to the first and fifth recipients, the fifth having
                // faults on and e-mail on. By SMS it reaches only the first.
                Expect(app, "sMSFaultQueues On=Ann", "eMailFaultQueues On=Ann,Ed");
                // The cleared state queues its own messages; those of its start wait to be sent as well.
                server.Send("alert off");
                // The Off queue takes the same recipients as the On queue had, and the On queue
                // keeps its entries.
                Expect(app, "sMSAlertQueues Off=Ann,Bob", "sMSAlertQueues On=Ann,Bob", "eMailAlertQueues Off=Ann");
                // ClearQueueSeconds after the alert ended, its queues are dropped; the warning's are kept.
                Expect(app, "sMSAlertQueues Off=", "sMSAlertQueues On=", "eMailAlertQueues Off=", "eMailAlertQueues On=", "sMSWarningQueues On=Ann");
            }
        }

        [Fact]
        public void WithoutTheLicenceNothingIsQueuedAndTheLampsSaySo()
        {
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = Detector.Start(HeldSenders))
            {
                Ready(app, server, false, false);
                Detector.AddRecipient(app, "Ann", r => { r.SendSMS = r.SendEMail = r.SendFaults = true; });
                server.Send("alert on");
                server.Send("warning on");
                server.Send("fault main 2");
                // Waits until all three states are active, then sleeps so the status timer has run
                // with them before anything is checked.
                app.Until(() => app.Get<bool>("_AlertActive") && app.Get<bool>("_WarningActive") && app.Get<bool>("_FaultActive"));
                System.Threading.Thread.Sleep(1500);
                foreach (string box in new[] { "Alert", "Warning", "BTD" })
                {
                    Assert.Equal("Licence not activated", Detector.Text(app, box + "StatusLabel"));
                }
                // Twelve empty specs: the On and Off queue of each of the six objects.
                Expect(app, AllQueues.SelectMany(q => new[] { q + " On=", q + " Off=" }).ToArray());

                // With the licence, the fault that stands is queued at once.
                Detector.Activate(app);
                // Only the listed queues are checked; activation queues the standing fault on both
                // channels and the standing alert by SMS.
                Expect(app, "sMSFaultQueues On=Ann", "eMailFaultQueues On=Ann", "sMSAlertQueues On=Ann");
            }
        }

        /// <summary>
        /// The two flags say whether the SMS or e-mail queue should still hold the recipient after
        /// the given stop box is ticked.
        /// </summary>
        [Theory]
        [InlineData("StopAllMessagesCheckBox", false, false)]
        [InlineData("StopAllSMSMessagesCheckBox", false, true)]
        [InlineData("StopAllEMailMessagesCheckBox", true, false)]
        public void StopBoxesEmptyTheirQueuesAndQueueNothing(string stop, bool sms, bool eMail)
        {
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = Detector.Start(HeldSenders))
            {
                Ready(app, server, true, false);
                Detector.AddRecipient(app, "Ann", r => { r.SendSMS = r.SendEMail = true; });
                server.Send("alert on");
                Expect(app, "sMSAlertQueues On=Ann", "eMailAlertQueues On=Ann");
                // Ticking the stop box empties its channel's queues; the stop-all box empties
                // both.
                app.Click(stop);
                Expect(app, "sMSAlertQueues On=" + (sms ? "Ann" : ""), "eMailAlertQueues On=" + (eMail ? "Ann" : ""));
                server.Send("alert off");
                app.Until(() => !app.Get<bool>("_AlertActive"));
                // Gives the status timer a tick after the alert ended, so any Off entries would
                // have been queued.
                System.Threading.Thread.Sleep(1100);
                Expect(app, "sMSAlertQueues Off=" + (sms ? "Ann" : ""), "eMailAlertQueues Off=" + (eMail ? "Ann" : ""));
                // The global-disable line appears only when neither channel kept the recipient,
                // that is, for the stop-all box.
                Assert.Equal(!sms && !eMail, Detector.Text(app, "ActivityTextBox").Contains("Messages not queued due to a global disable"));
            }
        }
    }

    /// <summary>SourceDestInfo's own rules, on one queue pair and a list of recipients.</summary>
    public class QueueRuleTests
    {
        /// <summary>
        /// Every output is switched off, so these tests write no log anywhere.
        /// </summary>
        static readonly GenericLogFile Log = new GenericLogFile
        {
            FileOptions = GenericLogFile.OptionFlags.None,
            ConsoleOptions = GenericLogFile.OptionFlags.None,
            TextBoxOptions = GenericLogFile.OptionFlags.None,
            MessageBoxOptions = GenericLogFile.OptionFlags.None
        };

        /// <summary>
        /// An alert queue pair on its own. The empty path gives LanguageStrings no database, and
        /// 7200 seconds keeps queues from expiring unless a test passes less.
        /// </summary>
        static SourceDestInfo Queues(bool eMail, int clearQueueSeconds = 7200)
        {
            LanguageStrings languageStrings = new LanguageStrings("", Log);
            SourceDestInfo queues = new SourceDestInfo(languageStrings, eMail, LWMessenger.NotificationTypes.Alert, clearQueueSeconds, Log);
            queues.SetLanguageStrings(languageStrings, "On", "Off", "On via", "Off via");
            return queues;
        }

        static ListView List(params Action<Recipient>[] recipients)
        {
            ListView list = new ListView();
            foreach (Action<Recipient> set in recipients)
            {
                // Defaults are SMS on and no time control, named R0, R1 and so on by position.
                // Each action then overrides them, and the recipient is carried in the item's Tag.
                Recipient r = new Recipient(Log) { RecipientName = "R" + list.Items.Count, SendSMS = true, TimeControl = false };
                set(r);
                list.Items.Add(new ListViewItem(r.RecipientName) { Tag = r });
            }
            return list;
        }

        static int Count(SourceDestInfo queues, string onOff)
        {
            return ((BlockingCollection<Recipient>)AppDriver.Get(queues, onOff + "Queue")).Count;
        }

        /// <summary>
        /// Flags are matched as words with Contains. "stopped" and "window" set NotificationCheck's
        /// first two arguments, and the third is true for the state being on. For example, a
        /// time-controlled recipient is left out only while the window is open.
        /// </summary>
        [Theory]
        [InlineData("enabled sms alerts", "sms", "", true)]
        [InlineData("sms alerts", "sms", "", false)]
        [InlineData("enabled email alerts", "sms", "", false)]
        [InlineData("enabled email alerts", "email", "", true)]
        [InlineData("enabled sms warnings faults", "sms", "", false)]
        [InlineData("enabled sms alerts timecontrol", "sms", "window", false)]
        [InlineData("enabled sms alerts timecontrol", "sms", "", true)]
        [InlineData("enabled sms alerts", "sms", "stopped", false)]
        public void ARecipientIsQueuedOnlyAsItsFlagsTimeControlAndTheStopsAllow(string flags, string channel, string conditions, bool queued)
        {
            SourceDestInfo queues = Queues(channel == "email");
            queues.NotificationCheck(conditions.Contains("stopped"), conditions.Contains("window"), true, List(r =>
            {
                r.RecipientEnabled = flags.Contains("enabled");
                r.SendSMS = flags.Contains("sms");
                r.SendEMail = flags.Contains("email");
                r.SendAlerts = flags.Contains("alerts");
                r.SendWarnings = flags.Contains("warnings");
                r.SendFaults = flags.Contains("faults");
                r.TimeControl = flags.Contains("timecontrol");
            }));
            Assert.Equal(queued ? 1 : 0, Count(queues, "On"));
        }

        [Fact]
        public void OnlyAChangeOfStateQueues()
        {
            SourceDestInfo queues = Queues(false);
            ListView list = List(r => { }, r => { });
            queues.NotificationCheck(false, false, true, list);
            // The second call with the state still on is no change, so the two recipients are not
            // queued twice.
            queues.NotificationCheck(false, false, true, list);
            Assert.Equal(2, Count(queues, "On"));
            queues.NotificationCheck(false, false, false, list);
            queues.NotificationCheck(false, false, false, list);
            // The Off queue takes both recipients once, and the On queue keeps its two.
            Assert.Equal("2 2", Count(queues, "On") + " " + Count(queues, "Off"));
            // A new start empties both queues and queues afresh; a message taken before it is marked stale.
            Assert.True(queues.OnTryTake(out Recipient taken, 0));
            queues.NotificationCheck(false, false, true, list);
            Assert.Equal("2 0", Count(queues, "On") + " " + Count(queues, "Off"));
            Assert.True(queues.QueueClearedSinceTake);
        }

        [Fact]
        public void QueuesExpireAfterTheStateEndsAndEmptyWhileStopped()
        {
            // An e-mail queue pair that expires one second after its state ends.
            SourceDestInfo queues = Queues(true, 1);
            ListView list = List(r => r.SendEMail = true);
            queues.NotificationCheck(false, false, true, list);
            queues.TimeoutClearQueueCheck(false, true, list);
            queues.NotificationCheck(false, false, false, list);
            queues.TimeoutClearQueueCheck(false, false, list);
            // While the state was on, and right after it ended, nothing was dropped.
            Assert.Equal("1 1", Count(queues, "On") + " " + Count(queues, "Off"));
            // 1100 ms passes the one-second expiry, so the next check drops both queues.
            System.Threading.Thread.Sleep(1100);
            queues.TimeoutClearQueueCheck(false, false, list);
            Assert.Equal("0 0", Count(queues, "On") + " " + Count(queues, "Off"));

            queues.NotificationCheck(false, false, true, list);
            // A first argument of true empties the On queue even though the state is still on.
            queues.TimeoutClearQueueCheck(true, true, list);
            Assert.Equal(0, Count(queues, "On"));
        }
    }

    /// <summary>The sender threads send what the server's states queue, by e-mail and by SMS, to the local stand-ins.</summary>
    [Collection("Stand-ins")]
    public class NotificationSendTests
    {
        readonly StandIns standIns;

        public NotificationSendTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        [Fact]
        public void SenderThreadsSendTheQueuedNotificationsHonouringTheStops()
        {
            SmsProviders sms = standIns.Sms;
            SmtpServer smtp = standIns.Smtp;
            smtp.Clear();
            string[] account = sms.Account("twilio");
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = EMailTests.FirstRun(Detector.Ini + EMailTests.QuickSenders + "[EMailSender]\nRetryIntervalSeconds=1\n"))
            {
                EMailTests.UseSmtp(app, smtp.Port);
                SmsTests.UseProvider(app, "Twilio", account[1], account[2], "+15005550006");
                NotificationTests.Ready(app, server, true, false);
                EMailTests.AddRecipient(app, "Ann", "+44 7700 900123", "ann@example.com");
                int sent = sms.Outbox.Count;

                server.Send("alert on");
                // Each state should reach the recipient once by e-mail and once by SMS.
                app.Until(() => smtp.Received.Count == 1 && sms.Outbox.Count == sent + 1);
                server.Send("alert off");
                app.Until(() => smtp.Received.Count == 2 && sms.Outbox.Count == sent + 2);
                // Only the first sentence of each body is compared.
                Assert.Equal(new[] { "Lightning Alert Issued", "Lightning Alert Cleared" }, smtp.Received.Select(m => m.TextBody.Split('.')[0]));
                Assert.Equal(new[] { "ann@example.com" }, smtp.Received.SelectMany(m => m.To.Mailboxes).Select(m => m.Address).Distinct());
                JObject[] texts = sms.Outbox.Skip(sent).ToArray();
                Assert.Equal(new[] { "Lightning Alert Issued", "Lightning Alert Cleared" }, texts.Select(t => ((string)t["text"]).Split('.')[0]));
                // The number is compared without its leading plus.
                Assert.All(texts, t => Assert.Equal("447700900123", ((string)t["to"]).TrimStart('+')));
                EMailTests.LampShows(app, true, "Success|");
                EMailTests.LampShows(app, false, "Success|");

                // With SMS stopped, the warning goes by e-mail only.
                app.Click("StopAllSMSMessagesCheckBox");
                server.Send("warning on");
                app.Until(() => smtp.Received.Count == 3);
                // Gives the SMS sender time to act; the SMS count staying at its earlier value
                // shows the stop held.
                System.Threading.Thread.Sleep(1500);
                Assert.Equal(sent + 2, sms.Outbox.Count);

                // A message still being retried when the time control window opens is dropped (Ann has time control).
                EMailTests.UseSmtp(app, smtp.Port, "SSL/TLS", "alarm", "pass123");
                server.Send("warning off");
                EMailTests.LampShows(app, false, "NetworkError|Network Error");
                NotificationTests.TimeControlWindow(app, true);
                app.Until(() => Detector.Text(app, "ActivityTextBox").Contains("messages not sent due to time control"));
                EMailTests.UseSmtp(app, smtp.Port);
                // After the working settings return, the dropped message is still not delivered.
                System.Threading.Thread.Sleep(1500);
                Assert.Equal(3, smtp.Received.Count);

                // Messages still being retried when all sending is stopped and started again between two status ticks
                // (the window's thread is held for them) are dropped, and both senders go on with the next ones.
                app.Click("StopAllSMSMessagesCheckBox");
                NotificationTests.TimeControlWindow(app, false);
                EMailTests.UseSmtp(app, smtp.Port, "SSL/TLS", "alarm", "pass123");
                sms.Stop();
                try
                {
                    server.Send("warning on");
                    EMailTests.LampShows(app, false, "NetworkError|Network Error");
                    EMailTests.LampShows(app, true, "NetworkError|Network Error");
                    CheckBox stopAll = app.Get<CheckBox>("StopAllMessagesCheckBox");
                    // Both changes happen inside one call on the window's thread, with a 2000 ms
                    // sleep between them.
                    app.Ui(() => { stopAll.Checked = true; System.Threading.Thread.Sleep(2000); stopAll.Checked = false; });
                }
                finally
                {
                    SmsProviders.Up();
                }
                EMailTests.UseSmtp(app, smtp.Port);
                server.Send("warning off");
                // Up to 20000 for both senders to leave their dropped retries and deliver the
                // cleared warning.
                app.Until(() => smtp.Received.Count == 4 && sms.Outbox.Count == sent + 3, 20000);
                Assert.EndsWith("Warning Cleared", smtp.Received[3].TextBody.Split('.')[0]);
                Assert.EndsWith("Warning Cleared", ((string)sms.Outbox.Last()["text"]).Split('.')[0]);
                Assert.Empty(app.Unanswered);
            }
        }
    }
}
