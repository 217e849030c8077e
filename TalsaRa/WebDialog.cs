/*
 * A fixed-size modal dialog that asks for a web address. The combo box is filled from the
 * controller's History and autocompletes from those entries. OK stays disabled until some text is
 * typed, and the Uri property turns the text into an address.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace TalsaRa
{
	sealed class WebDialog : Form
	{
		#region Fields

		Label label1;
		Label label2;

		ComboBox comboBox;
		
		Button okButton;
		Button canselButton;

		PictureBox pictureBox;

		#endregion
		#region Init

		public WebDialog()
		{
			Init();
		}

		private void Init()
		{
			ClientSize = new System.Drawing.Size(346, 132);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = LocaleOptions.GetLocaleString("WORDS", "Open from web");

			InitControls();
			InitEvents();
		}
		private void InitControls()
		{
			label1 = new Label();
			label1.Location = new Point(68, 15);
			label1.Size = new Size(208, 24);
			label1.TabIndex = 0;
			label1.Text = LocaleOptions.GetLocaleString("WORDS", "Input web address");
			label1.TextAlign = ContentAlignment.MiddleLeft;

			label2 = new Label();
			label2.Location = new Point(8, 56);
			label2.Size = new Size(57, 23);
			label2.Text = LocaleOptions.GetLocaleString("WORDS", "Open") + ":";
			label2.TextAlign = ContentAlignment.MiddleRight;

			comboBox = new ComboBox();
			comboBox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			comboBox.Location = new Point(71, 56);
			comboBox.Size = new Size(265, 24);
			comboBox.TabIndex = 2;
			comboBox.Sorted = true;
			comboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			comboBox.MaxDropDownItems = 10;
			comboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
			// Because Sorted is set, the entries appear alphabetically rather than in the order
			// History gives them.
			comboBox.Items.AddRange(Controller.GetController().History.ToArray());

			okButton = new Button();
			// Starts disabled because the box starts empty; the TextChanged handler keeps it in
			// step with the text.
			okButton.Enabled = false;
			okButton.FlatStyle = FlatStyle.Flat;
			okButton.Location = new Point(168, 96);
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 3;
			okButton.Text = LocaleOptions.GetLocaleString("WORDS", "OK");
			// Each button closes the dialog with its DialogResult on click. AcceptButton and
			// CancelButton below map Enter and Escape to these buttons.
			okButton.DialogResult = DialogResult.OK;

			canselButton = new Button();
			canselButton.DialogResult = DialogResult.Cancel;
			canselButton.FlatStyle = FlatStyle.Flat;
			canselButton.Location = new Point(256, 96);
			canselButton.Size = new Size(75, 23);
			canselButton.TabIndex = 4;
			canselButton.Text = LocaleOptions.GetLocaleString("WORDS", "Cansel");

			pictureBox = new PictureBox();
			pictureBox.Location = new Point(8, 8);
			pictureBox.Size = new Size(40, 40);
			pictureBox.TabStop = true;
			pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			pictureBox.Image = Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Globe.ico").ToBitmap();

			AcceptButton = okButton;
			CancelButton = canselButton;

			Controls.AddRange(new Control[] { comboBox, okButton, canselButton, label2, label1, pictureBox });
		}
		private void InitEvents()
		{
			comboBox.TextChanged +=
				(object sender, EventArgs e) =>
				{
					okButton.Enabled = comboBox.Text.Length > 0;
				};
		}

		#endregion
		#region Properties

		public Uri Uri
		{
			get
			{
				if (string.IsNullOrEmpty(comboBox.Text)) return null;

				try
				{
					return new Uri(comboBox.Text);
				}
				catch
				{
					try
					{
						return new Uri("http://" + comboBox.Text);
					}
					catch { return null; }
				}
			}
		}

		#endregion
	}
}
