namespace LW_Messenger
{
    partial class SMSVonageDetails
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ApiKeyLabel = new System.Windows.Forms.Label();
            this.ApiKeyTextBox = new System.Windows.Forms.TextBox();
            this.ApiSecretTextBox = new System.Windows.Forms.TextBox();
            this.ApiSecretLabel = new System.Windows.Forms.Label();
            this.EscCancelButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.SenderIDTextBox = new System.Windows.Forms.TextBox();
            this.SenderIDLabel = new System.Windows.Forms.Label();
            this.SenderIDDetailsButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ApiKeyLabel
            // 
            this.ApiKeyLabel.AutoSize = true;
            this.ApiKeyLabel.Location = new System.Drawing.Point(12, 10);
            this.ApiKeyLabel.Name = "ApiKeyLabel";
            this.ApiKeyLabel.Size = new System.Drawing.Size(45, 13);
            this.ApiKeyLabel.TabIndex = 0;
            this.ApiKeyLabel.Text = "API Key";
            // 
            // ApiKeyTextBox
            // 
            this.ApiKeyTextBox.Location = new System.Drawing.Point(15, 26);
            this.ApiKeyTextBox.Name = "ApiKeyTextBox";
            this.ApiKeyTextBox.Size = new System.Drawing.Size(255, 20);
            this.ApiKeyTextBox.TabIndex = 1;
            this.ApiKeyTextBox.Enter += new System.EventHandler(this.ApiKeyTextBox_Enter);
            // 
            // ApiSecretTextBox
            // 
            this.ApiSecretTextBox.Location = new System.Drawing.Point(15, 76);
            this.ApiSecretTextBox.Name = "ApiSecretTextBox";
            this.ApiSecretTextBox.PasswordChar = '*';
            this.ApiSecretTextBox.Size = new System.Drawing.Size(255, 20);
            this.ApiSecretTextBox.TabIndex = 3;
            this.ApiSecretTextBox.Enter += new System.EventHandler(this.ApiSecretTextBox_Enter);
            // 
            // ApiSecretLabel
            // 
            this.ApiSecretLabel.AutoSize = true;
            this.ApiSecretLabel.Location = new System.Drawing.Point(12, 60);
            this.ApiSecretLabel.Name = "ApiSecretLabel";
            this.ApiSecretLabel.Size = new System.Drawing.Size(58, 13);
            this.ApiSecretLabel.TabIndex = 2;
            this.ApiSecretLabel.Text = "API Secret";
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
            // SMSVonageDetails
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
            this.Controls.Add(this.ApiSecretTextBox);
            this.Controls.Add(this.ApiSecretLabel);
            this.Controls.Add(this.ApiKeyTextBox);
            this.Controls.Add(this.ApiKeyLabel);
            this.Name = "SMSVonageDetails";
            this.ShowInTaskbar = false;
            this.Text = "Vonage Setup Details";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VonageDetails_FormClosing);
            this.Load += new System.EventHandler(this.VonageDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label ApiKeyLabel;
        private System.Windows.Forms.Label ApiSecretLabel;
        public System.Windows.Forms.TextBox ApiKeyTextBox;
        private System.Windows.Forms.Button EscCancelButton;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Label SenderIDLabel;
        private System.Windows.Forms.Button SenderIDDetailsButton;
        public System.Windows.Forms.TextBox ApiSecretTextBox;
        public System.Windows.Forms.TextBox SenderIDTextBox;
    }
}
