namespace LW_Messenger
{
    partial class SMSTwilioDetails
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
            this.AccountSIDLabel = new System.Windows.Forms.Label();
            this.AccountSIDTextBox = new System.Windows.Forms.TextBox();
            this.AuthTokenTextBox = new System.Windows.Forms.TextBox();
            this.AuthTokenLabel = new System.Windows.Forms.Label();
            this.EscCancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.SenderIDTextBox = new System.Windows.Forms.TextBox();
            this.SenderIDLabel = new System.Windows.Forms.Label();
            this.SenderIDDetailsButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // AccountSIDLabel
            // 
            this.AccountSIDLabel.AutoSize = true;
            this.AccountSIDLabel.Location = new System.Drawing.Point(12, 10);
            this.AccountSIDLabel.Name = "AccountSIDLabel";
            this.AccountSIDLabel.Size = new System.Drawing.Size(68, 13);
            this.AccountSIDLabel.TabIndex = 0;
            this.AccountSIDLabel.Text = "Account SID";
            // 
            // AccountSIDTextBox
            // 
            this.AccountSIDTextBox.Location = new System.Drawing.Point(15, 26);
            this.AccountSIDTextBox.Name = "AccountSIDTextBox";
            this.AccountSIDTextBox.Size = new System.Drawing.Size(255, 20);
            this.AccountSIDTextBox.TabIndex = 1;
            this.AccountSIDTextBox.Enter += new System.EventHandler(this.AccountSIDTextBox_Enter);
            // 
            // AuthTokenTextBox
            // 
            this.AuthTokenTextBox.Location = new System.Drawing.Point(15, 76);
            this.AuthTokenTextBox.Name = "AuthTokenTextBox";
            this.AuthTokenTextBox.PasswordChar = '*';
            this.AuthTokenTextBox.Size = new System.Drawing.Size(255, 20);
            this.AuthTokenTextBox.TabIndex = 3;
            this.AuthTokenTextBox.Enter += new System.EventHandler(this.AuthTokenTextBox_Enter);
            // 
            // AuthTokenLabel
            // 
            this.AuthTokenLabel.AutoSize = true;
            this.AuthTokenLabel.Location = new System.Drawing.Point(12, 60);
            this.AuthTokenLabel.Name = "AuthTokenLabel";
            this.AuthTokenLabel.Size = new System.Drawing.Size(63, 13);
            this.AuthTokenLabel.TabIndex = 2;
            this.AuthTokenLabel.Text = "Auth Token";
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
            // SMSTwilioDetails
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
            this.Controls.Add(this.AuthTokenTextBox);
            this.Controls.Add(this.AuthTokenLabel);
            this.Controls.Add(this.AccountSIDTextBox);
            this.Controls.Add(this.AccountSIDLabel);
            this.Name = "SMSTwilioDetails";
            this.ShowInTaskbar = false;
            this.Text = "Twilio Setup Details";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TwilioDetails_FormClosing);
            this.Load += new System.EventHandler(this.TwilioDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label AccountSIDLabel;
        private System.Windows.Forms.Label AuthTokenLabel;
        public System.Windows.Forms.TextBox AccountSIDTextBox;
        private System.Windows.Forms.Button EscCancelButton;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Label SenderIDLabel;
        private System.Windows.Forms.Button SenderIDDetailsButton;
        public System.Windows.Forms.TextBox AuthTokenTextBox;
        public System.Windows.Forms.TextBox SenderIDTextBox;
    }
}
