/*
 * A crash-report dialog that explains the program must close and lets the user describe what
 * happened. The user can also choose which report files go with the report. Every supplied report
 * is selected at first. The link opens FileSendForm over the same reports, and when that form
 * returns OK, its choice replaces the selection. The outcome is the dialog result (OK to send,
 * Cancel not to) together with ErrorText and SelectedFiles.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

namespace TalsaRa
{
	sealed class DalvetoExceptionForm : Form
	{
		#region Fields

		Panel panelTop;
		Panel mainPanel;

		Button sendButton;
		Button nosendButton;

		PictureBox picBox;

		RichTextBox mainBox;

		Label bottomLabel;
		Label middleBox;
		Label topBox;

		LinkLabel linkLabel;

		/// <summary>
		/// All reports offered to the user, kept so the link can pass the full set to FileSendForm
		/// again.
		/// </summary>
		FileReport[] files;

		#endregion
		#region Init

		public DalvetoExceptionForm(FileReport[] files)
		{
			this.files = files;

			List<string> list = new List<string>();

			// files must not be null, or this loop throws before the form is built. Only the paths
			// are kept for the selection.
			foreach (FileReport report in files) list.Add(report.Path);

			SelectedFiles = list.ToArray();

			Init();
		}

		/// <summary>
		/// The user's own description, returned as typed; it is empty when nothing was entered.
		/// </summary>
		public string ErrorText
		{
			get
			{
				return mainBox.Text;
			}
		}
		public string[] SelectedFiles
		{
			get;
			private set;
		}

		void Init()
		{
			ClientSize = new System.Drawing.Size(456, 499);
			// The title bar shows no buttons, which leaves the two buttons and Escape as the
			// visible ways to close.
			ControlBox = false;
			MaximizeBox = MinimizeBox = false;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			ShowIcon = false;

			Text = LocaleOptions.GetLocaleString("WORDS", "System for Video Information Transmission");

			InitControls();
			InitEvents();
		}
		void InitControls()
		{
			topBox = new Label();
			topBox.BackColor = SystemColors.Window;
			topBox.BorderStyle = BorderStyle.None;
			topBox.Font = new Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			topBox.Location = new Point(23, 13);
			topBox.Size = new Size(329, 53);
			topBox.Text = LocaleOptions.GetLocaleString("WORDS",
				"System for Video Information Transmission has encountered a problem and needs to close. We are sorry for the inconvenience.");
			
			picBox = new PictureBox();
			picBox.Location = new Point(382, 13);
			picBox.Size = new Size(47, 47);
			picBox.SizeMode = PictureBoxSizeMode.StretchImage;
			picBox.TabStop = true;
			picBox.Image = Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Icon.ico").ToBitmap();

			panelTop = new Panel();
			panelTop.BackColor = SystemColors.Window;
			panelTop.BorderStyle = BorderStyle.FixedSingle;
			panelTop.Location = new Point(0, 0);
			// The top panel covers client rows 0 to 82. The main panel starts at 82 with a height
			// of 376 and ends at 458, just above the buttons at 468. Child locations are relative
			// to their panel.
			panelTop.Size = new Size(457, 82);
			panelTop.Controls.AddRange(new Control[] { topBox, picBox });

			middleBox = new Label();
			middleBox.BackColor = SystemColors.Control;
			middleBox.BorderStyle = BorderStyle.None;
			middleBox.Location = new Point(23, 8);
			middleBox.Size = new Size(410, 158);
			middleBox.Text = LocaleOptions.GetLocaleString("WORDS",
				"If you were in the middle of something, the information you were working on might be lost.") + "\n\n" +
				LocaleOptions.GetLocaleString("WORDS", "Please tell us about this problem.") + "\n\n" +
				LocaleOptions.GetLocaleString("WORDS",
				"We have created an error report that you can send to us. We will treat this report as confidential and anonymous.") + "\n\n" +
				LocaleOptions.GetLocaleString("WORDS",
				"To help us diagnose the cause of this error and improve this software, please describe what you were doing when this error occurred, and send this report to us.") + "\n\n" +
				LocaleOptions.GetLocaleString("WORDS", "Describe what you were doing when the error occurred (optional)") + ":";

			mainBox = new RichTextBox();
			mainBox.Location = new Point(23, 172);
			mainBox.Size = new Size(410, 169);
			mainBox.Text = "";
			mainBox.TabIndex = 0;
			// TabStop is off, so Tab skips the description box and the user reaches it by
			// clicking.
			mainBox.TabStop = false;

			bottomLabel = new Label();
			bottomLabel.AutoSize = true;
			bottomLabel.Location = new Point(20, 351);
			bottomLabel.Size = new Size(161, 13);
			bottomLabel.Text = LocaleOptions.GetLocaleString("WORDS", "To see what this report contains,");

			linkLabel = new LinkLabel();
			linkLabel.AutoSize = true;
			linkLabel.Location = new Point(235, 350);
			linkLabel.Size = new Size(53, 13);
			linkLabel.Text = LocaleOptions.GetLocaleString("WORDS", "click here");
			linkLabel.TabIndex = 1;
			linkLabel.TabStop = false;

			mainPanel = new Panel();
			mainPanel.BorderStyle = BorderStyle.FixedSingle;
			mainPanel.Location = new Point(0, 82);
			mainPanel.Size = new Size(457, 376);
			mainPanel.Controls.AddRange(new Control[] { middleBox, linkLabel, bottomLabel, mainBox });

			sendButton = new Button();
			sendButton.DialogResult = DialogResult.OK;
			sendButton.Location = new Point(200, 468);
			sendButton.Size = new Size(116, 23);
			sendButton.TabIndex = 2;
			sendButton.Text = LocaleOptions.GetLocaleString("WORDS", "Send error report");
			sendButton.UseVisualStyleBackColor = true;

			nosendButton = new Button();
			nosendButton.DialogResult = DialogResult.Cancel;
			nosendButton.Location = new Point(320, 468);
			nosendButton.Size = new Size(116, 23);
			nosendButton.TabIndex = 3;
			nosendButton.Text = LocaleOptions.GetLocaleString("WORDS", "Don't send");
			nosendButton.UseVisualStyleBackColor = true;

			// There is no AcceptButton, so Enter inside the description box stays in the text
			// instead of sending.
			CancelButton = nosendButton;

			Controls.AddRange(new Control[] { nosendButton, sendButton, mainPanel, panelTop });
		}
		void InitEvents()
		{
			linkLabel.Click +=
				(object sender, EventArgs e) =>
				{
					using (FileSendForm form = new FileSendForm(files))
					{
						// Cancelling FileSendForm leaves the previous selection unchanged. On OK,
						// even an empty choice replaces it.
						if (form.ShowDialog(this) == DialogResult.OK)
						{
							List<string> list = new List<string>();

							foreach (FileReport report in form.SelectedFiles) list.Add(report.Path);

							SelectedFiles = list.ToArray();
						}
					}
				};
		}

		#endregion
	}
}
