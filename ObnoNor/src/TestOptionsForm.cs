/*
 * Shows a modal settings dialog that reads an operation code, an instrument code and two GPIB
 * integers from a config file beside the executable, and writes them back when OK is pressed. The
 * Load handler reads the file into the public fields and sets the radio buttons and text boxes to
 * match. The OK handler turns the checked buttons back into codes and parses the GPIB boxes. It
 * then saves all four keys and closes the dialog with OK. The caller reads the public fields
 * afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ObnoNor
{
    public class TestOptionsForm : Form
    {
      /// <summary>
      /// These are the results the caller reads. testInstrument uses 1 for SMU200 and 2 for IQ2010,
      /// and Load and okButton_Click must agree on those codes.
      /// </summary>
      public  int testOptionID;
      public  int testInstrument;
      private string parasConfigFilePath;
      /// <summary>
      /// These are written to the file on every OK, whichever instrument is chosen.
      /// </summary>
      public int gpibNum;
      public int gpibAddr;

        private IContainer components;
        private GroupBox groupBox1;
        private RadioButton downloadTestRadioButton;
        private RadioButton testRadioButton;
        private RadioButton downloadRadioButton;
        private Button okButton;
        private GroupBox groupBox2;
        private RadioButton iq2010RradioButton;
        private RadioButton smu200RadioButton;
        private Label label1;
        private Label label2;
        private TextBox gpibNumText;
        private TextBox gpibAddrText;

        public TestOptionsForm()
        {
            InitializeComponent();
            parasConfigFilePath = string.Empty;
        }

        private void TestOptionsForm_Load(object sender, EventArgs e)
        {
            // The settings file sits beside the executable. The path is set only on Load, so
            // okButton_Click relies on Load having run first.
            parasConfigFilePath = Path.Combine(Application.StartupPath, Constant.ConfigFile_Name2);
            // Convert.ToInt32 gives 0 for a null value, and no radio button matches 0, so the
            // designer defaults stay checked: Download+Test and SMU200.
            testOptionID = Convert.ToInt32(CommonFunction.GetAppConfig(Constant.ConfigFile_Name2_OpType, parasConfigFilePath));
            testInstrument = Convert.ToInt32(CommonFunction.GetAppConfig(Constant.ConfigFile_Name2_Instrument, parasConfigFilePath));

            // The values are read as strings so that, for SMU200, the text boxes show exactly what
            // the file holds.
            string savedGpibNum = CommonFunction.GetAppConfig(Constant.ConfigFile_Name2_GpibNum, parasConfigFilePath);
            string savedGpibAddr = CommonFunction.GetAppConfig(Constant.ConfigFile_Name2_GpibAddr, parasConfigFilePath);
            // The saved GPIB values are kept, so saving another instrument writes them back as
            // they were.
            gpibNum = Convert.ToInt32(savedGpibNum);
            // Convert.ToInt32 throws FormatException on non-numeric text such as "abc", and this
            // handler does not catch it.
            gpibAddr = Convert.ToInt32(savedGpibAddr);

            // Codes 1, 2 and 3 mean download, test and download plus test. okButton_Click writes
            // the same codes, so both methods must change together.
            if (1 == testOptionID)
                this.downloadRadioButton.Checked = true;
            else if (2 == testOptionID)
                this.testRadioButton.Checked = true;
            else if (3 == testOptionID)
            {
                this.downloadTestRadioButton.Checked = true;
            }

            // The GPIB text boxes are filled from the file only for SMU200. For any other
            // instrument they keep the designer value "0".
            if (1 == testInstrument)
            {
                this.smu200RadioButton.Checked = true;
                this.gpibNumText.Text = savedGpibNum;
                this.gpibAddrText.Text = savedGpibAddr;
            }
            else if (2 == testInstrument)
                this.iq2010RradioButton.Checked = true;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The checks run in order and the first checked button decides the code. If none is
            // checked, testOptionID keeps the value Load read.
            if (true == downloadRadioButton.Checked)
            {
                testOptionID = 1;
            }
            else if (true == testRadioButton.Checked)
            {
                testOptionID = 2;
            }
            else if (true == downloadTestRadioButton.Checked)
            {
                testOptionID = 3;
            }

            if (true == smu200RadioButton.Checked)
            {
                testInstrument = 1;

                // Worked case: "12" gives 12. "" or "abc" throws FormatException, and
                // "99999999999" throws OverflowException. The bare catch takes each of these.
                try
                {
                    gpibNum = Convert.ToInt32(this.gpibNumText.Text);
                }
                catch
                {
                     MessageBox.Show("input is not int", "Info", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Returning here leaves DialogResult unset, so the dialog stays open for the
                    // operator to correct the entry.
                    return;
                }

                // If only the address fails, gpibNum already holds the new number in memory.
                // Nothing is written to the file, because the return comes before the writes.
                try
                {
                    gpibAddr = Convert.ToInt32(this.gpibAddrText.Text);
                }
                catch
                {
                     MessageBox.Show("input is not int", "Info", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            else if (true == iq2010RradioButton.Checked)
            {
                // This branch leaves gpibNum and gpibAddr untouched.
                testInstrument = 2;
            }

            // Keys are written only after both GPIB fields parse, so a failed parse leaves the
            // settings file as it was. When IQ2010 is chosen the text boxes are not read and
            // gpibNum and gpibAddr keep the saved values that Load read.
            CommonFunction.UpdateAppConfig(Constant.ConfigFile_Name2_OpType, testOptionID.ToString(), parasConfigFilePath);
            CommonFunction.UpdateAppConfig(Constant.ConfigFile_Name2_Instrument, testInstrument.ToString(), parasConfigFilePath);
            CommonFunction.UpdateAppConfig(Constant.ConfigFile_Name2_GpibNum, gpibNum.ToString(), parasConfigFilePath);
            CommonFunction.UpdateAppConfig(Constant.ConfigFile_Name2_GpibAddr, gpibAddr.ToString(), parasConfigFilePath);

            // Setting DialogResult closes the modal dialog and reports OK to the caller, which
            // then reads the public fields.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The container is released only when disposing is true. Form then releases the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two handlers that carry the dialog's logic are wired here. The radio buttons sit in
        /// two group boxes, so checking one clears only the others in the same box.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.downloadTestRadioButton = new RadioButton();
            this.testRadioButton = new RadioButton();
            this.downloadRadioButton = new RadioButton();
            this.okButton = new Button();
            this.groupBox2 = new GroupBox();
            this.iq2010RradioButton = new RadioButton();
            this.smu200RadioButton = new RadioButton();
            this.label1 = new Label();
            this.label2 = new Label();
            this.gpibNumText = new TextBox();
            this.gpibAddrText = new TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();

            this.groupBox1.Controls.Add(this.downloadTestRadioButton);
            this.groupBox1.Controls.Add(this.testRadioButton);
            this.groupBox1.Controls.Add(this.downloadRadioButton);
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(96, 128);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Test Options";

            this.downloadTestRadioButton.AutoSize = true;
            this.downloadTestRadioButton.Checked = true;
            this.downloadTestRadioButton.Location = new Point(6, 96);
            this.downloadTestRadioButton.Name = "downloadTestRadioButton";
            this.downloadTestRadioButton.Size = new Size(85, 17);
            this.downloadTestRadioButton.TabIndex = 2;
            this.downloadTestRadioButton.TabStop = true;
            this.downloadTestRadioButton.Text = "Download+Test";
            this.downloadTestRadioButton.UseVisualStyleBackColor = true;

            this.testRadioButton.AutoSize = true;
            this.testRadioButton.Location = new Point(6, 64);
            this.testRadioButton.Name = "testRadioButton";
            this.testRadioButton.Size = new Size(61, 17);
            this.testRadioButton.TabIndex = 1;
            this.testRadioButton.Text = "Test";
            this.testRadioButton.UseVisualStyleBackColor = true;

            this.downloadRadioButton.AutoSize = true;
            this.downloadRadioButton.Location = new Point(6, 31);
            this.downloadRadioButton.Name = "downloadRadioButton";
            this.downloadRadioButton.Size = new Size(61, 17);
            this.downloadRadioButton.TabIndex = 0;
            this.downloadRadioButton.Text = "Download";
            this.downloadRadioButton.UseVisualStyleBackColor = true;

            this.okButton.Location = new Point(188, 158);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(64, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);

            this.groupBox2.Controls.Add(this.iq2010RradioButton);
            this.groupBox2.Controls.Add(this.smu200RadioButton);
            this.groupBox2.Location = new Point(114, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(138, 91);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Instrument";

            this.iq2010RradioButton.AutoSize = true;
            this.iq2010RradioButton.Location = new Point(6, 64);
            this.iq2010RradioButton.Name = "iq2010RradioButton";
            this.iq2010RradioButton.Size = new Size(60, 17);
            this.iq2010RradioButton.TabIndex = 3;
            this.iq2010RradioButton.Text = "IQ2010";
            this.iq2010RradioButton.UseVisualStyleBackColor = true;

            this.smu200RadioButton.AutoSize = true;
            this.smu200RadioButton.Checked = true;
            this.smu200RadioButton.Location = new Point(6, 31);
            this.smu200RadioButton.Name = "smu200RadioButton";
            this.smu200RadioButton.Size = new Size(98, 17);
            this.smu200RadioButton.TabIndex = 2;
            this.smu200RadioButton.TabStop = true;
            this.smu200RadioButton.Text = "SMU200";
            this.smu200RadioButton.UseVisualStyleBackColor = true;

            this.label1.AutoSize = true;
            this.label1.Location = new Point(117, 112);
            this.label1.Name = "label1";
            this.label1.Size = new Size(59, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "GPIB Num";

            this.label2.AutoSize = true;
            this.label2.Location = new Point(117, 136);
            this.label2.Name = "label2";
            this.label2.Size = new Size(59, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "GPIB Addr";

            this.gpibNumText.Location = new Point(184, 107);
            this.gpibNumText.Name = "gpibNumText";
            this.gpibNumText.Size = new Size(68, 20);
            this.gpibNumText.TabIndex = 5;
            this.gpibNumText.Text = "0";

            this.gpibAddrText.Location = new Point(184, 129);
            this.gpibAddrText.Name = "gpibAddrText";
            this.gpibAddrText.Size = new Size(68, 20);
            this.gpibAddrText.TabIndex = 6;
            this.gpibAddrText.Text = "0";

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(264, 182);
            this.Controls.Add(this.gpibAddrText);
            this.Controls.Add(this.gpibNumText);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestOptionsForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Test Options";
            this.Load += new EventHandler(this.TestOptionsForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
