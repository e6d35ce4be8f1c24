namespace LW_Messenger
{
    partial class SMSTextMagicEMailDetails
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.AllowedEMailAddressLabel = new System.Windows.Forms.Label();
            this.AllowedEMailAddressTextBox = new System.Windows.Forms.TextBox();
            this.EscCancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.EMailSetupNoteLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // AllowedEMailAddressLabel
            // 
            this.AllowedEMailAddressLabel.AutoSize = true;
            this.AllowedEMailAddressLabel.Location = new System.Drawing.Point(12, 10);
            this.AllowedEMailAddressLabel.Name = "AllowedEMailAddressLabel";
            this.AllowedEMailAddressLabel.Size = new System.Drawing.Size(114, 13);
            this.AllowedEMailAddressLabel.TabIndex = 0;
            this.AllowedEMailAddressLabel.Text = "Allowed EMail Address";
            // 
            // AllowedEMailAddressTextBox
            // 
            this.AllowedEMailAddressTextBox.Location = new System.Drawing.Point(15, 26);
            this.AllowedEMailAddressTextBox.Name = "AllowedEMailAddressTextBox";
            this.AllowedEMailAddressTextBox.PasswordChar = '*';
            this.AllowedEMailAddressTextBox.Size = new System.Drawing.Size(255, 20);
            this.AllowedEMailAddressTextBox.TabIndex = 1;
            this.AllowedEMailAddressTextBox.Enter += new System.EventHandler(this.AllowedEMailAddressTextBox_Enter);
            // 
            // EscCancelButton
            // 
            this.EscCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.EscCancelButton.Location = new System.Drawing.Point(150, 60);
            this.EscCancelButton.Name = "EscCancelButton";
            this.EscCancelButton.Size = new System.Drawing.Size(120, 23);
            this.EscCancelButton.TabIndex = 8;
            this.EscCancelButton.Text = "Cancel";
            this.EscCancelButton.UseVisualStyleBackColor = true;
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(12, 60);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(120, 23);
            this.OkButton.TabIndex = 7;
            this.OkButton.Text = "Ok";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // EMailSetupNoteLabel
            // 
            this.EMailSetupNoteLabel.Location = new System.Drawing.Point(12, 90);
            this.EMailSetupNoteLabel.Name = "EMailSetupNoteLabel";
            this.EMailSetupNoteLabel.Size = new System.Drawing.Size(258, 63);
            this.EMailSetupNoteLabel.TabIndex = 9;
            this.EMailSetupNoteLabel.Text = "Setup and test regular EMail messages before testing SMS messages with TextMagic via EMail";
            // 
            // SMSTextMagicEMailDetails
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.EscCancelButton;
            this.ClientSize = new System.Drawing.Size(284, 159);
            this.ControlBox = false;
            this.Controls.Add(this.EMailSetupNoteLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.EscCancelButton);
            this.Controls.Add(this.AllowedEMailAddressTextBox);
            this.Controls.Add(this.AllowedEMailAddressLabel);
            this.Name = "SMSTextMagicEMailDetails";
            this.ShowInTaskbar = false;
            this.Text = "TextMagic via EMail Setup Details";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextMagicEMailDetails_FormClosing);
            this.Load += new System.EventHandler(this.TextMagicEMailDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label AllowedEMailAddressLabel;
        public System.Windows.Forms.TextBox AllowedEMailAddressTextBox;
        private System.Windows.Forms.Button EscCancelButton;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Label EMailSetupNoteLabel;
    }
}
