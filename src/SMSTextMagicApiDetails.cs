/*
 * Modal dialog for editing the TextMagic API user name, API key and sender ID of an
 * SMSTextMagicApi object. On load it aligns itself to the main form, applies translated captions
 * and copies the object's current values into the text boxes. The OK handler trims and checks the
 * fields. Only when both user name and key are filled does it write all three back into the object
 * and set DialogResult to OK; the caller then saves them. Closing with Cancel or Esc passes
 * through FormClosing, which asks for confirmation if any box differs from the object.
 */
using BRATEVEL.BTD.Common;
using System;
using System.Windows.Forms;


namespace LW_Messenger
{
    public class SMSTextMagicApiDetails : Form
    {

        private readonly LanguageStrings _languageStrings;

        private readonly SMSTextMagicApi sMSTextMagicApiConfig;
        private readonly LWMessenger alignToForm;

        private const string languageTagPrefix = "LWM_SMSTextMagicApiForm_";

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label UserNameLabel;
        public System.Windows.Forms.TextBox UserNameTextBox;
        private System.Windows.Forms.Label ApiKeyLabel;
        public System.Windows.Forms.TextBox ApiKeyTextBox;
        private System.Windows.Forms.Button EscCancelButton;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Label SenderIDLabel;
        private System.Windows.Forms.Button SenderIDDetailsButton;
        public System.Windows.Forms.TextBox SenderIDTextBox;

        /// <summary>
        /// Leaves sMSTextMagicApiConfig and alignToForm null, and the Load handler dereferences
        /// both. This constructor is enough for AddDefaultTranslations, which uses only the
        /// controls and _languageStrings.
        /// </summary>
        public SMSTextMagicApiDetails(LanguageStrings languageStrings)
        {
            InitializeComponent();

            _languageStrings = languageStrings;
        }

        public SMSTextMagicApiDetails(LanguageStrings languageStrings, SMSTextMagicApi TextMagicApiConfig,
            LWMessenger AlignToForm)
        {
            InitializeComponent();

            _languageStrings = languageStrings;

            sMSTextMagicApiConfig = TextMagicApiConfig;
            alignToForm = AlignToForm;
        }

