/*
 * Holds the On and Off recipient queues for one notification type and one channel, e-mail when
 * IsEMail is set and SMS otherwise. It fills the queues when the monitored state changes and
 * empties them on a timeout or when sending is disabled. The consumer takes recipients through
 * OnTryTake and OffTryTake. Each take records which queue it used, and a later clear of that queue
 * sets QueueClearedSinceTake, so the consumer can drop a message it already holds.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;

namespace LW_Messenger
{
    public class SourceDestInfo
    {
        private LanguageStrings _languageStrings = null!;
        private const string languageTagPrefix = "LWM_MessageQueue_";

        /// <summary>
        /// The message and log texts for the On and Off sides, set only through SetLanguageStrings.
        /// </summary>
        public string OnText { get; private set; } = null!;
        public string OffText { get; private set; } = null!;
        public string OnViaText { get; private set; } = null!;
        public string OffViaText { get; private set; } = null!;

        public bool IsEMail { get; }

        /// <summary>
        /// True once the queue last taken from has been cleared after that take; the next take
        /// resets it.
        /// </summary>
        public bool QueueClearedSinceTake { get; private set; } = false;

        /// <summary>
        /// BlockingCollection lets items be added, cleared and taken on different threads. Built
        /// with its parameterless constructor, it keeps first-in, first-out order.
        /// </summary>
        private readonly BlockingCollection<Recipient> OnQueue;
        private readonly BlockingCollection<Recipient> OffQueue;

        /// <summary>
        /// The state passed to the last NotificationCheck; a change from it triggers requeueing. It
        /// starts false, so a first check in the off state queues nothing.
        /// </summary>
        private bool LastSentActive = false;
        /// <summary>
        /// The last UTC time the state was seen on. It starts at tick 0, so before any on state the
        /// timeout has already passed.
        /// </summary>
        private DateTime LastStateOnTime = new DateTime(0);

        /// <summary>
        /// Which queue the last take used, true for On; it decides which clear sets
        /// QueueClearedSinceTake.
        /// </summary>
        private bool LastQueueTakenOn = false;

        private readonly LWMessenger.NotificationTypes notificationType;

        /// <summary>
        /// The number of seconds the state must stay off before both queues are dropped.
        /// </summary>
        private readonly int clearQueueSeconds;
        private string retryTimeoutTranslation = null!;
        private string sendingHasBeenDisabledTranslation = null!;

        private readonly GenericLogFile activityLogFile;

        public SourceDestInfo(LanguageStrings languageStrings)
        {
            _languageStrings = languageStrings;
        }

        public SourceDestInfo(LanguageStrings languageStrings, bool IsEmail, LWMessenger.NotificationTypes NotifcationType, int ClearQueueSeconds, GenericLogFile ActivityLogFile)
        {
            _languageStrings = languageStrings;
            IsEMail = IsEmail;
            notificationType = NotifcationType;
            clearQueueSeconds = ClearQueueSeconds;
            activityLogFile = ActivityLogFile;
            OnQueue = [];
            OffQueue = [];
            LastSentActive = false;
            QueueClearedSinceTake = false;
            LastQueueTakenOn = false;
        }

        public string RetryTimeoutTranslation
        {
            set { retryTimeoutTranslation = value; }
        }

        public string SendingHasBeenDisabledTranslation
        {
            set { sendingHasBeenDisabledTranslation = value; }
        }

        /// <summary>
        /// Acts only when the state differs from the last call. The Off queue is always emptied,
        /// but the On queue only when the state turns on, so On messages still queued when the
        /// state turns off remain and go first with a consumer that polls On first, as EMailSender
        /// does. Unless sending is disabled, each eligible recipient is added to the queue that
        /// matches the new state.
        /// </summary>
        public void NotificationCheck(bool SendDisabled, bool TimeControlPeriodActive, bool CurrentStateOn, ListView RecipientsList)
        {
            if (CurrentStateOn != LastSentActive)
            {
                //Need to change notifications
                int nOn = 0;
                int nOnCount = 0;
                int nOff = 0;
                int nOffCount = 0;

                //Clear queue of previous alarms
                nOff = ClearOffQueue();
                if (nOff > 0)
                {
                    activityLogFile.Write(nOff.ToString() + Translate("MessagesRemovedFromQueue") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                    activityLogFile.Write(OffViaText, ActivityLogFile.Highlight);
                }
                if (CurrentStateOn)
                {
                    nOn = ClearOnQueue();
                }
                if (nOn > 0)
                {
                    activityLogFile.Write(nOn.ToString() + Translate("MessagesRemovedFromQueue") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                    activityLogFile.Write(OnViaText, ActivityLogFile.Highlight);
                }

                if (!SendDisabled)
                {
                    //Go through list of recipients and see if any of them need to be notified on, or off (depending whether alarm now on or off)
                    for (int i = 0; i < RecipientsList.Items.Count; i++)
                    {
                        // Each item's Tag must hold a Recipient for this cast to succeed.
                        Recipient r = (Recipient)RecipientsList.Items[i].Tag;

                        //Timecontrol
                        if ((r.TimeControl) && (TimeControlPeriodActive))
                        {
                            //Do Nothing - leave unqueued
                        }
                        else
                        {
                            if (r.RecipientEnabled)
                            {
                                if ((IsEMail && r.SendEMail) || (!IsEMail && r.SendSMS))
                                {
                                    if (r.NotificationTypeEnabled(notificationType))
                                    {
                                        if (CurrentStateOn)
                                        {
                                            OnQueue.Add(r);
                                            nOnCount = nOnCount + 1;
                                        }
                                        else
                                        {
                                            OffQueue.Add(r);
                                            nOffCount = nOffCount + 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //Write a line to the activity log
                    if (CurrentStateOn)
                    {
                        // With three eligible recipients, one of them under active time control,
                        // this writes "2" followed by the " messages queued" text, whose default
                        // begins with a space.
                        activityLogFile.Write(nOnCount.ToString() + Translate("MessagesQueued") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.NoEntries);
                        activityLogFile.Write(OnViaText, ActivityLogFile.NoEntries);
                    }
                    else
                    {
                        activityLogFile.Write(nOffCount.ToString() + Translate("MessagesQueued") + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.NoEntries);
                        activityLogFile.Write(OffViaText, ActivityLogFile.NoEntries);
                    }
                }
            }
            // Updated even when nothing changed, so only a real transition requeues.
            LastSentActive = CurrentStateOn;
        }

        /// <summary>
        /// While the state is on, this refreshes the last-on time. Once the state has been off for
        /// clearQueueSeconds, it empties both queues and logs each clear that removed anything. For
        /// example, with 300 s the queues are dropped on the first call made 300 s or more after
        /// the last call that saw the state on. Separately, when sending is disabled both queues
        /// are emptied with the disabled text.
        /// </summary>
        public void TimeoutClearQueueCheck(bool SendDisabled, bool CurrentStateOn, ListView RecipientsList)
        {
            if (CurrentStateOn)
            {
                LastStateOnTime = DateTime.UtcNow;
            }
            else
            {
                if ((DateTime.UtcNow - LastStateOnTime).TotalSeconds >= clearQueueSeconds)
                {
                    int i;
                    i = ClearOnQueue();
                    if (i > 0)
                    {
                        activityLogFile.Write(i.ToString() + GenericTranslate("QueuedMessagesWillNotBeSent") + GenericTranslate("ActivityLineSeparator") + retryTimeoutTranslation + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                        activityLogFile.Write(OnViaText, ActivityLogFile.Highlight);
                    }

                    i = ClearOffQueue();
                    if (i > 0)
                    {
                        activityLogFile.Write(i.ToString() + GenericTranslate("QueuedMessagesWillNotBeSent") + GenericTranslate("ActivityLineSeparator") + retryTimeoutTranslation + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                        activityLogFile.Write(OffViaText, ActivityLogFile.Highlight);
                    }
                }
            }
            if (SendDisabled)
            {
                int i;
                i = ClearOnQueue();
                if (i > 0)
                {
                    activityLogFile.Write(i.ToString() + GenericTranslate("QueuedMessagesWillNotBeSent") + GenericTranslate("ActivityLineSeparator") + sendingHasBeenDisabledTranslation + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                    activityLogFile.Write(OnViaText, ActivityLogFile.Highlight);
                }
                i = ClearOffQueue();
                if (i > 0)
                {
                    activityLogFile.Write(i.ToString() + GenericTranslate("QueuedMessagesWillNotBeSent") + GenericTranslate("ActivityLineSeparator") + sendingHasBeenDisabledTranslation + GenericTranslate("ActivityLineContinuation"), ActivityLogFile.Highlight);
                    activityLogFile.Write(OffViaText, ActivityLogFile.Highlight);
                }
            }
        }

        /// <summary>
        /// Once the take completes, it records which queue it used and resets the cleared flag, so
        /// only a clear after this take marks the taken message as stale.
        /// </summary>
        public bool OnTryTake(out Recipient recipient, int millisecondsTimeout)
        {
            bool taken = OnQueue.TryTake(out recipient!, millisecondsTimeout);
            // Set even when nothing was taken, so an empty poll also changes which queue's clear
            // counts as stale.
            LastQueueTakenOn = true;
            QueueClearedSinceTake = false;
            return taken;
        }

        /// <summary>
        /// Works like OnTryTake for the Off queue.
        /// </summary>
        public bool OffTryTake(out Recipient recipient, int millisecondsTimeout)
        {
            bool taken = OffQueue.TryTake(out recipient!, millisecondsTimeout);
            LastQueueTakenOn = false;
            QueueClearedSinceTake = false;
            return taken;
        }

        /// <summary>
        /// Empties the On queue without waiting and returns the number of recipients removed. It
        /// marks a stale take only if the last take came from this queue; ClearOffQueue does the
        /// same for the Off side.
        /// </summary>
        public int ClearOnQueue()
        {
            Recipient? r;
            int nOn = 0;
            while (OnQueue.TryTake(out r))
            {
                nOn = nOn + 1;
            }
            if (LastQueueTakenOn) QueueClearedSinceTake = true;
            return nOn;
        }

        public int ClearOffQueue()
        {
            Recipient? r;
            int nOff = 0;
            while (OffQueue.TryTake(out r))
            {
                nOff = nOff + 1;
            }
            if (!LastQueueTakenOn) QueueClearedSinceTake = true;
            return nOff;
        }

        public void AddDefaultTranslation(string Tag, string? Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes!, Translation);
        }

        private string Translate(string Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        private string GenericTranslate(string tag)
        {
            return _languageStrings.GenericTranslate(tag);
        }

        /// <summary>
        /// The default texts begin with a space because they are appended directly after a number.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultTranslation("MessagesRemovedFromQueue", "SPACES! Activity Log. Follows a number", " messages removed from queue");
            AddDefaultTranslation("MessagesQueued", "SPACES! Activity Log. Follows a number", " messages queued");
        }

        /// <summary>
        /// Replaces the language source and all four texts together; later log lines and takes read
        /// the new values.
        /// </summary>
        public void SetLanguageStrings(LanguageStrings languageStrings, string OnText, string OffText, string OnViaText, string OffViaText)
        {
            _languageStrings = languageStrings;
            this.OnText = OnText;
            this.OffText = OffText;
            this.OnViaText = OnViaText;
            this.OffViaText = OffViaText;
        }
    }
}
