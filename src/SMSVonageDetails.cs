/*
 * Modal dialog for editing the Vonage API key, secret and sender ID. Load copies the values from
 * the SMSVonage instance into the text boxes. OK trims and validates them and copies them back,
 * while a cancel with unsaved edits asks for confirmation. Captions and messages come from
 * LanguageStrings under a form-specific tag prefix, and AddDefaultTranslations registers their
 * default texts.
 */
using System;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;

namespace LW_Messenger
{
    public partial class SMSVonageDetails : Form
    {
        private readonly LanguageStrings _languageStrings;
        private readonly SMSVonage sMSVonageConfig;
        private readonly LWMessenger alignToForm;
        /// <summary>
        /// Prepended to every form-specific tag; for example, the tag ApiKeyLabel is looked up as
        /// LWM_SMSVonageForm_ApiKeyLabel.
        /// </summary>
        private const String languageTagPrefix = "LWM_SMSVonageForm_";

        /// <summary>
        /// Sets only the translation source, so sMSVonageConfig and alignToForm stay null. Load, OK
        /// and the closing handler all read those two fields.
        /// </summary>
        public SMSVonageDetails(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        public SMSVonageDetails(LanguageStrings languageStrings, SMSVonage VonageConfig, LWMessenger AlignToForm)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            sMSVonageConfig = VonageConfig;
            alignToForm = AlignToForm;
        }

