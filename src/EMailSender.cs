/*
 * Runs a background state machine that takes recipients from e-mail queues and sends one message
 * at a time through an EMailServer, writing progress to the activity and debug logs.
 * StartEMailSenderHandler stores the three SourceDestInfo queue sets and the server, then starts a
 * worker loop. In Idle the worker polls the queues and decides when to probe the network. In
 * SendingEMail it sends or retries the message it took. In NetworkCheck it probes the server once
 * and returns to Idle. The taken recipient and its texts stay in fields until AttemptSend
 * finishes, and LastSendStatus carries the last outcome between states.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using System.Threading;

namespace LW_Messenger
{
    class EMailSender
    {
        private LanguageStrings _languageStrings = null!;

        /// <summary>
        /// Prefix added to every tag in Translate and AddDefaultTranslation, so the tag
        /// "EMailRetryTimeout" is stored and looked up as "LWM_EMailSender_EMailRetryTimeout".
        /// </summary>
        private const string languageTagPrefix = "LWM_EMailSender_";

        #region private variable declarations
        /// <summary>
        /// Idle polls the queues, SendingEMail holds one taken recipient until it is sent or
        /// dropped, and NetworkCheck runs one server probe. The loop runs until the state is
        /// Exiting and sets Initialisation once it has ended.
        /// </summary>
        private enum EMailSenderState
        {
            Initialisation,
            Idle,
            SendingEMail,
            NetworkCheck,
            Exiting
        }

        /// <summary>
        /// NetworkError is the only outcome that leads to retries; Success and PermanentError leave
        /// the worker idle with no retry pending.
        /// </summary>
        public enum SendStatus
        {
            Unknown,
            Success,
            NetworkError,
            PermanentError
        }

        public SendStatus LastSendStatus { get; private set; } = SendStatus.Unknown;

        private readonly GenericLogFile swDebugLogFile;
        private readonly LWMessenger mainForm;

        private readonly GenericLogFile activityLogFile;

        /// <summary>
        /// Written only on the worker's path, either directly or through SetIdleState; the loop in
        /// StartEMailSenderHandler dispatches on it on each pass.
        /// </summary>
        private EMailSenderState serverConnectionState;

        private readonly object idleTimerLock = new object();
        /// <summary>
        /// Restarted on every take, attempt and state change; compared with networkCheckTimeSeconds
        /// for the routine probe and with retryIntervalSeconds for retries.
        /// </summary>
        private readonly Stopwatch idleSince = new Stopwatch();
        private int networkCheckTimeSeconds = 60;

        /// <summary>
        /// Set by EnableSettingsChanged to force a probe on the next idle pass that finds every
        /// queue empty; cleared when that probe starts or when SetIdleState runs.
        /// </summary>
        private bool checkNetworkNow;

        private SourceDestInfo eMailAlertQueues = null!;
        private SourceDestInfo eMailWarningQueues = null!;
        private SourceDestInfo eMailFaultQueues = null!;

        private EMailServer eMailServer = null!;

        private string lastOnOffText = "";
        private string lastOnOffViaText = "";

        /// <summary>
        /// The recipient, its queue set and its texts from the last successful take; AttemptSend
        /// works only from these while the state is SendingEMail.
        /// </summary>
        private Recipient? lastRecipient;
        private SourceDestInfo? lastSourceDest;

        /// <summary>
        /// The defaults apply unless IniReadSettings replaces them: 10 s between retries, 60 s of
        /// idle time before a routine probe, 2000 ms before the worker starts and a 600 ms sleep
        /// for each empty pass.
        /// </summary>
        private int retryIntervalSeconds = 10;
        /// <summary>
        /// Send attempts for the current message. A value of 0 marks a fresh take, which is sent at
        /// once and writes the opening activity lines.
        /// </summary>
        private int messageSendTries;

        private int startupDelayms = 2000;

        private int messageQueuesCheckms = 600;

        /// <summary>
        /// Probe attempts in the current series. It is reset only on the routine-probe path, so
        /// repeated retry probes after a failure log their opening and error lines only once.
        /// </summary>
        private int checkSendTries;
        #endregion

        /// <summary>
        /// Sets only the language strings; the main form and both log files stay unset.
        /// </summary>
        public EMailSender(LanguageStrings languageStrings)
        {
            _languageStrings = languageStrings;
        }

        /// <summary>
        /// The main form's stop flags, time-control state and message texts are read on every pass
        /// of the worker.
        /// </summary>
        public EMailSender(LanguageStrings languageStrings, LWMessenger MainForm, GenericLogFile SwDebugLogFile, GenericLogFile ActivityLogFile)
        {
            mainForm = MainForm;
            swDebugLogFile = SwDebugLogFile;
            activityLogFile = ActivityLogFile;
            SetLanguageStrings(languageStrings);
        }

        /// <summary>
        /// Reads the timings from the EMailSender section. The worker reads most of them on every
        /// pass, but startupDelayms is used only once, when the worker begins.
        /// </summary>
        public void IniReadSettings(BRATEVEL.Common.IniFile IniFile)
        {
            retryIntervalSeconds = IniFile.ReadInt("EMailSender", "RetryIntervalSeconds", retryIntervalSeconds, true);
            networkCheckTimeSeconds = IniFile.ReadInt("EMailSender", "NetworkCheckTimeSeconds", networkCheckTimeSeconds, true);
            startupDelayms = IniFile.ReadInt("EMailSender", "StartupDelayms", startupDelayms, true);
            //Generally shouldn't change this - 
            //created to allow the email to messages at different rate for testing a very small queue
            messageQueuesCheckms = IniFile.ReadInt("EMailSender", "MessageQueuesCheckms", messageQueuesCheckms, true);
        }

        /// <summary>
        /// Returns at once after starting the worker on a thread-pool task. After startupDelayms
        /// the worker enters Idle and requests an immediate probe, then loops until the state is
        /// Exiting. Any exception ends the loop after it is written to the debug log.
        /// </summary>
        public void StartEMailSenderHandler(SourceDestInfo EMailAlertQueues, SourceDestInfo EMailWarningQueues, SourceDestInfo EMailFaultQueues, EMailServer EMailServer)
        {
            eMailAlertQueues = EMailAlertQueues;
            eMailWarningQueues = EMailWarningQueues;
            eMailFaultQueues = EMailFaultQueues;
            eMailServer = EMailServer;
            Task.Run(() =>
            {
                try
                {
                    Thread.Sleep(startupDelayms);
                    // SetIdleState clears checkNetworkNow, so EnableSettingsChanged must come
                    // after it for the first empty idle pass to probe the server.
                    SetIdleState();
                    EnableSettingsChanged();
                    while (serverConnectionState != EMailSenderState.Exiting)
                    {
                        // While sends are stopped, any earlier network error is forgotten, so no
                        // network-error retry is started from the idle state. A message in hand
                        // keeps its status until AttemptSend drops it.
                        if ((mainForm.StopAllMessages || mainForm.StopAllEMailMessages) && serverConnectionState != EMailSenderState.SendingEMail)
                        {
                            LastSendStatus = SendStatus.Unknown;
                        }
                        // Each pass ends in a state change, a single attempt or a sleep of
                        // messageQueuesCheckms, which keeps this loop from spinning without a
                        // pause.
                        switch (serverConnectionState)
                        {
                            case EMailSenderState.Idle:
                                CheckMessageQueues();
                                break;
                            case EMailSenderState.SendingEMail:
                                AttemptSend();
                                break;
                            case EMailSenderState.NetworkCheck:
                                AttemptNetworkCheck();
                                break;
                        }
                    }
                    serverConnectionState = EMailSenderState.Initialisation;
                    swDebugLogFile.Write("EMail Sender exited", 512);
                }
                catch (Exception ex)
                {
                    swDebugLogFile.Write("Unhandled Exception in EMail Sender Handler", ex, (ushort)GenericLogFile.LogMessageTag.EXCEPTION);
                }
            });
        }

        /// <summary>
        /// Restarts the idle clock so that routine probes and retries are timed from this point,
        /// and drops any forced probe request. LastSendStatus is left for the caller to set.
        /// </summary>
        private void SetIdleState()
        {
            lock (idleTimerLock)
            {
                serverConnectionState = EMailSenderState.Idle;
                idleSince.Restart();
                checkNetworkNow = false;
            }
        }

        /// <summary>
        /// Polls all On queues before any Off queue, and within each side the alert, warning and
        /// fault sets in that order, taking at most one recipient per pass with no wait. Only when
        /// all six queues are empty does it consider a probe or a retry, so steady traffic keeps
        /// putting off the routine probe.
        /// </summary>
        private void CheckMessageQueues()
        {
            if (OnQueueCheck(eMailAlertQueues))
            {
                idleSince.Restart();
                return;
            }
            if (OnQueueCheck(eMailWarningQueues))
            {
                idleSince.Restart();
                return;
            }
            if (OnQueueCheck(eMailFaultQueues))
            {
                idleSince.Restart();
                return;
            }

            if (OffQueueCheck(eMailAlertQueues))
            {
                idleSince.Restart();
                return;
            }
            if (OffQueueCheck(eMailWarningQueues))
            {
                idleSince.Restart();
                return;
            }
            if (OffQueueCheck(eMailFaultQueues))
            {
                idleSince.Restart();
                return;
            }

            // Routine probe: with the default of 60 s it fires after 60000 ms of empty queues, or
            // at once when a probe was requested. checkSendTries is reset here so that the probe
            // logs its opening line.
            if ((idleSince.ElapsedMilliseconds >= networkCheckTimeSeconds * 1000) || (checkNetworkNow))
            {
                checkNetworkNow = false;
                serverConnectionState = EMailSenderState.NetworkCheck;
                checkSendTries = 0;
                idleSince.Restart();
                return;
            }
            // After a failed probe, the worker probes again every retryIntervalSeconds while idle.
            // checkSendTries is not reset on this path, so repeated failures add no further log
            // lines.
            if ((LastSendStatus == SendStatus.NetworkError) && (idleSince.ElapsedMilliseconds >= retryIntervalSeconds * 1000))
            {
                serverConnectionState = EMailSenderState.NetworkCheck;
                idleSince.Restart();
                return;
            }

            //No on/off queues were available - rest a little while
            Thread.Sleep(messageQueuesCheckms);
        }

        /// <summary>
        /// Takes from the On queue with a zero timeout. On success it records the recipient, the
        /// queue set and the On texts, and resets the try count so that AttemptSend sends at once.
        /// OffQueueCheck does the same with the Off queue and its texts.
        /// </summary>
        private bool OnQueueCheck(SourceDestInfo sourceDest)
        {
            if (sourceDest.OnTryTake(out var recipient, 0))
            {
                serverConnectionState = EMailSenderState.SendingEMail;
                lastRecipient = recipient;
                lastSourceDest = sourceDest;
                lastOnOffText = sourceDest.OnText;
                lastOnOffViaText = sourceDest.OnViaText;
                messageSendTries = 0;
                return true;
            }
            return false;
        }

        private bool OffQueueCheck(SourceDestInfo sourceDest)
        {
            if (sourceDest.OffTryTake(out var recipient, 0))
            {
                serverConnectionState = EMailSenderState.SendingEMail;
                lastRecipient = recipient;
                lastSourceDest = sourceDest;
                lastOnOffText = sourceDest.OffText;
                lastOnOffViaText = sourceDest.OffViaText;
                messageSendTries = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles the one message in hand on each pass. The message is dropped when its queue was
        /// cleared, when sending is stopped or when time control is active for the recipient.
        /// Otherwise it is sent on the first pass and, after a network error, retried every
        /// retryIntervalSeconds, with a sleep of messageQueuesCheckms between checks.
        /// </summary>
        private void AttemptSend()
        {
            // The queue this recipient came from was cleared after the take, for example when the
            // state changed, or sending is stopped, which clears the queues too, so the pending
            // send and its retries are dropped.
            if (lastSourceDest.QueueClearedSinceTake || mainForm.StopAllMessages || mainForm.StopAllEMailMessages)
            {
                activityLogFile.Write(lastRecipient.RecipientName + GenericTranslate("ActivityLineSeparator") + Translate("EMailQueueWasClearedStoppingRetries") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                activityLogFile.Write(lastOnOffViaText, ActivityLogFile.Highlight);
                SetIdleState();
                return;
            }

            //EMail Timecontrol
            if (lastRecipient.TimeControl && mainForm.TimeControlPeriodActive())
            {
                activityLogFile.Write(lastRecipient.RecipientName + GenericTranslate("ActivityLineSeparator") + GenericTranslate("NotSentDueToTimeControl") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                activityLogFile.Write(lastOnOffViaText, ActivityLogFile.Highlight);
                SetIdleState();
                return;
            }

            // && binds tighter than ||, so a fresh message is sent at once; otherwise a send
            // happens only after a network error, once retryIntervalSeconds have passed since the
            // last attempt. With 10 s and a 600 ms sleep, the retry goes out on the 17th sleep, at
            // about 10.2 s.
            if ((messageSendTries == 0) || (LastSendStatus == SendStatus.NetworkError) && (idleSince.ElapsedMilliseconds >= retryIntervalSeconds * 1000))
            {
                try
                {
                    if (messageSendTries == 0)
                    {
                        activityLogFile.Write(lastRecipient.RecipientName + GenericTranslate("ActivityLineSeparator") + GenericTranslate("MessagesSent") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.DeviceIO);
                        activityLogFile.Write(lastOnOffViaText, ActivityLogFile.DeviceIO);
                    }
                    messageSendTries++;
                    // A false result counts as a network error and keeps the message; the state
                    // stays SendingEMail, so the retry branch above applies on later passes.
                    if (SendEMailDetails(lastOnOffText, lastRecipient))
                    {
                        if (messageSendTries > 1)
                        {
                            activityLogFile.Write(lastRecipient.RecipientName + GenericTranslate("ActivityLineSeparator") + GenericTranslate("RetrySuccess") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Success);
                            activityLogFile.Write(lastOnOffViaText, ActivityLogFile.Success);
                        }
                        SetIdleState();
                        LastSendStatus = SendStatus.Success;
                    }
                    else
                    {
                        // The retry notice is logged on the first failure only; later failures of
                        // the same message add no lines.
                        if (messageSendTries == 1)
                        {
                            activityLogFile.Write(Translate("EMailNetworkErrorRetrying"), ActivityLogFile.NetError);
                        }
                        LastSendStatus = SendStatus.NetworkError;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends this message: it is logged, the state returns to Idle and
                    // no retry follows, because the idle retry path needs NetworkError.
                    swDebugLogFile.Write("Failed to send EMail", ex, 128);
                    activityLogFile.Write(Translate("EMailPermanentErrorUnableToRetry"), ActivityLogFile.OtherError);
                    SetIdleState();
                    LastSendStatus = SendStatus.PermanentError;
                }

                // The retry interval is counted from the end of this attempt.
                idleSince.Restart();
                return;
            }

            Thread.Sleep(messageQueuesCheckms);
        }

        /// <summary>
        /// Builds the body from the type text, then the local time in the "G" format, then the
        /// location and the extra text when they are not blank. Each part is followed by ". "
        /// except the extra text, which ends with ".". For example, "Alarm on" with location "Site
        /// A" and blank extra text gives "Alarm on. &lt;time&gt;. Site A. ". Exceptions from the
        /// server pass to the caller.
        /// </summary>
        public bool SendEMailDetails(string MessageTypeText, Recipient recipient)
        {
            string textBody = "";
            textBody = textBody + MessageTypeText + ". ";
            textBody = textBody + DateTime.Now.ToString("G") + ". ";
            if (mainForm.MessageBTDLocation.Trim() != "")
            {
                textBody = textBody + mainForm.MessageBTDLocation + ". ";
            }
            if (mainForm.MessageExtraText.Trim() != "")
            {
                textBody = textBody + mainForm.MessageExtraText + ".";
            }
            if (eMailServer.SendMessage(textBody, recipient))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs one probe and always returns to Idle. While messages are stopped no probe is sent,
        /// and a note is logged only if this series had already tried a probe. The result sets
        /// LastSendStatus for the idle retry path; an exception counts as permanent, so no retry
        /// probe follows.
        /// </summary>
        private void AttemptNetworkCheck()
        {
            if (mainForm.StopAllMessages || mainForm.StopAllEMailMessages)
            {
                if (checkSendTries > 0)
                {
                    activityLogFile.Write(Translate("SendingEMailsDisabledNetworkCheckToEMailServer"), ActivityLogFile.Highlight);
                }
            }
            else
            {
                try
                {
                    if (checkSendTries == 0)
                    {
                        activityLogFile.Write(Translate("SentNetworkCheckToEMailServer"), ActivityLogFile.Connect);
                    }
                    checkSendTries++;
                    if (eMailServer.NetworkCheck())
                    {
                        if (checkSendTries > 1)
                        {
                            activityLogFile.Write(Translate("RetrySuccessNetworkCheckToEMailServer"), ActivityLogFile.Success);
                        }
                        LastSendStatus = SendStatus.Success;
                    }
                    else
                    {
                        if (checkSendTries == 1)
                        {
                            activityLogFile.Write(Translate("EMailNetworkErrorRetrying"), ActivityLogFile.NetError);
                        }
                        LastSendStatus = SendStatus.NetworkError;
                    }
                }
                catch (Exception)
                {
                    activityLogFile.Write(Translate("EMailPermanentErrorUnableToRetry"), ActivityLogFile.OtherError);
                    LastSendStatus = SendStatus.PermanentError;
                }
            }
            SetIdleState();
        }

        /// <summary>
        /// Requests a probe on the next idle pass that finds every queue empty.
        /// </summary>
        public void EnableSettingsChanged()
        {
            checkNetworkNow = true;
        }

        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        /// <summary>
        /// Looks up text under languageTagPrefix; GenericTranslate below uses the tag without the
        /// prefix.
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
        /// Registers the default text for each prefixed tag this class looks up, plus two tags that
        /// are read only through the public accessors below.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultTranslation("SendingEMailsDisabledNetworkCheckToEMailServer", "Activity Log", "Network check to EMail server: Sending EMails has been disabled");
            AddDefaultTranslation("SendingEMailsHasBeenDisabled", "Activity Log", "Sending EMails has been disabled");

            AddDefaultTranslation("EMailRetryTimeout", "Activity Log", "EMail Retry Timeout");

            AddDefaultTranslation("EMailQueueWasClearedStoppingRetries", "Activity Log", "EMail Queue was cleared - Stopping retries");

            AddDefaultTranslation("EMailNetworkErrorRetrying", "Activity Log", "EMail Network Error - Retrying");
            AddDefaultTranslation("EMailPermanentErrorUnableToRetry", "Activity Log", "EMail Permanent Error - Unable to retry");

            AddDefaultTranslation("SentNetworkCheckToEMailServer", "Activity Log", "Sent Network check to EMail server");
            AddDefaultTranslation("RetrySuccessNetworkCheckToEMailServer", "Activity Log", "Retry Success: Network check to EMail server");
        }

        public void SetLanguageStrings(LanguageStrings languageStrings)
        {
            _languageStrings = languageStrings;
        }

        /// <summary>
        /// Returns the prefixed retry-timeout text so that code outside this class can use it.
        /// </summary>
        public string EMailRetryTimeoutTranslation()
        {
            return Translate("EMailRetryTimeout");
        }

        public string SendingEMailsHasBeenDisabledTranslation()
        {
            return Translate("SendingEMailsHasBeenDisabled");
        }
    }
}
