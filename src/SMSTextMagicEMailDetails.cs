/*
 * A dialog that edits one setting, the allowed e-mail address held by an SMSTextMagicEMail object
 * that the caller passes in. On load it positions itself through the LWMessenger form, translates
 * its captions and copies the stored address into the text box. Ok trims and checks the entry and
 * writes it back only when it is not blank; closing with Cancel asks for confirmation if the text
 * differs from the stored value. Form-specific tags are the control name or message key after a
 * fixed prefix, so AddDefaultTranslations must register the names that SetLanguageStrings later
 * looks up.
 */
using System;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;

namespace LW_Messenger
{
    public partial class SMSTextMagicEMailDetails : System.Windows.Forms.Form
    {
        readonly LanguageStrings _languageStrings;
        readonly SMSTextMagicEMail sMSTextMagicEMailConfig;
        readonly LWMessenger alignToForm;
        /// <summary>
        /// Joined to every form-specific tag; for example, the label named AllowedEMailAddressLabel
        /// is looked up as LWM_SMSTextMagicEMailForm_AllowedEMailAddressLabel.
        /// </summary>
        const string languageTagPrefix = @"LWM_SMSTextMagicEMailForm_";


        /// <summary>
        /// Leaves the config and the alignment form unset, but the Load handler dereferences both,
        /// so an instance built this way must not be shown.
        /// </summary>
        public SMSTextMagicEMailDetails(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }


        /// <summary>
        /// The config object is edited in place, so the caller's SMSTextMagicEMail changes only
        /// when Ok passes validation.
        /// </summary>
        public SMSTextMagicEMailDetails(LanguageStrings languageStrings, SMSTextMagicEMail TextMagicEMailConfig, LWMessenger AlignToForm)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            sMSTextMagicEMailConfig = TextMagicEMailConfig;
            alignToForm = AlignToForm;
        }

        /// <summary>
        /// The text box is filled after translation so that the stored address, not a caption, ends
        /// up in it.
        /// </summary>
        private void TextMagicEMailDetails_Load(object sender, EventArgs e)
        {
            alignToForm.AlignMe(this);

            SetLanguageStrings();

            AllowedEMailAddressTextBox.Text = sMSTextMagicEMailConfig.AllowedEMailAddress;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Writing the trimmed text back to the box means the saved value and the FormClosing
            // comparison both use the trimmed address.
            AllowedEMailAddressTextBox.Text = AllowedEMailAddressTextBox.Text.Trim();

            if (AllowedEMailAddressTextBox.Text.Trim() == "")
            {
                MessageBox.Show(Translate("AllowedEMailAddressMustNotBeBlank"), GenericTranslate("AcceptEditDetails"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // None keeps the dialog open for correction.
                this.DialogResult = DialogResult.None;
                return;
            }

            sMSTextMagicEMailConfig.AllowedEMailAddress = AllowedEMailAddressTextBox.Text;
            // Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
            this.DialogResult = DialogResult.OK;
        }

        private void TextMagicEMailDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            /* if changed ask before cancelling */
            if ((this.DialogResult == DialogResult.Cancel) &&
                ((AllowedEMailAddressTextBox.Text != sMSTextMagicEMailConfig.AllowedEMailAddress)))
            {
                if (MessageBox.Show(GenericTranslate("AreYouSure"),
                   GenericTranslate("CancelEditDetails"),
                   MessageBoxButtons.YesNo,
                   MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Selecting all of the text on entry lets typing replace the whole address.
        /// </summary>
        private void AllowedEMailAddressTextBox_Enter(object sender, EventArgs e)
        {
            AllowedEMailAddressTextBox.SelectionStart = 0;
            AllowedEMailAddressTextBox.SelectionLength = AllowedEMailAddressTextBox.Text.Length;
        }


        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        /// <summary>
        /// The control's Name becomes the tag and its designer Text the default translation.
        /// </summary>
        public void AddDefaultControlTranslation(Control AControl, string Notes)
        {
            AddDefaultTranslation(AControl.Name, Notes, AControl.Text);
        }

        string Translate(string Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        string GenericTranslate(string tag)
        {
            return _languageStrings.GenericTranslate(tag);
        }

        void ControlTranslate(Control AControl)
        {
            AControl.Text = Translate(AControl.Name);
        }

        void GenericControlTranslate(Control AControl)
        {
            AControl.Text = GenericTranslate(AControl.Name);
        }

        /// <summary>
        /// OK and Cancel use shared generic tags, so only this form's own captions and message are
        /// registered here.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption");

            AddDefaultControlTranslation(AllowedEMailAddressLabel, "");
            AddDefaultControlTranslation(EMailSetupNoteLabel, "");

            AddDefaultTranslation("AllowedEMailAddressMustNotBeBlank", "", "Allowed EMail Address must not be blank");
        }

        void SetLanguageStrings()
        {
            // The form is translated under its own Name, matching the "Dialog caption" default
            // registered above.
            ControlTranslate(this);

            ControlTranslate(AllowedEMailAddressLabel);
            ControlTranslate(EMailSetupNoteLabel);

            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }
    }
}
