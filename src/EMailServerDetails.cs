/*
 * Dialog that edits an EMailServer object in place. The three-argument constructor supplies that
 * object and an owner form; Load aligns the dialog to the owner, translates the captions and
 * copies the object's values into the controls. The OK handler trims every box and, if all seven
 * boxes are blank, resets the object to a new EMailServer's defaults; otherwise it checks the
 * fields one at a time and writes them back only when every check passes. Closing with Cancel
 * compares the controls with the object and asks for confirmation if anything differs.
 */
using BRATEVEL.BTD.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace LW_Messenger
{
    public class EMailServerDetails : Form
    {
        /// <summary>
        /// Source of every displayed text; form-specific tags get languageTagPrefix, while button
        /// captions and message box titles use generic tags.
        /// </summary>
        readonly private LanguageStrings _languageStrings;
        /// <summary>
        /// The caller's object; OK writes into it and the Cancel check reads from it, so it must be
        /// the same instance Load displayed.
        /// </summary>
        readonly private EMailServer eMailServerConfig;
        readonly private LWMessenger alignToForm;
        private IContainer components = null;
        private Label FromMailboxNameLabel;
        private Label FromMailboxAddressLabel;
        public TextBox FromMailboxNameTextBox;
        private Button EscCancelButton;
        private Button OkButton;
        public TextBox FromMailboxAddressTextBox;
        public TextBox SubjectTextTextBox;
        private Label SubjectTextLabel;
        public TextBox SMTPServerPasswordTextBox;
        private Label SMTPServerPasswordLabel;
        public TextBox SMTPServerPortNumberTextBox;
        private Label SMTPServerPortNumberLabel;
        public TextBox SMTPServerAddressTextBox;
        private Label SMTPServerAddressLabel;
        public TextBox SMTPServerUserNameTextBox;
        private Label SMTPServerUserNameLabel;
        private ComboBox SMTPConnectionSecurityComboBox;
        private Label SMTPConnectionSecurityLabel;

        /// <summary>
        /// For example, Translate("SMTPServerAddressMustNotBeBlank") looks up
        /// "LWM_EMailServerForm_SMTPServerAddressMustNotBeBlank"; GenericTranslate passes its tag
        /// unchanged.
        /// </summary>
        private const string languageTagPrefix = "LWM_EMailServerForm_";

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only the language strings, which is all AddDefaultTranslations and the translate
        /// helpers use; Load dereferences the two fields this leaves null.
        /// </summary>
        public EMailServerDetails(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        public EMailServerDetails(LanguageStrings languageStrings, EMailServer EMailServerConfig,
            LWMessenger AlignToForm)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            eMailServerConfig = EMailServerConfig;
            alignToForm = AlignToForm;
        }

        /// <summary>
        /// Captions are translated before the values are filled in, and index 2 ("SSL/TLS" in the
        /// designer's item list) is selected before the config's own security text is applied.
        /// </summary>
        private void EMailServerDetails_Load(object sender, EventArgs e)
        {
            alignToForm.AlignMe(this);
            SetLanguageStrings();
            SMTPConnectionSecurityComboBox.SelectedIndex = 2;
            FromMailboxNameTextBox.Text = eMailServerConfig.FromMailboxName;
            FromMailboxAddressTextBox.Text = eMailServerConfig.FromMailboxAddress;
            SubjectTextTextBox.Text = eMailServerConfig.SubjectText;
            // Formatted with the invariant culture so the text matches the same conversion in
            // FormClosing; otherwise an unchanged port could count as an edit.
            SMTPServerPortNumberTextBox.Text =
                eMailServerConfig.SMTPServerPortNumber.ToString(CultureInfo.InvariantCulture);
            SMTPConnectionSecurityComboBox.Text = eMailServerConfig.SMTPConnectionSecurity;
            SMTPServerAddressTextBox.Text = eMailServerConfig.SMTPServerAddress;
            SMTPServerUserNameTextBox.Text = eMailServerConfig.SMTPServerUserName;
            SMTPServerPasswordTextBox.Text = eMailServerConfig.SMTPServerPassword;
        }

        /// <summary>
        /// Trimming comes first, so the blank checks and the saved values both ignore surrounding
        /// spaces, and the trimmed text stays visible in the boxes if a check fails.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            int _smtpPortNumber = 0;

            FromMailboxNameTextBox.Text = FromMailboxNameTextBox.Text.Trim();
            FromMailboxAddressTextBox.Text = FromMailboxAddressTextBox.Text.Trim();
            SubjectTextTextBox.Text = SubjectTextTextBox.Text.Trim();
            SMTPServerPortNumberTextBox.Text = SMTPServerPortNumberTextBox.Text.Trim();
            SMTPServerAddressTextBox.Text = SMTPServerAddressTextBox.Text.Trim();
            SMTPServerUserNameTextBox.Text = SMTPServerUserNameTextBox.Text.Trim();
            SMTPServerPasswordTextBox.Text = SMTPServerPasswordTextBox.Text.Trim();
            // If all seven boxes are blank (the security combo is not counted), the config is
            // reset to a fresh EMailServer's defaults, and the dialog closes with OK.
            if (FromMailboxNameTextBox.Text == "" &&
                    FromMailboxAddressTextBox.Text == "" &&
                    SubjectTextTextBox.Text == "" &&
                    SMTPServerPortNumberTextBox.Text == "" &&
                    SMTPServerAddressTextBox.Text == "" &&
                    SMTPServerUserNameTextBox.Text == "" &&
                    SMTPServerPasswordTextBox.Text == "")
            {
                _smtpPortNumber = new EMailServer(_languageStrings).SMTPServerPortNumber;
                SMTPConnectionSecurityComboBox.Text = "SSL/TLS";
                new EMailServer(_languageStrings).CopyTo(eMailServerConfig);
                eMailServerConfig.SetLanguageStrings(_languageStrings);
                // FormClosing only prompts when the result is Cancel, so this close skips the
                // comparison.
                DialogResult = DialogResult.OK;
                return;
            }
            else if (FromMailboxNameTextBox.Text == "")
            {
                MessageBox.Show(Translate("FromMailboxNameMustNotBeBlank"),
                    GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // None keeps the form open so the user can correct the field.
                DialogResult = DialogResult.None;
                return;
            }
            else if (FromMailboxAddressTextBox.Text == "")
            {
                MessageBox.Show(Translate("FromMailboxAddressMustNotBeBlank"),
                    GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }
            else if (!int.TryParse(SMTPServerPortNumberTextBox.Text,
                    NumberStyles.None, CultureInfo.InvariantCulture, out _smtpPortNumber))
            {
                MessageBox.Show(Translate("SMTPServerPortNumberMustBeNumeric"),
                    GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }
            else if (_smtpPortNumber <= 0 || _smtpPortNumber > System.Net.IPEndPoint.MaxPort)
            {
                MessageBox.Show(Translate("PortNumberMustBeBetween0And65535"),
                    GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }
            else if (SMTPServerAddressTextBox.Text == "")
            {
                MessageBox.Show(Translate("SMTPServerAddressMustNotBeBlank"),
                    GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }
            else if (SMTPConnectionSecurityComboBox.Text.ToUpper() != "NONE")
            {
                if (SMTPServerUserNameTextBox.Text == "")
                {
                    MessageBox.Show(Translate("SMTPServerUsernameMustNotBeBlank"),
                        GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    DialogResult = DialogResult.None;
                    return;
                }
                else if (SMTPServerPasswordTextBox.Text == "")
                {
                    MessageBox.Show(Translate("SMTPServerPasswordMustNotBeBlank"),
                        GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    DialogResult = DialogResult.None;
                    return;
                }
            }

            // Reached only after every check has passed; all eight values are written together
            // from the trimmed controls.
            eMailServerConfig.FromMailboxName = FromMailboxNameTextBox.Text;
            eMailServerConfig.FromMailboxAddress = FromMailboxAddressTextBox.Text;
            eMailServerConfig.SubjectText = SubjectTextTextBox.Text;
            eMailServerConfig.SMTPServerPortNumber = _smtpPortNumber;
            eMailServerConfig.SMTPConnectionSecurity = SMTPConnectionSecurityComboBox.Text;
            eMailServerConfig.SMTPServerAddress = SMTPServerAddressTextBox.Text;
            eMailServerConfig.SMTPServerUserName = SMTPServerUserNameTextBox.Text;
            eMailServerConfig.SMTPServerPassword = SMTPServerPasswordTextBox.Text;
            // Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Nothing is needed here: the button's Cancel DialogResult closes the form, and
        /// FormClosing handles the unsaved-changes prompt.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ControlBox is off, so a Cancel close comes from the Cancel button or the Esc key through
        /// CancelButton. The controls are compared field by field with the config, and the user is
        /// asked only when at least one differs.
        /// </summary>
        private void EMailServerDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.Cancel)
            {
                if (FromMailboxNameTextBox.Text != eMailServerConfig.FromMailboxName ||
                    FromMailboxAddressTextBox.Text != eMailServerConfig.FromMailboxAddress ||
                    SubjectTextTextBox.Text != eMailServerConfig.SubjectText ||
                    SMTPServerPortNumberTextBox.Text !=
                    eMailServerConfig.SMTPServerPortNumber.ToString(CultureInfo.InvariantCulture) ||
                    SMTPConnectionSecurityComboBox.Text != eMailServerConfig.SMTPConnectionSecurity ||
                    SMTPServerAddressTextBox.Text != eMailServerConfig.SMTPServerAddress ||
                    SMTPServerUserNameTextBox.Text != eMailServerConfig.SMTPServerUserName ||
                    SMTPServerPasswordTextBox.Text != eMailServerConfig.SMTPServerPassword)
                {
                    // Button2 makes No the default, so pressing Enter on the prompt keeps the
                    // dialog open.
                    if (MessageBox.Show(GenericTranslate("AreYouSure"),
                            GenericTranslate("CancelEditDetails"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        e.Cancel = true; // Stay in this form
                    }
                }
            }
        }

        /// <summary>
        /// Selects the whole text on entry, so typing replaces the old value; only the two From
        /// boxes do this.
        /// </summary>
        private void FromMailboxNameTextBox_Enter(object sender, EventArgs e)
        {
            FromMailboxNameTextBox.SelectionStart = 0;
            FromMailboxNameTextBox.SelectionLength = FromMailboxNameTextBox.Text.Length;
        }

        private void FromMailboxAddressTextBox_Enter(object sender, EventArgs e)
        {
            FromMailboxAddressTextBox.SelectionStart = 0;
            FromMailboxAddressTextBox.SelectionLength = FromMailboxAddressTextBox.Text.Length;
        }

        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        /// <summary>
        /// The control's Name becomes the tag and its current Text the default, so this must run
        /// before SetLanguageStrings replaces the designer texts; otherwise the translated text
        /// would be registered as the default.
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

        /// <summary>
        /// The tag is the prefix plus the control's Name; for the form itself this is
        /// "LWM_EMailServerForm_EMailServerDetails".
        /// </summary>
        private void ControlTranslate(Control AControl)
        {
            AControl.Text = Translate(AControl.Name);
        }

        /// <summary>
        /// No prefix is added, so OkButton looks up the shared tag "OkButton".
        /// </summary>
        private void GenericControlTranslate(Control AControl)
        {
            AControl.Text = GenericTranslate(AControl.Name);
        }

        /// <summary>
        /// Registers defaults for the caption, eight labels and seven validation messages, which
        /// are the same prefixed tags SetLanguageStrings and the OK checks look up. The buttons are
        /// left out because they use generic tags.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption");
            AddDefaultControlTranslation(FromMailboxNameLabel, "");
            AddDefaultControlTranslation(FromMailboxAddressLabel, @"");
            AddDefaultControlTranslation(SubjectTextLabel, @"");
            AddDefaultControlTranslation(SMTPServerPasswordLabel, @"");
            AddDefaultControlTranslation(SMTPServerPortNumberLabel, @"");
            AddDefaultControlTranslation(SMTPServerAddressLabel, @"");
            AddDefaultControlTranslation(SMTPServerUserNameLabel, @"");
            AddDefaultControlTranslation(SMTPConnectionSecurityLabel, @"");

            AddDefaultTranslation("FromMailboxNameMustNotBeBlank", @"Validity check error",
                @"From Mailbox name must not be blank");
            AddDefaultTranslation("FromMailboxAddressMustNotBeBlank", @"Validity check error",
                @"From Mailbox address must not be blank");
            AddDefaultTranslation("SMTPServerPortNumberMustBeNumeric", @"Validity check error",
                @"SMTP Server Port Number must be numeric");
            AddDefaultTranslation("PortNumberMustBeBetween0And65535", @"Validity check error",
                @"Port number must be between 0 and 65535");
            AddDefaultTranslation("SMTPServerAddressMustNotBeBlank", @"Validity check error",
                @"SMTP Server address must not be blank");
            AddDefaultTranslation("SMTPServerUsernameMustNotBeBlank", @"Validity check error",
                @"SMTP Server Username must not be blank");
            AddDefaultTranslation("SMTPServerPasswordMustNotBeBlank", @"Validity check error",
                @"SMTP Server Password must not be blank");
        }

        /// <summary>
        /// Must run after InitializeComponent, since it overwrites the designer texts that
        /// AddDefaultControlTranslation reads.
        /// </summary>
        private void SetLanguageStrings()
        {
            ControlTranslate(this);
            ControlTranslate(FromMailboxNameLabel);
            ControlTranslate(FromMailboxAddressLabel);
            ControlTranslate(SubjectTextLabel);
            ControlTranslate(SMTPServerPasswordLabel);
            ControlTranslate(SMTPServerPortNumberLabel);
            ControlTranslate(SMTPServerAddressLabel);
            ControlTranslate(SMTPServerUserNameLabel);
            ControlTranslate(SMTPConnectionSecurityLabel);
            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }

        /// <summary>
        /// Besides the layout, this wires Enter to OkButton and Esc to EscCancelButton through
        /// AcceptButton and CancelButton. It also sets the combo to DropDownList, so only the three
        /// listed security texts can be chosen.
        /// </summary>
        private void InitializeComponent()
        {
            this.FromMailboxNameLabel = new System.Windows.Forms.Label();
            this.FromMailboxNameTextBox = new System.Windows.Forms.TextBox();
            this.FromMailboxAddressTextBox = new System.Windows.Forms.TextBox();
            this.FromMailboxAddressLabel = new System.Windows.Forms.Label();
            this.EscCancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.SubjectTextTextBox = new System.Windows.Forms.TextBox();
            this.SubjectTextLabel = new System.Windows.Forms.Label();
            this.SMTPServerPasswordTextBox = new System.Windows.Forms.TextBox();
            this.SMTPServerPasswordLabel = new System.Windows.Forms.Label();
            this.SMTPServerPortNumberTextBox = new System.Windows.Forms.TextBox();
            this.SMTPServerPortNumberLabel = new System.Windows.Forms.Label();
            this.SMTPServerAddressTextBox = new System.Windows.Forms.TextBox();
            this.SMTPServerAddressLabel = new System.Windows.Forms.Label();
            this.SMTPServerUserNameTextBox = new System.Windows.Forms.TextBox();
            this.SMTPServerUserNameLabel = new System.Windows.Forms.Label();
            this.SMTPConnectionSecurityComboBox = new System.Windows.Forms.ComboBox();
            this.SMTPConnectionSecurityLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // FromMailboxNameLabel
            // 
            this.FromMailboxNameLabel.AutoSize = true;
            this.FromMailboxNameLabel.Location = new System.Drawing.Point(12, 10);
            this.FromMailboxNameLabel.Name = "FromMailboxNameLabel";
            this.FromMailboxNameLabel.Size = new System.Drawing.Size(100, 13);
            this.FromMailboxNameLabel.TabIndex = 0;
            this.FromMailboxNameLabel.Text = "From Mailbox Name";
            // 
            // FromMailboxNameTextBox
            // 
            this.FromMailboxNameTextBox.Location = new System.Drawing.Point(15, 26);
            this.FromMailboxNameTextBox.Name = "FromMailboxNameTextBox";
            this.FromMailboxNameTextBox.Size = new System.Drawing.Size(310, 20);
            this.FromMailboxNameTextBox.TabIndex = 1;
            this.FromMailboxNameTextBox.Enter += new System.EventHandler(this.FromMailboxNameTextBox_Enter);
            // 
            // FromMailboxAddressTextBox
            // 
            this.FromMailboxAddressTextBox.Location = new System.Drawing.Point(15, 76);
            this.FromMailboxAddressTextBox.Name = "FromMailboxAddressTextBox";
            this.FromMailboxAddressTextBox.Size = new System.Drawing.Size(310, 20);
            this.FromMailboxAddressTextBox.TabIndex = 3;
            this.FromMailboxAddressTextBox.Enter += new System.EventHandler(this.FromMailboxAddressTextBox_Enter);
            // 
            // FromMailboxAddressLabel
            // 
            this.FromMailboxAddressLabel.AutoSize = true;
            this.FromMailboxAddressLabel.Location = new System.Drawing.Point(12, 60);
            this.FromMailboxAddressLabel.Name = "FromMailboxAddressLabel";
            this.FromMailboxAddressLabel.Size = new System.Drawing.Size(110, 13);
            this.FromMailboxAddressLabel.TabIndex = 2;
            this.FromMailboxAddressLabel.Text = "From Mailbox Address";
            // 
            // EscCancelButton
            // 
            this.EscCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.EscCancelButton.Location = new System.Drawing.Point(205, 360);
            this.EscCancelButton.Name = "EscCancelButton";
            this.EscCancelButton.Size = new System.Drawing.Size(120, 23);
            this.EscCancelButton.TabIndex = 17;
            this.EscCancelButton.Text = "Cancel";
            this.EscCancelButton.UseVisualStyleBackColor = true;
            this.EscCancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(12, 360);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(120, 23);
            this.OkButton.TabIndex = 16;
            this.OkButton.Text = "Ok";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // SubjectTextTextBox
            // 
            this.SubjectTextTextBox.Location = new System.Drawing.Point(16, 126);
            this.SubjectTextTextBox.Name = "SubjectTextTextBox";
            this.SubjectTextTextBox.Size = new System.Drawing.Size(310, 20);
            this.SubjectTextTextBox.TabIndex = 5;
            // 
            // SubjectTextLabel
            // 
            this.SubjectTextLabel.AutoSize = true;
            this.SubjectTextLabel.Location = new System.Drawing.Point(13, 110);
            this.SubjectTextLabel.Name = "SubjectTextLabel";
            this.SubjectTextLabel.Size = new System.Drawing.Size(67, 13);
            this.SubjectTextLabel.TabIndex = 4;
            this.SubjectTextLabel.Text = "Subject Text";
            // 
            // SMTPServerPasswordTextBox
            // 
            this.SMTPServerPasswordTextBox.Location = new System.Drawing.Point(17, 326);
            this.SMTPServerPasswordTextBox.Name = "SMTPServerPasswordTextBox";
            this.SMTPServerPasswordTextBox.PasswordChar = '*';
            this.SMTPServerPasswordTextBox.Size = new System.Drawing.Size(310, 20);
            this.SMTPServerPasswordTextBox.TabIndex = 15;
            // 
            // SMTPServerPasswordLabel
            // 
            this.SMTPServerPasswordLabel.AutoSize = true;
            this.SMTPServerPasswordLabel.Location = new System.Drawing.Point(14, 310);
            this.SMTPServerPasswordLabel.Name = "SMTPServerPasswordLabel";
            this.SMTPServerPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.SMTPServerPasswordLabel.TabIndex = 14;
            this.SMTPServerPasswordLabel.Text = "SMTP Server Password";
            // 
            // SMTPServerPortNumberTextBox
            // 
            this.SMTPServerPortNumberTextBox.Location = new System.Drawing.Point(16, 226);
            this.SMTPServerPortNumberTextBox.Name = "SMTPServerPortNumberTextBox";
            this.SMTPServerPortNumberTextBox.Size = new System.Drawing.Size(63, 20);
            this.SMTPServerPortNumberTextBox.TabIndex = 9;
            // 
            // SMTPServerPortNumberLabel
            // 
            this.SMTPServerPortNumberLabel.AutoSize = true;
            this.SMTPServerPortNumberLabel.Location = new System.Drawing.Point(13, 210);
            this.SMTPServerPortNumberLabel.Name = "SMTPServerPortNumberLabel";
            this.SMTPServerPortNumberLabel.Size = new System.Drawing.Size(66, 13);
            this.SMTPServerPortNumberLabel.TabIndex = 8;
            this.SMTPServerPortNumberLabel.Text = "Port Number";
            // 
            // SMTPServerAddressTextBox
            // 
            this.SMTPServerAddressTextBox.Location = new System.Drawing.Point(16, 176);
            this.SMTPServerAddressTextBox.Name = "SMTPServerAddressTextBox";
            this.SMTPServerAddressTextBox.Size = new System.Drawing.Size(310, 20);
            this.SMTPServerAddressTextBox.TabIndex = 7;
            // 
            // SMTPServerAddressLabel
            // 
            this.SMTPServerAddressLabel.AutoSize = true;
            this.SMTPServerAddressLabel.Location = new System.Drawing.Point(13, 160);
            this.SMTPServerAddressLabel.Name = "SMTPServerAddressLabel";
            this.SMTPServerAddressLabel.Size = new System.Drawing.Size(112, 13);
            this.SMTPServerAddressLabel.TabIndex = 6;
            this.SMTPServerAddressLabel.Text = "SMTP Server Address";
            // 
            // SMTPServerUserNameTextBox
            // 
            this.SMTPServerUserNameTextBox.Location = new System.Drawing.Point(16, 276);
            this.SMTPServerUserNameTextBox.Name = "SMTPServerUserNameTextBox";
            this.SMTPServerUserNameTextBox.Size = new System.Drawing.Size(310, 20);
            this.SMTPServerUserNameTextBox.TabIndex = 13;
            // 
            // SMTPServerUserNameLabel
            // 
            this.SMTPServerUserNameLabel.AutoSize = true;
            this.SMTPServerUserNameLabel.Location = new System.Drawing.Point(13, 260);
            this.SMTPServerUserNameLabel.Name = "SMTPServerUserNameLabel";
            this.SMTPServerUserNameLabel.Size = new System.Drawing.Size(127, 13);
            this.SMTPServerUserNameLabel.TabIndex = 12;
            this.SMTPServerUserNameLabel.Text = "SMTP Server User Name";
            // 
            // SMTPConnectionSecurityComboBox
            // 
            this.SMTPConnectionSecurityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SMTPConnectionSecurityComboBox.FormattingEnabled = true;
            this.SMTPConnectionSecurityComboBox.Items.AddRange(new object[] {
            "None",
            "STARTTLS",
            "SSL/TLS"});
            this.SMTPConnectionSecurityComboBox.Location = new System.Drawing.Point(205, 226);
            this.SMTPConnectionSecurityComboBox.Name = "SMTPConnectionSecurityComboBox";
            this.SMTPConnectionSecurityComboBox.Size = new System.Drawing.Size(120, 21);
            this.SMTPConnectionSecurityComboBox.TabIndex = 11;
            // 
            // SMTPConnectionSecurityLabel
            // 
            this.SMTPConnectionSecurityLabel.AutoSize = true;
            this.SMTPConnectionSecurityLabel.Location = new System.Drawing.Point(202, 210);
            this.SMTPConnectionSecurityLabel.Name = "SMTPConnectionSecurityLabel";
            this.SMTPConnectionSecurityLabel.Size = new System.Drawing.Size(102, 13);
            this.SMTPConnectionSecurityLabel.TabIndex = 10;
            this.SMTPConnectionSecurityLabel.Text = "Connection Security";
            // 
            // EMailServerDetails
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.EscCancelButton;
            this.ClientSize = new System.Drawing.Size(344, 397);
            this.ControlBox = false;
            this.Controls.Add(this.SMTPConnectionSecurityLabel);
            this.Controls.Add(this.SMTPConnectionSecurityComboBox);
            this.Controls.Add(this.SMTPServerUserNameTextBox);
            this.Controls.Add(this.SMTPServerUserNameLabel);
            this.Controls.Add(this.SMTPServerPasswordTextBox);
            this.Controls.Add(this.SMTPServerPasswordLabel);
            this.Controls.Add(this.SMTPServerPortNumberTextBox);
            this.Controls.Add(this.SMTPServerPortNumberLabel);
            this.Controls.Add(this.SMTPServerAddressTextBox);
            this.Controls.Add(this.SMTPServerAddressLabel);
            this.Controls.Add(this.SubjectTextTextBox);
            this.Controls.Add(this.SubjectTextLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.EscCancelButton);
            this.Controls.Add(this.FromMailboxAddressTextBox);
            this.Controls.Add(this.FromMailboxAddressLabel);
            this.Controls.Add(this.FromMailboxNameTextBox);
            this.Controls.Add(this.FromMailboxNameLabel);
            this.Name = "EMailServerDetails";
            this.ShowInTaskbar = false;
            this.Text = "EMail Server Setup Details";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EMailServerDetails_FormClosing);
            this.Load += new System.EventHandler(this.EMailServerDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
