namespace LW_Messenger
{
	partial class SMSIntelliSMSDetails
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.AccessKeyLabel = new System.Windows.Forms.Label();
			this.AccessKeyTextBox = new System.Windows.Forms.TextBox();
			this.SecretKeyTextBox = new System.Windows.Forms.TextBox();
			this.SecretKeyLabel = new System.Windows.Forms.Label();
			this.EscCancelButton = new System.Windows.Forms.Button();
			this.OkButton = new System.Windows.Forms.Button();
			this.SenderIDTextBox = new System.Windows.Forms.TextBox();
			this.SenderIDLabel = new System.Windows.Forms.Label();
			this.SenderIDDetailsButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// AccessKeyLabel
			// 
			this.AccessKeyLabel.AutoSize = true;
			this.AccessKeyLabel.Location = new System.Drawing.Point(12, 10);
			this.AccessKeyLabel.Name = "AccessKeyLabel";
			this.AccessKeyLabel.Size = new System.Drawing.Size(63, 13);
			this.AccessKeyLabel.TabIndex = 0;
			this.AccessKeyLabel.Text = "Access Key";
			// 
			// AccessKeyTextBox
			// 
			this.AccessKeyTextBox.Location = new System.Drawing.Point(15, 26);
			this.AccessKeyTextBox.Name = "AccessKeyTextBox";
			this.AccessKeyTextBox.Size = new System.Drawing.Size(255, 20);
			this.AccessKeyTextBox.TabIndex = 1;
			this.AccessKeyTextBox.Enter += new System.EventHandler(this.AccessKeyTextBox_Enter);
			// 
			// SecretKeyTextBox
			// 
			this.SecretKeyTextBox.Location = new System.Drawing.Point(15, 76);
			this.SecretKeyTextBox.Name = "SecretKeyTextBox";
			this.SecretKeyTextBox.PasswordChar = '*';
			this.SecretKeyTextBox.Size = new System.Drawing.Size(255, 20);
			this.SecretKeyTextBox.TabIndex = 3;
			this.SecretKeyTextBox.Enter += new System.EventHandler(this.SecretKeyTextBox_Enter);
			// 
			// SecretKeyLabel
			// 
			this.SecretKeyLabel.AutoSize = true;
			this.SecretKeyLabel.Location = new System.Drawing.Point(12, 60);
			this.SecretKeyLabel.Name = "SecretKeyLabel";
			this.SecretKeyLabel.Size = new System.Drawing.Size(59, 13);
			this.SecretKeyLabel.TabIndex = 2;
			this.SecretKeyLabel.Text = "Secret Key";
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
			// SMSIntelliSMSDetails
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
			this.Controls.Add(this.SecretKeyTextBox);
			this.Controls.Add(this.SecretKeyLabel);
			this.Controls.Add(this.AccessKeyTextBox);
			this.Controls.Add(this.AccessKeyLabel);
			this.Name = "SMSIntelliSMSDetails";
			this.ShowInTaskbar = false;
			this.Text = "IntelliSMS Setup Details";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IntelliSMSDetails_FormClosing);
			this.Load += new System.EventHandler(this.IntelliSMSDetails_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label AccessKeyLabel;
		private System.Windows.Forms.Label SecretKeyLabel;
		public System.Windows.Forms.TextBox AccessKeyTextBox;
		private System.Windows.Forms.Button EscCancelButton;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Label SenderIDLabel;
		private System.Windows.Forms.Button SenderIDDetailsButton;
		public System.Windows.Forms.TextBox SecretKeyTextBox;
		public System.Windows.Forms.TextBox SenderIDTextBox;
	}
}
