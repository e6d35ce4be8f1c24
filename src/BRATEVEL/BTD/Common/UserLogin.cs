/*
 * Asks for a name and password and hands both back unchecked, through UserName (trimmed) and
 * ReturnedPassword. Load centres the form, gives the labels and buttons their generic translations
 * and then puts in the caller's caption. Each time the form becomes visible, the password box may
 * be cleared, and focus goes to the name box if it is empty, otherwise to the password box. OK and
 * Cancel close the dialog through their DialogResult, with no click handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// Asks for a user name and password; the caller checks them. The caller shows the same dialog
    /// again after a wrong password, so with clearPasswordOnShow every showing starts with an empty
    /// password box. With userNameEditable false the given name cannot be changed.
    /// </summary>
    public class UserLogin : Form
    {
        private readonly LanguageStrings _languageStrings;
        private readonly IFormAlignment alignToForm;
        private readonly string _caption;
        private readonly bool _clearPasswordOnShow;

        /// <summary>
        /// Trimmed on read; the box itself keeps any spaces.
        /// </summary>
        public string UserName => UserNameTextBox.Text.Trim();
        public string ReturnedPassword => PasswordTextBox.Text;

        public UserLogin(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        public UserLogin(LanguageStrings languageStrings, IFormAlignment AlignToForm, string caption, string userName, bool userNameEditable, bool clearPasswordOnShow)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            alignToForm = AlignToForm;
            _caption = caption;
            _clearPasswordOnShow = clearPasswordOnShow;
            UserNameTextBox.Text = userName;
            UserNameTextBox.ReadOnly = !userNameEditable;
        }

        private void UserLogin_Load(object sender, EventArgs e)
        {
            alignToForm.CentreMe(this);
            SetLanguageStrings();
            Text = _caption;
        }

        private void UserLogin_VisibleChanged(object sender, EventArgs e)
        {
            // VisibleChanged also fires when the form is hidden, so this return stops closing from
            // clearing the box or moving focus.
            if (!Visible)
            {
                return;
            }
            if (_clearPasswordOnShow)
            {
                PasswordTextBox.Text = "";
            }
            // With a name already given, such as a read-only one, the cursor starts in the
            // password box.
            ActiveControl = UserNameTextBox.Text == "" ? UserNameTextBox : PasswordTextBox;
        }

        #region Language Translation Functions
        private void GenericControlTranslate(Control AControl)
        {
            AControl.Text = _languageStrings.GenericTranslate(AControl.Name);
        }

        public void AddDefaultTranslations()
        {
            // Every text on this form is a generic string the main form registers.
        }

        private void SetLanguageStrings()
        {
            GenericControlTranslate(UserNameLabel);
            GenericControlTranslate(PasswordLabel);
            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }
        #endregion

        private Label UserNameLabel, PasswordLabel;
        private TextBox UserNameTextBox, PasswordTextBox;
        private Button OkButton, EscCancelButton;

        /// <summary>
        /// Both buttons carry a DialogResult, so OK closes the dialog at once; no checks run on
        /// this form.
        /// </summary>
        private void InitializeComponent()
        {
            UserNameLabel = new Label { Name = "UserNameLabel", Text = "User Name", AutoSize = true, Location = new Point(12, 12) };
            UserNameTextBox = new TextBox { Name = "UserNameTextBox", Location = new Point(12, 30), Size = new Size(260, 20), TabIndex = 0 };
            PasswordLabel = new Label { Name = "PasswordLabel", Text = "Password", AutoSize = true, Location = new Point(12, 58) };
            PasswordTextBox = new TextBox { Name = "PasswordTextBox", Location = new Point(12, 76), Size = new Size(260, 20), PasswordChar = '*', TabIndex = 1 };
            OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(116, 110), Size = new Size(75, 23), DialogResult = DialogResult.OK, TabIndex = 2 };
            EscCancelButton = new Button { Name = "EscCancelButton", Text = "Cancel", Location = new Point(197, 110), Size = new Size(75, 23), DialogResult = DialogResult.Cancel, TabIndex = 3 };
            SuspendLayout();
            Controls.AddRange(new Control[] { UserNameLabel, UserNameTextBox, PasswordLabel, PasswordTextBox, OkButton, EscCancelButton });
            Name = "UserLogin";
            Text = "User Login";
            ClientSize = new Size(284, 145);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            AcceptButton = OkButton;
            CancelButton = EscCancelButton;
            Load += UserLogin_Load;
            VisibleChanged += UserLogin_VisibleChanged;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
