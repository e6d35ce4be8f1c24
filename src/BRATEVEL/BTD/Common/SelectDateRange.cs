/*
 * Shows a small fixed dialog with two date pickers and OK/Cancel, and hands back the picked days
 * with the time of day dropped. The two-argument constructor is the one for showing: on Load the
 * form is centred by the given alignment, and then its caption, labels and buttons get their
 * translated texts. Form texts are looked up under the "LWM_SelectDateRangeForm_" prefix plus the
 * control name, and AddDefaultTranslations registers the designer texts under those same tags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// Asks for a range of whole days, from and until, both included.
    /// </summary>
    public class SelectDateRange : Form
    {
        private const string languageTagPrefix = "LWM_SelectDateRangeForm_";
        private readonly LanguageStrings _languageStrings;
        private readonly IFormAlignment alignToForm;

        /// <summary>
        /// .Date drops the time of day, so a picker showing a day at 14:30 gives that day at
        /// midnight and the caller works with whole days.
        /// </summary>
        public DateTime FromDate => FromDateTimePicker.Value.Date;
        public DateTime UntilDate => UntilDateTimePicker.Value.Date;

        /// <summary>
        /// Only for AddDefaultTranslations; showing this form would fail in Load.
        /// </summary>
        public SelectDateRange(LanguageStrings languageStrings)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
        }

        public SelectDateRange(LanguageStrings languageStrings, IFormAlignment AlignToForm)
        {
            InitializeComponent();
            _languageStrings = languageStrings;
            alignToForm = AlignToForm;
        }

        private void SelectDateRange_Load(object sender, EventArgs e)
        {
            alignToForm.CentreMe(this);
            SetLanguageStrings();
        }

        private string Translate(string Tag)
        {
            return _languageStrings.Translate(languageTagPrefix + Tag);
        }

        private void AddDefaultControlTranslation(Control AControl, string Notes)
        {
            // The control's current Text becomes the default translation, so this must run while
            // the labels still hold their designer texts, before SetLanguageStrings replaces them.
            _languageStrings.AddDefault(languageTagPrefix + AControl.Name, Notes, AControl.Text);
        }

        /// <summary>
        /// OK and Cancel use generic tags and are not registered here.
        /// </summary>
        public void AddDefaultTranslations()
        {
            AddDefaultControlTranslation(this, "Dialog caption, used when exporting a log file");
            AddDefaultControlTranslation(FromLabel, "First day to export");
            AddDefaultControlTranslation(UntilLabel, "Last day to export");
        }

        private void SetLanguageStrings()
        {
            // Name is "SelectDateRange", so the caption tag is
            // LWM_SelectDateRangeForm_SelectDateRange, the same tag AddDefaultTranslations
            // registers through this.
            Text = Translate(Name);
            FromLabel.Text = Translate(FromLabel.Name);
            UntilLabel.Text = Translate(UntilLabel.Name);
            // Generic tags are the bare control name, such as OkButton, without this form's
            // prefix.
            OkButton.Text = _languageStrings.GenericTranslate(OkButton.Name);
            EscCancelButton.Text = _languageStrings.GenericTranslate(EscCancelButton.Name);
        }

        #region Windows Form Designer generated code

        private Label FromLabel;
        private DateTimePicker FromDateTimePicker;
        private Label UntilLabel;
        private DateTimePicker UntilDateTimePicker;
        private Button OkButton;
        private Button EscCancelButton;

        /// <summary>
        /// Both buttons carry a DialogResult, so either one closes the dialog without a click
        /// handler; AcceptButton and CancelButton tie Enter and Esc to them.
        /// </summary>
        private void InitializeComponent()
        {
            FromLabel = new Label { Name = "FromLabel", Text = "From:", Location = new Point(12, 15), AutoSize = true };
            FromDateTimePicker = new DateTimePicker { Name = "FromDateTimePicker", Format = DateTimePickerFormat.Short, Location = new Point(90, 12), Size = new Size(130, 20), TabIndex = 0 };
            UntilLabel = new Label { Name = "UntilLabel", Text = "Until:", Location = new Point(12, 45), AutoSize = true };
            UntilDateTimePicker = new DateTimePicker { Name = "UntilDateTimePicker", Format = DateTimePickerFormat.Short, Location = new Point(90, 42), Size = new Size(130, 20), TabIndex = 1 };
            OkButton = new Button { Name = "OkButton", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(12, 80), Size = new Size(100, 23), TabIndex = 2 };
            EscCancelButton = new Button { Name = "EscCancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(120, 80), Size = new Size(100, 23), TabIndex = 3 };

            SuspendLayout();
            AcceptButton = OkButton;
            CancelButton = EscCancelButton;
            ClientSize = new Size(234, 115);
            Controls.AddRange(new Control[] { FromLabel, FromDateTimePicker, UntilLabel, UntilDateTimePicker, OkButton, EscCancelButton });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SelectDateRange";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Select Date Range";
            Load += new EventHandler(SelectDateRange_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
