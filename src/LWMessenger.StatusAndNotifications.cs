using System;
using System.Windows.Forms;

namespace LW_Messenger {
    public partial class LWMessenger : System.Windows.Forms.Form, BRATEVEL.BTD.Common.IFormAlignment
    {
        /// <summary>
        /// Sends a test message, after confirmation, to the one selected recipient on each channel
        /// that recipient uses. Unlike the send to all recipients, this does not check
        /// RecipientEnabled.
        /// </summary>
        private void SendTestToSelectedButton_Click(object sender, EventArgs e)
        {
            int i;
            Recipient contactDetails;

            // Nothing happens when no recipient, or more than one, is selected.
            if (RecipientsListView.SelectedIndices.Count != 1)
            {
                return;
            }

            i = RecipientsListView.SelectedIndices[0];
            // Each list item's Tag holds its Recipient.
            contactDetails = (Recipient)RecipientsListView.Items[i].Tag;

            // The default button is No, so pressing Enter does not send.
            if (MessageBox.Show(
                    TranslateRecipientsTab("Recipient") + Environment.NewLine +
                    contactDetails.RecipientName + Environment.NewLine +
                    GenericTranslate("AreYouSure"),
                    TranslateRecipientsTab("SendTestMessageToRecipient"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            if (contactDetails.SendEMail)
            {
                if (eMailServer.IsSetup() == false)
                {
                    MessageBox.Show(
                        TranslateRecipientsTab("EMailServerDetailsHaveNotBeenFullySetup"),
                        TranslateRecipientsTab("SendTestMessageToRecipient"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    // Returning here also skips the SMS test for this recipient.
                    return;
                }

                // A false result means a network failure that may pass on a retry. An exception is
                // reported as a configuration problem.
                try
                {
                    if (eMailSender.SendEMailDetails(TranslateRecipientsTab("BTD200NotificationTestMessage"), contactDetails))
                    {
                        MessageBox.Show
                        (
                            TranslateRecipientsTab("EMailMessageSentSuccessfully"),
                            TranslateRecipientsTab("SendTestMessageToRecipient"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk
                        );
                    }
                    else
                    {
                        MessageBox.Show
                        (
                            TranslateRecipientsTab("EMailNetworkErrorFailedToSendMessage") + Environment.NewLine + TranslateRecipientsTab("IfYouTryAgainTheSendMaySucceedInDueCourse"),
                            TranslateRecipientsTab("SendTestMessageToRecipient"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk
                        );
                    }
                }
                catch (ArgumentException Exception)
                {
                    // Only argument errors are written to the debug log. Any other exception only
                    // shows the message.
                    _swDebugLogFile.Write("EMail Send Exception", Exception, (UInt16)128);

                    MessageBox.Show
                    (
                        TranslateRecipientsTab("EMailSendErrorFailedToSendMessage") + Environment.NewLine + TranslateRecipientsTab("CheckAllConfigurationParameters"),
                        TranslateRecipientsTab("SendTestMessageToRecipient"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk
                    );
                }
                catch (Exception)
                {
                    MessageBox.Show
                    (
                        TranslateRecipientsTab("EMailSendErrorFailedToSendMessage") + Environment.NewLine + TranslateRecipientsTab("CheckAllConfigurationParameters"),
                        TranslateRecipientsTab("SendTestMessageToRecipient"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk
                    );
                }
            }

            if (contactDetails.SendSMS)
            {
                if (SMSServiceProvider.IsSetup() == false)
                {
                    MessageBox.Show(
                        TranslateRecipientsTab("SMSProviderDetailsHaveNotBeenFullySetup"),
                        TranslateRecipientsTab("SendTestMessageToRecipient"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    // The e-mail test, if any, has already been sent by this point.
                    return;
                }

                try
                {
                    if (sMSSender.SendSMSDetails(TranslateRecipientsTab("BTD200NotificationTestMessage"), contactDetails))
                    {
                        MessageBox.Show
                        (
                            TranslateRecipientsTab("SMSMessageSentSuccessfully"),
                            TranslateRecipientsTab("SendTestMessageToRecipient"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk
                        );
                    }
                    else
                    {
                        MessageBox.Show
                        (
                            TranslateRecipientsTab("SMSNetworkErrorFailedToSendMessage") + Environment.NewLine + TranslateRecipientsTab("IfYouTryAgainTheSendMaySucceedInDueCourse"),
                            TranslateRecipientsTab("SendTestMessageToRecipient"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk
                        );
                    }
                }
                catch (ArgumentException Exception)
                {
                    _swDebugLogFile.Write("SMS Send Exception", Exception, (UInt16)256);

                    MessageBox.Show
                    (
                        TranslateRecipientsTab("SMSSendErrorFailedToSendMessage") + Environment.NewLine + TranslateRecipientsTab("CheckAllConfigurationParameters"),
                        TranslateRecipientsTab("SendTestMessageToRecipient"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk
                    );
                }
                catch (Exception)
                {
                    MessageBox.Show
                    (
                        TranslateRecipientsTab("SMSSendErrorFailedToSendMessage") + Environment.NewLine + TranslateRecipientsTab("CheckAllConfigurationParameters"),
                        TranslateRecipientsTab("SendTestMessageToRecipient"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk
                    );
                }
            }
        }

        /// <summary>
        /// Counts the enabled recipients on each channel and asks for confirmation. It then checks
        /// that every channel needed is set up, and only then sends all e-mails followed by all SMS
        /// messages.
        /// </summary>
        private void SendTestToAllButton_Click(object sender, EventArgs e)
        {
            Int32 i;
            Recipient contactDetails;
            Int32 EMailSends = 0;
            Int32 SMSSends = 0;

            for (i = 0; i < RecipientsListView.Items.Count; i++)
            {
                contactDetails = (Recipient)RecipientsListView.Items[i].Tag;
                if (contactDetails.RecipientEnabled)
                {
                    if (contactDetails.SendEMail)
                        EMailSends++;
                    if (contactDetails.SendSMS)
                        SMSSends++;
                }
            }

            if (MessageBox.Show(
                    EMailSends.ToString() + TranslateRecipientsTab("EMailsAnd") + Environment.NewLine +
                    SMSSends.ToString() + TranslateRecipientsTab("SMSMessages") + Environment.NewLine +
                    GenericTranslate("AreYouSure"),
                    TranslateRecipientsTab("SendTestMessageToAllRecipients"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            // Both setup checks run before anything is sent, so a missing SMS setup also stops the
            // e-mails.
            if ((EMailSends > 0) && (eMailServer.IsSetup() == false))
            {
                MessageBox.Show(
                    TranslateRecipientsTab("EMailServerDetailsHaveNotBeenFullySetup"),
                    TranslateRecipientsTab("SendTestMessageToAllRecipients"), MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                return;
            }

            if ((SMSSends > 0) && (SMSServiceProvider.IsSetup() == false))
            {
                MessageBox.Show(
                    TranslateRecipientsTab("SMSProviderDetailsHaveNotBeenFullySetup"),
                    TranslateRecipientsTab("SendTestMessageToAllRecipients"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                return;
            }

            if (EMailSends > 0)
            {
                SendEMailTestToAll();
            }

            if (SMSSends > 0)
            {
                SendSMSTestToAll();
            }
        }

        /// <summary>
        /// Sends in list order and stops at the first failure. The report gives how many messages
        /// were sent before that failure.
        /// </summary>
        private void SendEMailTestToAll()
        {
            Int32 i;
            Int32 EMailsSentSuccessfully = 0;
            Recipient contactDetails;

            for (i = 0; i < RecipientsListView.Items.Count; i++)
            {
                contactDetails = (Recipient)RecipientsListView.Items[i].Tag;

                if (contactDetails.RecipientEnabled && contactDetails.SendEMail)
                {
                    try
                    {
                        if (eMailSender.SendEMailDetails(TranslateRecipientsTab("BTD200NotificationTestMessage"), contactDetails))
                        {
                            EMailsSentSuccessfully++;
                        }
                        else
                        {
                            MessageBox.Show
                            (
                                EMailsSentSuccessfully.ToString() + TranslateRecipientsTab("EMailsSentSuccessfully") + Environment.NewLine +
                                TranslateRecipientsTab("NetworkErrorFailedToSendMessageTo") + Environment.NewLine +
                                contactDetails.RecipientName + Environment.NewLine +
                                TranslateRecipientsTab("AbortingSendingEMailsToAnyRemainingRecipients") + Environment.NewLine +
                                TranslateRecipientsTab("RetryingTheSendMaySucceedInDueCourse"),
                                TranslateRecipientsTab("SendTestMessageToAllRecipients"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk
                            );
                            // Leaving the loop early leaves i below Count, which skips the summary
                            // below.
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show
                        (
                            EMailsSentSuccessfully.ToString() + TranslateRecipientsTab("EMailsSentSuccessfully") + Environment.NewLine +
                            TranslateRecipientsTab("PermanentErrorFailedToSendMessageTo") + Environment.NewLine +
                            contactDetails.RecipientName + Environment.NewLine +
                            TranslateRecipientsTab("AbortingSendingEMailsToAnyRemainingRecipients") + Environment.NewLine +
                            TranslateRecipientsTab("CheckAllConfigurationParameters"),
                            TranslateRecipientsTab("SendTestMessageToAllRecipients"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk
                        );
                        break;
                    }
                }
            }
            // i equals Count only when the loop ran to the end. With 5 items and a failure at
            // index 2, i stays 2 and only the failure message is shown.
            if (i == RecipientsListView.Items.Count)
            {
                MessageBox.Show(EMailsSentSuccessfully.ToString() + TranslateRecipientsTab("EMailsSentSuccessfully"), TranslateRecipientsTab("SendTestMessageToAllRecipients"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Works the same way as SendEMailTestToAll, but for SMS.
        /// </summary>
        private void SendSMSTestToAll()
        {
            int i;
            int SMSsSentSuccessfully = 0;
            Recipient contactDetails;

            for (i = 0; i < RecipientsListView.Items.Count; i++)
            {
                contactDetails = (Recipient)RecipientsListView.Items[i].Tag;

                if (contactDetails.RecipientEnabled && contactDetails.SendSMS)
                {
                    try
                    {
                        if (sMSSender.SendSMSDetails(TranslateRecipientsTab("BTD200NotificationTestMessage"), contactDetails))
                        {
                            SMSsSentSuccessfully++;
                        }
                        else
                        {
                            MessageBox.Show
                            (
                                SMSsSentSuccessfully.ToString() + TranslateRecipientsTab("SMSsSentSuccessfully") + Environment.NewLine +
                                TranslateRecipientsTab("NetworkErrorFailedToSendMessageTo") + Environment.NewLine +
                                contactDetails.RecipientName + Environment.NewLine +
                                TranslateRecipientsTab("AbortingSendingSMSsToAnyRemainingRecipients") + Environment.NewLine +
                                TranslateRecipientsTab("RetryingTheSendMaySucceedInDueCourse"),
                                TranslateRecipientsTab("SendTestMessageToAllRecipients"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk
                            );
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show
                        (
                            SMSsSentSuccessfully.ToString() + TranslateRecipientsTab("SMSsSentSuccessfully") + Environment.NewLine +
                            TranslateRecipientsTab("PermanentErrorFailedToSendMessageTo") + Environment.NewLine +
                            contactDetails.RecipientName + Environment.NewLine +
                            TranslateRecipientsTab("AbortingSendingSMSsToAnyRemainingRecipients") + Environment.NewLine +
                             TranslateRecipientsTab("CheckAllConfigurationParameters"),
                            TranslateRecipientsTab("SendTestMessageToAllRecipients"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk
                        );
                        break;
                    }
                }
            }
            if (i == RecipientsListView.Items.Count)
            {
                MessageBox.Show(SMSsSentSuccessfully.ToString() + TranslateRecipientsTab("SMSsSentSuccessfully"), TranslateRecipientsTab("SendTestMessageToAllRecipients"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// The balance comes from SMSServiceProvider, which can differ from the unsaved selection
        /// in the combo box. Yes saves first, No queries anyway, and Cancel stops.
        /// </summary>
        private void SMSCheckBalance_Click(object sender, EventArgs e)
        {
            if (SMSServiceProvider.ProviderName != SMSServiceProviderComboBox.Text)
            {
                DialogResult result;
                result = MessageBox.Show(
                    TranslateSettingsTab("SMSServiceProviderSelectionHasNotBeenSaved") + Environment.NewLine +
                    TranslateSettingsTab("DoYouWantToSaveTheSettingsNow"),
                    TranslateSettingsTab("GetAccountBalance"),
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Asterisk);

                switch (result)
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Cancel:
                        return;

                    case DialogResult.Yes:
                        SaveSettings();
                        break;
                }
            }

            try
            {
                if (SMSServiceProvider.GetBalanceString(out var BalanceString))
                {
                    MessageBox.Show
                    (
                        BalanceString,
                        TranslateSettingsTab("GetAccountBalance"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation
                    );
                }
                else
                {
                    MessageBox.Show
                    (
                        TranslateSettingsTab("SMSNetworkErrorFailedToGetBalance") + Environment.NewLine + TranslateSettingsTab("IfYouTryAgainTheSendMaySucceedInDueCourse"),
                        TranslateSettingsTab("GetAccountBalance"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk
                    );
                }
            }
            catch (ArgumentException Exception)
            {
                _swDebugLogFile.Write("SMS get balance Exception", Exception, (UInt16)256);

                MessageBox.Show
                (
                    TranslateSettingsTab("SMSGetBalanceError") + Environment.NewLine + TranslateSettingsTab("CheckAllConfigurationParameters"),
                    TranslateSettingsTab("GetAccountBalance"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk
                );
            }
            catch (Exception)
            {
                MessageBox.Show
                (
                    TranslateSettingsTab("SMSGetBalanceError") + Environment.NewLine + TranslateSettingsTab("CheckAllConfigurationParameters"),
                    TranslateSettingsTab("GetAccountBalance"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk
                );
            }
        }

        private void ShowLastSMSMessageStatusButton_Click(Object sender, EventArgs e)
        {
            MessageBox.Show(SMSServiceProvider.LastMessageStatus(), "Get Last Message Status");
        }

        private void LoadSMSServiceProviderComboBox()
        {
            SMSServiceProviderComboBox.Items.Add(sMSTwilio);
            SMSServiceProviderComboBox.Items.Add(sMSIntelliSMS);
            SMSServiceProviderComboBox.Items.Add(sMSVonage);
            SMSServiceProviderComboBox.Items.Add(sMSTextMagicApi);

            if (sMSTextMagicEMailEnabled)
            {
                SMSServiceProviderComboBox.Items.Add(sMSTextMagicEMail);
            }

            if (SMSServiceProviderComboBox.Items.Count > 0)
            {
                SMSServiceProviderComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Minutes come in steps of 5, so only times on a five-minute mark can be chosen.
        /// </summary>
        private void LoadTimesComboBoxes()
        {
            int i;

            for (i = 0; i < 24; i++)
            {
                TimeControlFromHoursComboBox.Items.Add(i.ToString("00"));
                TimeControlUntilHoursComboBox.Items.Add(i.ToString("00"));
            }

            for (i = 0; i < 60; i += 5)
            {
                TimeControlFromMinutesComboBox.Items.Add(i.ToString("00"));
                TimeControlUntilMinutesComboBox.Items.Add(i.ToString("00"));
            }

            // SelectedItem must match an item string exactly, e.g. "08" and not "8". The default
            // period, 21:00 to 08:00, crosses midnight.
            TimeControlFromHoursComboBox.SelectedItem = "21";
            TimeControlFromMinutesComboBox.SelectedItem = "00";
            TimeControlUntilHoursComboBox.SelectedItem = "08";
            TimeControlUntilMinutesComboBox.SelectedItem = "00";
        }

        /// <summary>
        /// True when the current time, to the minute, is at or after From and before Until. When
        /// From is later than Until, the period crosses midnight: with 21:00 to 08:00, both 23:30
        /// and 07:55 are inside and 08:00 is not. When From equals Until, the period is never
        /// active.
        /// </summary>
        public bool TimeControlPeriodActive()
        {
            DateTime Now;
            TimeSpan T;

            Now = DateTime.Now;
            // Seconds are dropped, so the edges of the period fall on whole minutes.
            T = new TimeSpan(Now.Hour, Now.Minute, 0);

            if (miscSettings.TimeControlFrom <= miscSettings.TimeControlUntil)
            {
                if ((T >= miscSettings.TimeControlFrom) && (T < miscSettings.TimeControlUntil))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if ((T >= miscSettings.TimeControlFrom) || (T < miscSettings.TimeControlUntil))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public void TimeControlPeriodStatusUpdate()
        {
            if (TimeControlPeriodActive())
            {
                TimeControlPeriodLabel.Text = TranslateMainForm("TimeControlPeriodLabel_Active");
                TimeControlPeriodLabel.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                TimeControlPeriodLabel.Text = TranslateMainForm("TimeControlPeriodLabel_NotActive");
                TimeControlPeriodLabel.BackColor = System.Drawing.SystemColors.Control;
            }
        }

        /// <summary>
        /// The lamp checks go in this order: too many clients, no link, licence not activated, then
        /// the alert itself. Only an active alert flashes, and it follows FlashOn.
        /// </summary>
        private void AlertStatusUpdate(bool FlashOn)
        {
            if (tooManyClients)
            {
                AlertPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                AlertStatusLabel.Text = "";
            }
            else
            {
                if ((_lWServer.Connected == false) || (BTDConnected == false))
                {
                    AlertPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    AlertStatusLabel.Text = "";
                }
                else if (LicenceActivated == false)
                {
                    AlertPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    AlertStatusLabel.Text = TranslateMainForm("LicenceNotActivated");
                }
                else if (AlertActive)
                {
                    if (FlashOn)
                    {
                        AlertPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    }
                    else
                    {
                        AlertPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    }
                    AlertStatusLabel.Text = "";
                }
                else
                {
                    AlertPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    AlertStatusLabel.Text = "";
                }
            }
        }

        /// <summary>
        /// Uses the same order as AlertStatusUpdate, with a yellow lamp for the warning.
        /// </summary>
        private void WarningStatusUpdate(bool FlashOn)
        {
            if (tooManyClients)
            {
                WarningPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                WarningStatusLabel.Text = "";
            }
            else
            {
                if ((_lWServer.Connected == false) || (BTDConnected == false))
                {
                    WarningPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    WarningStatusLabel.Text = "";
                }
                else if (LicenceActivated == false)
                {
                    WarningPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    WarningStatusLabel.Text = TranslateMainForm("LicenceNotActivated");
                }
                else if (WarningActive)
                {
                    if (FlashOn)
                    {
                        WarningPictureBox.Image = LW_Messenger.Properties.Resources.LampYellowOn;
                    }
                    else
                    {
                        WarningPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    }
                    WarningStatusLabel.Text = "";
                }
                else
                {
                    WarningPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    WarningStatusLabel.Text = "";
                }
            }
        }

        /// <summary>
        /// The lamp flashes red while the server link is down. It flashes green while the server is
        /// up but the BTD is not, and shows steady green when both are up.
        /// </summary>
        private void ConnectionStatusUpdate(bool FlashOn)
        {
            if (tooManyClients)
            {
                ConnectionPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                ConnectionStatusLabel.Text = TranslateMainForm("MaxClientsAlreadyConnectedCloseTheApplication");
            }
            else 
            {
                if (_lWServer.Connected == false)
                {
                    if (FlashOn)
                    {
                        ConnectionPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    }
                    else
                    {
                        ConnectionPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    }
                    ConnectionStatusLabel.Text = TranslateMainForm("NoServerConnection");
                }
                else if (BTDConnected == false)
                {
                    if (FlashOn)
                    {
                        ConnectionPictureBox.Image = LW_Messenger.Properties.Resources.LampGreenOn;
                    }
                    else
                    {
                        ConnectionPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    }
                    ConnectionStatusLabel.Text = TranslateMainForm("NoBTDConnection");
                }
                else
                {
                    ConnectionPictureBox.Image = LW_Messenger.Properties.Resources.LampGreenOn;
                    ConnectionStatusLabel.Text = "";
                }
            }
        }

        /// <summary>
        /// Red when not connected or not licensed, flashing red on a fault, steady green when
        /// operatingMode is 1. Any other mode flashes green and shows NotSampling.
        /// </summary>
        private void BTDStatusUpdate(bool FlashOn)
        {
            if (tooManyClients)
            {
                BTDPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                BTDStatusLabel.Text = "";
            }
            else
            {
                if ((_lWServer.Connected == false) || (BTDConnected == false))
                {
                    BTDPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    BTDStatusLabel.Text = TranslateMainForm("NotConnected");
                }
                else if (LicenceActivated == false)
                {
                    BTDPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    BTDStatusLabel.Text = TranslateMainForm("LicenceNotActivated");
                }
                else if (BTDHasFault())
                {
                    if (FlashOn)
                    {
                        BTDPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    }
                    else
                    {
                        BTDPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    }
                    BTDStatusLabel.Text = BTDFaultDescription();
                }
                else if (btdConfiguration.operatingMode == 1)
                {
                    BTDPictureBox.Image = LW_Messenger.Properties.Resources.LampGreenOn;
                    BTDStatusLabel.Text = "";
                }
                else
                {
                    if (FlashOn)
                    {
                        BTDPictureBox.Image = LW_Messenger.Properties.Resources.LampGreenOn;
                    }
                    else
                    {
                        BTDPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    }
                    BTDStatusLabel.Text = TranslateMainForm("NotSampling");
                }
            }
        }

        /// <summary>
        /// NetworkError flashes and PermanentError shows steady red. A status not listed here
        /// leaves the lamp and text as they were.
        /// </summary>
        private void SMSStatusUpdate(bool FlashOn)
        {
            switch (sMSSender.LastSendStatus)
            {
                case SMSSender.SendStatus.Unknown:
                    SMSPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    SMSStatusLabel.Text = "";
                    break;

                case SMSSender.SendStatus.Success:
                    SMSPictureBox.Image = LW_Messenger.Properties.Resources.LampGreenOn;
                    SMSStatusLabel.Text = "";
                    break;

                case SMSSender.SendStatus.NetworkError:
                    if (FlashOn)
                    {
                        SMSPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    }
                    else
                    {
                        SMSPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    }
                    SMSStatusLabel.Text = TranslateMainForm("NetworkError");
                    break;

                case SMSSender.SendStatus.PermanentError:
                    SMSPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    SMSStatusLabel.Text = TranslateMainForm("PermanentError");
                    break;
            }
        }

        private void EMailStatusUpdate(bool FlashOn)
        {
            switch (eMailSender.LastSendStatus)
            {
                case EMailSender.SendStatus.Unknown:
                    EMailPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    EMailStatusLabel.Text = "";
                    break;

                case EMailSender.SendStatus.Success:
                    EMailPictureBox.Image = LW_Messenger.Properties.Resources.LampGreenOn;
                    EMailStatusLabel.Text = "";
                    break;

                case EMailSender.SendStatus.NetworkError:
                    if (FlashOn)
                    {
                        EMailPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    }
                    else
                    {
                        EMailPictureBox.Image = LW_Messenger.Properties.Resources.LampGreyOn;
                    }
                    EMailStatusLabel.Text = TranslateMainForm("NetworkError");
                    break;

                case EMailSender.SendStatus.PermanentError:
                    EMailPictureBox.Image = LW_Messenger.Properties.Resources.LampRedOn;
                    EMailStatusLabel.Text = TranslateMainForm("PermanentError");
                    break;
            }
        }

        /// <summary>
        /// Nothing is queued until the start-up delay ends. Alert and warning queues run only with
        /// both links up, or with the override. Fault queues always run, because a lost link is
        /// itself a fault.
        /// </summary>
        private void NotificationCheckAll()
        {
            bool CurrentTimeControlPeriod;

            if (NotificationStartupDelay() == false)
            {
                CurrentTimeControlPeriod = TimeControlPeriodActive();

                if ((_lWServer.Connected && BTDConnected) || OverrideServerStatesCheckBox.Checked)
                {
                    sMSAlertQueues.NotificationCheck(miscSettings.StopAllMessages || miscSettings.StopAllSMSMessages, CurrentTimeControlPeriod, AlertActive, RecipientsListView);
                    sMSWarningQueues.NotificationCheck(miscSettings.StopAllMessages || miscSettings.StopAllSMSMessages, CurrentTimeControlPeriod, WarningActive, RecipientsListView);
                    eMailAlertQueues.NotificationCheck(miscSettings.StopAllMessages || miscSettings.StopAllEMailMessages, CurrentTimeControlPeriod, AlertActive, RecipientsListView);
                    eMailWarningQueues.NotificationCheck(miscSettings.StopAllMessages || miscSettings.StopAllEMailMessages, CurrentTimeControlPeriod, WarningActive, RecipientsListView);
                }

                sMSFaultQueues.NotificationCheck(miscSettings.StopAllMessages || miscSettings.StopAllSMSMessages, CurrentTimeControlPeriod, FaultActive, RecipientsListView);
                eMailFaultQueues.NotificationCheck(miscSettings.StopAllMessages || miscSettings.StopAllEMailMessages, CurrentTimeControlPeriod, FaultActive, RecipientsListView);

                // The disable flags are logged as a whole: SMS and e-mail stopped together count
                // the same as StopAllMessages.
                GlobalDisableCheck(miscSettings.StopAllMessages || (miscSettings.StopAllSMSMessages && miscSettings.StopAllEMailMessages), AlertActive, ref GlobalDisableLastAlertActive, TranslateSentMessages("LightningAlertIssued"), TranslateSentMessages("LightningAlertCleared"));
                GlobalDisableCheck(miscSettings.StopAllMessages || (miscSettings.StopAllSMSMessages && miscSettings.StopAllEMailMessages), WarningActive, ref GlobalDisableLastWarningActive, TranslateSentMessages("LightningWarningIssued"), TranslateSentMessages("LightningWarningCleared"));
                GlobalDisableCheck(miscSettings.StopAllMessages || (miscSettings.StopAllSMSMessages && miscSettings.StopAllEMailMessages), FaultActive, ref GlobalDisableLastFaultActive, TranslateSentMessages("SystemFaultDetected"), TranslateSentMessages("SystemFaultCleared"));
            }
        }

        /// <summary>
        /// Holds notifications back for up to 60 s after start, unless a good BTD status arrives
        /// sooner, so states seen at start-up do not send messages.
        /// </summary>
        private bool NotificationStartupDelay()
        {
            if (GoodBTDStatusReceived == true)
            {
                return false;
            }
            else if (TimeSinceAppStart.ElapsedMilliseconds < 60000)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Writes to the activity log only when the state changes while sending is disabled.
        /// </summary>
        private void GlobalDisableCheck(bool SendDisabled, bool CurrentStateOn, ref bool LastSentActive, string onText, string offText)
        {
            if (CurrentStateOn != LastSentActive)
            {
                if (SendDisabled)
                {
                    if (CurrentStateOn)
                    {
                        activityLogFile.Write(onText + GenericTranslate("ActivityLineContinuation"), (ushort)ActivityLoggingCategories.NotQueued);
                        activityLogFile.Write(TranslateSentMessages("MessagesNotQueuedDueToAGlobalDisable"), (ushort)ActivityLoggingCategories.NotQueued);
                    }
                    else
                    {
                        activityLogFile.Write(offText + GenericTranslate("ActivityLineContinuation"), (ushort)ActivityLoggingCategories.NotQueued);
                        activityLogFile.Write(TranslateSentMessages("MessagesNotQueuedDueToAGlobalDisable"), (ushort)ActivityLoggingCategories.NotQueued);
                    }
                }
            }
            // This is updated on every call, so a change that happened while sending was enabled
            // is not logged later.
            LastSentActive = CurrentStateOn;
        }

        private void ClearQueueCheckAll()
        {
            sMSAlertQueues.TimeoutClearQueueCheck(miscSettings.StopAllMessages || miscSettings.StopAllSMSMessages, AlertActive, RecipientsListView);
            sMSWarningQueues.TimeoutClearQueueCheck(miscSettings.StopAllMessages || miscSettings.StopAllSMSMessages, WarningActive, RecipientsListView);
            sMSFaultQueues.TimeoutClearQueueCheck(miscSettings.StopAllMessages || miscSettings.StopAllSMSMessages, FaultActive, RecipientsListView);

            eMailAlertQueues.TimeoutClearQueueCheck(miscSettings.StopAllMessages || miscSettings.StopAllEMailMessages, AlertActive, RecipientsListView);
            eMailWarningQueues.TimeoutClearQueueCheck(miscSettings.StopAllMessages || miscSettings.StopAllEMailMessages, WarningActive, RecipientsListView);
            eMailFaultQueues.TimeoutClearQueueCheck(miscSettings.StopAllMessages || miscSettings.StopAllEMailMessages, FaultActive, RecipientsListView);
        }

        /// <summary>
        /// Pops the window up only for a new fault. Each condition is compared with its value from
        /// the previous tick.
        /// </summary>
        private void BringToFrontCheck()
        {
            bool PopupRequired = false;
            PopupRequired = PopupRequired || (!_lWServer.Connected && !PopupLastLWServerConnectionFault);
            PopupRequired = PopupRequired || (!BTDConnected && !PopupLastBTDConnectionFault);
            PopupRequired = PopupRequired || ((BTDHasFault()) && !PopupLastBTDFault);
            // This fires when the status becomes an error, including a change from one error to
            // the other.
            PopupRequired = PopupRequired || ((sMSSender.LastSendStatus == SMSSender.SendStatus.NetworkError || sMSSender.LastSendStatus == SMSSender.SendStatus.PermanentError) && (sMSSender.LastSendStatus != PopupLastSMSSendStatus));
            PopupRequired = PopupRequired || ((eMailSender.LastSendStatus == EMailSender.SendStatus.NetworkError || eMailSender.LastSendStatus == EMailSender.SendStatus.PermanentError) && (eMailSender.LastSendStatus != PopupLastEMailSendStatus));

            // These are stored whether or not PopupOnFault is set, so turning it on does not pop
            // up for faults that are already present.
            PopupLastLWServerConnectionFault = !_lWServer.Connected;
            PopupLastBTDConnectionFault = !BTDConnected;
            PopupLastBTDFault = BTDHasFault();
            PopupLastSMSSendStatus = sMSSender.LastSendStatus;
            PopupLastEMailSendStatus = eMailSender.LastSendStatus;

            if (miscSettings.PopupOnFault)
            {
                if (PopupRequired)
                {
                    // Restoring from minimised brings the window back into view, so it is not also
                    // activated.
                    if (WindowState == FormWindowState.Minimized)
                    {
                        WindowState = FormWindowState.Normal;
                    }
                    else
                    {
                        Activate();
                        BringToFront();
                    }
                    LWMessenger_Resize(this, EventArgs.Empty); // Mono raises no Resize when the state is set in code
                }
            }
        }

        private void StatusUpdateTimer_Tick(object sender, EventArgs e)
        {
            if (OverrideServerStatesCheckBox.Checked == false)
            {
                // With the override checked, FaultActive keeps whatever value was set elsewhere.
                FaultActive = (!_lWServer.Connected || !BTDConnected || BTDHasFault());
            }

            // This toggles on every tick, so a flashing lamp changes once per tick.
            flashOn ^= true;

            // FaultActive must be updated before the lamps, queue checks and popup check read it.
            TimeControlPeriodStatusUpdate();

            AlertStatusUpdate(flashOn);
            WarningStatusUpdate(flashOn);
            ConnectionStatusUpdate(flashOn);
            BTDStatusUpdate(flashOn);
            SMSStatusUpdate(flashOn);
            EMailStatusUpdate(flashOn);

            ClearQueueCheckAll();
            NotificationCheckAll();
            BringToFrontCheck();

            LogFileChecks();
            ModuleInfoChecks();

            CheckNetworkDialog();
        }
    }
}
