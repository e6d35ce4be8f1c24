namespace LW_Messenger
{
    partial class RecipientDetails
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

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.RecipientNameLabel = new System.Windows.Forms.Label();
            this.RecipientNameTextBox = new System.Windows.Forms.TextBox();
            this.JobDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.JobDescriptionLabel = new System.Windows.Forms.Label();
            this.EscCancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.MobilePhoneNumberTextBox = new System.Windows.Forms.TextBox();
            this.MobilePhoneNumberLabel = new System.Windows.Forms.Label();
            this.EMailAddressTextBox = new System.Windows.Forms.TextBox();
            this.EMailAddressLabel = new System.Windows.Forms.Label();
            this.NotesTextBox = new System.Windows.Forms.TextBox();
            this.NotesLabel = new System.Windows.Forms.Label();
            this.RecipientEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.SendAlertsCheckBox = new System.Windows.Forms.CheckBox();
            this.TimeControlCheckBox = new System.Windows.Forms.CheckBox();
            this.SendEMailCheckBox = new System.Windows.Forms.CheckBox();
            this.SendSMSCheckBox = new System.Windows.Forms.CheckBox();
            this.SendWarningsCheckBox = new System.Windows.Forms.CheckBox();
            this.SendFaultsCheckBox = new System.Windows.Forms.CheckBox();
            this.MobilePhoneNumberDetailsButton = new System.Windows.Forms.Button();
            this.EMailAddressDetailsButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // RecipientNameLabel
            // 
            this.RecipientNameLabel.AutoSize = true;
            this.RecipientNameLabel.Location = new System.Drawing.Point(12, 10);
            this.RecipientNameLabel.Name = "RecipientNameLabel";
            this.RecipientNameLabel.Size = new System.Drawing.Size(83, 13);
            this.RecipientNameLabel.TabIndex = 0;
            this.RecipientNameLabel.Text = "Recipient Name";
            // 
            // RecipientNameTextBox
            // 
            this.RecipientNameTextBox.Location = new System.Drawing.Point(15, 26);
            this.RecipientNameTextBox.MaxLength = 40;
            this.RecipientNameTextBox.Name = "RecipientNameTextBox";
            this.RecipientNameTextBox.Size = new System.Drawing.Size(255, 20);
            this.RecipientNameTextBox.TabIndex = 1;
            this.RecipientNameTextBox.Enter += new System.EventHandler(this.RecipientNameTextBox_Enter);
            // 
            // JobDescriptionTextBox
            // 
            this.JobDescriptionTextBox.Location = new System.Drawing.Point(15, 76);
            this.JobDescriptionTextBox.MaxLength = 40;
            this.JobDescriptionTextBox.Name = "JobDescriptionTextBox";
            this.JobDescriptionTextBox.Size = new System.Drawing.Size(255, 20);
            this.JobDescriptionTextBox.TabIndex = 3;
            this.JobDescriptionTextBox.Enter += new System.EventHandler(this.JobDescriptionTextBox_Enter);
            // 
            // JobDescriptionLabel
            // 
            this.JobDescriptionLabel.AutoSize = true;
            this.JobDescriptionLabel.Location = new System.Drawing.Point(12, 60);
            this.JobDescriptionLabel.Name = "JobDescriptionLabel";
            this.JobDescriptionLabel.Size = new System.Drawing.Size(80, 13);
            this.JobDescriptionLabel.TabIndex = 2;
            this.JobDescriptionLabel.Text = "Job Description";
            // 
            // EscCancelButton
            // 
            this.EscCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.EscCancelButton.Location = new System.Drawing.Point(150, 322);
            this.EscCancelButton.Name = "EscCancelButton";
            this.EscCancelButton.Size = new System.Drawing.Size(120, 23);
            this.EscCancelButton.TabIndex = 20;
            this.EscCancelButton.Text = "Cancel";
            this.EscCancelButton.UseVisualStyleBackColor = true;
            this.EscCancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(12, 322);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(120, 23);
            this.OkButton.TabIndex = 19;
            this.OkButton.Text = "Ok";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // MobilePhoneNumberTextBox
            // 
            this.MobilePhoneNumberTextBox.Location = new System.Drawing.Point(15, 126);
            this.MobilePhoneNumberTextBox.MaxLength = 20;
            this.MobilePhoneNumberTextBox.Name = "MobilePhoneNumberTextBox";
            this.MobilePhoneNumberTextBox.Size = new System.Drawing.Size(255, 20);
            this.MobilePhoneNumberTextBox.TabIndex = 5;
            this.MobilePhoneNumberTextBox.Enter += new System.EventHandler(this.MobilePhoneNumberTextBox_Enter);
            // 
            // MobilePhoneNumberLabel
            // 
            this.MobilePhoneNumberLabel.AutoSize = true;
            this.MobilePhoneNumberLabel.Location = new System.Drawing.Point(12, 110);
            this.MobilePhoneNumberLabel.Name = "MobilePhoneNumberLabel";
            this.MobilePhoneNumberLabel.Size = new System.Drawing.Size(112, 13);
            this.MobilePhoneNumberLabel.TabIndex = 4;
            this.MobilePhoneNumberLabel.Text = "Mobile Phone Number";
            // 
            // EMailAddressTextBox
            // 
            this.EMailAddressTextBox.Location = new System.Drawing.Point(15, 176);
            this.EMailAddressTextBox.MaxLength = 40;
            this.EMailAddressTextBox.Name = "EMailAddressTextBox";
            this.EMailAddressTextBox.Size = new System.Drawing.Size(255, 20);
            this.EMailAddressTextBox.TabIndex = 8;
            this.EMailAddressTextBox.Enter += new System.EventHandler(this.EMailAddressTextBox_Enter);
            // 
            // EMailAddressLabel
            // 
            this.EMailAddressLabel.AutoSize = true;
            this.EMailAddressLabel.Location = new System.Drawing.Point(12, 160);
            this.EMailAddressLabel.Name = "EMailAddressLabel";
            this.EMailAddressLabel.Size = new System.Drawing.Size(73, 13);
            this.EMailAddressLabel.TabIndex = 7;
            this.EMailAddressLabel.Text = "Email Address";
            // 
            // NotesTextBox
            // 
            this.NotesTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.NotesTextBox.Location = new System.Drawing.Point(15, 226);
            this.NotesTextBox.MaxLength = 100;
            this.NotesTextBox.Multiline = true;
            this.NotesTextBox.Name = "NotesTextBox";
            this.NotesTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.NotesTextBox.Size = new System.Drawing.Size(457, 82);
            this.NotesTextBox.TabIndex = 11;
            this.NotesTextBox.Enter += new System.EventHandler(this.NotesTextBox_Enter);
            // 
            // NotesLabel
            // 
            this.NotesLabel.AutoSize = true;
            this.NotesLabel.Location = new System.Drawing.Point(12, 210);
            this.NotesLabel.Name = "NotesLabel";
            this.NotesLabel.Size = new System.Drawing.Size(35, 13);
            this.NotesLabel.TabIndex = 10;
            this.NotesLabel.Text = "Notes";
            // 
            // RecipientEnabledCheckBox
            // 
            this.RecipientEnabledCheckBox.AutoSize = true;
            this.RecipientEnabledCheckBox.Location = new System.Drawing.Point(289, 10);
            this.RecipientEnabledCheckBox.Name = "RecipientEnabledCheckBox";
            this.RecipientEnabledCheckBox.Size = new System.Drawing.Size(113, 17);
            this.RecipientEnabledCheckBox.TabIndex = 12;
            this.RecipientEnabledCheckBox.Text = "Recipient Enabled";
            this.RecipientEnabledCheckBox.UseVisualStyleBackColor = true;
            // 
            // SendAlertsCheckBox
            // 
            this.SendAlertsCheckBox.AutoSize = true;
            this.SendAlertsCheckBox.Location = new System.Drawing.Point(289, 40);
            this.SendAlertsCheckBox.Name = "SendAlertsCheckBox";
            this.SendAlertsCheckBox.Size = new System.Drawing.Size(80, 17);
            this.SendAlertsCheckBox.TabIndex = 13;
            this.SendAlertsCheckBox.Text = "Send Alerts";
            this.SendAlertsCheckBox.UseVisualStyleBackColor = true;
            // 
            // TimeControlCheckBox
            // 
            this.TimeControlCheckBox.AutoSize = true;
            this.TimeControlCheckBox.Location = new System.Drawing.Point(289, 190);
            this.TimeControlCheckBox.Name = "TimeControlCheckBox";
            this.TimeControlCheckBox.Size = new System.Drawing.Size(85, 17);
            this.TimeControlCheckBox.TabIndex = 18;
            this.TimeControlCheckBox.Text = "Time Control";
            this.TimeControlCheckBox.UseVisualStyleBackColor = true;
            // 
            // SendEMailCheckBox
            // 
            this.SendEMailCheckBox.AutoSize = true;
            this.SendEMailCheckBox.Location = new System.Drawing.Point(289, 160);
            this.SendEMailCheckBox.Name = "SendEMailCheckBox";
            this.SendEMailCheckBox.Size = new System.Drawing.Size(79, 17);
            this.SendEMailCheckBox.TabIndex = 17;
            this.SendEMailCheckBox.Text = "Send Email";
            this.SendEMailCheckBox.UseVisualStyleBackColor = true;
            // 
            // SendSMSCheckBox
            // 
            this.SendSMSCheckBox.AutoSize = true;
            this.SendSMSCheckBox.Location = new System.Drawing.Point(289, 130);
            this.SendSMSCheckBox.Name = "SendSMSCheckBox";
            this.SendSMSCheckBox.Size = new System.Drawing.Size(77, 17);
            this.SendSMSCheckBox.TabIndex = 16;
            this.SendSMSCheckBox.Text = "Send SMS";
            this.SendSMSCheckBox.UseVisualStyleBackColor = true;
            // 
            // SendWarningsCheckBox
            // 
            this.SendWarningsCheckBox.AutoSize = true;
            this.SendWarningsCheckBox.Location = new System.Drawing.Point(289, 70);
            this.SendWarningsCheckBox.Name = "SendWarningsCheckBox";
            this.SendWarningsCheckBox.Size = new System.Drawing.Size(99, 17);
            this.SendWarningsCheckBox.TabIndex = 14;
            this.SendWarningsCheckBox.Text = "Send Warnings";
            this.SendWarningsCheckBox.UseVisualStyleBackColor = true;
            // 
            // SendFaultsCheckBox
            // 
            this.SendFaultsCheckBox.AutoSize = true;
            this.SendFaultsCheckBox.Location = new System.Drawing.Point(289, 100);
            this.SendFaultsCheckBox.Name = "SendFaultsCheckBox";
            this.SendFaultsCheckBox.Size = new System.Drawing.Size(82, 17);
            this.SendFaultsCheckBox.TabIndex = 15;
            this.SendFaultsCheckBox.Text = "Send Faults";
            this.SendFaultsCheckBox.UseVisualStyleBackColor = true;
            // 
            // MobilePhoneNumberDetailsButton
            // 
            this.MobilePhoneNumberDetailsButton.Location = new System.Drawing.Point(150, 102);
            this.MobilePhoneNumberDetailsButton.Name = "MobilePhoneNumberDetailsButton";
            this.MobilePhoneNumberDetailsButton.Size = new System.Drawing.Size(120, 23);
            this.MobilePhoneNumberDetailsButton.TabIndex = 6;
            this.MobilePhoneNumberDetailsButton.Text = "Details";
            this.MobilePhoneNumberDetailsButton.UseVisualStyleBackColor = true;
            this.MobilePhoneNumberDetailsButton.Click += new System.EventHandler(this.MobilePhoneNumberDetailsButton_Click);
            // 
            // EMailAddressDetailsButton
            // 
            this.EMailAddressDetailsButton.Location = new System.Drawing.Point(150, 152);
            this.EMailAddressDetailsButton.Name = "EMailAddressDetailsButton";
            this.EMailAddressDetailsButton.Size = new System.Drawing.Size(120, 23);
            this.EMailAddressDetailsButton.TabIndex = 9;
            this.EMailAddressDetailsButton.Text = "Details";
            this.EMailAddressDetailsButton.UseVisualStyleBackColor = true;
            this.EMailAddressDetailsButton.Click += new System.EventHandler(this.EMailAddressDetailsButton_Click);
            // 
            // RecipientDetails
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.EscCancelButton;
            this.ClientSize = new System.Drawing.Size(484, 359);
            this.ControlBox = false;
            this.Controls.Add(this.EMailAddressDetailsButton);
            this.Controls.Add(this.MobilePhoneNumberDetailsButton);
            this.Controls.Add(this.SendFaultsCheckBox);
            this.Controls.Add(this.SendWarningsCheckBox);
            this.Controls.Add(this.SendSMSCheckBox);
            this.Controls.Add(this.SendEMailCheckBox);
            this.Controls.Add(this.TimeControlCheckBox);
            this.Controls.Add(this.SendAlertsCheckBox);
            this.Controls.Add(this.RecipientEnabledCheckBox);
            this.Controls.Add(this.NotesTextBox);
            this.Controls.Add(this.NotesLabel);
            this.Controls.Add(this.EMailAddressTextBox);
            this.Controls.Add(this.EMailAddressLabel);
            this.Controls.Add(this.MobilePhoneNumberTextBox);
            this.Controls.Add(this.MobilePhoneNumberLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.EscCancelButton);
            this.Controls.Add(this.JobDescriptionTextBox);
            this.Controls.Add(this.JobDescriptionLabel);
            this.Controls.Add(this.RecipientNameTextBox);
            this.Controls.Add(this.RecipientNameLabel);
            this.Name = "RecipientDetails";
            this.ShowInTaskbar = false;
            this.Text = "Recipient Details";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RecipientDetails_FormClosing);
            this.Load += new System.EventHandler(this.RecipientDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label RecipientNameLabel;
        private System.Windows.Forms.Label JobDescriptionLabel;
        public System.Windows.Forms.TextBox RecipientNameTextBox;
        private System.Windows.Forms.Button EscCancelButton;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Label MobilePhoneNumberLabel;
        private System.Windows.Forms.Label EMailAddressLabel;
        private System.Windows.Forms.Label NotesLabel;
        private System.Windows.Forms.Button MobilePhoneNumberDetailsButton;
        private System.Windows.Forms.Button EMailAddressDetailsButton;
        public System.Windows.Forms.TextBox JobDescriptionTextBox;
        public System.Windows.Forms.TextBox MobilePhoneNumberTextBox;
        public System.Windows.Forms.TextBox EMailAddressTextBox;
        public System.Windows.Forms.TextBox NotesTextBox;
        public System.Windows.Forms.CheckBox RecipientEnabledCheckBox;
        public System.Windows.Forms.CheckBox SendAlertsCheckBox;
        public System.Windows.Forms.CheckBox TimeControlCheckBox;
        public System.Windows.Forms.CheckBox SendEMailCheckBox;
        public System.Windows.Forms.CheckBox SendSMSCheckBox;
        public System.Windows.Forms.CheckBox SendWarningsCheckBox;
        public System.Windows.Forms.CheckBox SendFaultsCheckBox;
    }
}
