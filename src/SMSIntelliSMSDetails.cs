/*
 * Modal dialog that edits the access key, secret key and sender ID of an SMSIntelliSMS object. On
 * Load it aligns itself to the main form, applies translated texts, and copies the current values
 * into the text boxes. OK trims the values, rejects blank keys, and writes them straight back to
 * the object, leaving persistence to the caller. Cancel asks for confirmation when edits differ
 * from the object. All texts come from LanguageStrings under this form's tag prefix or under
 * shared generic tags.
 */
using BRATEVEL.BTD.Common;
using System;
using System.Windows.Forms;

namespace LW_Messenger
{
	public partial class SMSIntelliSMSDetails : Form
	{
		readonly BRATEVEL.BTD.Common.LanguageStrings	_languageStrings;
		readonly SMSIntelliSMS						sMSIntelliSMSConfig;
		readonly LWMessenger						alignToForm;

		/// <summary>
		/// Prepended to every form-specific tag, e.g. "LWM_SMSIntelliSMSForm_AccessKeyLabel".
		/// </summary>
		private const string languageTagPrefix = "LWM_SMSIntelliSMSForm_";

		/// <summary>
		/// Leaves the config and the alignment form null, and Load dereferences both, so this form
		/// suits only calls such as AddDefaultTranslations that use _languageStrings alone.
		/// </summary>
		public SMSIntelliSMSDetails(LanguageStrings languageStrings)
		{
			InitializeComponent();
			_languageStrings = languageStrings;
		}



		public SMSIntelliSMSDetails(LanguageStrings languageStrings, SMSIntelliSMS IntelliSMSConfig, LWMessenger AlignToForm)
		{
			InitializeComponent();
			_languageStrings = languageStrings;
			sMSIntelliSMSConfig = IntelliSMSConfig;
			alignToForm = AlignToForm;
		}



