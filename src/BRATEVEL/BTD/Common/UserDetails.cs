/*
 * Collects a user name and a twice-typed password, and checks them in the OK handler before the
 * dialog may close. The long constructor fills in the name, makes it read-only if it is not
 * editable, shows the keep-password hint only for an existing user, and stores the length rules.
 * Load centres the form, translates its texts and then sets the caller's caption. The checks run
 * in a fixed order and only the first failure is shown, in a warning box that keeps the dialog
 * open. Afterwards callers read UserName and ReturnedNewPassword.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// Name and password (typed twice) of a new or modified user. When modifying, an empty password
    /// keeps the old one; a new user may be left without a password only with allowNoPassword.
    /// A password that is given must meet the selected rules.
    /// </summary>
    public class UserDetails : Form
    {
        /// <summary>
        /// Flags, so the rules combine: MinimumLength | MaximumLength (3) checks both bounds, and 0
        /// checks neither, so any non-empty password passes.
        /// </summary>
        [Flags]
        public enum PasswordRules
        {
            MinimumLength = 1,
            MaximumLength = 2
        }

        private const string languageTagPrefix = "BTD_UserDetailsForm_";
        private readonly LanguageStrings _languageStrings;
        private readonly IFormAlignment alignToForm;
        private readonly string _caption;
        private readonly bool _isNewUser, _allowNoPassword;
        /// <summary>
        /// Each limit is consulted only when its flag is set in _rules.
        /// </summary>
        private readonly int _minLength, _maxLength;
        private readonly PasswordRules _rules;

        /// <summary>
        /// Reads the box live; OkButton_Click trims the box before closing, so after OK the name
        /// has no surrounding spaces.
        /// </summary>
        public string UserName => UserNameTextBox.Text;
        /// <summary>
        /// Not trimmed, so spaces in a password are kept; "" after OK means the old password is
        /// kept or, with allowNoPassword, that there is none.
        /// </summary>
        public string ReturnedNewPassword => PasswordTextBox.Text;

        public UserDetails(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        /// <summary>
        /// icon replaces the form's icon unless null.
        /// </summary>
        public UserDetails(LanguageStrings languageStrings, IFormAlignment AlignToForm, string caption, string userName, bool isNewUser, Icon icon,
                           bool userNameEditable, bool allowNoPassword, int minLength, int maxLength, PasswordRules rules)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            alignToForm = AlignToForm;
            _caption = caption;
            _isNewUser = isNewUser;
            _allowNoPassword = allowNoPassword;
            _minLength = minLength;
            _maxLength = maxLength;
            _rules = rules;
            if (icon != null)
            {
                Icon = icon;
            }
            UserNameTextBox.Text = userName;
            // A read-only name still goes through the trim and blank check in OkButton_Click.
            UserNameTextBox.ReadOnly = !userNameEditable;
            // Only an existing user can keep the old password with a blank box, so only then is
            // the hint shown.
            KeepPasswordLabel.Visible = !isNewUser;
        }

        private void UserDetails_Load(object sender, EventArgs e)
        {
            alignToForm.CentreMe(this);
            SetLanguageStrings();
            // Set after SetLanguageStrings, which leaves Text alone, so the caller's untranslated
            // caption replaces the designer one.
            Text = _caption;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Written back into the box, so UserName returns the trimmed value and a name made
            // only of spaces counts as blank.
            UserNameTextBox.Text = UserNameTextBox.Text.Trim();
            string password = PasswordTextBox.Text;
            string error = null;
            // The first failing check wins, in this order: blank name, mismatch, allowed empty
            // password, minimum length, maximum length.
            if (UserNameTextBox.Text == "")
            {
                error = Translate("NameMustNotBeBlank");
            }
            else if (password != ConfirmPasswordTextBox.Text)
            {
                error = Translate("PasswordsDoNotMatch");
            }
            else if (password == "" && (!_isNewUser || _allowNoPassword))
            {
                // No password given: an edited user keeps the old one.
            }
            else if (_rules.HasFlag(PasswordRules.MinimumLength) && password.Length < _minLength)
            {
                // The number is appended directly, so the translated text must end with its own
                // space: "Minimum password length is " + 6.
                error = Translate("PasswordTooShort") + _minLength;
            }
            else if (_rules.HasFlag(PasswordRules.MaximumLength) && password.Length > _maxLength)
            {
                error = Translate("PasswordTooLong") + _maxLength;
            }
            if (error != null)
            {
                // The box caption uses the generic tag AcceptEditDetails, not this form's prefix.
                MessageBox.Show(error, _languageStrings.GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Keeps the dialog open for correction.
                DialogResult = DialogResult.None;
            }
            else
            {
                // Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
                DialogResult = DialogResult.OK;
            }
        }

        #region Language Translation Functions
        /// <summary>
        /// Stored with the prefix, for example BTD_UserDetailsForm_PasswordTooShort.
        /// </summary>
        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        private string Translate(string Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        private void GenericControlTranslate(Control AControl)
        {
            AControl.Text = _languageStrings.GenericTranslate(AControl.Name);
        }

        /// <summary>
        /// The label entries take the labels' current Text as the default, so this must run on a
        /// form whose labels still hold their designer texts.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultTranslation(ConfirmPasswordLabel.Name, "", ConfirmPasswordLabel.Text);
            AddDefaultTranslation(KeepPasswordLabel.Name, "Shown when modifying a user", KeepPasswordLabel.Text);
            AddDefaultTranslation("NameMustNotBeBlank", "Validity check error", "Name must not be blank");
            AddDefaultTranslation("PasswordsDoNotMatch", "Validity check error", "Passwords do not match");
            AddDefaultTranslation("PasswordTooShort", "SPACES! Validity check error. Followed by a number", "Minimum password length is ");
            AddDefaultTranslation("PasswordTooLong", "SPACES! Validity check error. Followed by a number", "Maximum password length is ");
        }

        /// <summary>
        /// UserNameLabel, PasswordLabel and the buttons use generic tags, the same ones UserLogin
        /// uses; only the two password labels use this form's prefix.
        /// </summary>
        private void SetLanguageStrings()
        {
            ConfirmPasswordLabel.Text = Translate(ConfirmPasswordLabel.Name);
            KeepPasswordLabel.Text = Translate(KeepPasswordLabel.Name);
            GenericControlTranslate(UserNameLabel);
            GenericControlTranslate(PasswordLabel);
            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }
        #endregion

        private Label UserNameLabel, PasswordLabel, ConfirmPasswordLabel, KeepPasswordLabel;
        private TextBox UserNameTextBox, PasswordTextBox, ConfirmPasswordTextBox;
        private Button OkButton, EscCancelButton;

        /// <summary>
        /// OkButton has no DialogResult; OkButton_Click sets it, so Enter through AcceptButton also
        /// goes through the checks.
        /// </summary>
        private void InitializeComponent()
        {
            UserNameLabel = new Label { Name = "UserNameLabel", Text = "User Name", AutoSize = true, Location = new Point(12, 12) };
            UserNameTextBox = new TextBox { Name = "UserNameTextBox", Location = new Point(12, 30), Size = new Size(260, 20), TabIndex = 0 };
            PasswordLabel = new Label { Name = "PasswordLabel", Text = "Password", AutoSize = true, Location = new Point(12, 58) };
            PasswordTextBox = new TextBox { Name = "PasswordTextBox", Location = new Point(12, 76), Size = new Size(260, 20), PasswordChar = '*', TabIndex = 1 };
            ConfirmPasswordLabel = new Label { Name = "ConfirmPasswordLabel", Text = "Confirm Password", AutoSize = true, Location = new Point(12, 104) };
            ConfirmPasswordTextBox = new TextBox { Name = "ConfirmPasswordTextBox", Location = new Point(12, 122), Size = new Size(260, 20), PasswordChar = '*', TabIndex = 2 };
            KeepPasswordLabel = new Label { Name = "KeepPasswordLabel", Text = "Leave the password blank to keep it", AutoSize = true, Location = new Point(12, 150) };
            OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(116, 176), Size = new Size(75, 23), TabIndex = 3 };
            EscCancelButton = new Button { Name = "EscCancelButton", Text = "Cancel", Location = new Point(197, 176), Size = new Size(75, 23), DialogResult = DialogResult.Cancel, TabIndex = 4 };
            SuspendLayout();
            Controls.AddRange(new Control[] { UserNameLabel, UserNameTextBox, PasswordLabel, PasswordTextBox, ConfirmPasswordLabel, ConfirmPasswordTextBox, KeepPasswordLabel, OkButton, EscCancelButton });
            Name = "UserDetails";
            Text = "User Details";
            ClientSize = new Size(284, 211);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            AcceptButton = OkButton;
            CancelButton = EscCancelButton;
            OkButton.Click += OkButton_Click;
            Load += UserDetails_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
