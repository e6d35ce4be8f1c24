/*
 * Runs a background task that takes SMS messages from three SourceDestInfo queue pairs and sends
 * them through an SMSBase provider, driven by the providerConnectionState state machine.
 * StartSMSSenderHandler stores the queues and provider, waits startupDelayms, then loops until the
 * state is Exiting. In Idle it polls the queues. In SendingSMS it sends or retries the one message
 * held in the lastRecipient/lastSourceDest fields. In NetworkCheck it probes the provider. The
 * idleSince stopwatch, the try counters and LastSendStatus carry timing and outcome from one pass
 * of the loop to the next.
 */
using BRATEVEL.BTD.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace LW_Messenger
{
    /// <summary>
    /// The one-argument constructor sets only the language strings and leaves mainForm and both log
    /// files unset, which is enough for the translation methods; StartSMSSenderHandler uses
    /// mainForm and the logs, so it needs the four-argument constructor.
    /// </summary>
    class SMSSender
    {
        private BRATEVEL.BTD.Common.LanguageStrings _languageStrings;
        private const string languageTagPrefix = "LWM_SMSSender_";

        /// <summary>
        /// Taken only in SetIdleState, so the state change, timer restart and flag clear there
        /// happen as one step with respect to any other holder of this lock.
        /// </summary>
        private readonly object idleTimerLock = new object();
        /// <summary>
        /// Restarted on every state change to Idle, on each message taken and after each send
        /// attempt, so it times both the periodic network check and the retry interval.
        /// </summary>
        private readonly Stopwatch idleSince = new Stopwatch();

        private enum SMSSenderState { Initialisation, Idle, SendingSMS, NetworkCheck, Exiting }
        /// <summary>
        /// NetworkError is retried once retryIntervalSeconds has passed; PermanentError drops the
        /// message without a retry.
        /// </summary>
        public enum SendStatus { Unknown, Success, NetworkError, PermanentError }

        private SMSSenderState providerConnectionState;
        /// <summary>
        /// Compared in milliseconds as networkCheckTimeSeconds * 1000, so the default 60 starts a
        /// check after 60000 ms idle with empty queues.
        /// </summary>
        private int networkCheckTimeSeconds = 60;
        private SourceDestInfo sMSAlertQueues;
        private SourceDestInfo sMSWarningQueues;
        private SourceDestInfo sMSFaultQueues;
        private SMSBase sMSProvider;
        private readonly GenericLogFile swDebugLogFile;
        private readonly LWMessenger mainForm;
        private readonly GenericLogFile activityLogFile;
        /// <summary>
        /// Set by EnableSettingsChanged and acted on at the next idle pass in which every queue is
        /// empty.
        /// </summary>
        private bool checkNetworkNow;
        private string lastOnOffText = "";
        private string lastOnOffViaText = "";
        /// <summary>
        /// The default 10 means a failed send or probe is repeated no sooner than 10000 ms after
        /// the last attempt.
        /// </summary>
        private int retryIntervalSeconds = 10;
        private int startupDelayms = 2000;
        private int messageQueuesCheckms = 600;
        /// <summary>
        /// The message in hand between OnQueueCheck/OffQueueCheck and AttemptSend; the try counters
        /// count attempts for that message and for the current network check series.
        /// </summary>
        private Recipient lastRecipient;
        private SourceDestInfo lastSourceDest;
        private int messageSendTries = 0;
        private int checkSendTries = 0;
        public SendStatus LastSendStatus { get; private set; } = SendStatus.Unknown;

        public SMSSender(BRATEVEL.BTD.Common.LanguageStrings languageStrings)
        {
            _languageStrings = languageStrings;
        }

        public SMSSender(BRATEVEL.BTD.Common.LanguageStrings languageStrings, LWMessenger MainForm, GenericLogFile SwDebugLogFile, GenericLogFile ActivityLogFile)
        {
            mainForm = MainForm;
            swDebugLogFile = SwDebugLogFile;
            activityLogFile = ActivityLogFile;
            SetLanguageStrings(languageStrings);
        }

        public void ChangeSMSProvider(SMSBase SMSProvider)
        {
            sMSProvider = SMSProvider;
        }

        /// <summary>
        /// Each ReadInt gets the field's current value as its default, so an absent key leaves the
        /// setting unchanged. The task reads startupDelayms once when it starts, and the other
        /// values on each use.
        /// </summary>
        public void IniReadSettings(BRATEVEL.Common.IniFile IniFile)
        {
            retryIntervalSeconds = IniFile.ReadInt("SMSSender", "RetryIntervalSeconds", retryIntervalSeconds, true);
            networkCheckTimeSeconds = IniFile.ReadInt("SMSSender", "NetworkCheckTimeSeconds", networkCheckTimeSeconds, true); 
            startupDelayms = IniFile.ReadInt("SMSSender", "StartupDelayms", startupDelayms, true); 
            messageQueuesCheckms = IniFile.ReadInt("SMSSender", "MessageQueuesCheckms", messageQueuesCheckms, true); 
        }

        public void StartSMSSenderHandler(SourceDestInfo SMSAlertQueues, SourceDestInfo SMSWarningQueues, SourceDestInfo SMSFaultQueues, SMSBase SMSProvider)
        {
            sMSAlertQueues = SMSAlertQueues;
            sMSWarningQueues = SMSWarningQueues;
            sMSFaultQueues = SMSFaultQueues;
            sMSProvider = SMSProvider;

            Task.Run(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(startupDelayms);

                    SetIdleState();
                    // Must follow SetIdleState, which clears checkNetworkNow; in the reverse order
                    // the first network check request would be lost.
                    EnableSettingsChanged();

                    while (providerConnectionState != SMSSenderState.Exiting)
                    {
                        // While sending is stopped, an earlier network error is forgotten. A message
                        // in hand keeps its status until AttemptSend drops it.
                        if ((mainForm.StopAllMessages || mainForm.StopAllSMSMessages) && providerConnectionState != SMSSenderState.SendingSMS)
                        {
                            LastSendStatus = SendStatus.Unknown;
                        }

                        // Initialisation and Exiting have no case, so in those states the loop
                        // spins without sleeping.
                        switch (providerConnectionState)
                        {
                            case SMSSenderState.Idle:
                                CheckMessageQueues();
                                break;
                            case SMSSenderState.SendingSMS:
                                AttemptSend();
                                break;
                            case SMSSenderState.NetworkCheck:
                                AttemptNetworkCheck();
                                break;
                        }
                    }

                    // Reached only when the state becomes Exiting; resetting to Initialisation
                    // lets a later StartSMSSenderHandler call run a fresh loop.
                    providerConnectionState = SMSSenderState.Initialisation;
                    swDebugLogFile.Write("SMS Sender exited", 512);
                }
                catch (Exception e)
                {
                    // Any exception ends the task for good; nothing here starts the loop again.
                    swDebugLogFile.Write("Unhandled Exception in SMS Sender Handler", e, (ushort)GenericLogFile.LogMessageTag.EXCEPTION);
                }
            });
        }


        /// <summary>
        /// Settings change, this method should be called to stop waiting for the network and to return to idle and check all the queues
        /// </summary>
        private void SetIdleState()
        {
            lock (idleTimerLock)
            {
                providerConnectionState = SMSSenderState.Idle;
                idleSince.Restart();
                checkNetworkNow = false;
            }
        }


        /// <summary>
        /// Takes at most one message per call and returns at once, so each new message goes through
        /// AttemptSend before the queues are polled again. On-queues come before off-queues, and
        /// within each group alerts come before warnings and faults.
        /// </summary>
        private void CheckMessageQueues()
        {
            //check if any messages in the alerts queues, process their messages first
            if (OnQueueCheck(sMSAlertQueues)) { idleSince.Restart(); return; }
            if (OnQueueCheck(sMSWarningQueues)) { idleSince.Restart(); return; }
            if (OnQueueCheck(sMSFaultQueues)) { idleSince.Restart(); return; }

            //check if any messages in the cancel queues
            if (OffQueueCheck(sMSAlertQueues)) { idleSince.Restart(); return; }
            if (OffQueueCheck(sMSWarningQueues)) { idleSince.Restart(); return; }
            if (OffQueueCheck(sMSFaultQueues)) { idleSince.Restart(); return; }

            //Check network every networkCheckTimeSeconds, or after an enable setting change
            if ((idleSince.ElapsedMilliseconds >= networkCheckTimeSeconds * 1000) || checkNetworkNow)
            {
                checkNetworkNow = false; //Clear a setting change
                providerConnectionState = SMSSenderState.NetworkCheck; //attempt network check
                checkSendTries = 0;
                idleSince.Restart();
                return;
            }

            // After a network error, check the network again once the retry interval has elapsed
            if (LastSendStatus == SendStatus.NetworkError && idleSince.ElapsedMilliseconds >= retryIntervalSeconds * 1000)
            {
                providerConnectionState = SMSSenderState.NetworkCheck; //attempt network check - restart timer every time
                idleSince.Restart();
                return;
            }

            // Sleeps only when there was nothing to do, which keeps the idle loop from
            // busy-waiting.
            System.Threading.Thread.Sleep(messageQueuesCheckms);
        }

        /// <summary>
        /// On a take it switches to SendingSMS and records the recipient, the source and the
        /// on-texts that AttemptSend uses. messageSendTries at 0 makes the first attempt immediate.
        /// </summary>
        private bool OnQueueCheck(SourceDestInfo sourceDest)
        {
            Recipient r;
            if (sourceDest.OnTryTake(out r, 0))
            {
                providerConnectionState = SMSSenderState.SendingSMS;
                lastRecipient = r;
                lastSourceDest = sourceDest;
                lastOnOffText = sourceDest.OnText;
                lastOnOffViaText = sourceDest.OnViaText;
                messageSendTries = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as OnQueueCheck but takes from the off queue and records the off-texts.
        /// </summary>
        private bool OffQueueCheck(SourceDestInfo sourceDest)
        {
            Recipient r;
            if (sourceDest.OffTryTake(out r, 0))
            {
                providerConnectionState = SMSSenderState.SendingSMS;
                lastRecipient = r;
                lastSourceDest = sourceDest;
                lastOnOffText = sourceDest.OffText;
                lastOnOffViaText = sourceDest.OffViaText;
                messageSendTries = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks run in order: drop the message if its queue was cleared or sending is stopped,
        /// drop it if time control blocks this recipient, else send when it is the first try or the
        /// retry interval has passed since a network error; otherwise sleep and keep the message
        /// for the next loop pass.
        /// </summary>
        private void AttemptSend()
        {
            // stop retrying if the queue was cleared since the message was taken, or sending is stopped
            if (lastSourceDest.QueueClearedSinceTake || mainForm.StopAllMessages || mainForm.StopAllSMSMessages)
            {
                activityLogFile.Write(lastRecipient.RecipientName + GenericTranslate("ActivityLineSeparator") + Translate("SMSQueueWasClearedStoppingRetries") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                activityLogFile.Write(lastOnOffViaText, ActivityLogFile.Highlight);
                SetIdleState();
            }
            else if (lastRecipient.TimeControl && mainForm.TimeControlPeriodActive())
            {
                activityLogFile.Write(lastRecipient.RecipientName + GenericTranslate("ActivityLineSeparator") + GenericTranslate("NotSentDueToTimeControl") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                activityLogFile.Write(lastOnOffViaText, ActivityLogFile.Highlight);
                SetIdleState();
            }
            // Else wait if retry interval hasn't elapsed
            else if (messageSendTries == 0 || (LastSendStatus == SendStatus.NetworkError && idleSince.ElapsedMilliseconds >= retryIntervalSeconds * 1000))
            {
                try
                {
                    if (messageSendTries == 0)
                    {
                        activityLogFile.Write(lastRecipient.RecipientName + GenericTranslate("ActivityLineSeparator") + GenericTranslate("MessagesSent") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.DeviceIO);
                        activityLogFile.Write(lastOnOffViaText, ActivityLogFile.DeviceIO);
                    }
                    // Counted before the send, so messageSendTries is 1 on the first attempt; that
                    // is why a success with tries above 1 is logged as a retry success.
                    messageSendTries++;
                    if (SendSMSDetails(lastOnOffText, lastRecipient))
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
                        if (messageSendTries == 1)
                        {
                            activityLogFile.Write(Translate("SMSNetworkErrorRetrying"), ActivityLogFile.NetError);
                        }
                        // The state stays SendingSMS, so the same message is retried after the
                        // interval until it succeeds, throws, or is dropped by the checks above.
                        LastSendStatus = SendStatus.NetworkError;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from building or sending ends this message with no retry.
                    swDebugLogFile.Write("Failed to send SMS", e, GenericLogFile.ErrorType.Error);
                    activityLogFile.Write(Translate("SMSPermanentErrorUnableToRetry"), ActivityLogFile.OtherError);
                    SetIdleState();
                    LastSendStatus = SendStatus.PermanentError;
                }
                
                // Restarted after every attempt, so the retry interval is measured from the latest
                // try.
                idleSince.Restart();
            }
            else
            {
                System.Threading.Thread.Sleep(messageQueuesCheckms);
            }
        }

        /// <summary>
        /// Builds "type text. date/time. location. extra." with the date in the current culture's
        /// "G" format. Location and extra text are added only when non-blank after trimming, but
        /// are appended untrimmed. Provider exceptions reach the caller, which treats them as
        /// permanent.
        /// </summary>
        public bool SendSMSDetails(string MessageTypeText, Recipient recipient)
        {
            string smsMessage = "";

            smsMessage += MessageTypeText + ". ";
            smsMessage += DateTime.Now.ToString("G") + ". ";
            if (mainForm.MessageBTDLocation.Trim() != "")
            {
                smsMessage += mainForm.MessageBTDLocation + ". ";
            }
            if (mainForm.MessageExtraText.Trim() != "")
            {
                smsMessage += mainForm.MessageExtraText + ".";
            }

            if (sMSProvider.SendMessage(smsMessage, recipient))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes one probe per entry and always returns to Idle, so repeated probes come only from
        /// the retry branch in CheckMessageQueues. While sending is disabled no probe is made and
        /// LastSendStatus is left as it was.
        /// </summary>
        private void AttemptNetworkCheck()
        {
            // skip the check while sending is disabled
            if (mainForm.StopAllMessages || mainForm.StopAllSMSMessages)
            {
                // Logged only if a probe was already made in this series, so a check that is
                // disabled from the start writes nothing.
                if (checkSendTries > 0)
                {
                    activityLogFile.Write(Translate("SendingSMSsDisabledNetworkCheckToSMSServer"), ActivityLogFile.Highlight);
                }
            }
            else
            {
                try
                {
                    if (checkSendTries == 0)
                    {
                        activityLogFile.Write(Translate("SentNetworkCheckToSMSServer"), ActivityLogFile.Connect);
                    }
                    checkSendTries++;
                    if (sMSProvider.NetworkCheck())
                    {
                        if (checkSendTries > 1)
                        {
                            activityLogFile.Write(Translate("RetrySuccessNetworkCheckToSMSServer"), ActivityLogFile.Success);
                        }
                        LastSendStatus = SendStatus.Success;
                    }
                    else
                    {
                        if (checkSendTries == 1)
                        {
                            activityLogFile.Write(Translate("SMSNetworkErrorRetrying"), ActivityLogFile.NetError);
                        }
                        LastSendStatus = SendStatus.NetworkError;
                    }
                }
                catch (Exception)
                {
                    activityLogFile.Write(Translate("SMSPermanentErrorUnableToRetry"), ActivityLogFile.OtherError);
                    LastSendStatus = SendStatus.PermanentError;
                }
            }

            SetIdleState();
        }

        /// <summary>
        /// Only sets the flag; the check runs on the next idle pass that finds all queues empty.
        /// </summary>
        public void EnableSettingsChanged()
        {
            //Check network immediately enable setting was changed or first enabled
            checkNetworkNow = true;
        }

        /// <summary>
        /// Prefixes the tag so these entries match the lookups made by Translate.
        /// </summary>
        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        private string Translate(string Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        /// <summary>
        /// Uses the tag without the prefix, for strings shared with other components, such as the
        /// activity line separators.
        /// </summary>
        private string GenericTranslate(string tag)
        {
            return _languageStrings.GenericTranslate(tag);
        }

        /// <summary>
        /// Registers the English defaults under the same unprefixed tags that Translate and the two
        /// public translation getters below pass in.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultTranslation("SendingSMSsDisabledNetworkCheckToSMSServer", "Activity Log", "Network check to SMS server: Sending SMSs has been disabled");
            AddDefaultTranslation("SendingSMSsHasBeenDisabled", "Activity Log", "Sending SMSs has been disabled");
            AddDefaultTranslation("SMSRetryTimeout", "Activity Log", "SMS Retry timeout");
            AddDefaultTranslation("SMSQueueWasClearedStoppingRetries", "Activity Log", "SMS Queue was cleared - Stopping retries");
            AddDefaultTranslation("SMSNetworkErrorRetrying", "Activity Log", "SMS Network Error - Retrying");
            AddDefaultTranslation("SMSPermanentErrorUnableToRetry", "Activity Log", "SMS Permanent Error - Unable to retry");
            AddDefaultTranslation("SentNetworkCheckToSMSServer", "Activity Log", "Sent Network check to SMS server");
            AddDefaultTranslation("RetrySuccessNetworkCheckToSMSServer", "Activity Log", "Retry Success: Network check to SMS server");
        }

        public void SetLanguageStrings(BRATEVEL.BTD.Common.LanguageStrings languageStrings)
        {
            _languageStrings = languageStrings;
        }

        public string SMSRetryTimeoutTranslation()
        {
            return Translate("SMSRetryTimeout");
        }

        public string SendingSMSsHasBeenDisabledTranslation()
        {
            return Translate("SendingSMSsHasBeenDisabled");
        }
    }
}
