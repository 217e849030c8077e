/*
 * Modal password prompt with a masked text box and OK and Cancel buttons; their DialogResult
 * values end ShowDialog, and the Password property presets or reads the box text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalsaRa
{
	internal class PasswordDialog : Form
	{
		Button cansel;
		Button ok;
		TextBox passwordBox;
		Label passwordLabel;
		public PasswordDialog()
		{
			Init();
		}
		void Init()
		{
			this.passwordLabel=new Label();
			this.passwordBox=new TextBox();
			this.ok=new Button();
			this.cansel=new Button();
			
			// Setting DialogResult on a button closes the modal form with that result, so no click
			// handlers are needed.
			this.ok.DialogResult=DialogResult.OK;
			this.ok.Location=new Point(10,59);
			this.ok.Size=new Size(64,23);
			this.ok.Text=LocaleOptions.GetLocaleString("WORDS","OK");
			this.ok.UseVisualStyleBackColor=true;
			
			this.cansel.DialogResult=DialogResult.Cancel;
			this.cansel.Location=new Point(176,59);
			this.cansel.Size= new Size(63,23);
			this.cansel.Text=LocaleOptions.GetLocaleString("WORDS","Cansel");
			this.cansel.UseVisualStyleBackColor=true;
						
			this.passwordLabel.AutoSize=true;
			this.passwordLabel.Location=new Point(10,20);
			this.passwordLabel.Size=new Size(48,13);
			// Captions come from the locale strings of the WORDS section, with the keys as
			// written.
			this.passwordLabel.Text=LocaleOptions.GetLocaleString("WORDS","Password")+":";	

			this.passwordBox.Location=new Point(71,15);
			this.passwordBox.Font=new Font("Times New Roman",12f);
			this.passwordBox.Size=new Size(168,20);
			this.passwordBox.UseSystemPasswordChar=true;

			// Enter triggers OK and Esc triggers Cancel.
			this.AcceptButton=ok;
			this.CancelButton=cansel;
			this.ClientSize= new Size(258,98);
			this.Controls.AddRange(new Control[]{passwordLabel,passwordBox,ok,cansel});
			this.FormBorderStyle=FormBorderStyle.FixedDialog;
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.ShowInTaskbar=false;
			this.StartPosition=FormStartPosition.CenterScreen;
			this.ShowIcon =false;
			this.Text=LocaleOptions.GetLocaleString("WORDS","Input password");
		}

		/// <summary>
		/// Works on the text box directly, so a value set before ShowDialog appears masked, and the
		/// typed text can be read after ShowDialog returns.
		/// </summary>
		public string Password
		{
			get
			{
				return passwordBox.Text;
			}
			set
			{
				passwordBox.Text=value;
			}
		}
	}
}
