using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

namespace TalsaRa
{
	internal sealed class AboutForm: Form
	{
		Label label, label1;
		Button okButton;
		
		public AboutForm()
		{
			Init();
		}
		void Init()
		{
			Text = LocaleOptions.GetLocaleString("WORDS", "About DALVETO Virtual Board");
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ShowIcon = true;
			Size = new Size(285, 285);
			MaximizeBox = MinimizeBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = Toolkit.GetIconResource(ProgramInfo.AssemblyName + @".Resources.VBoard.ico");
			
			InitControls();
		}
		void InitControls()
		{
			label = new Label();
			label.Dock = DockStyle.Fill;
			label.BackgroundImage = Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + @".Resources.Logo.bmp");

			label1 = new Label();
			label1.Text = LocaleOptions.GetLocaleString("WORDS", "Ver.") + " " + ProgramInfo.Version + "   " + ProgramInfo.Copyright + "\n" +
				LocaleOptions.GetLocaleString("WORDS", "Developers") + ": ";
			// Each developer name is itself used as a locale key. The separator is left off after
			// the last name, so three names give "A, B, C".
			for (int i = 0; i < ProgramInfo.Developers.Length; i++)
			{
				label1.Text += LocaleOptions.GetLocaleString("WORDS", ProgramInfo.Developers[i]) + (i < ProgramInfo.Developers.Length - 1 ? ", " : "");
			}
			label1.BackColor = SystemColors.Window;
			label1.Dock = DockStyle.Bottom;
			label1.Size = new Size(Width, 30);
			
			okButton = new Button();
			okButton.Text = LocaleOptions.GetLocaleString("WORDS", "OK");
			okButton.Dock = DockStyle.Bottom;
			
			// Enter and Esc both click okButton.
			AcceptButton = okButton;
			CancelButton = okButton;
			
			Controls.AddRange(new Control[] { label, label1, okButton });
		}
	}
}