        private void VonageDetails_Load(object sender, EventArgs e)
        {
            // Positioning and captions are applied before the text boxes are filled from the
            // config.
            alignToForm.AlignMe(this);
            SetLanguageStrings();

            ApiKeyTextBox.Text = sMSVonageConfig.ApiKey;
            ApiSecretTextBox.Text = sMSVonageConfig.ApiSecret;
            SenderIDTextBox.Text = sMSVonageConfig.SenderID;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // The trimmed text is written back to the boxes, so the later comparisons and the
            // stored values both use the trimmed form.
            ApiKeyTextBox.Text = ApiKeyTextBox.Text.Trim();
            ApiSecretTextBox.Text = ApiSecretTextBox.Text.Trim();
            SenderIDTextBox.Text = SenderIDTextBox.Text.Trim();

            // The checks run in the order key, secret, sender ID. The first blank field shows a
            // warning and stops, so only one message appears per click.
            if (ApiKeyTextBox.Text.Trim() == "")
            {
                _ = MessageBox.Show(Translate("APIKeyMustNotBeBlank"),
                    GenericTranslate("AcceptEditDetails"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                // None keeps the dialog open for correction.
                DialogResult = DialogResult.None;

                return;

            }
            if (ApiSecretTextBox.Text.Trim() == "")
            {
                _ = MessageBox.Show(Translate("APISecretMustNotBeBlank"),
                    GenericTranslate("AcceptEditDetails"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;

                return;

            }
            if (SenderIDTextBox.Text == "")
            {
                _ = MessageBox.Show(Translate("SenderIDMustNotBeBlank"),
                    GenericTranslate("AcceptEditDetails"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }


            //valid entries
            sMSVonageConfig.ApiKey = ApiKeyTextBox.Text;
            sMSVonageConfig.ApiSecret = ApiSecretTextBox.Text;
            sMSVonageConfig.SenderID = SenderIDTextBox.Text;
            // Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
            DialogResult = DialogResult.OK;
        }


        /// <summary>
        /// Runs on every close, but only a Cancel result is checked. After a valid OK the result is
        /// OK, so no prompt appears. The Esc key and the Cancel button both give Cancel through the
        /// form's CancelButton and the button's DialogResult.
        /// </summary>
        private void VonageDetails_FormClosing(object sender, FormClosingEventArgs e)
        {

            if (DialogResult == DialogResult.Cancel)
            {
                //see if anything has changed
                if ((ApiKeyTextBox.Text != sMSVonageConfig.ApiKey) ||
                    (ApiSecretTextBox.Text != sMSVonageConfig.ApiSecret) ||
                    (SenderIDTextBox.Text != sMSVonageConfig.SenderID))
                {

                    // Button2 makes No the default, so pressing Enter keeps the dialog open with
                    // the edits.
                    if (MessageBox.Show(GenericTranslate("AreYouSure"),
                        GenericTranslate("CancelEditDetails"),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        // Cancelling the close keeps the form open. Answering Yes lets it close,
                        // and EditDetails then skips saving.
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Selects the whole text on focus so that typing replaces the current value; the secret
        /// and sender ID boxes do the same.
        /// </summary>
        private void ApiKeyTextBox_Enter(object sender, EventArgs e)
        {
            ApiKeyTextBox.SelectionStart = 0;
            ApiKeyTextBox.SelectionLength = ApiKeyTextBox.Text.Length;

        }
        private void SenderIDDetailsButton_Click(object sender, EventArgs e)
        {
            ShowValidSenderIDDetails();
        }

        private void ShowValidSenderIDDetails()
        {
            // Builds one message from four translated lines joined with Environment.NewLine.
            _ = MessageBox.Show(
                    Translate("ValidSenderIDLine1") + Environment.NewLine +
                    Translate("ValidSenderIDLine2") + Environment.NewLine +
                    Translate("ValidSenderIDLine3") + Environment.NewLine +
                    Translate("ValidSenderIDLine4"),
                    Translate("ValidSenderIDTitle"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
        }

        private void ApiSecretTextBox_Enter(object sender, EventArgs e)
        {
            ApiSecretTextBox.SelectionStart = 0;
            ApiSecretTextBox.SelectionLength = ApiSecretTextBox.Text.Length;
        }

        private void SenderIDTextBox_Enter(object sender, EventArgs e)
        {
            SenderIDTextBox.SelectionStart = 0;
            SenderIDTextBox.SelectionLength = SenderIDTextBox.Text.Length;
        }

        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            // Registers a default text under the prefixed tag.
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        public void AddDefaultControlTranslation(Control AControl, string Notes)
        {
            // Uses the control's name as the tag and its text at call time as the default.
            AddDefaultTranslation(AControl.Name, Notes, AControl.Text);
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
        /// Looks up a form-specific tag from the control's name, so renaming a control changes its
        /// translation key.
        /// </summary>
        private void ControlTranslate(Control AControl)
        {
            AControl.Text = Translate(AControl.Name);
        }
        /// <summary>
        /// Uses the bare control name without the prefix as a shared tag; it is used for the Ok and
        /// Cancel buttons.
        /// </summary>
        private void GenericControlTranslate(Control AControl)
        {
            AControl.Text = GenericTranslate(AControl.Name);
        }


        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption");
            AddDefaultControlTranslation(ApiKeyLabel, "");
            AddDefaultControlTranslation(ApiSecretLabel, "");
            AddDefaultControlTranslation(SenderIDLabel, "");
            AddDefaultControlTranslation(SenderIDDetailsButton, "");

            AddDefaultTranslation("APIKeyMustNotBeBlank", "Validity check error", "API Key must not be blank");
            AddDefaultTranslation("APISecretMustNotBeBlank", "Validity check error", "API Secret must not be blank");
            AddDefaultTranslation("SenderIDMustNotBeBlank", "Validity check error", "Sender ID must not be blank");

            AddDefaultTranslation("ValidSenderIDTitle", "", "Valid Sender ID");
            AddDefaultTranslation("ValidSenderIDLine1", "", "Sender ID text is not checked before sending.");
            AddDefaultTranslation("ValidSenderIDLine2", "", "The SMS Service Provider may require Sender ID to be registered.");
            AddDefaultTranslation("ValidSenderIDLine3", "", "Not all countries support this feature.");
            AddDefaultTranslation("ValidSenderIDLine4", "", "See user manual for more details.");
        }

        /// <summary>
        /// Translates the same controls whose defaults AddDefaultTranslations registers. Ok and
        /// Cancel use the generic table instead, so they have no form-specific defaults.
        /// </summary>
        private void SetLanguageStrings()
        {

            ControlTranslate(this);
            ControlTranslate(ApiKeyLabel);
            ControlTranslate(ApiSecretLabel);
            ControlTranslate(SenderIDLabel);
            ControlTranslate(SenderIDDetailsButton);

            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }
    }
}
