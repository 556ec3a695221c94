using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObnoNor
{
	partial class MainForm
	{
		// The upgrade tool's controls that MainForm.UpgradeTool's InitializeComponent creates.
		private Panel panelDLTool;
		private GroupBox GroupControlPort, groupBoxFileInfo, GroupControlDLButton, groupBoxDLButton, groupBoxProcessInfo, groupBoxInfo;
		private Label labelFWStudio, labelComPort, labelBaudRate, labelTargetType, labelVersion, labelFLASHInfo, labelFLASHType, labelOpenCOMInfo, labelTargetInfo, labelChipID, labelDLToolInfo;
		private ComboBox comboBoxDLComPort, comboBoxBaudRate, comboBoxTargetType;
		private TextBox pathSelectionTextBox1, pathSelectionTextBox2, pathSelectionTextBox3, pathSelectionTextBox4;
		private Button pathSelectionButton1, pathSelectionButton2, pathSelectionButton3, pathSelectionButton4, buttonAbout, buttonExit, buttonNextDL, buttonMultiDL;
		private CheckBox checkBoxIsLoadFlashIDE;
		private ToolStripDropDownButton toolStripCommonSetting, toolStripCommonSetting2, toolStripCommonSetting3;
		private ToolStripMenuItem toolStripCommonSettingKEYPAD_LIGHT, toolStripCommonSettingDLE_Cell, genOtaUpdateMenuStripMenuItem, packUpInfoMenuStripMenuItem, checkVersionMenuStripMenuItem;
		private ToolStripMenuItem toolStripCommondSettingAutoClearLog, toolStripCommondSettingOpenLastMMap, toolStripCommondSettingOpenLastNV, toolStripCommondSettingLog;
		private ToolStripMenuItem toolStripCmmondSettingOpenSetComport, toolStripCommondSettingAutoRead, toolStripCommondSettingAutoWrite, toolStripCommondSettingOpenAutoCheck;
		private ToolStripSeparator toolStripSeparator1, toolStripSeparator2, toolStripSeparator3, toolStripSeparator4, toolStripSeparator5;
		private ToolStripButton ObnoNor, toolStripRebootModem, DLSWVersionToolStripDropDownButton, GpsQcomportInfo;
		private ToolStripLabel DLCOMPortNum, OTA_Rec_Version, GPSCOMPortNum;
		private System.Windows.Forms.Timer timer1;
		private PictureBox pictureBoxLogo;
		private ToolTip toolTip1;
		private ToolStripMenuItem 加载软件版本文件ToolStripMenuItem;

		/// <summary>
		/// Creates the jig view that MainForm.cs declares, in the plainest layout that shows it all:
		/// the file paths and start-all row, four jig groups side by side and the status strip. It
		/// runs at the end of InitializeComponent, so the controls that the upgrade tool shares with
		/// the jig view (toolStrip1, label1 to label3, romProcessLabel1 to 3) move into this view.
		/// </summary>
		private void InitializeJigView()
		{
			SuspendLayout();
			Controls.Add(toolStrip1);
			toolStrip1.Font = Font;
			groupBox1 = Put(this, new GroupBox(), 5, 30, 1000, 80, "");
			Put(groupBox1, label3, 8, 22, 110, 20, "DA文件：");
			daFilePathText = Put(groupBox1, new TextBox { ReadOnly = true }, 120, 18, 345, 22, "");
			label4 = Put(groupBox1, new Label(), 8, 50, 110, 20, "ROM固件：");
			romFilePathText = Put(groupBox1, new TextBox { ReadOnly = true }, 120, 46, 345, 22, "");
			typeLabel = Put(groupBox1, new Label(), 475, 22, 200, 20, "");
			label16 = Put(groupBox1, new Label(), 475, 50, 70, 20, "内部代码：");
			ocLabel = Put(groupBox1, new Label(), 545, 50, 70, 20, "");
			ocLabel1 = Put(groupBox1, new Label(), 615, 50, 70, 20, "");
			loopExecutionCheckBox = Put(groupBox1, new CheckBox(), 700, 16, 120, 24, "循环执行");
			startAllButton = Put(groupBox1, new Button(), 700, 44, 180, 28, Strings.STR_START_ALL);
			pictureBox1 = Put(groupBox1, new PictureBox { Image = Properties.Resources.Logo, SizeMode = PictureBoxSizeMode.StretchImage }, 900, 14, 90, 58, null);
			tipBeforeLabel = Put(this, new Label(), 8, 114, 490, 20, "");
			tipAfterLabel = Put(this, new Label(), 505, 114, 490, 20, "");

			jigGroup1 = Put(this, new GroupBox(), 5, 136, 245, 540, "夹具1");
			LayoutJig(jigGroup1, label1, portCombo1 = new ComboBox(), label2, baudCombo1 = new ComboBox(), new Label(), startButton1 = new Button(), progressBar1 = new ProgressBar(),
				daProcessLabel1 = new Label(), romProcessLabel1, resultMessageLabel1 = new Label(), jig1Text = new RichTextBox(),
				groupBox2 = new GroupBox(), new[] { label17 = new Label(), label18 = new Label(), label19 = new Label(), dlTotalLabel1 = new Label(), dlFailLabel1 = new Label(), dlPassRateLabel1 = new Label() },
				groupBox3 = new GroupBox(), new[] { label26 = new Label(), label27 = new Label(), label28 = new Label(), testTotalLabel1 = new Label(), testFailLabel1 = new Label(), testPassRateLabel1 = new Label() });
			jigGroup2 = Put(this, new GroupBox(), 255, 136, 245, 540, "夹具2");
			LayoutJig(jigGroup2, label7 = new Label(), portCombo2 = new ComboBox(), label6 = new Label(), baudCombo2 = new ComboBox(), label5 = new Label(), startButton2 = new Button(), progressBar2 = new ProgressBar(),
				daProcessLabel2 = new Label(), romProcessLabel2, resultMessageLabel2 = new Label(), jig2Text = new RichTextBox(),
				groupBox5 = new GroupBox(), new[] { label32 = new Label(), label33 = new Label(), label34 = new Label(), dlTotalLabel2 = new Label(), dlFailLabel2 = new Label(), dlPassRateLabel2 = new Label() },
				groupBox4 = new GroupBox(), new[] { label23 = new Label(), label24 = new Label(), label25 = new Label(), testTotalLabel2 = new Label(), testFailLabel2 = new Label(), testPassRateLabel2 = new Label() });
			jigGroup3 = Put(this, new GroupBox(), 505, 136, 245, 540, "夹具3");
			LayoutJig(jigGroup3, label10 = new Label(), portCombo3 = new ComboBox(), label9 = new Label(), baudCombo3 = new ComboBox(), label8 = new Label(), startButton3 = new Button(), progressBar3 = new ProgressBar(),
				daProcessLabel3 = new Label(), romProcessLabel3, resultMessageLabel3 = new Label(), jig3Text = new RichTextBox(),
				groupBox7 = new GroupBox(), new[] { label44 = new Label(), label45 = new Label(), label46 = new Label(), dlTotalLabel3 = new Label(), dlFailLabel3 = new Label(), dlPassRateLabel3 = new Label() },
				groupBox6 = new GroupBox(), new[] { label38 = new Label(), label39 = new Label(), label40 = new Label(), testTotalLabel3 = new Label(), testFailLabel3 = new Label(), testPassRateLabel3 = new Label() });
			jigGroup4 = Put(this, new GroupBox(), 755, 136, 245, 540, "夹具4");
			LayoutJig(jigGroup4, label13 = new Label(), portCombo4 = new ComboBox(), label12 = new Label(), baudCombo4 = new ComboBox(), label11 = new Label(), startButton4 = new Button(), progressBar4 = new ProgressBar(),
				daProcessLabel4 = new Label(), romProcessLabel4 = new Label(), resultMessageLabel4 = new Label(), jig4Text = new RichTextBox(),
				groupBox9 = new GroupBox(), new[] { label56 = new Label(), label57 = new Label(), label58 = new Label(), dlTotalLabel4 = new Label(), dlFailLabel4 = new Label(), dlPassRateLabel4 = new Label() },
				groupBox8 = new GroupBox(), new[] { label50 = new Label(), label51 = new Label(), label52 = new Label(), testTotalLabel4 = new Label(), testFailLabel4 = new Label(), testPassRateLabel4 = new Label() });
			fileReadlabels = new Label[] { daProcessLabel1, daProcessLabel2, daProcessLabel3, daProcessLabel4 };

			statusStrip1 = new StatusStrip();
			flashPropStatusLabel = new ToolStripStatusLabel();
			plcStatusLabel = new ToolStripStatusLabel();
			nowTimerStatusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleRight };
			statusStrip1.Items.AddRange(new ToolStripItem[] { flashPropStatusLabel, plcStatusLabel, nowTimerStatusLabel });
			Controls.Add(statusStrip1);

			toolStripDropDownButton1 = Menu("帮助", 关于ToolStripMenuItem = new ToolStripMenuItem("关于", null, 关于ToolStripMenuItem_Click),
				加载软件版本文件ToolStripMenuItem = new ToolStripMenuItem("加载软件版本文件", null, 加载软件版本文件ToolStripMenuItem_Click));
			toolStripDropDownButton2 = Menu("设置", 启动选项ToolStripMenuItem = new ToolStripMenuItem("启动选项", null, 启动选项ToolStripMenuItem_Click));
			toolStripDropDownButton3 = Menu("PLC", 下载ToolStripMenuItem = new ToolStripMenuItem("下载"), pLC配置ToolStripMenuItem = new ToolStripMenuItem("PLC配置"));
			toolStripDropDownButton4 = Menu("比码", enableCodeCompareSqlButton = new ToolStripMenuItem("部分比码", null, enableCodeCompareSqlButton_Click));
			toolStripDropDownButton4.Visible = false;
			toolStripDropDownButton5 = Menu("选项", 功能选项ToolStripMenuItem = new ToolStripMenuItem("功能选项", null, 功能选项ToolStripMenuItem_Click), 工单信息ToolStripMenuItem = new ToolStripMenuItem("工单信息"));
			toolStripDropDownButton6 = Menu("仪器", 校准夹具1主通道ToolStripMenuItem = new ToolStripMenuItem("校准夹具1主通道"), 校准夹具2ToolStripMenuItem = new ToolStripMenuItem("校准夹具2"),
				校准夹具3ToolStripMenuItem = new ToolStripMenuItem("校准夹具3"), 校准夹具4ToolStripMenuItem = new ToolStripMenuItem("校准夹具4"),
				开启GPS仪器信号输出ToolStripMenuItem = new ToolStripMenuItem("开启GPS仪器信号输出", null, 开启GPS仪器信号输出ToolStripMenuItem_Click),
				关闭GPS仪器信号输出ToolStripMenuItem = new ToolStripMenuItem("关闭GPS仪器信号输出", null, 关闭GPS仪器信号输出ToolStripMenuItem_Click));

			statusTimer = new System.Windows.Forms.Timer(components) { Interval = 1000, Enabled = true };
			statusTimer.Tick += statusTimer_Tick;
			gcTimer = new System.Windows.Forms.Timer(components) { Interval = 60000, Enabled = true };
			gcTimer.Tick += gcTimer_Tick;
			startAllButton.Click += button1_Click;
			startButton1.Click += startButton1_Click;
			startButton2.Click += startButton2_Click;
			startButton3.Click += startButton3_Click;
			startButton4.Click += startButton4_Click;
			startButton1.TextChanged += startButton1_TextChanged;
			startButton2.TextChanged += startButton2_TextChanged;
			startButton3.TextChanged += startButton3_TextChanged;
			startButton4.TextChanged += startButton4_TextChanged;
			portCombo1.Click += portCombo1_Click;
			portCombo2.Click += portCombo2_Click;
			portCombo3.Click += portCombo3_Click;
			portCombo4.Click += portCombo4_Click;
			jig1Text.TextChanged += jig1Text_TextChanged;
			jig2Text.TextChanged += jig2Text_TextChanged;
			jig3Text.TextChanged += jig3Text_TextChanged;
			jig4Text.TextChanged += jig4Text_TextChanged;
			daFilePathText.MouseDoubleClick += daFilePathText_MouseDoubleClick;
			romFilePathText.MouseDoubleClick += romFilePathText_MouseDoubleClick;
			ClientSize = new Size(Math.Max(1010, toolStrip1.PreferredSize.Width), 705);
			Text = "ObnoNor";
			ResumeLayout(false);
			PerformLayout();
		}

		private static T Put<T>(Control parent, T control, int x, int y, int width, int height, string text) where T : Control
		{
			control.AutoSize = false;
			control.Location = new Point(x, y);
			control.Size = new Size(width, height);
			control.BackColor = Color.Empty;
			if (text != null)
			{
				control.Text = text;
			}
			parent.Controls.Add(control);
			return control;
		}

		/// <summary>
		/// One jig: its port and baud choosers, start button, progress, result, message box and the
		/// download and test counters (captions first, then values).
		/// </summary>
		private void LayoutJig(GroupBox jig, Label portLabel, ComboBox port, Label baudLabel, ComboBox baud, Label progressLabel, Button start, ProgressBar bar,
			Label daProcess, Label romProcess, Label result, RichTextBox box, GroupBox dlCounts, Label[] dlLabels, GroupBox testCounts, Label[] testLabels)
		{
			Put(jig, portLabel, 8, 22, 50, 20, "串口");
			Put(jig, port, 60, 18, 175, 24, null).DropDownStyle = ComboBoxStyle.DropDownList;
			Put(jig, baudLabel, 8, 50, 50, 20, "波特率");
			Put(jig, baud, 60, 46, 175, 24, null).DropDownStyle = ComboBoxStyle.DropDownList;
			baud.Items.AddRange(new object[] { "921600", "460800", "230400", "115200", "57600", "38400", "19200", "14400", "9600", "4800", "2400", "1200", "300", "110" });
			Put(jig, start, 8, 76, 227, 30, Strings.STR_START);
			Put(jig, progressLabel, 8, 112, 40, 20, "进度");
			Put(jig, bar, 50, 112, 185, 20, null).Maximum = 300;
			Put(jig, daProcess, 8, 138, 227, 20, "");
			Put(jig, romProcess, 8, 158, 227, 20, "");
			Put(jig, result, 8, 180, 227, 36, "");
			Put(jig, box, 8, 220, 227, 170, "");
			Put(jig, dlCounts, 8, 396, 110, 136, "下载统计");
			Put(jig, testCounts, 125, 396, 110, 136, "测试统计");
			string[] captions = { "总数", "失败", "通过率" };
			for (int i = 0; i < 3; i++)
			{
				Put(dlCounts, dlLabels[i], 6, 24 + i * 34, 45, 20, captions[i]);
				Put(dlCounts, dlLabels[i + 3], 52, 24 + i * 34, 55, 20, i == 2 ? "0%" : "0");
				Put(testCounts, testLabels[i], 6, 24 + i * 34, 45, 20, captions[i]);
				Put(testCounts, testLabels[i + 3], 52, 24 + i * 34, 55, 20, i == 2 ? "0%" : "0");
			}
		}

		private ToolStripDropDownButton Menu(string text, params ToolStripMenuItem[] items)
		{
			ToolStripDropDownButton button = new ToolStripDropDownButton(text);
			button.DropDownItems.AddRange(items);
			toolStrip1.Items.Insert(toolStrip1.Items.IndexOf(ObnoNor), button);
			return button;
		}
	}
}