        /// <summary>
        /// SetLanguageStrings changes only the caption, labels and buttons, so filling the boxes
        /// afterwards keeps the loaded values.
        /// </summary>
        private void TextMagicApiDetails_Load(object sender, EventArgs e)
        {
            alignToForm.AlignMe(this);

            SetLanguageStrings();

            UserNameTextBox.Text = sMSTextMagicApiConfig.UserName;
            ApiKeyTextBox.Text = sMSTextMagicApiConfig.ApiKey;
            SenderIDTextBox.Text = sMSTextMagicApiConfig.SenderID;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Tidy up first
            UserNameTextBox.Text = UserNameTextBox.Text.Trim();
            ApiKeyTextBox.Text = ApiKeyTextBox.Text.Trim();
            SenderIDTextBox.Text = SenderIDTextBox.Text.Trim();
            
            // The trimmed text is written back first, so the value checked is the value saved; a
            // user name of only spaces fails here.
            if (UserNameTextBox.Text.Trim() == "")
            {
                
                    MessageBox.Show(Translate("UserNameMustNotBeBlank"),
                        GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    // None keeps the dialog open, so the user can correct the field.
                    DialogResult = DialogResult.None;
                    return;
                
            }

            if (ApiKeyTextBox.Text.Trim() == "")
            {
                
                    MessageBox.Show(Translate("APIKeyMustNotBeBlank"),
                    GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    DialogResult = DialogResult.None;
                    return;
            }


            // The object changes only after both checks pass, so a rejected OK leaves it
            // untouched.
            sMSTextMagicApiConfig.UserName = UserNameTextBox.Text;
            sMSTextMagicApiConfig.ApiKey = ApiKeyTextBox.Text;
            sMSTextMagicApiConfig.SenderID = SenderIDTextBox.Text;

            // Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// DialogResult is Cancel when EscCancelButton or Esc closes the form; after a successful
        /// OK it is OK and no prompt appears. The question defaults to No, and answering No sets
        /// e.Cancel so the dialog stays open with the edits intact.
        /// </summary>
        private void TextMagicApiDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.Cancel)
            {
                if (UserNameTextBox.Text != sMSTextMagicApiConfig.UserName
                    || ApiKeyTextBox.Text != sMSTextMagicApiConfig.ApiKey
                    || SenderIDTextBox.Text != sMSTextMagicApiConfig.SenderID)
                {
                    if (MessageBox.Show(GenericTranslate("AreYouSure"),
                            GenericTranslate("CancelEditDetails"), MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                } 
            }
        }

        /// <summary>
        /// Selects the whole key on focus, so typing replaces the masked text instead of adding to
        /// it.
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
            MessageBox.Show(
                Translate("ValidSenderIDLine1") + System.Environment.NewLine +
                Translate("ValidSenderIDLine2") + System.Environment.NewLine +
                Translate("ValidSenderIDLine3") + System.Environment.NewLine +
                Translate("ValidSenderIDLine4"),
                Translate("ValidSenderIDTitle"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void UserNameTextBox_Enter(object sender, EventArgs e)
        {
            UserNameTextBox.SelectionStart = 0;
            UserNameTextBox.SelectionLength = UserNameTextBox.Text.Length;
        }

        private void SenderIDTextBox_Enter(object sender, EventArgs e)
        {
            SenderIDTextBox.SelectionStart = 0;
            SenderIDTextBox.SelectionLength = SenderIDTextBox.Text.Length;
        }

        // Language strings

        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            // Every tag is stored under languageTagPrefix, so "UserNameLabel" becomes
            // "LWM_SMSTextMagicApiForm_UserNameLabel"; Translate adds the same prefix when it
            // looks a tag up.
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }
        /// <summary>
        /// Uses the control's Name as the tag and its current Text as the default wording, so it
        /// records designer text only before SetLanguageStrings replaces it.
        /// </summary>
        public void AddDefaultControlTranslation(Control AControl, string Notes)
        {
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

        private void ControlTranslate(Control AControl)
        {
            AControl.Text = Translate(AControl.Name);
        }

        /// <summary>
        /// Looks up the control's Name with no prefix, in the generic table.
        /// </summary>
        private void GenericControlTranslate(Control AControl)
        {
            AControl.Text = GenericTranslate(AControl.Name);
        }

        /// <summary>
        /// Registers a default for each prefixed tag this form translates: the caption, three
        /// labels, the Details button, two validation messages and five sender ID help strings. OK
        /// and Cancel are not included because they use generic tags.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption");
            AddDefaultControlTranslation(UserNameLabel, "");
            AddDefaultControlTranslation(ApiKeyLabel, "");
            AddDefaultControlTranslation(SenderIDLabel, "");
            AddDefaultControlTranslation(SenderIDDetailsButton, "");

            AddDefaultTranslation("UserNameMustNotBeBlank", "Validity check error",
                "User Name must not be blank");
            AddDefaultTranslation("APIKeyMustNotBeBlank", "Validity check error",
                "API Key must not be blank");
            AddDefaultTranslation("ValidSenderIDTitle", "", "Valid Sender ID");
            AddDefaultTranslation("ValidSenderIDLine1", "", "Sender ID text is not checked before sending.");
            AddDefaultTranslation("ValidSenderIDLine2", "", "The SMS Service Provider may require Sender ID to be registered.");
            AddDefaultTranslation("ValidSenderIDLine3", "", "Not all countries support this feature.");
            AddDefaultTranslation("ValidSenderIDLine4", "", "See user manual for more details.");
        }

        private void SetLanguageStrings()
        {
            ControlTranslate(this);
            ControlTranslate(UserNameLabel);
            ControlTranslate(ApiKeyLabel);
            ControlTranslate(SenderIDLabel);
            ControlTranslate(SenderIDDetailsButton);
            // This gets us 'Ok' and 'Cancel'
            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tab order runs user name, key, sender ID, Details, OK, Cancel. AcceptButton makes Enter
        /// run OkButton_Click, ControlBox false removes the title-bar box, and the key box masks
        /// its input with '*'.
        /// </summary>
        private void InitializeComponent()
        {
            this.UserNameTextBox = new System.Windows.Forms.TextBox();
            this.UserNameLabel = new System.Windows.Forms.Label();
            this.ApiKeyLabel = new System.Windows.Forms.Label();
            this.ApiKeyTextBox = new System.Windows.Forms.TextBox();
            this.EscCancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.SenderIDTextBox = new System.Windows.Forms.TextBox();
            this.SenderIDLabel = new System.Windows.Forms.Label();
            this.SenderIDDetailsButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // UserNameTextBox
            // 
            this.UserNameTextBox.Location = new System.Drawing.Point(15, 26);
            this.UserNameTextBox.Name = "UserNameTextBox";
            this.UserNameTextBox.Size = new System.Drawing.Size(255, 20);
            this.UserNameTextBox.TabIndex = 1;
            this.UserNameTextBox.Enter += new System.EventHandler(this.UserNameTextBox_Enter);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.AutoSize = true;
            this.UserNameLabel.Location = new System.Drawing.Point(12, 10);
            this.UserNameLabel.Name = "UserNameLabel";
            this.UserNameLabel.Size = new System.Drawing.Size(60, 13);
            this.UserNameLabel.TabIndex = 0;
            this.UserNameLabel.Text = "User Name";
            // 
            // ApiKeyLabel
            // 
            this.ApiKeyLabel.AutoSize = true;
            this.ApiKeyLabel.Location = new System.Drawing.Point(12, 60);
            this.ApiKeyLabel.Name = "ApiKeyLabel";
            this.ApiKeyLabel.Size = new System.Drawing.Size(45, 13);
            this.ApiKeyLabel.TabIndex = 2;
            this.ApiKeyLabel.Text = "API Key";
            // 
            // ApiKeyTextBox
            // 
            this.ApiKeyTextBox.Location = new System.Drawing.Point(15, 76);
            this.ApiKeyTextBox.Name = "ApiKeyTextBox";
            this.ApiKeyTextBox.PasswordChar = '*';
            this.ApiKeyTextBox.Size = new System.Drawing.Size(255, 20);
            this.ApiKeyTextBox.TabIndex = 3;
            this.ApiKeyTextBox.Enter += new System.EventHandler(this.ApiKeyTextBox_Enter);
            // 
            // EscCancelButton
            // 
            this.EscCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.EscCancelButton.Location = new System.Drawing.Point(150, 160);
            this.EscCancelButton.Name = "EscCancelButton";
            this.EscCancelButton.Size = new System.Drawing.Size(120, 23);
            this.EscCancelButton.TabIndex = 8;
            this.EscCancelButton.Text = "Cancel";
            this.EscCancelButton.UseVisualStyleBackColor = true;
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(12, 160);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(120, 23);
            this.OkButton.TabIndex = 7;
            this.OkButton.Text = "Ok";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // SenderIDTextBox
            // 
            this.SenderIDTextBox.Location = new System.Drawing.Point(15, 126);
            this.SenderIDTextBox.Name = "SenderIDTextBox";
            this.SenderIDTextBox.Size = new System.Drawing.Size(255, 20);
            this.SenderIDTextBox.TabIndex = 5;
            this.SenderIDTextBox.Enter += new System.EventHandler(this.SenderIDTextBox_Enter);
            // 
            // SenderIDLabel
            // 
            this.SenderIDLabel.AutoSize = true;
            this.SenderIDLabel.Location = new System.Drawing.Point(12, 110);
            this.SenderIDLabel.Name = "SenderIDLabel";
            this.SenderIDLabel.Size = new System.Drawing.Size(55, 13);
            this.SenderIDLabel.TabIndex = 4;
            this.SenderIDLabel.Text = "Sender ID";
            // 
            // SenderIDDetailsButton
            // 
            this.SenderIDDetailsButton.Location = new System.Drawing.Point(150, 102);
            this.SenderIDDetailsButton.Name = "SenderIDDetailsButton";
            this.SenderIDDetailsButton.Size = new System.Drawing.Size(120, 23);
            this.SenderIDDetailsButton.TabIndex = 6;
            this.SenderIDDetailsButton.Text = "Details";
            this.SenderIDDetailsButton.UseVisualStyleBackColor = true;
            this.SenderIDDetailsButton.Click += new System.EventHandler(this.SenderIDDetailsButton_Click);
            // 
            // SMSTextMagicApiDetails
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.EscCancelButton;
            this.ClientSize = new System.Drawing.Size(284, 193);
            this.ControlBox = false;
            this.Controls.Add(this.SenderIDDetailsButton);
            this.Controls.Add(this.SenderIDTextBox);
            this.Controls.Add(this.SenderIDLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.EscCancelButton);
            this.Controls.Add(this.UserNameTextBox);
            this.Controls.Add(this.UserNameLabel);
            this.Controls.Add(this.ApiKeyTextBox);
            this.Controls.Add(this.ApiKeyLabel);
            this.Name = "SMSTextMagicApiDetails";
            this.ShowInTaskbar = false;
            this.Text = "TextMagicApi Setup Details";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextMagicApiDetails_FormClosing);
            this.Load += new System.EventHandler(this.TextMagicApiDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
