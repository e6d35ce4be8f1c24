/*
 * A Windows Forms dialog that edits the account SID, auth token and sender ID of an SMSTwilio
 * object. Load positions it against the main form, applies the translated texts and copies the
 * current values into the text boxes. OK trims and validates the boxes and only then writes them
 * back to the object, leaving the saving to the caller. Closing through Cancel with unsaved edits
 * asks for confirmation first. The Languages region builds translation tags from a fixed prefix
 * plus a control name or a message key.
 */
using BRATEVEL.BTD.Common;
using System;
using System.Windows.Forms;

namespace LW_Messenger
{
    public partial class SMSTwilioDetails : Form
    {
        private readonly LanguageStrings _languageStrings;
        /// <summary>
        /// Set only by the three-argument constructor; Load, OK and FormClosing all read and write
        /// through it.
        /// </summary>
        private readonly SMSTwilio sMSTwilioConfig;
        private readonly LWMessenger alignToForm;

        /// <summary>
        /// The prefix keeps this form's tags apart from other forms'; for example, AccountSIDLabel
        /// becomes "LWM_SMSTwilioForm_AccountSIDLabel".
        /// </summary>
        private const string languageTagPrefix = "LWM_SMSTwilioForm_";

        /// <summary>
        /// AddDefaultTranslations needs only the language strings and the controls, which this
        /// constructor sets up.
        /// </summary>
        public SMSTwilioDetails(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        public SMSTwilioDetails(LanguageStrings languageStrings, SMSTwilio TwilioConfig, LWMessenger AlignToForm)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            sMSTwilioConfig = TwilioConfig;
            alignToForm = AlignToForm;
        }

        /// <summary>
        /// Texts are translated before the values are filled in, so the box contents come from the
        /// SMSTwilio object and are never overwritten by a translation.
        /// </summary>
        private void TwilioDetails_Load(object sender, EventArgs e)
        {
            alignToForm.AlignMe(this);

            SetLanguageStrings();

            AccountSIDTextBox.Text = sMSTwilioConfig.AccountSID;
            AuthTokenTextBox.Text = sMSTwilioConfig.AuthToken;
            SenderIDTextBox.Text = sMSTwilioConfig.SenderID;
        }

        /// <summary>
        /// Each failed check sets DialogResult to None, which keeps the form open; only a full pass
        /// sets OK and closes it.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // The trimmed text is written back into the boxes, so both the values that get stored
            // and the FormClosing comparison use the trimmed form.
            AccountSIDTextBox.Text = AccountSIDTextBox.Text.Trim();
            AuthTokenTextBox.Text = AuthTokenTextBox.Text.Trim();
            SenderIDTextBox.Text = SenderIDTextBox.Text.Trim();

