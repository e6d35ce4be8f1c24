using System.Drawing;
using System.Windows.Forms;

namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// A floating window that takes over a log text box. The owner gives the box back from its
    /// FormClosed handler by adding it to its own controls and setting its place and size.
    /// </summary>
    public class LoggingForm : Form
    {
        private TextBox textBox;

        public LoggingForm()
        {
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }

        /// <summary>
        /// The form is sized to the box plus the margin on every side, and the box fills it.
        /// </summary>
        public void SetTextBox(TextBox textBox, int margin)
        {
            this.textBox = textBox;
            ClientSize = new Size(textBox.Width + 2 * margin, textBox.Height + 2 * margin);
            Padding = new Padding(margin);
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);
        }

        public void MoveToTopRight()
        {
            Rectangle area = Screen.FromControl(this).WorkingArea;
            Location = new Point(area.Right - Width, area.Top);
        }

        public void MoveToBottomRight()
        {
            Rectangle area = Screen.FromControl(this).WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - Height);
        }

        /// <summary>
        /// The owner places the box by position and size, so it must not stay docked.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (textBox != null)
            {
                textBox.Dock = DockStyle.None;
            }
            base.OnFormClosed(e);
        }
    }
}
