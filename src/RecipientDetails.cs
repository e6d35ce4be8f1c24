/*
 * A modal dialog for editing one Recipient. Load positions the dialog against the main form,
 * applies translated captions and copies the recipient's fields into the controls. OkButton_Click
 * trims and validates the input and writes it back to the recipient passed to the constructor only
 * when every check passes. FormClosing asks for confirmation when a cancel would discard edits.
 * Captions and messages come from LanguageStrings: form-specific tags carry languageTagPrefix,
 * shared tags are looked up generically, and AddDefaultTranslations registers defaults for the
 * form-specific ones from the designer captions.
 */
using System;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;

namespace LW_Messenger
{
    public partial class RecipientDetails : Form
    {
        #region Variables and Constructors
        /// <summary>
        /// Looks up, and registers defaults for, every caption and message string on this form.
        /// </summary>
        private readonly LanguageStrings _languageStrings;
        /// <summary>
        /// Edited in place: OkButton_Click writes accepted values into it, and FormClosing compares
        /// the controls against it to detect unsaved edits.
        /// </summary>
        private readonly Recipient recipient;
        /// <summary>
        /// Main form whose AlignMe positions this dialog on Load.
        /// </summary>
        private readonly LWMessenger alignToForm;
        /// <summary>
        /// Prepended to form-specific tags, so "NameMustNotBeBlank" is looked up as
        /// "LWM_RecipientForm_NameMustNotBeBlank"; tags passed to GenericTranslate get no prefix.
        /// </summary>
        private const string languageTagPrefix = "LWM_RecipientForm_";

        /// <summary>
        /// Leaves recipient and alignToForm null; AddDefaultTranslations and the translation
        /// helpers read neither of them.
        /// </summary>
        public RecipientDetails(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        /// <summary>
        /// Load reads both Recipient and AlignToForm, so neither may be null when the form is
        /// shown.
        /// </summary>
        public RecipientDetails(LanguageStrings languageStrings, Recipient Recipient, LWMessenger AlignToForm)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            recipient = Recipient;
            alignToForm = AlignToForm;
        }
        #endregion
        #region Form Event Handlers
        /// <summary>
        /// Captions are translated first, then the controls are filled from recipient;
        /// SetLanguageStrings touches only the form caption, labels, check boxes and buttons, so
        /// the text boxes keep the recipient's values.
        /// </summary>
        private void RecipientDetails_Load(object sender, System.EventArgs e)
        {
            alignToForm.AlignMe(this);
            SetLanguageStrings();
            RecipientNameTextBox.Text = recipient.RecipientName;
            RecipientEnabledCheckBox.Checked = recipient.RecipientEnabled;
            SendAlertsCheckBox.Checked = recipient.SendAlerts;
            SendWarningsCheckBox.Checked = recipient.SendWarnings;
            SendFaultsCheckBox.Checked = recipient.SendFaults;
            SendSMSCheckBox.Checked = recipient.SendSMS;
            SendEMailCheckBox.Checked = recipient.SendEMail;
            TimeControlCheckBox.Checked = recipient.TimeControl;
            JobDescriptionTextBox.Text = recipient.JobDescription;
            MobilePhoneNumberTextBox.Text = recipient.MobilePhoneNumber;
            EMailAddressTextBox.Text = recipient.EMailAddress;
            NotesTextBox.Text = recipient.Notes;
        }

