/*
 * Shows a small password prompt. The caller stores the expected password with SetValue, and
 * pressing Enter compares the typed text against it. A match sets DialogResult to OK, which closes
 * a form opened with ShowDialog. Blank or wrong input shows a warning and leaves the form open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObnoNor
{
	public class PasswordForm : Form
	{
		private System.ComponentModel.IContainer components;

		private Label label1;

		/// <summary>
		/// Stays empty until SetValue is called, and because blank input is rejected first, no
		/// entry can match it then.
		/// </summary>
		private string pwd = string.Empty;

		private TextBox passwordText;

		public void SetValue(string password)
		{
			pwd = password;
		}

		public PasswordForm()
		{
			InitializeComponent();
		}

		private void CheckPassword()
		{
			string currentPwd = passwordText.Text;
			// Checked before the comparison so that an empty entry gets its own message.
			if (currentPwd.Equals(string.Empty))
			{
				MessageBox.Show("Password is blank", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (currentPwd.Equals(pwd))
			{
				DialogResult = DialogResult.OK;
				return;
			}
			MessageBox.Show("Wrong password", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		private void passwordText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				CheckPassword();
			}
		}

		private void PasswordForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				CheckPassword();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.passwordText = new TextBox();
			this.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 18);
			this.label1.Name = "label1";
			this.label1.Size = new Size(43, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Pwd:";
			this.passwordText.Location = new Point(75, 15);
			this.passwordText.Name = "passwordText";
			this.passwordText.PasswordChar = '*';
			this.passwordText.Size = new Size(167, 20);
			this.passwordText.TabIndex = 1;
			this.passwordText.KeyDown += new KeyEventHandler(this.passwordText_KeyDown);
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(254, 44);
			this.Controls.Add(this.passwordText);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Name = "PasswordForm";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Password";
			this.KeyDown += new KeyEventHandler(this.PasswordForm_KeyDown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
