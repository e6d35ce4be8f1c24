/*
 * Edits the client network settings held by an LWServer and shows its link state. Load translates
 * the texts, fills the controls from the server's current settings, lists PreviousHosts in the
 * combo box in the same order and shows the status; the owner then calls UpdateStatus while the
 * dialog is open. Picking a previous host copies its settings into the controls, including its
 * stored password hash. On OK the address is checked, a typed password is hashed, and a new
 * ClientNetworkSettings goes to ChangeNetworkSettings before the dialog closes. The password box
 * never shows a stored password: it starts blank, and a blank box keeps the hash in _passwordHash.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using BRATEVEL.BTD.Server;
using BRATEVEL.XMLClientSettings;

namespace BRATEVEL.BTD.NetworkSettings
{
    public class NetworkSettingsDialog : Form
    {
        private const string languageTagPrefix = "BTD_NetworkSettingsDialog_";
        private readonly LanguageStrings _languageStrings;
        private readonly LWServer _server;
        /// <summary>
        /// "" keeps the translated caption from SetLanguageStrings.
        /// </summary>
        private readonly string _caption;
        // The hash of the host picked from PreviousHosts, kept until the password box is typed in.
        private string _passwordHash;

        /// <summary>
        /// Only for AddDefaultTranslations; the dialog cannot be shown without a server.
        /// </summary>
        public NetworkSettingsDialog(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        /// <summary>
        /// A caption other than "" replaces the translated one.
        /// </summary>
        public NetworkSettingsDialog(LanguageStrings languageStrings, LWServer server, string caption)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            _server = server;
            _caption = caption;
        }

        private void NetworkSettingsDialog_Load(object sender, EventArgs e)
        {
            SetLanguageStrings();
            if (_caption != "")
            {
                Text = _caption;
            }
            // The current settings are shown first; the password box starts blank while
            // _passwordHash takes the stored hash.
            ShowSettings(_server._networkSettings._broadcastPort, _server._networkSettings._connectionPort, _server._networkSettings._specifyServerAddress,
                _server._networkSettings._specifiedServerAddress, _server._networkSettings._networkUserName, _server._networkSettings._networkPasswordHash);
            // Items are added in PreviousHosts order and the box is not sorted, so a combo index
            // is also an index into PreviousHosts, which the SelectedIndexChanged handler relies
            // on; an entry looks like "Lab (admin)".
            foreach (GoodHost host in _server.PreviousHosts)
            {
                PreviousHostsComboBox.Items.Add(host.Name + " (" + host.UserName + ")");
            }
            // Fills the status labels right away instead of waiting for the first timed call.
            UpdateStatus();
        }

        private void ShowSettings(int broadcastPort, int connectionPort, bool specifyServerAddress, string serverAddress, string userName, string passwordHash)
        {
            // NumericUpDown throws if given a value outside its 1 to 65535 range, so every port
            // shown here must be in that range.
            BroadcastPortNumericUpDown.Value = broadcastPort;
            ConnectionPortNumericUpDown.Value = connectionPort;
            SpecifyServerAddressCheckBox.Checked = specifyServerAddress;
            ServerAddressTextBox.Text = serverAddress;
            // Set directly because assigning Checked raises CheckedChanged only when the value
            // actually changes.
            ServerAddressTextBox.Enabled = specifyServerAddress;
            NetworkUserNameTextBox.Text = userName;
            // Picking another host replaces the hash, so any password typed before the pick is
            // dropped along with it.
            NetworkPasswordTextBox.Text = "";
            _passwordHash = passwordHash;
        }

        /// <summary>
        /// Called each second while the dialog is open: the link state and why it last ended.
        /// </summary>
        public void UpdateStatus()
        {
            // The order picks the text: a host with a live connection is connected, a host without
            // one is still logging in, and with no host the text depends on AllowConnect.
            GoodHost host = _server.LinkHost;
            if (host != null && _server.Connected)
            {
                StatusValueLabel.Text = Translate("ConnectedTo") + " " + host.Name;
            }
            else if (host != null)
            {
                StatusValueLabel.Text = Translate("LoggingInTo") + " " + host.Name;
            }
            else if (_server.AllowConnect)
            {
                StatusValueLabel.Text = Translate("LookingForServer");
            }
            else
            {
                StatusValueLabel.Text = Translate("ConnectingNotAllowed");
            }
            // The tag is "Reason" plus the text of disconnectReason, for example ReasonBadUser;
            // defaults are registered for ReasonNone, ReasonClientLimit and ReasonBadUser.
            DisconnectReasonValueLabel.Text = Translate("Reason" + _server.disconnectReason);
        }

        private void PreviousHostsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex matches the position in PreviousHosts because Load adds the items in
            // that order.
            GoodHost host = _server.PreviousHosts[PreviousHostsComboBox.SelectedIndex];
            ShowSettings(host.BroadcastPort, host.ConnectionPort, host.SpecifyServerAddress, host.SpecifiedServerAddress, host.UserName, host.PasswordHash);
        }

        private void SpecifyServerAddressCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The address is kept and saved even while the box is disabled; OK validates it only
            // when the box is checked.
            ServerAddressTextBox.Enabled = SpecifyServerAddressCheckBox.Checked;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Trimmed in the box itself, so the saved address is the same text that was validated.
            ServerAddressTextBox.Text = ServerAddressTextBox.Text.Trim();
            // IPAddress.TryParse accepts only literal IPv4 or IPv6 addresses, so a host name such
            // as "server1" is rejected.
            if (SpecifyServerAddressCheckBox.Checked && !IPAddress.TryParse(ServerAddressTextBox.Text, out _))
            {
                MessageBox.Show(Translate("ServerAddressInvalid"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // None keeps the dialog open for correction; nothing has been saved at this point.
                DialogResult = DialogResult.None;
                return;
            }
            // A blank password box keeps the current (or picked) password.
            if (NetworkPasswordTextBox.Text != "")
            {
                // Only the hash is kept; the box is cleared so the plain text no longer sits in
                // the control.
                _passwordHash = LWServer.PasswordHash(NetworkPasswordTextBox.Text);
                NetworkPasswordTextBox.Text = "";
            }
            // The hash comes from the server's settings, from a picked host or from the password
            // just typed; the user name is trimmed only here.
            _server.ChangeNetworkSettings(new ClientNetworkSettings((int)BroadcastPortNumericUpDown.Value, (int)ConnectionPortNumericUpDown.Value,
                SpecifyServerAddressCheckBox.Checked, ServerAddressTextBox.Text, NetworkUserNameTextBox.Text.Trim(), _passwordHash));
            // Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
            DialogResult = DialogResult.OK;
        }

        #region Language Translation Functions
        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        /// <summary>
        /// Uses the control's current Text as the default, so call it on a freshly built dialog
        /// before SetLanguageStrings has run.
        /// </summary>
        public void AddDefaultControlTranslation(Control AControl, string Notes)
        {
            AddDefaultTranslation(AControl.Name, Notes, AControl.Text);
        }

        private string Translate(string Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        private string GenericTranslate(string Tag)
        {
            return _languageStrings.GenericTranslate(Tag);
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
        /// Covers every tag SetLanguageStrings looks up with this prefix, plus the status, reason
        /// and error texts used while the dialog runs.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption");
            AddDefaultControlTranslation(BroadcastPortLabel, "");
            AddDefaultControlTranslation(ConnectionPortLabel, "");
            AddDefaultControlTranslation(SpecifyServerAddressCheckBox, "");
            AddDefaultControlTranslation(NetworkUserNameLabel, "");
            AddDefaultControlTranslation(NetworkPasswordLabel, "");
            AddDefaultControlTranslation(PreviousHostsLabel, "");
            AddDefaultControlTranslation(StatusLabel, "");
            AddDefaultControlTranslation(DisconnectReasonLabel, "");

            AddDefaultTranslation("ConnectedTo", "Link status, followed by the server name", "Connected to");
            AddDefaultTranslation("LoggingInTo", "Link status, followed by the server name", "Logging in to");
            AddDefaultTranslation("LookingForServer", "Link status", "Looking for the server");
            AddDefaultTranslation("ConnectingNotAllowed", "Link status", "Connecting not allowed");
            AddDefaultTranslation("ReasonNone", "Last disconnect reason", "None");
            AddDefaultTranslation("ReasonClientLimit", "Last disconnect reason", "Server client limit reached");
            AddDefaultTranslation("ReasonBadUser", "Last disconnect reason", "Bad user name or password");
            AddDefaultTranslation("ServerAddressInvalid", "Validity check error", "Server address is not a valid IP address");
        }

        private void SetLanguageStrings()
        {
            // The form's Name is "NetworkSettingsDialog", so the caption tag is
            // BTD_NetworkSettingsDialog_NetworkSettingsDialog; Load may then replace it with
            // _caption.
            ControlTranslate(this);
            ControlTranslate(BroadcastPortLabel);
            ControlTranslate(ConnectionPortLabel);
            ControlTranslate(SpecifyServerAddressCheckBox);
            ControlTranslate(NetworkUserNameLabel);
            ControlTranslate(NetworkPasswordLabel);
            ControlTranslate(PreviousHostsLabel);
            ControlTranslate(StatusLabel);
            ControlTranslate(DisconnectReasonLabel);
            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }
        #endregion

        #region Windows Form Designer generated code
        private Label BroadcastPortLabel;
        private NumericUpDown BroadcastPortNumericUpDown;
        private Label ConnectionPortLabel;
        private NumericUpDown ConnectionPortNumericUpDown;
        private CheckBox SpecifyServerAddressCheckBox;
        private TextBox ServerAddressTextBox;
        private Label NetworkUserNameLabel;
        private TextBox NetworkUserNameTextBox;
        private Label NetworkPasswordLabel;
        private TextBox NetworkPasswordTextBox;
        private Label PreviousHostsLabel;
        private ComboBox PreviousHostsComboBox;
        private Label StatusLabel;
        private Label StatusValueLabel;
        private Label DisconnectReasonLabel;
        private Label DisconnectReasonValueLabel;
        private Button OkButton;
        private Button EscCancelButton;

        /// <summary>
        /// The two value labels are built by NewLabel at x 12, then moved to x 160 and widened to
        /// 200 so they sit beside their captions. OkButton has no DialogResult, so OkButton_Click
        /// can keep the dialog open.
        /// </summary>
        private void InitializeComponent()
        {
            BroadcastPortLabel = NewLabel("BroadcastPortLabel", "Broadcast port:", 15);
            BroadcastPortNumericUpDown = new NumericUpDown { Name = "BroadcastPortNumericUpDown", Location = new Point(160, 12), Size = new Size(90, 20), Minimum = 1, Maximum = 65535, Value = LWServer.DefaultBroadcastPort, TabIndex = 0 };
            ConnectionPortLabel = NewLabel("ConnectionPortLabel", "Connection port:", 41);
            ConnectionPortNumericUpDown = new NumericUpDown { Name = "ConnectionPortNumericUpDown", Location = new Point(160, 38), Size = new Size(90, 20), Minimum = 1, Maximum = 65535, Value = LWServer.DefaultConnectionPort, TabIndex = 1 };
            SpecifyServerAddressCheckBox = new CheckBox { Name = "SpecifyServerAddressCheckBox", Text = "Server address:", Location = new Point(12, 64), Size = new Size(145, 20), TabIndex = 2 };
            SpecifyServerAddressCheckBox.CheckedChanged += SpecifyServerAddressCheckBox_CheckedChanged;
            ServerAddressTextBox = new TextBox { Name = "ServerAddressTextBox", Location = new Point(160, 64), Size = new Size(200, 20), TabIndex = 3 };
            NetworkUserNameLabel = NewLabel("NetworkUserNameLabel", "Network user name:", 93);
            NetworkUserNameTextBox = new TextBox { Name = "NetworkUserNameTextBox", Location = new Point(160, 90), Size = new Size(200, 20), TabIndex = 4 };
            NetworkPasswordLabel = NewLabel("NetworkPasswordLabel", "New network password:", 119);
            NetworkPasswordTextBox = new TextBox { Name = "NetworkPasswordTextBox", Location = new Point(160, 116), Size = new Size(200, 20), UseSystemPasswordChar = true, TabIndex = 5 };
            PreviousHostsLabel = NewLabel("PreviousHostsLabel", "Previous servers:", 145);
            PreviousHostsComboBox = new ComboBox { Name = "PreviousHostsComboBox", Location = new Point(160, 142), Size = new Size(200, 21), DropDownStyle = ComboBoxStyle.DropDownList, TabIndex = 6 };
            PreviousHostsComboBox.SelectedIndexChanged += PreviousHostsComboBox_SelectedIndexChanged;
            StatusLabel = NewLabel("StatusLabel", "Link status:", 178);
            StatusValueLabel = NewLabel("StatusValueLabel", "", 178);
            DisconnectReasonLabel = NewLabel("DisconnectReasonLabel", "Last disconnect reason:", 200);
            DisconnectReasonValueLabel = NewLabel("DisconnectReasonValueLabel", "", 200);
            StatusValueLabel.Left = DisconnectReasonValueLabel.Left = 160;
            StatusValueLabel.Width = DisconnectReasonValueLabel.Width = 200;
            OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(204, 230), Size = new Size(75, 23), TabIndex = 7 };
            OkButton.Click += OkButton_Click;
            EscCancelButton = new Button { Name = "EscCancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(285, 230), Size = new Size(75, 23), TabIndex = 8 };
            SuspendLayout();
            Controls.AddRange(new Control[] { BroadcastPortLabel, BroadcastPortNumericUpDown, ConnectionPortLabel, ConnectionPortNumericUpDown,
                SpecifyServerAddressCheckBox, ServerAddressTextBox, NetworkUserNameLabel, NetworkUserNameTextBox, NetworkPasswordLabel,
                NetworkPasswordTextBox, PreviousHostsLabel, PreviousHostsComboBox, StatusLabel, StatusValueLabel, DisconnectReasonLabel,
                DisconnectReasonValueLabel, OkButton, EscCancelButton });
            AcceptButton = OkButton;
            CancelButton = EscCancelButton;
            ClientSize = new Size(374, 265);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "NetworkSettingsDialog";
            Text = "Network Settings";
            Load += NetworkSettingsDialog_Load;
            ResumeLayout(false);
        }

        /// <summary>
        /// Every label shares column 12 and a 145 by 15 size; top is 3 pixels below the matching
        /// input, so Broadcast port uses 15 beside a box at 12.
        /// </summary>
        private static Label NewLabel(string name, string text, int top)
        {
            return new Label { Name = name, Text = text, Location = new Point(12, top), Size = new Size(145, 15) };
        }
        #endregion
    }
}
