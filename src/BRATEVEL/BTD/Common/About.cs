using System;
using System.Diagnostics;
using System.Windows.Forms;
using LW_Messenger;
using BRATEVEL.Assembly;
using System.ComponentModel;
using LW_Messenger.Properties;
using System.Reflection;
using System.Drawing;
// ReSharper disable LocalizableElement
// ReSharper enable LocalizableElement

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// Dialog whose result for the caller is ActivationCode. It is updated only when OK is clicked,
    /// and OK is enabled only in admin mode.
    /// </summary>
    public class LWMAbout : Form
    {

        private const string languageTagPrefix = "LWM_LWMAboutForm_";
        private readonly LanguageStrings _languageStrings;
        private readonly IFormAlignment alignToForm;
        /// <summary>
        /// When false, UpdateStatus disables the code box, Check Code and OK, so the dialog can
        /// only be dismissed with Cancel or Esc.
        /// </summary>
        private readonly bool _adminMode;
        public string ActivationCode { get; private set; }
        /// <summary>
        /// Holds the one dialog that is currently loaded, so the static MissingData and
        /// ModuleInfoUpdated can reach it. It is set in About_Load and cleared in About_FormClosed,
        /// and loading a second dialog replaces the reference.
        /// </summary>
        static LWMAbout activeForm = null;

        public LWMAbout(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        public LWMAbout(LanguageStrings languageStrings, IFormAlignment AlignToForm, bool adminMode, string ActivationCode)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            this.alignToForm = AlignToForm;
            _adminMode = adminMode;
            this.ActivationCode = ActivationCode;
        }

        private void About_Load(object sender, EventArgs e)
        {
            // Both strings stay empty when the matching assembly attribute is absent, which leaves
            // the labels blank.
            string partNumberStr = "", buildDateStr = "";

            // Registered before anything else in Load, so a ModuleInfoUpdated call that arrives
            // during loading already reaches this form.
            activeForm = this;

            alignToForm.CentreMe(this);

            SetLanguageStrings();

            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);

            Attribute assemblyAttribute = Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(), typeof(AssemblyPartNumber));
            if (null != assemblyAttribute)
                partNumberStr = ((AssemblyPartNumber)(assemblyAttribute)).PartNumber;

            assemblyAttribute = Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(), typeof(AssemblyAppBuildDate));
            if (null != assemblyAttribute)
                buildDateStr = ((AssemblyAppBuildDate)(assemblyAttribute)).BuildDate;

            LWMessengerVersionValueLabel.Text = AppVersionString();
            LWMessengerDateValueLabel.Text = buildDateStr;
            LWMessengerPartNumberValueLabel.Text = partNumberStr;
            CopyrightValueLabel.Text = fvi.LegalCopyright;
            // Filled before ShowModuleInfo runs, so SetActivationStatus checks the code the caller
            // passed in.
            ActivationCodeTextBox.Text = ActivationCode;

            ShowModuleInfo();
            UpdateStatus();
            SetActivationStatus();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // The value is only stored here. The designer gives OkButton DialogResult.OK, so the
            // dialog closes and the caller reads ActivationCode afterwards.
            ActivationCode = ActivationCodeTextBox.Text.Trim();
        }

        private void CheckCodeButton_Click(object sender, EventArgs e)
        {
            if (!SetActivationStatus())
            {
                MessageBox.Show(Translate("BadActivationCode"),
                    Translate("ActivatingLightningWorksMessenger"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Returns false only when a non-blank code fails to match. A blank box shows the
        /// request-code message and still returns true, so Check Code shows no error box for it.
        /// </summary>
        private bool SetActivationStatus()
        {
            if (ActivationCodeTextBox.Text.Trim() == "")
            {
                ActivationStatusValueLabel.Text = Translate("RequestCodeFromBRATEVEL");
            }
            else
            {
                // The code is compared with module 0's serial number in upper case, taken from
                // ModuleInfo directly rather than from the translated label text.
                if (LWMessenger.ActivationCodeMatch(ModuleInfo.ModuleInfos[0].SerialNumber.ToUpper(), ActivationCodeTextBox.Text.Trim()))
                {
                    ActivationStatusValueLabel.Text = Translate("ActivationCodeAccepted");
                }
                else
                {
                    ActivationStatusValueLabel.Text = Translate("ActivationCodeRejected");
                    return false;
                }
            }

            return true;
        }

        private void CopyToClipboardButton_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText throws on an empty string, so an empty serial clears the clipboard
            // instead.
            if (BTDSerialNumberValueLabel.Text == "")
            {
                Clipboard.Clear();
                return;
            }

            Clipboard.SetText(BTDSerialNumberValueLabel.Text);
        }

        public void AddDefaultTranslation(string Tag, string Notes, string Translation)
        {
            _languageStrings.AddDefault(languageTagPrefix + Tag, Notes, Translation);
        }

        /// <summary>
        /// Uses the control's Name as the tag and its current Text as the default. The defaults
        /// equal the designer texts only if this runs before Load has replaced them through
        /// SetLanguageStrings.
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

        /// <summary>
        /// Overwrites the control's Text with the translation found under the prefixed tag for its
        /// Name.
        /// </summary>
        private void ControlTranslate(Control AControl)
        {
            AControl.Text = Translate(AControl.Name);
        }

        /// <summary>
        /// Looks the Name up without the form prefix, so OK and Cancel can share translations with
        /// other dialogs.
        /// </summary>
        private void GenericControlTranslate(Control AControl)
        {
            AControl.Text = GenericTranslate(AControl.Name);
        }

        /// <summary>
        /// Registers a default for each prefixed tag that SetLanguageStrings and Translate look up
        /// here. OK and Cancel are left out because they use generic tags.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption");
            AddDefaultControlTranslation(LWMessengerVersionLabel, "Used on about form");
            AddDefaultControlTranslation(LWMessengerDateLabel, "Used on about dialog");
            AddDefaultControlTranslation(LWMessengerPartNumberLabel, "");
            AddDefaultControlTranslation(CopyrightLabel, "");
            AddDefaultControlTranslation(ServerVersionLabel, "");
            AddDefaultControlTranslation(BTDVersionLabel, "");
            AddDefaultControlTranslation(BTDSerialNumberLabel, "");
            AddDefaultControlTranslation(ActivationCodeLabel, "");
            AddDefaultControlTranslation(ActivationStatusLabel, "");
            AddDefaultControlTranslation(CheckCodeButton, "");
            AddDefaultControlTranslation(CopyToClipboardButton, "");

            AddDefaultTranslation("BadActivationCode", "'Check Code' button error box message", "Bad activation code");
            AddDefaultTranslation("ActivatingLightningWorksMessenger", "'Check Code' button error box title", "Activating Lightning Works Messenger");
            AddDefaultTranslation("RequestCodeFromBRATEVEL", "ActivationStatusValueLabel", "Request code from BRATEVEL");
            AddDefaultTranslation("ActivationCodeRejected", "ActivationStatusValueLabel", "Activation Code Rejected");
            AddDefaultTranslation("ActivationCodeAccepted", "ActivationStatusValueLabel", "Activation Code Accepted");

        }

        private void SetLanguageStrings()
        {
            ControlTranslate(this);
            ControlTranslate(LWMessengerVersionLabel);
            ControlTranslate(LWMessengerDateLabel);
            ControlTranslate(LWMessengerPartNumberLabel);
            ControlTranslate(CopyrightLabel);
            ControlTranslate(ServerVersionLabel);
            ControlTranslate(BTDVersionLabel);
            ControlTranslate(BTDSerialNumberLabel);
            ControlTranslate(ActivationCodeLabel);
            ControlTranslate(ActivationStatusLabel);
            ControlTranslate(CheckCodeButton);
            ControlTranslate(CopyToClipboardButton);
            GenericControlTranslate(OkButton);
            GenericControlTranslate(EscCancelButton);
        }

        /// <summary>
        /// Builds a new array rather than editing the shared ModuleInfo.ModuleInfos, so the stored
        /// raw values such as "CN/C" are never replaced by display text.
        /// </summary>
        private ModuleInfo[] SetLanguageVersionInformations()
        {
            ModuleInfo[] translatedModuleInformation = new ModuleInfo[ModuleInfo.ModuleInfos.Length];

            for (int i = 0; i < ModuleInfo.ModuleInfos.Length; i++)
            {
                ModuleInfo moduleInfo = ModuleInfo.ModuleInfos[i];

                translatedModuleInformation[i] = new ModuleInfo(
                    TranslateModuleInfoReturnCodes(moduleInfo.Version),
                    TranslateModuleInfoReturnCodes(moduleInfo.SerialNumber),
                    TranslateModuleInfoReturnCodes(moduleInfo.BuildDate),
                    TranslateModuleInfoReturnCodes(moduleInfo.PartNumber)
                    );
            }

            return translatedModuleInformation;
        }

        /// <summary>
        /// "N/A" and any unlisted value pass through unchanged. "N/P", "CN/C", "SN/C" and "BN/C"
        /// are all shown as the generic NotAvailable translation.
        /// </summary>
        string TranslateModuleInfoReturnCodes(string ReturnedVal)
        {
            switch (ReturnedVal)
            {
                case "N/A": return ReturnedVal;
                case "N/P": return GenericTranslate("NotAvailable");
                case "CN/C": return GenericTranslate("NotAvailable");
                case "SN/C": return GenericTranslate("NotAvailable");
                case "BN/C": return GenericTranslate("NotAvailable");
                default: return ReturnedVal;
            }
        }

        /// <summary>
        /// Can run again while the dialog is open through ModuleInfoUpdated. Index 1 feeds the
        /// server version label, and index 0 feeds the BTD version and serial labels.
        /// </summary>
        public void ShowModuleInfo()
        {
            ModuleInfo[] translatedModuleInfos = SetLanguageVersionInformations();
            ServerVersionValueLabel.Text = translatedModuleInfos[1].Version;
            BTDVersionValueLabel.Text = translatedModuleInfos[0].Version;
            BTDSerialNumberValueLabel.Text = translatedModuleInfos[0].SerialNumber;

            // Runs after the serial label is filled, because UpdateStatus enables Copy to
            // Clipboard from that label's text.
            UpdateStatus();
            SetActivationStatus();
        }

        /// <summary>
        /// Returns false whenever no dialog is loaded. Otherwise it returns true if
        /// ModuleInfo.ModuleInfoWaiting reports the server version, the BTD version or the BTD
        /// serial number as still waiting.
        /// </summary>
        public static bool MissingData()
        {
            if (activeForm is null)
                return false;

            if (ModuleInfo.ModuleInfoWaiting(ModuleInfo.ModuleInfos[(int)ModuleInfo.ServerModule.uuSCS].Version) ||
                ModuleInfo.ModuleInfoWaiting(ModuleInfo.ModuleInfos[(int)ModuleInfo.UnitModule.uuBTD].Version) ||
                ModuleInfo.ModuleInfoWaiting(ModuleInfo.ModuleInfos[(int)ModuleInfo.UnitModule.uuBTD].SerialNumber))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when no dialog is open. Otherwise it refreshes the labels and the
        /// activation status on that dialog.
        /// </summary>
        public static void ModuleInfoUpdated()
        {
            if (!(activeForm is null))
                activeForm.ShowModuleInfo();
        }

        private void About_FormClosed(object sender, FormClosedEventArgs e)
        {
            activeForm = null;
        }

        private void UpdateStatus()
        {
            // With an empty serial number there is nothing to copy, so the Copy to Clipboard
            // button is disabled.
            CopyToClipboardButton.Enabled = (BTDSerialNumberValueLabel.Text != "");

            ActivationCodeTextBox.Enabled = _adminMode;
            CheckCodeButton.Enabled = _adminMode;
            OkButton.Enabled = _adminMode;
        }

        public static string AppVersionString()
        {
            return Application.ProductVersion;
        }

        #region Windows Form Designer generated code

        private IContainer components;
        private PictureBox LWMessengerIconPictureBox;
        private Label LWMessengerVersionLabel;
        private Button OkButton;
        private Label LWMessengerVersionValueLabel;
        private Label LWMessengerDateValueLabel;
        private Label LWMessengerDateLabel;
        private Label LWMessengerPartNumberValueLabel;
        private Label LWMessengerPartNumberLabel;
        private Label CopyrightValueLabel;
        private Label CopyrightLabel;
        private Label ServerVersionValueLabel;
        private Label ServerVersionLabel;
        private Label BTDVersionValueLabel;
        private Label BTDVersionLabel;
        private Label BTDSerialNumberValueLabel;
        private Label BTDSerialNumberLabel;
        private Button EscCancelButton;
        private Label ActivationCodeLabel;
        private TextBox ActivationCodeTextBox;
        private Label ActivationStatusValueLabel;
        private Label ActivationStatusLabel;
        private Button CheckCodeButton;
        private Button CopyToClipboardButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on an explicit Dispose, not from the finalizer
            // path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with designer placeholder texts, which SetLanguageStrings and Load
        /// replace. OK is the AcceptButton and Cancel is the CancelButton, and the control box is
        /// hidden, so the buttons or Enter and Esc close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.LWMessengerIconPictureBox = new PictureBox();
            this.LWMessengerVersionLabel = new Label();
            this.OkButton = new Button();
            this.LWMessengerVersionValueLabel = new Label();
            this.LWMessengerDateValueLabel = new Label();
            this.LWMessengerDateLabel = new Label();
            this.LWMessengerPartNumberValueLabel = new Label();
            this.LWMessengerPartNumberLabel = new Label();
            this.CopyrightValueLabel = new Label();
            this.CopyrightLabel = new Label();
            this.ServerVersionValueLabel = new Label();
            this.ServerVersionLabel = new Label();
            this.BTDVersionValueLabel = new Label();
            this.BTDVersionLabel = new Label();
            this.BTDSerialNumberValueLabel = new Label();
            this.BTDSerialNumberLabel = new Label();
            this.EscCancelButton = new Button();
            this.ActivationCodeLabel = new Label();
            this.ActivationCodeTextBox = new TextBox();
            this.ActivationStatusValueLabel = new Label();
            this.ActivationStatusLabel = new Label();
            this.CheckCodeButton = new Button();
            this.CopyToClipboardButton = new Button();
            ((ISupportInitialize)(this.LWMessengerIconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // LWMessengerIconPictureBox
            // 
            this.LWMessengerIconPictureBox.Image = Resources.LightningWorksMessengerAboutLogo;
            this.LWMessengerIconPictureBox.Location = new Point(12, 34);
            this.LWMessengerIconPictureBox.Name = "LWMessengerIconPictureBox";
            this.LWMessengerIconPictureBox.Size = new Size(66, 66);
            this.LWMessengerIconPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.LWMessengerIconPictureBox.TabIndex = 0;
            this.LWMessengerIconPictureBox.TabStop = false;
            // 
            // LWMessengerVersionLabel
            // 
            this.LWMessengerVersionLabel.AutoSize = true;
            this.LWMessengerVersionLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.LWMessengerVersionLabel.Location = new Point(140, 30);
            this.LWMessengerVersionLabel.Name = "LWMessengerVersionLabel";
            this.LWMessengerVersionLabel.Size = new Size(140, 18);
            this.LWMessengerVersionLabel.TabIndex = 2;
            this.LWMessengerVersionLabel.Text = "Messenger Version:";
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = DialogResult.OK;
            this.OkButton.Location = new Point(12, 145);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(120, 23);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "Ok";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            // 
            // LWMessengerVersionValueLabel
            // 
            this.LWMessengerVersionValueLabel.AutoSize = true;
            this.LWMessengerVersionValueLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.LWMessengerVersionValueLabel.Location = new Point(378, 30);
            this.LWMessengerVersionValueLabel.Name = "LWMessengerVersionValueLabel";
            this.LWMessengerVersionValueLabel.Size = new Size(136, 18);
            this.LWMessengerVersionValueLabel.TabIndex = 3;
            this.LWMessengerVersionValueLabel.Text = "Messenger Version";
            // 
            // LWMessengerDateValueLabel
            // 
            this.LWMessengerDateValueLabel.AutoSize = true;
            this.LWMessengerDateValueLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.LWMessengerDateValueLabel.Location = new Point(378, 50);
            this.LWMessengerDateValueLabel.Name = "LWMessengerDateValueLabel";
            this.LWMessengerDateValueLabel.Size = new Size(117, 18);
            this.LWMessengerDateValueLabel.TabIndex = 5;
            this.LWMessengerDateValueLabel.Text = "Messenger Date";
            // 
            // LWMessengerDateLabel
            // 
            this.LWMessengerDateLabel.AutoSize = true;
            this.LWMessengerDateLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.LWMessengerDateLabel.Location = new Point(140, 50);
            this.LWMessengerDateLabel.Name = "LWMessengerDateLabel";
            this.LWMessengerDateLabel.Size = new Size(121, 18);
            this.LWMessengerDateLabel.TabIndex = 4;
            this.LWMessengerDateLabel.Text = "Messenger Date:";
            // 
            // LWMessengerPartNumberValueLabel
            // 
            this.LWMessengerPartNumberValueLabel.AutoSize = true;
            this.LWMessengerPartNumberValueLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.LWMessengerPartNumberValueLabel.Location = new Point(378, 70);
            this.LWMessengerPartNumberValueLabel.Name = "LWMessengerPartNumberValueLabel";
            this.LWMessengerPartNumberValueLabel.Size = new Size(170, 18);
            this.LWMessengerPartNumberValueLabel.TabIndex = 7;
            this.LWMessengerPartNumberValueLabel.Text = "Messenger Part Number";
            // 
            // LWMessengerPartNumberLabel
            // 
            this.LWMessengerPartNumberLabel.AutoSize = true;
            this.LWMessengerPartNumberLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.LWMessengerPartNumberLabel.Location = new Point(140, 70);
            this.LWMessengerPartNumberLabel.Name = "LWMessengerPartNumberLabel";
            this.LWMessengerPartNumberLabel.Size = new Size(174, 18);
            this.LWMessengerPartNumberLabel.TabIndex = 6;
            this.LWMessengerPartNumberLabel.Text = "Messenger Part Number:";
            // 
            // CopyrightValueLabel
            // 
            this.CopyrightValueLabel.AutoSize = true;
            this.CopyrightValueLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.CopyrightValueLabel.Location = new Point(378, 90);
            this.CopyrightValueLabel.Name = "CopyrightValueLabel";
            this.CopyrightValueLabel.Size = new Size(71, 18);
            this.CopyrightValueLabel.TabIndex = 9;
            this.CopyrightValueLabel.Text = "Copyright";
            // 
            // CopyrightLabel
            // 
            this.CopyrightLabel.AutoSize = true;
            this.CopyrightLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.CopyrightLabel.Location = new Point(140, 90);
            this.CopyrightLabel.Name = "CopyrightLabel";
            this.CopyrightLabel.Size = new Size(75, 18);
            this.CopyrightLabel.TabIndex = 8;
            this.CopyrightLabel.Text = "Copyright:";
            // 
            // ServerVersionValueLabel
            // 
            this.ServerVersionValueLabel.AutoSize = true;
            this.ServerVersionValueLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ServerVersionValueLabel.Location = new Point(378, 110);
            this.ServerVersionValueLabel.Name = "ServerVersionValueLabel";
            this.ServerVersionValueLabel.Size = new Size(93, 18);
            this.ServerVersionValueLabel.TabIndex = 11;
            this.ServerVersionValueLabel.Text = "Not Available";
            // 
            // ServerVersionLabel
            // 
            this.ServerVersionLabel.AutoSize = true;
            this.ServerVersionLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ServerVersionLabel.Location = new Point(140, 110);
            this.ServerVersionLabel.Name = "ServerVersionLabel";
            this.ServerVersionLabel.Size = new Size(109, 18);
            this.ServerVersionLabel.TabIndex = 10;
            this.ServerVersionLabel.Text = "Server Version:";
            // 
            // BTDVersionValueLabel
            // 
            this.BTDVersionValueLabel.AutoSize = true;
            this.BTDVersionValueLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.BTDVersionValueLabel.Location = new Point(378, 130);
            this.BTDVersionValueLabel.Name = "BTDVersionValueLabel";
            this.BTDVersionValueLabel.Size = new Size(93, 18);
            this.BTDVersionValueLabel.TabIndex = 13;
            this.BTDVersionValueLabel.Text = "Not Available";
            // 
            // BTDVersionLabel
            // 
            this.BTDVersionLabel.AutoSize = true;
            this.BTDVersionLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.BTDVersionLabel.Location = new Point(140, 130);
            this.BTDVersionLabel.Name = "BTDVersionLabel";
            this.BTDVersionLabel.Size = new Size(96, 18);
            this.BTDVersionLabel.TabIndex = 12;
            this.BTDVersionLabel.Text = "BTD Version:";
            // 
            // BTDSerialNumberValueLabel
            // 
            this.BTDSerialNumberValueLabel.AutoSize = true;
            this.BTDSerialNumberValueLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.BTDSerialNumberValueLabel.Location = new Point(378, 150);
            this.BTDSerialNumberValueLabel.Name = "BTDSerialNumberValueLabel";
            this.BTDSerialNumberValueLabel.Size = new Size(93, 18);
            this.BTDSerialNumberValueLabel.TabIndex = 15;
            this.BTDSerialNumberValueLabel.Text = "Not Available";
            // 
            // BTDSerialNumberLabel
            // 
            this.BTDSerialNumberLabel.AutoSize = true;
            this.BTDSerialNumberLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.BTDSerialNumberLabel.Location = new Point(140, 150);
            this.BTDSerialNumberLabel.Name = "BTDSerialNumberLabel";
            this.BTDSerialNumberLabel.Size = new Size(140, 18);
            this.BTDSerialNumberLabel.TabIndex = 14;
            this.BTDSerialNumberLabel.Text = "BTD Serial Number:";
            // 
            // EscCancelButton
            // 
            this.EscCancelButton.DialogResult = DialogResult.Cancel;
            this.EscCancelButton.Location = new Point(12, 193);
            this.EscCancelButton.Name = "EscCancelButton";
            this.EscCancelButton.Size = new Size(120, 23);
            this.EscCancelButton.TabIndex = 1;
            this.EscCancelButton.Text = "Cancel";
            this.EscCancelButton.UseVisualStyleBackColor = true;
            // 
            // ActivationCodeLabel
            // 
            this.ActivationCodeLabel.AutoSize = true;
            this.ActivationCodeLabel.Location = new Point(140, 180);
            this.ActivationCodeLabel.Name = "ActivationCodeLabel";
            this.ActivationCodeLabel.Size = new Size(82, 13);
            this.ActivationCodeLabel.TabIndex = 16;
            this.ActivationCodeLabel.Text = "Activation Code";
            // 
            // ActivationCodeTextBox
            // 
            this.ActivationCodeTextBox.Location = new Point(143, 196);
            this.ActivationCodeTextBox.Name = "ActivationCodeTextBox";
            this.ActivationCodeTextBox.Size = new Size(137, 20);
            this.ActivationCodeTextBox.TabIndex = 17;
            // 
            // ActivationStatusValueLabel
            // 
            this.ActivationStatusValueLabel.AutoSize = true;
            this.ActivationStatusValueLabel.Location = new Point(375, 225);
            this.ActivationStatusValueLabel.Name = "ActivationStatusValueLabel";
            this.ActivationStatusValueLabel.Size = new Size(120, 13);
            this.ActivationStatusValueLabel.TabIndex = 19;
            this.ActivationStatusValueLabel.Text = "Request code from Bratevel";
            // 
            // ActivationStatusLabel
            // 
            this.ActivationStatusLabel.AutoSize = true;
            this.ActivationStatusLabel.Location = new Point(140, 225);
            this.ActivationStatusLabel.Name = "ActivationStatusLabel";
            this.ActivationStatusLabel.Size = new Size(90, 13);
            this.ActivationStatusLabel.TabIndex = 18;
            this.ActivationStatusLabel.Text = "Activation Status:";
            // 
            // CheckCodeButton
            // 
            this.CheckCodeButton.Location = new Point(378, 193);
            this.CheckCodeButton.Name = "CheckCodeButton";
            this.CheckCodeButton.Size = new Size(120, 23);
            this.CheckCodeButton.TabIndex = 20;
            this.CheckCodeButton.Text = "Check Code";
            this.CheckCodeButton.UseVisualStyleBackColor = true;
            this.CheckCodeButton.Click += new EventHandler(this.CheckCodeButton_Click);
            // 
            // CopyToClipboardButton
            // 
            this.CopyToClipboardButton.Location = new Point(517, 145);
            this.CopyToClipboardButton.Name = "CopyToClipboardButton";
            this.CopyToClipboardButton.Size = new Size(120, 23);
            this.CopyToClipboardButton.TabIndex = 21;
            this.CopyToClipboardButton.Text = "Copy to Clipboard";
            this.CopyToClipboardButton.UseVisualStyleBackColor = true;
            this.CopyToClipboardButton.Click += new EventHandler(this.CopyToClipboardButton_Click);
            // 
            // LWMAbout
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.EscCancelButton;
            this.ClientSize = new Size(655, 262);
            this.ControlBox = false;
            this.Controls.Add(this.CopyToClipboardButton);
            this.Controls.Add(this.CheckCodeButton);
            this.Controls.Add(this.ActivationStatusLabel);
            this.Controls.Add(this.ActivationStatusValueLabel);
            this.Controls.Add(this.ActivationCodeTextBox);
            this.Controls.Add(this.ActivationCodeLabel);
            this.Controls.Add(this.EscCancelButton);
            this.Controls.Add(this.BTDSerialNumberValueLabel);
            this.Controls.Add(this.BTDSerialNumberLabel);
            this.Controls.Add(this.BTDVersionValueLabel);
            this.Controls.Add(this.BTDVersionLabel);
            this.Controls.Add(this.ServerVersionValueLabel);
            this.Controls.Add(this.ServerVersionLabel);
            this.Controls.Add(this.CopyrightValueLabel);
            this.Controls.Add(this.CopyrightLabel);
            this.Controls.Add(this.LWMessengerPartNumberValueLabel);
            this.Controls.Add(this.LWMessengerPartNumberLabel);
            this.Controls.Add(this.LWMessengerDateValueLabel);
            this.Controls.Add(this.LWMessengerDateLabel);
            this.Controls.Add(this.LWMessengerVersionValueLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.LWMessengerVersionLabel);
            this.Controls.Add(this.LWMessengerIconPictureBox);
            this.Name = "LWMAbout";
            this.ShowInTaskbar = false;
            this.Text = "About Lightning Works Messenger";
            this.FormClosed += new FormClosedEventHandler(this.About_FormClosed);
            this.Load += new EventHandler(this.About_Load);
            ((ISupportInitialize)(this.LWMessengerIconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
    /// <summary>
    /// Table-driven 16-bit CRC with the feedback value 0x1021 and a start value of 0xffff. Create
    /// one instance and reuse it, because the constructor rebuilds the table each time.
    /// </summary>
    public class BratevelCRC
    {
        readonly ushort[] table = new ushort[256];

        public BratevelCRC()
        {
            uint i;
            uint ch;
            uint rem;

            for (i = 0; i < 256; i++)
            {    /* calc all possible crcs */
                rem = 0;
                // The byte is placed in bits 8 to 15 so its top bit lines up with the 0x8000 test.
                // For example, i = 1 gives ch = 0x100, which reaches 0x8000 on the eighth pass and
                // sets rem to 0x1021, so table[1] = 0x1021 and table[0] stays 0.
                ch = i << 8;            /* upper 8 bits */
                for (int j = 0; j < 8; j++)
                {   /* do it by shift & xor on each bit */
                    if (((rem ^ ch) & 0x8000) != 0)
                    {
                        rem = (rem << 1) ^ 0x1021;
                    }
                    else
                    {
                        rem = rem << 1;
                    }
                    ch <<= 1;
                }
                // rem can grow past 16 bits while shifting, and the cast keeps only the low 16.
                table[i] = (ushort)(rem);
            }
        }

        /// <summary>
        /// Processes the first count bytes of data, so data must hold at least that many. A count
        /// of zero returns the start value 0xffff unchanged.
        /// </summary>
        public ushort MakeFcs(byte[] data, UInt32 count)
        {
            UInt32 i, nib;
            UInt32 rem = 0xffff;
            for (i = 0; i < count; i++)
            {
                nib = rem;
                // The remainder never exceeds 16 bits, so its high byte XOR the data byte is
                // always a valid table index from 0 to 255.
                byte a = (byte)((nib >> 8) ^ (data[i]));
                rem = (table[a]);
                // The low byte of the old remainder moves to the high byte, and the mask drops the
                // bits shifted above 16 before they mix with the table entry.
                rem ^= (nib << 8) & 0xffff;
            }
            return (ushort)rem;
        }
    }

}