		private void IntelliSMSDetails_Load(object sender, EventArgs e)
		{
			alignToForm.AlignMe(this);

			SetLanguageStrings();


			AccessKeyTextBox.Text = sMSIntelliSMSConfig.AccessKey;
			SecretKeyTextBox.Text = sMSIntelliSMSConfig.SecretKey;
			SenderIDTextBox.Text  = sMSIntelliSMSConfig.SenderID;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// The trimmed text is written back into the boxes, so validation, the stored values
			// and the FormClosing comparison all see the same strings; " ab " is stored as "ab".
			AccessKeyTextBox.Text = AccessKeyTextBox.Text.Trim();
			SecretKeyTextBox.Text = SecretKeyTextBox.Text.Trim();
			SenderIDTextBox.Text  = SenderIDTextBox.Text.Trim();

			if(AccessKeyTextBox.Text.Trim() == "")
			{
				MessageBox.Show(Translate("AccessKeyMustNotBeBlank"), GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// None keeps the dialog open so the user can correct the field.
				this.DialogResult = DialogResult.None;
				return;
			}

			if(SecretKeyTextBox.Text.Trim() == "")
			{
				MessageBox.Show(Translate("SecretKeyMustNotBeBlank"), GenericTranslate("AcceptEditDetails"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.DialogResult = DialogResult.None;
				return;
			}


			// Changes the shared object directly; the caller's EditDetails saves it to the
			// database after ShowDialog returns OK.
			sMSIntelliSMSConfig.AccessKey = AccessKeyTextBox.Text;
			sMSIntelliSMSConfig.SecretKey = SecretKeyTextBox.Text;
			sMSIntelliSMSConfig.SenderID  = SenderIDTextBox.Text;
			// Set here, not on OkButton: under Mono a button's DialogResult closes the form before this handler runs.
			this.DialogResult = DialogResult.OK;
		}



		/// <summary>
		/// Prompts only on Cancel, and only when a box differs from the object; after OK the boxes
		/// were just copied into it. No is the default button, and answering No stops the close.
		/// </summary>
		private void IntelliSMSDetails_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(this.DialogResult == DialogResult.Cancel)
			{
				if((AccessKeyTextBox.Text != sMSIntelliSMSConfig.AccessKey)
					|| (SecretKeyTextBox.Text != sMSIntelliSMSConfig.SecretKey)
					|| (SenderIDTextBox.Text  != sMSIntelliSMSConfig.SenderID))
				{
					if(MessageBox.Show( GenericTranslate("AreYouSure"), 
										GenericTranslate("CancelEditDetails"), 
										MessageBoxButtons.YesNo, 
										MessageBoxIcon.Question, 
										MessageBoxDefaultButton.Button2) == DialogResult.No)
						e.Cancel = true;
				}
			}
		}



		/// <summary>
		/// Selects the whole text on entry, so typing replaces the old key rather than appending to
		/// it.
		/// </summary>
		private void AccessKeyTextBox_Enter(object sender, EventArgs e)
		{
			AccessKeyTextBox.SelectionStart = 0;
			AccessKeyTextBox.SelectionLength = AccessKeyTextBox.Text.Length;
		}



		private void SenderIDDetailsButton_Click(object sender, EventArgs e)
		{
			ShowValidSenderIDDetails();
		}


		/// <summary>
		/// Joins four translated lines with newlines into a single message box.
		/// </summary>
		private void ShowValidSenderIDDetails()
		{
			MessageBox.Show(Translate("ValidSenderIDLine1") + Environment.NewLine +
							Translate("ValidSenderIDLine2") + Environment.NewLine +
							Translate("ValidSenderIDLine3") + Environment.NewLine +
							Translate("ValidSenderIDLine4"),
			Translate("ValidSenderIDTitle"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}



		private void SecretKeyTextBox_Enter(object sender, EventArgs e)
		{
			SecretKeyTextBox.SelectionStart = 0;
			SecretKeyTextBox.SelectionLength = SecretKeyTextBox.Text.Length;
		}



		private void SenderIDTextBox_Enter(object sender, EventArgs e)
		{
			SenderIDTextBox.SelectionStart = 0;
			SenderIDTextBox.SelectionLength = SenderIDTextBox.Text.Length;
		}

		#region Language and Translation
		/// <summary>
		/// Registers a default text under the prefixed tag, so Translate can find it with the same
		/// prefix.
		/// </summary>
		public void AddDefaultTranslation(string Tag, string Notes, string Translation)
		{
			_languageStrings.AddDefault(SMSIntelliSMSDetails.languageTagPrefix + Tag, Notes, Translation);
		}



		/// <summary>
		/// Uses the control's Name as the tag and its current Text as the default. Run on a fresh
		/// form, before SetLanguageStrings replaces Text, this registers the designer text.
		/// </summary>
		public void AddDefaultControlTranslation(Control AControl, string Notes)
		{
			AddDefaultTranslation(AControl.Name, Notes, AControl.Text);
		}



		private string Translate(string Tag)
		{
			return _languageStrings.Translate(SMSIntelliSMSDetails.languageTagPrefix + Tag);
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
		/// Uses the unprefixed, shared tag, so common buttons such as Ok and Cancel share one
		/// translation across forms.
		/// </summary>
		private void GenericControlTranslate(Control AControl)
		{
			AControl.Text = GenericTranslate(AControl.Name);
		}



		/// <summary>
		/// The tags listed here must match the Translate calls in OkButton_Click,
		/// ShowValidSenderIDDetails and SetLanguageStrings. Ok and Cancel are absent because they
		/// use generic tags.
		/// </summary>
		public void AddDefaultTranslations()
		{
			AddDefaultControlTranslation(this, "Dialog caption");
			AddDefaultControlTranslation(AccessKeyLabel, "");
			AddDefaultControlTranslation(SecretKeyLabel, "");
			AddDefaultControlTranslation(SenderIDLabel, "");
			AddDefaultControlTranslation(SenderIDDetailsButton, "");

			AddDefaultTranslation("AccessKeyMustNotBeBlank", "Validity check error", "Access Key must not be blank");
			AddDefaultTranslation("SecretKeyMustNotBeBlank", "Validity check error", "Secret Key must not be blank");
			AddDefaultTranslation("ValidSenderIDTitle", "", "Valid Sender ID");
			AddDefaultTranslation("ValidSenderIDLine1", "", "Sender ID text is not checked before sending.");
			AddDefaultTranslation("ValidSenderIDLine2", "", "The SMS Service Provider may require Sender ID to be registered.");
			AddDefaultTranslation("ValidSenderIDLine3", "", "Not all countries support this feature.");
			AddDefaultTranslation("ValidSenderIDLine4", "", "See user manual for more details.");
		}



		/// <summary>
		/// Called from Load, after construction, so the translated texts replace the designer texts
		/// before the form is shown.
		/// </summary>
		private void SetLanguageStrings()
		{
			ControlTranslate(this);
			ControlTranslate(AccessKeyLabel);
			ControlTranslate(SecretKeyLabel);
			ControlTranslate(SenderIDLabel);
			ControlTranslate(SenderIDDetailsButton);

			GenericControlTranslate(OkButton);
			GenericControlTranslate(EscCancelButton);
		}
		#endregion
	}
}