        /// <summary>
        /// Trims the four single-line fields in the controls themselves, so the trimmed text is
        /// what gets validated, saved and later compared on cancel; Notes is left as typed. Checks
        /// run in order and stop at the first failure: blank name, SMS without a phone number, bad
        /// phone number, e-mail without an address, then bad address.
        /// </summary>
        private void OkButton_Click(object sender, System.EventArgs e)
        {
            RecipientNameTextBox.Text = RecipientNameTextBox.Text.Trim();
            JobDescriptionTextBox.Text = JobDescriptionTextBox.Text.Trim();
            MobilePhoneNumberTextBox.Text = MobilePhoneNumberTextBox.Text.Trim();
            EMailAddressTextBox.Text = EMailAddressTextBox.Text.Trim();

            if (RecipientNameTextBox.Text.Trim() == "")
            {
                MessageBox.Show(Translate("NameMustNotBeBlank"), GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // None keeps the dialog open for correction. Each failed check below does the same
                // and returns before anything is written to recipient.
                DialogResult = DialogResult.None;
                return;
            }

            // An empty number is allowed unless Send SMS is checked; a non-empty one is validated
            // below either way.
            if (SendSMSCheckBox.Checked && MobilePhoneNumberTextBox.Text == "")
            {
                MessageBox.Show(Translate("SendSMSSelectedWithNoMobilePhoneNumber"), GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }

            if (MobilePhoneNumberTextBox.Text != "" && !MobilePhoneNumberValid(MobilePhoneNumberTextBox.Text))
            {
                MessageBox.Show(GenericTranslate("MobilePhoneNumberContainsInvalidCharacters"), GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }

            if (SendEMailCheckBox.Checked && EMailAddressTextBox.Text == "")
            {
                MessageBox.Show(Translate("SendEMailSelectedWithNoEMailAddress"), GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }

            // As with the phone number, a non-empty address is checked even when Send EMail is
            // unchecked.
            if (EMailAddressTextBox.Text != "" && !EMailAddressValid(EMailAddressTextBox.Text))
            {
                MessageBox.Show(Translate("EMailAddressInvalid"), GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }
            // Reached only when every check passed, and all twelve fields are copied together, so
            // a failed check leaves the recipient untouched.
            recipient.RecipientName = RecipientNameTextBox.Text;
            recipient.RecipientEnabled = RecipientEnabledCheckBox.Checked;
            recipient.SendAlerts = SendAlertsCheckBox.Checked;
            recipient.SendWarnings = SendWarningsCheckBox.Checked;
            recipient.SendFaults = SendFaultsCheckBox.Checked;
            recipient.SendSMS = SendSMSCheckBox.Checked;
            recipient.SendEMail = SendEMailCheckBox.Checked;
            recipient.TimeControl = TimeControlCheckBox.Checked;
            recipient.JobDescription = JobDescriptionTextBox.Text;
            recipient.MobilePhoneNumber = MobilePhoneNumberTextBox.Text;
            recipient.EMailAddress = EMailAddressTextBox.Text;
            recipient.Notes = NotesTextBox.Text;
            // Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Strips the characters Recipient treats as ignorable, allows one leading '+', then
        /// requires 1 to 15 digits with no leading zero. For "+441234567890", i becomes 1, 12
        /// digits remain and the first is '4', so it passes; "+0123" fails on the zero, and "+"
        /// alone fails because nothing follows it.
        /// </summary>
        private bool MobilePhoneNumberValid(String PhoneNumber)
        {
            int i = 0;
            PhoneNumber = Recipient.StripPhoneNumberIgnoredChars(PhoneNumber);
            if (PhoneNumber.Length == 0)
            {
                return false;
            }
            if (PhoneNumber[i] == '+')
            {
                i += 1;
            }
            // Catches a number that was only '+'; without this check, PhoneNumber[i] below would
            // index past the end.
            if (i >= PhoneNumber.Length)
            {
                return false;
            }
            // The 15-digit limit counts digits only, not the '+'.
            if ((PhoneNumber.Length - i) > 15)
            {
                return false;
            }
            if (PhoneNumber[i] == '0') // leading zeros are not allowed
            {
                return false;
            }
            while (i < PhoneNumber.Length)
            {
                if (!char.IsDigit(PhoneNumber[i]))
                {
                    return false;
                }
                i += 1;
            }
            return true;
        }

        private bool EMailAddressValid(String EMailAddress)
        {
            String[] sa = EMailAddress.Split(new char[] { '@' }, 2);

            if (sa.Length != 2)
            {
                return false;
            }

            if (sa[0].Length == 0)
            {
                return false;
            }
            if (sa[1].Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nothing to do here: EscCancelButton's Cancel DialogResult closes the form, and
        /// FormClosing handles any confirmation.
        /// </summary>
        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            // no actions
        }

        /// <summary>
        /// Runs for any close with DialogResult Cancel, whether from the Cancel button or from the
        /// Esc key via CancelButton. When any control differs from recipient, a Yes/No prompt
        /// defaulting to No appears. Answering No sets e.Cancel, so the dialog stays open with the
        /// edits intact. A close after a successful OK skips this check because DialogResult is OK.
        /// </summary>
        private void RecipientDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.Cancel)
            {
                if (RecipientNameTextBox.Text != recipient.RecipientName
                 || RecipientEnabledCheckBox.Checked != recipient.RecipientEnabled
                 || SendAlertsCheckBox.Checked != recipient.SendAlerts
                 || SendWarningsCheckBox.Checked != recipient.SendWarnings
                 || SendFaultsCheckBox.Checked != recipient.SendFaults
                 || SendSMSCheckBox.Checked != recipient.SendSMS
                 || SendEMailCheckBox.Checked != recipient.SendEMail
                 || TimeControlCheckBox.Checked != recipient.TimeControl
                 || JobDescriptionTextBox.Text != recipient.JobDescription
                 || MobilePhoneNumberTextBox.Text != recipient.MobilePhoneNumber
                 || EMailAddressTextBox.Text != recipient.EMailAddress
                 || NotesTextBox.Text != recipient.Notes)
                {
                    if (MessageBox.Show(GenericTranslate("AreYouSure"), GenericTranslate("CancelEditDetails"), MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Selecting all text on entry lets typing replace the whole value; the other Enter
        /// handlers below do the same for their own boxes.
        /// </summary>
        private void RecipientNameTextBox_Enter(object sender, System.EventArgs e)
        {
            RecipientNameTextBox.SelectionStart = 0;
            RecipientNameTextBox.SelectionLength = RecipientNameTextBox.Text.Length;
        }

        /// <summary>
        /// The mobile help text uses generic tags, which AddDefaultTranslations does not register.
        /// </summary>
        private void MobilePhoneNumberDetailsButton_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show(GenericTranslate("ValidMobileLine1") + Environment.NewLine
                          + GenericTranslate("ValidMobileLine2") + Environment.NewLine
                          + GenericTranslate("ValidMobileLine3") + Environment.NewLine
                          + GenericTranslate("ValidMobileLine4"), GenericTranslate("ValidMobileTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Unlike the mobile help, these lines use form-specific tags whose defaults
        /// AddDefaultTranslations registers.
        /// </summary>
        private void EMailAddressDetailsButton_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show(Translate("ValidEMailLine1") + Environment.NewLine
                          + Translate("ValidEMailLine2") + Environment.NewLine
                          + Translate("ValidEMailLine3"), Translate("ValidEMailTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void JobDescriptionTextBox_Enter(object sender, System.EventArgs e)
        {
            JobDescriptionTextBox.SelectionStart = 0;
            JobDescriptionTextBox.SelectionLength = JobDescriptionTextBox.Text.Length;
        }

        private void MobilePhoneNumberTextBox_Enter(object sender, System.EventArgs e)
        {
            MobilePhoneNumberTextBox.SelectionStart = 0;
            MobilePhoneNumberTextBox.SelectionLength = MobilePhoneNumberTextBox.Text.Length;
        }

        private void EMailAddressTextBox_Enter(object sender, System.EventArgs e)
        {
            EMailAddressTextBox.SelectionStart = 0;
            EMailAddressTextBox.SelectionLength = EMailAddressTextBox.Text.Length;
        }

        private void NotesTextBox_Enter(object sender, System.EventArgs e)
        {
            NotesTextBox.SelectionStart = 0;
            NotesTextBox.SelectionLength = NotesTextBox.Text.Length;
        }

        #endregion
        #region Language Translation Functions
        /// <summary>
        /// Registers a default under the prefixed tag, with Notes describing where the string is
        /// used.
        /// </summary>
        public void AddDefaultTranslation(String Tag, String Notes, String Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        /// <summary>
        /// Uses the control's Name as the tag and its current Text as the default, so it must run
        /// before SetLanguageStrings replaces that Text, for example on a form whose Load has not
        /// run.
        /// </summary>
        public void AddDefaultControlTranslation(Control AControl, String Notes)
        {
            AddDefaultTranslation(AControl.Name, Notes, AControl.Text);
        }

        private String Translate(String Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        private String GenericTranslate(String tag)
        {
            return _languageStrings.GenericTranslate(tag);
        }

        /// <summary>
        /// The control's Name doubles as the tag, so renaming a control changes which translation
        /// it gets.
        /// </summary>
        private void ControlTranslate(Control AControl)
        {
            AControl.Text = Translate(AControl.Name);
        }

        /// <summary>
        /// Used for captions shared across forms, such as the OK and Cancel buttons here.
        /// </summary>
        private void GenericControlTranslate(Control AControl)
        {
            AControl.Text = GenericTranslate(AControl.Name);
        }

        /// <summary>
        /// OkButton and EscCancelButton are left out because their captions come from generic tags.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption");
            AddDefaultControlTranslation(RecipientNameLabel, "");
            AddDefaultControlTranslation(JobDescriptionLabel, "");
            AddDefaultControlTranslation(MobilePhoneNumberLabel, "");
            AddDefaultControlTranslation(EMailAddressLabel, "");
            AddDefaultControlTranslation(NotesLabel, "");
            AddDefaultControlTranslation(RecipientEnabledCheckBox, "");
            AddDefaultControlTranslation(SendAlertsCheckBox, "");
            AddDefaultControlTranslation(TimeControlCheckBox, "");
            AddDefaultControlTranslation(SendEMailCheckBox, "");
            AddDefaultControlTranslation(SendSMSCheckBox, "");
            AddDefaultControlTranslation(SendWarningsCheckBox, "");
            AddDefaultControlTranslation(SendFaultsCheckBox, "");
            AddDefaultControlTranslation(MobilePhoneNumberDetailsButton, "");
            AddDefaultControlTranslation(EMailAddressDetailsButton, "");

            AddDefaultTranslation("NameMustNotBeBlank", "Validity check error", "Name must not be blank");
            AddDefaultTranslation("SendSMSSelectedWithNoMobilePhoneNumber", "Validity check error", "Send SMS selected with no mobile phone number");
            AddDefaultTranslation("SendEMailSelectedWithNoEMailAddress", "Validity check error", "Send EMail selected with no EMail address");
            AddDefaultTranslation("EMailAddressInvalid", "Validity check error", "EMail address invalid");

            AddDefaultTranslation("ValidEMailTitle", "Valid text box information title", "Valid EMail addresses");
            AddDefaultTranslation("ValidEMailLine1", "Valid text box information", "Address must contain a non blank name and domain");
            AddDefaultTranslation("ValidEMailLine2", "Valid text box information", "separated by an @");
            AddDefaultTranslation("ValidEMailLine3", "Valid text box information", "Other requirements are not checked");
        }

        /// <summary>
        /// Covers the same controls as AddDefaultTranslations, plus the two buttons translated
        /// generically.
        /// </summary>
        private void SetLanguageStrings()
        {
            ControlTranslate(this);
            ControlTranslate(RecipientNameLabel);
            ControlTranslate(JobDescriptionLabel);
            ControlTranslate(MobilePhoneNumberLabel);
            ControlTranslate(EMailAddressLabel);
            ControlTranslate(NotesLabel);
            ControlTranslate(RecipientEnabledCheckBox);
            ControlTranslate(SendAlertsCheckBox);
            ControlTranslate(TimeControlCheckBox);
            ControlTranslate(SendEMailCheckBox);
            ControlTranslate(SendSMSCheckBox);
            ControlTranslate(SendWarningsCheckBox);
            ControlTranslate(SendFaultsCheckBox);
            ControlTranslate(MobilePhoneNumberDetailsButton);
            ControlTranslate(EMailAddressDetailsButton);
            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }
        #endregion
    }
}
