/*
 * A resizable dialog with a text box filling the form and a Send button docked at the bottom.
 * Clicking Send mails the typed text, if there is any, and the button's DialogResult closes the
 * dialog with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using MailOrg;

namespace TalsaRa
{
    internal sealed class FeedbackForm : Form
    {
        private RichTextBox richTextBox;

        private Button okButton;

        public FeedbackForm()
        {
            Init();
        }

        private void Init()
        {
            Text = LocaleOptions.GetLocaleString("WORDS", "Feedback and desires");
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowIcon = false;
            Size = new Size(600, 400);
            MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.Sizable;

            InitControls();
        }

        private void InitControls()
        {
            richTextBox = new RichTextBox();
            richTextBox.Dock = DockStyle.Fill;
            richTextBox.Font = new Font("Times New Roman", 12.0f, FontStyle.Regular);

            okButton = new Button();
            okButton.Text = LocaleOptions.GetLocaleString("WORDS", "Send");
            okButton.Dock = DockStyle.Bottom;
            // Because of this setting, the click closes a modal dialog with OK even when the text
            // is empty and nothing was sent.
            okButton.DialogResult = DialogResult.OK;

            okButton.Click += (sender, e) =>
                {
                    // Empty text sends nothing. The mail call runs on the UI thread, so the dialog
                    // waits until it returns.
                    if (richTextBox.Text.Length > 0)
                        Mail.SendMail("feedback@mail.example", "<MAIL_PASSWORD>", "feedback@mail.example",
                                     new[] {"developer1@mail.example", "developer2@mail.example"},
                                     "Feedback about DALVETO VirtualBoard", richTextBox.Text, null);
                };

            Controls.AddRange(new Control[] {richTextBox, okButton});
        }
    }
}