            if (AccountSIDTextBox.Text.Trim() == "")
            {
                MessageBox.Show(Translate("AccountSIDMustNotBeBlank"), GenericTranslate("AcceptEditDetails"),
                                                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            if (AuthTokenTextBox.Text.Trim() == "")
            {
                MessageBox.Show(Translate("AuthTokenMustNotBeBlank"), GenericTranslate("AcceptEditDetails"),
                                                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }
            // The Text was already trimmed above, so this plain comparison also rejects input that
            // is only whitespace.
            if (SenderIDTextBox.Text == "")
            {
                MessageBox.Show(Translate("SenderIDMustNotBeBlank"), GenericTranslate("AcceptEditDetails"),
                                                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.None;
                return;
            }

            // After these assignments the boxes match the config, so FormClosing finds no unsaved
            // changes even if it sees a Cancel result.
            sMSTwilioConfig.AccountSID = AccountSIDTextBox.Text;
            sMSTwilioConfig.AuthToken = AuthTokenTextBox.Text;
            sMSTwilioConfig.SenderID = SenderIDTextBox.Text;
            // Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Cancel comes from the Cancel button or the Esc key, because the form's CancelButton is
        /// set. For example, if the user edits the SID and presses Esc, the boxes differ from the
        /// config and a Yes/No prompt appears with No as the default; No sets e.Cancel and the form
        /// stays open.
        /// </summary>
        private void TwilioDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.Cancel)
            {
                if (AccountSIDTextBox.Text != sMSTwilioConfig.AccountSID ||
                    AuthTokenTextBox.Text != sMSTwilioConfig.AuthToken ||
                    SenderIDTextBox.Text != sMSTwilioConfig.SenderID
                    )
                {
                    if (MessageBox.Show(GenericTranslate("AreYouSure"), GenericTranslate("CancelEditDetails"),
                                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Selecting all of the text on entry lets typed input replace the current value; the two
        /// other boxes do the same.
        /// </summary>
        private void AccountSIDTextBox_Enter(object sender, EventArgs e)
        {
            AccountSIDTextBox.SelectionStart = 0;
            AccountSIDTextBox.SelectionLength = AccountSIDTextBox.Text.Length;
        }

        /// <summary>
        /// Only shows information about the sender ID and changes no field.
        /// </summary>
        private void SenderIDDetailsButton_Click(object sender, EventArgs e)
        {
            ShowValidSenderIDDetails();
        }

        private void ShowValidSenderIDDetails()
        {
            MessageBox.Show(Translate("ValidSenderIDLine1") + Environment.NewLine +
                            Translate("ValidSenderIDLine2") + Environment.NewLine +
                            Translate("ValidSenderIDLine3") + Environment.NewLine +
                            Translate("ValidSenderIDLine4"),
                            Translate("ValidSenderIDTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void AuthTokenTextBox_Enter(object sender, EventArgs e)
        {
            AuthTokenTextBox.SelectionStart = 0;
            AuthTokenTextBox.SelectionLength = AuthTokenTextBox.Text.Length;
        }

        private void SenderIDTextBox_Enter(object sender, EventArgs e)
        {
            SenderIDTextBox.SelectionStart = 0;
            SenderIDTextBox.SelectionLength = SenderIDTextBox.Text.Length;
        }

        #region Languages
        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        /// <summary>
        /// Registers the control's Name as the tag and its design-time Text as the default, the
        /// same pair ControlTranslate later looks up.
        /// </summary>
        public void AddDefaultControlTranslation(System.Windows.Forms.Control AControl, string Notes)
        {
            AddDefaultTranslation(AControl.Name, Notes, AControl.Text);
        }

        private string Translate(string Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        /// <summary>
        /// No prefix is added, so shared keys such as the OK and Cancel captions come from the
        /// common translation set.
        /// </summary>
        private string GenericTranslate(string tag)
        {
            return _languageStrings.GenericTranslate(tag);
        }

        private void ControlTranslate(Control AControl)
        {
            AControl.Text = Translate(AControl.Name);
        }

        private void GenericControlTranslate(Control AControl)
        {
            AControl.Text = GenericTranslate(AControl.Name);
        }

        /// <summary>
        /// The OK and Cancel buttons are not registered here, because SetLanguageStrings takes
        /// their captions from the generic translations.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption");
            AddDefaultControlTranslation(AccountSIDLabel, "");
            AddDefaultControlTranslation(AuthTokenLabel, "");
            AddDefaultControlTranslation(SenderIDLabel, "");
            AddDefaultControlTranslation(SenderIDDetailsButton, "");

            AddDefaultTranslation("AccountSIDMustNotBeBlank", "", "Account SID must not be blank");
            AddDefaultTranslation("AuthTokenMustNotBeBlank", "", "Auth Token must not be blank");
            AddDefaultTranslation("SenderIDMustNotBeBlank", "", "Sender ID must not be blank");
            AddDefaultTranslation("ValidSenderIDTitle", "", "Valid Sender ID");
            AddDefaultTranslation("ValidSenderIDLine1", "", "Sender ID text is not checked before sending.");
            AddDefaultTranslation("ValidSenderIDLine2", "", "The SMS Service Provider may require Sender ID to be registered.");
            AddDefaultTranslation("ValidSenderIDLine3", "", "Not all countries support this feature.");
            AddDefaultTranslation("ValidSenderIDLine4", "", "See user manual for more details.");
        }

        /// <summary>
        /// The form's own caption is looked up by its Name, so it uses the "Dialog caption" default
        /// registered above.
        /// </summary>
        private void SetLanguageStrings()
        {
            ControlTranslate(this);
            ControlTranslate(AccountSIDLabel);
            ControlTranslate(AuthTokenLabel);
            ControlTranslate(SenderIDLabel);
            ControlTranslate(SenderIDDetailsButton);
            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }
        #endregion
    }
}
