/*
 * Builds the upgrade-tool panel and runs firmware upgrades from it, beside the jig view.
 * StartUpgrade reads the rate on the UI thread and runs Upgrade on a BackgroundWorker. Upgrade
 * clears the channel's end flag, loads the firmware and stores the download object in
 * DLStatusClass.BaseDownLoadClass. Only then does it start a monitor worker, which polls
 * DownLoadCounter against FileSize until its finally block sets the end flag again. Port
 * inspection and reboot open the chosen port for one action through WithPort. Closing the form
 * raises every stop and end flag so the polling loops exit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Resources;
using NLog;

namespace ObnoNor
{
    /// <summary>
    /// Numbering starts at 1, so a default of 0 matches none of these levels.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Later members count up from here, so INFO is 2, WARN 3, ERROR 4, FATAL 5 and ALL 6.
        /// </summary>
        LogLevel_DEBUG = 1,
        LogLevel_INFO,
        LogLevel_WARN,
        LogLevel_ERROR,
        LogLevel_FATAL,
        LogLevel_ALL
    }

    public partial class MainForm : Form, IMessageFilter
    {
        /// <summary>
        /// 下载结束状态标志
        /// </summary>
        public static class DLStatusClass
        {
            /// <summary>
            /// This is per-process status shared by every download channel. Each array holds four
            /// entries indexed by channel number, and every thread reads and writes them without
            /// locking.
            /// </summary>
            public static bool bConnToMoStatus;
            /// <summary>
            /// The arrays are indexed 0 to 3 by channel, while the jig controls and progress
            /// helpers are numbered 1 to 4.
            /// </summary>
            public static bool[] bStartDLStatus = new bool[4];
            /// <summary>
            /// Upgrade clears this for its channel before a run and sets it in its finally block.
            /// Every progress loop uses it as its exit test, and ObnoNorClosing sets all four.
            /// </summary>
            public static bool[] bEndDLStatus = new bool[4];
            public static bool[] bDLResultStatus = new bool[4];
            /// <summary>
            /// Elements start at 0, like every array here, until code writes to them.
            /// </summary>
            public static uint[] iDlErrorCode = new uint[4];
            public static uint[] iDLTimes = new uint[4];
            /// <summary>
            /// Upgrade stores the download object here only after its firmware loads and before the
            /// monitor starts, because the monitor reads DownLoadCounter and FileSize from this
            /// slot.
            /// </summary>
            public static ClassBaseDownLoad[] BaseDownLoadClass = new ClassBaseDownLoad[4];
        }
        // Warning!!! DO NOT CHANGE gCurrentLogLevel!!!!!
        public static LogLevel gCurrentLogLevel = LogLevel.LogLevel_INFO;
        /// <summary>
        /// A click shows the chosen port's line state and a double click refreshes the port list.
        /// </summary>
        private ToolStripButton DLQcomportInfo;
        /// <summary>
        /// Reads the GPS software version from the chosen port.
        /// </summary>
        private ToolStripButton GpsRefreshButton;

        /// <summary>
        /// Layout is suspended on every container before the children are configured, and resumed
        /// in the same nesting at the end. Resuming early would trigger a layout pass for each
        /// property set.
        /// </summary>
        void InitializeComponent()
        {

            components = new System.ComponentModel.Container();
            BaseLogClass.LogInfo(-1, "[InitializeComponent] - InitializeComponent() is running\n");
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            labelFWStudio = new Label();
            GroupControlPort = new GroupBox();
            labelComPort = new Label();
            comboBoxDLComPort = new ComboBox();
            groupBoxFileInfo = new GroupBox();
            pathSelectionTextBox4 = new TextBox();
            pathSelectionButton4 = new Button();
            pathSelectionTextBox3 = new TextBox();
            pathSelectionButton3 = new Button();
            pathSelectionTextBox2 = new TextBox();
            pathSelectionButton2 = new Button();
            pathSelectionTextBox1 = new TextBox();
            pathSelectionButton1 = new Button();
            GroupControlDLButton = new GroupBox();
            labelBaudRate = new Label();
            labelTargetType = new Label();
            comboBoxBaudRate = new ComboBox();
            comboBoxTargetType = new ComboBox();
            checkBoxIsLoadFlashIDE = new CheckBox();
            groupBoxDLButton = new GroupBox();
            buttonAbout = new Button();
            buttonExit = new Button();
            buttonNextDL = new Button();
            buttonMultiDL = new Button();
            groupBoxProcessInfo = new GroupBox();
            romProcessLabel3 = new Label();
            romProcessLabel2 = new Label();
            romProcessLabel1 = new Label();
            groupBoxInfo = new GroupBox();
            label3 = new Label();
            labelVersion = new Label();
            labelFLASHInfo = new Label();
            labelFLASHType = new Label();
            label1 = new Label();
            label2 = new Label();
            labelOpenCOMInfo = new Label();
            labelTargetInfo = new Label();
            labelChipID = new Label();
            labelDLToolInfo = new Label();
            toolStrip1 = new ToolStrip();
            toolStripCommonSetting = new ToolStripDropDownButton();
            toolStripCommonSettingKEYPAD_LIGHT = new ToolStripMenuItem();
            toolStripCommonSettingDLE_Cell = new ToolStripMenuItem();
            genOtaUpdateMenuStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            packUpInfoMenuStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator5 = new ToolStripSeparator();
            checkVersionMenuStripMenuItem = new ToolStripMenuItem();
            toolStripCommonSetting2 = new ToolStripDropDownButton();
            toolStripCommondSettingAutoClearLog = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripCommondSettingOpenLastMMap = new ToolStripMenuItem();
            toolStripCommondSettingOpenLastNV = new ToolStripMenuItem();
            toolStripCommondSettingLog = new ToolStripMenuItem();
            toolStripCommonSetting3 = new ToolStripDropDownButton();
            toolStripCmmondSettingOpenSetComport = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            toolStripCommondSettingAutoRead = new ToolStripMenuItem();
            toolStripCommondSettingAutoWrite = new ToolStripMenuItem();
            toolStripCommondSettingOpenAutoCheck = new ToolStripMenuItem();
            ObnoNor = new ToolStripButton();
            DLCOMPortNum = new ToolStripLabel();
            DLQcomportInfo = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripRebootModem = new ToolStripButton();
            OTA_Rec_Version = new ToolStripLabel();
            GpsRefreshButton = new ToolStripButton();
            DLSWVersionToolStripDropDownButton = new ToolStripButton();
            GPSCOMPortNum = new ToolStripLabel();
            GpsQcomportInfo = new ToolStripButton();
            timer1 = new System.Windows.Forms.Timer(components);
            panelDLTool = new Panel();
            pictureBoxLogo = new PictureBox();
            toolTip1 = new ToolTip(components);
            GroupControlPort.SuspendLayout();
            groupBoxFileInfo.SuspendLayout();
            GroupControlDLButton.SuspendLayout();
            groupBoxDLButton.SuspendLayout();
            groupBoxProcessInfo.SuspendLayout();
            groupBoxInfo.SuspendLayout();
            toolStrip1.SuspendLayout();
            panelDLTool.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxLogo)).BeginInit();
            SuspendLayout();
            // 
            // labelFWStudio
            // 
            labelFWStudio.AutoSize = true;
            labelFWStudio.BackColor = Color.Transparent;
            labelFWStudio.Dock = DockStyle.Bottom;
            labelFWStudio.Font = new Font("STCaiyun", 12F, FontStyle.Bold, GraphicsUnit.Point, 134);
            labelFWStudio.Location = new Point(2, 579);
            labelFWStudio.Name = "labelFWStudio";
            labelFWStudio.Size = new Size(139, 21);
            labelFWStudio.TabIndex = 17;
            labelFWStudio.Text = "示例公司研发部";
            labelFWStudio.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // GroupControlPort
            // 
            GroupControlPort.Controls.Add(labelComPort);
            GroupControlPort.Controls.Add(comboBoxDLComPort);
            GroupControlPort.Location = new Point(3, 29);
            GroupControlPort.Name = "GroupControlPort";
            GroupControlPort.Size = new Size(145, 66);
            GroupControlPort.TabIndex = 1;
            GroupControlPort.TabStop = false;
            // 
            // labelComPort
            // 
            labelComPort.AutoSize = true;
            labelComPort.BackColor = Color.Transparent;
            labelComPort.ForeColor = Color.DarkRed;
            labelComPort.Location = new Point(6, 14);
            labelComPort.Name = "labelComPort";
            labelComPort.Size = new Size(77, 12);
            labelComPort.TabIndex = 4;
            labelComPort.Text = "升级端口号:";
            // 
            // comboBoxDLComPort
            // 
            comboBoxDLComPort.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxDLComPort.FormattingEnabled = true;
            comboBoxDLComPort.Location = new Point(39, 35);
            comboBoxDLComPort.Name = "comboBoxDLComPort";
            comboBoxDLComPort.Size = new Size(94, 20);
            comboBoxDLComPort.TabIndex = 3;
            toolTip1.SetToolTip(comboBoxDLComPort, "请选择下载COM口");
            // 
            // groupBoxFileInfo
            // 
            groupBoxFileInfo.BackColor = Color.Transparent;
            groupBoxFileInfo.Controls.Add(pathSelectionTextBox4);
            groupBoxFileInfo.Controls.Add(pathSelectionButton4);
            groupBoxFileInfo.Controls.Add(pathSelectionTextBox3);
            groupBoxFileInfo.Controls.Add(pathSelectionButton3);
            groupBoxFileInfo.Controls.Add(pathSelectionTextBox2);
            groupBoxFileInfo.Controls.Add(pathSelectionButton2);
            groupBoxFileInfo.Controls.Add(pathSelectionTextBox1);
            groupBoxFileInfo.Controls.Add(pathSelectionButton1);
            groupBoxFileInfo.Location = new Point(149, 29);
            groupBoxFileInfo.Name = "groupBoxFileInfo";
            groupBoxFileInfo.Size = new Size(291, 115);
            groupBoxFileInfo.TabIndex = 2;
            groupBoxFileInfo.TabStop = false;
            groupBoxFileInfo.Text = "Download Files";
            // 
            // pathSelectionTextBox4
            // 
            pathSelectionTextBox4.BackColor = SystemColors.Window;
            pathSelectionTextBox4.Location = new Point(106, 88);
            pathSelectionTextBox4.Name = "pathSelectionTextBox4";
            pathSelectionTextBox4.ReadOnly = true;
            pathSelectionTextBox4.Size = new Size(147, 21);
            pathSelectionTextBox4.TabIndex = 7;
            // 
            // pathSelectionButton4
            // 
            pathSelectionButton4.FlatStyle = FlatStyle.Flat;
            pathSelectionButton4.ForeColor = Color.Magenta;
            pathSelectionButton4.Location = new Point(8, 88);
            pathSelectionButton4.Name = "pathSelectionButton4";
            pathSelectionButton4.Size = new Size(91, 21);
            pathSelectionButton4.TabIndex = 6;
            pathSelectionButton4.Text = "Download4";
            pathSelectionButton4.UseVisualStyleBackColor = true;
            pathSelectionButton4.Click += FileButtonClick;
            // 
            // pathSelectionTextBox3
            // 
            pathSelectionTextBox3.BackColor = SystemColors.Window;
            pathSelectionTextBox3.Location = new Point(106, 64);
            pathSelectionTextBox3.Name = "pathSelectionTextBox3";
            pathSelectionTextBox3.ReadOnly = true;
            pathSelectionTextBox3.Size = new Size(147, 21);
            pathSelectionTextBox3.TabIndex = 5;
            // 
            // pathSelectionButton3
            // 
            pathSelectionButton3.FlatStyle = FlatStyle.Flat;
            pathSelectionButton3.ForeColor = Color.Blue;
            pathSelectionButton3.Location = new Point(8, 64);
            pathSelectionButton3.Name = "pathSelectionButton3";
            pathSelectionButton3.Size = new Size(91, 21);
            pathSelectionButton3.TabIndex = 4;
            pathSelectionButton3.Text = "Download3";
            pathSelectionButton3.UseVisualStyleBackColor = true;
            pathSelectionButton3.Click += FileButtonClick;
            // 
            // pathSelectionTextBox2
            // 
            pathSelectionTextBox2.BackColor = SystemColors.Window;
            pathSelectionTextBox2.ForeColor = Color.Black;
            pathSelectionTextBox2.Location = new Point(106, 40);
            pathSelectionTextBox2.Name = "pathSelectionTextBox2";
            pathSelectionTextBox2.ReadOnly = true;
            pathSelectionTextBox2.Size = new Size(147, 21);
            pathSelectionTextBox2.TabIndex = 3;
            // 
            // pathSelectionButton2
            // 
            pathSelectionButton2.FlatStyle = FlatStyle.Flat;
            pathSelectionButton2.ForeColor = Color.Red;
            pathSelectionButton2.Location = new Point(8, 40);
            pathSelectionButton2.Name = "pathSelectionButton2";
            pathSelectionButton2.Size = new Size(91, 21);
            pathSelectionButton2.TabIndex = 2;
            pathSelectionButton2.Text = "Download2";
            pathSelectionButton2.UseVisualStyleBackColor = true;
            pathSelectionButton2.Click += FileButtonClick;
            // 
            // pathSelectionTextBox1
            // 
            pathSelectionTextBox1.BackColor = SystemColors.Window;
            pathSelectionTextBox1.Location = new Point(106, 16);
            pathSelectionTextBox1.Name = "pathSelectionTextBox1";
            pathSelectionTextBox1.ReadOnly = true;
            pathSelectionTextBox1.Size = new Size(147, 21);
            pathSelectionTextBox1.TabIndex = 1;
            // 
            // pathSelectionButton1
            // 
            pathSelectionButton1.FlatStyle = FlatStyle.Flat;
            pathSelectionButton1.ForeColor = Color.RoyalBlue;
            pathSelectionButton1.Location = new Point(8, 16);
            pathSelectionButton1.Name = "pathSelectionButton1";
            pathSelectionButton1.Size = new Size(91, 21);
            pathSelectionButton1.TabIndex = 0;
            pathSelectionButton1.Text = "Download1";
            pathSelectionButton1.UseVisualStyleBackColor = true;
            pathSelectionButton1.Click += FileButtonClick;
            // 
            // GroupControlDLButton
            // 
            GroupControlDLButton.BackColor = Color.Transparent;
            GroupControlDLButton.Controls.Add(labelBaudRate);
            GroupControlDLButton.Controls.Add(labelTargetType);
            GroupControlDLButton.Controls.Add(comboBoxBaudRate);
            GroupControlDLButton.Controls.Add(comboBoxTargetType);
            GroupControlDLButton.Controls.Add(checkBoxIsLoadFlashIDE);
            GroupControlDLButton.Location = new Point(149, 150);
            GroupControlDLButton.Name = "GroupControlDLButton";
            GroupControlDLButton.Size = new Size(287, 78);
            GroupControlDLButton.TabIndex = 3;
            GroupControlDLButton.TabStop = false;
            GroupControlDLButton.Text = "设备类型";
            // 
            // labelBaudRate
            // 
            labelBaudRate.AutoSize = true;
            labelBaudRate.BackColor = Color.Transparent;
            labelBaudRate.ForeColor = Color.DarkRed;
            labelBaudRate.Location = new Point(232, 11);
            labelBaudRate.Name = "labelBaudRate";
            labelBaudRate.Size = new Size(53, 12);
            labelBaudRate.TabIndex = 4;
            labelBaudRate.Text = "传输速率";
            // 
            // labelTargetType
            // 
            labelTargetType.AutoSize = true;
            labelTargetType.BackColor = Color.Transparent;
            labelTargetType.ForeColor = Color.DarkRed;
            labelTargetType.Location = new Point(125, 11);
            labelTargetType.Name = "labelTargetType";
            labelTargetType.Size = new Size(29, 12);
            labelTargetType.TabIndex = 3;
            labelTargetType.Text = "目标";
            // 
            // comboBoxBaudRate
            // 
            comboBoxBaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxBaudRate.FormattingEnabled = true;
            comboBoxBaudRate.Location = new Point(182, 27);
            comboBoxBaudRate.Name = "comboBoxBaudRate";
            comboBoxBaudRate.Size = new Size(99, 20);
            comboBoxBaudRate.TabIndex = 2;
            toolTip1.SetToolTip(comboBoxBaudRate, "请选择传输速率");
            // 
            // comboBoxTargetType
            // 
            comboBoxTargetType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxTargetType.FormattingEnabled = true;
            comboBoxTargetType.Location = new Point(6, 50);
            comboBoxTargetType.Name = "comboBoxTargetType";
            comboBoxTargetType.Size = new Size(121, 20);
            comboBoxTargetType.TabIndex = 1;
            comboBoxTargetType.Tag = "";
            toolTip1.SetToolTip(comboBoxTargetType, "请选择下载目标(手机型号)");
            comboBoxTargetType.SelectedIndexChanged += comboBoxTargetType_SelectedIndexChanged;
            // 
            // checkBoxIsLoadFlashIDE
            // 
            checkBoxIsLoadFlashIDE.AutoCheck = false;
            checkBoxIsLoadFlashIDE.AutoSize = true;
            checkBoxIsLoadFlashIDE.BackColor = Color.Transparent;
            checkBoxIsLoadFlashIDE.ForeColor = Color.DarkRed;
            checkBoxIsLoadFlashIDE.Location = new Point(133, 52);
            checkBoxIsLoadFlashIDE.Name = "checkBoxIsLoadFlashIDE";
            checkBoxIsLoadFlashIDE.Size = new Size(126, 16);
            checkBoxIsLoadFlashIDE.TabIndex = 0;
            checkBoxIsLoadFlashIDE.Text = "加载Flash启动IDE";
            checkBoxIsLoadFlashIDE.UseVisualStyleBackColor = false;
            // 
            // groupBoxDLButton
            // 
            groupBoxDLButton.BackColor = Color.Transparent;
            groupBoxDLButton.Controls.Add(buttonAbout);
            groupBoxDLButton.Controls.Add(buttonExit);
            groupBoxDLButton.Controls.Add(buttonNextDL);
            groupBoxDLButton.Controls.Add(buttonMultiDL);
            groupBoxDLButton.Location = new Point(3, 340);
            groupBoxDLButton.Name = "groupBoxDLButton";
            groupBoxDLButton.Size = new Size(145, 235);
            groupBoxDLButton.TabIndex = 4;
            groupBoxDLButton.TabStop = false;
            // 
            // buttonAbout
            // 
            buttonAbout.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, 134);
            buttonAbout.Location = new Point(20, 124);
            buttonAbout.Name = "buttonAbout";
            buttonAbout.Size = new Size(105, 37);
            buttonAbout.TabIndex = 1;
            buttonAbout.Text = "关于(&A)...";
            toolTip1.SetToolTip(buttonAbout, "关于升级工具");
            buttonAbout.UseVisualStyleBackColor = true;
            buttonAbout.Click += buttonAbout_Click;
            // 
            // buttonExit
            // 
            buttonExit.DialogResult = DialogResult.Cancel;
            buttonExit.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, 134);
            buttonExit.Location = new Point(20, 76);
            buttonExit.Name = "buttonExit";
            buttonExit.Size = new Size(105, 37);
            buttonExit.TabIndex = 3;
            buttonExit.Text = "退出(&X)";
            toolTip1.SetToolTip(buttonExit, "退出升级工具");
            buttonExit.UseVisualStyleBackColor = true;
            buttonExit.Click += ClickExitObnoNorButton;
            // 
            // buttonNextDL
            // 
            buttonNextDL.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, 134);
            buttonNextDL.Location = new Point(20, 28);
            buttonNextDL.Name = "buttonNextDL";
            buttonNextDL.Size = new Size(105, 37);
            buttonNextDL.TabIndex = 0;
            buttonNextDL.Text = "升级(&D)";
            toolTip1.SetToolTip(buttonNextDL, "升级下一张耳机");
            buttonNextDL.UseVisualStyleBackColor = true;
            buttonNextDL.Click += buttonNextDL_Click;
            // 
            // buttonMultiDL
            // 
            buttonMultiDL.Font = new Font("宋体", 10.8F, FontStyle.Regular, GraphicsUnit.Point, 134);
            buttonMultiDL.Location = new Point(20, 172);
            buttonMultiDL.Name = "buttonMultiDL";
            buttonMultiDL.Size = new Size(105, 37);
            buttonMultiDL.TabIndex = 2;
            buttonMultiDL.Text = "多通道下载";
            toolTip1.SetToolTip(buttonMultiDL, "同时升级多个耳机");
            buttonMultiDL.UseVisualStyleBackColor = true;
            buttonMultiDL.Click += buttonMultiDL_Click;
            // 
            // groupBoxProcessInfo
            // 
            groupBoxProcessInfo.BackColor = Color.Transparent;
            groupBoxProcessInfo.Controls.Add(romProcessLabel3);
            groupBoxProcessInfo.Controls.Add(romProcessLabel2);
            groupBoxProcessInfo.Controls.Add(romProcessLabel1);
            groupBoxProcessInfo.Location = new Point(149, 393);
            groupBoxProcessInfo.Name = "groupBoxProcessInfo";
            groupBoxProcessInfo.Size = new Size(287, 81);
            groupBoxProcessInfo.TabIndex = 5;
            groupBoxProcessInfo.TabStop = false;
            // 
            // romProcessLabel3
            // 
            romProcessLabel3.AutoSize = true;
            romProcessLabel3.BackColor = Color.Transparent;
            romProcessLabel3.Location = new Point(13, 61);
            romProcessLabel3.Name = "romProcessLabel3";
            romProcessLabel3.Size = new Size(107, 12);
            romProcessLabel3.TabIndex = 2;
            romProcessLabel3.Text = "Download3Process";
            // 
            // romProcessLabel2
            // 
            romProcessLabel2.AutoSize = true;
            romProcessLabel2.BackColor = Color.Transparent;
            romProcessLabel2.Location = new Point(13, 38);
            romProcessLabel2.Name = "romProcessLabel2";
            romProcessLabel2.Size = new Size(107, 12);
            romProcessLabel2.TabIndex = 1;
            romProcessLabel2.Text = "Download2Process";
            // 
            // romProcessLabel1
            // 
            romProcessLabel1.AutoSize = true;
            romProcessLabel1.BackColor = Color.Transparent;
            romProcessLabel1.Location = new Point(13, 15);
            romProcessLabel1.Name = "romProcessLabel1";
            romProcessLabel1.Size = new Size(107, 12);
            romProcessLabel1.TabIndex = 0;
            romProcessLabel1.Text = "Download1Process";
            // 
            // groupBoxInfo
            // 
            groupBoxInfo.BackColor = Color.Transparent;
            groupBoxInfo.Controls.Add(label3);
            groupBoxInfo.Controls.Add(labelVersion);
            groupBoxInfo.Controls.Add(labelFLASHInfo);
            groupBoxInfo.Controls.Add(labelFLASHType);
            groupBoxInfo.Controls.Add(label1);
            groupBoxInfo.Controls.Add(label2);
            groupBoxInfo.Controls.Add(labelOpenCOMInfo);
            groupBoxInfo.Controls.Add(labelTargetInfo);
            groupBoxInfo.Controls.Add(labelChipID);
            groupBoxInfo.Controls.Add(labelDLToolInfo);
            groupBoxInfo.Location = new Point(149, 249);
            groupBoxInfo.Name = "groupBoxInfo";
            groupBoxInfo.Size = new Size(287, 134);
            groupBoxInfo.TabIndex = 4;
            groupBoxInfo.TabStop = false;
            groupBoxInfo.Text = "升级工具消息区";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.BackColor = Color.Transparent;
            label3.ForeColor = Color.DarkRed;
            label3.Location = new Point(16, 17);
            label3.Name = "label3";
            label3.Size = new Size(131, 12);
            label3.TabIndex = 11;
            label3.Text = "软件当前版本: V1.0.0h";
            // 
            // labelVersion
            // 
            labelVersion.AutoSize = true;
            labelVersion.BackColor = Color.Transparent;
            labelVersion.ForeColor = Color.DarkRed;
            labelVersion.Location = new Point(16, 36);
            labelVersion.Name = "labelVersion";
            labelVersion.Size = new Size(89, 12);
            labelVersion.TabIndex = 10;
            labelVersion.Text = "RomTool版 本:   ";
            // 
            // labelFLASHInfo
            // 
            labelFLASHInfo.AutoSize = true;
            labelFLASHInfo.BackColor = Color.Transparent;
            labelFLASHInfo.Location = new Point(107, 112);
            labelFLASHInfo.Name = "labelFLASHInfo";
            labelFLASHInfo.Size = new Size(65, 12);
            labelFLASHInfo.TabIndex = 9;
            labelFLASHInfo.Text = "               ";
            // 
            // labelFLASHType
            // 
            labelFLASHType.AutoSize = true;
            labelFLASHType.BackColor = Color.Transparent;
            labelFLASHType.Location = new Point(63, 112);
            labelFLASHType.Name = "labelFLASHType";
            labelFLASHType.Size = new Size(47, 12);
            labelFLASHType.TabIndex = 8;
            labelFLASHType.Text = "Ready\n";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = Color.Transparent;
            label1.ForeColor = Color.MediumSeaGreen;
            label1.Location = new Point(17, 112);
            label1.Name = "label1";
            label1.Size = new Size(47, 12);
            label1.TabIndex = 7;
            label1.Text = "FLASH:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.BackColor = Color.Transparent;
            label2.ForeColor = Color.DarkRed;
            label2.Location = new Point(17, 93);
            label2.Name = "label2";
            label2.Size = new Size(59, 12);
            label2.TabIndex = 6;
            label2.Text = "OPEN PORT:";
            // 
            // labelOpenCOMInfo
            // 
            labelOpenCOMInfo.AutoSize = true;
            labelOpenCOMInfo.BackColor = Color.Transparent;
            labelOpenCOMInfo.Location = new Point(83, 93);
            labelOpenCOMInfo.Name = "labelOpenCOMInfo";
            labelOpenCOMInfo.Size = new Size(41, 12);
            labelOpenCOMInfo.TabIndex = 5;
            labelOpenCOMInfo.Text = "Ready";
            // 
            // labelTargetInfo
            // 
            labelTargetInfo.AutoSize = true;
            labelTargetInfo.BackColor = Color.Transparent;
            labelTargetInfo.ForeColor = Color.MediumSeaGreen;
            labelTargetInfo.Location = new Point(17, 74);
            labelTargetInfo.Name = "labelTargetInfo";
            labelTargetInfo.Size = new Size(77, 12);
            labelTargetInfo.TabIndex = 4;
            labelTargetInfo.Text = "TARGET TYPE:";
            // 
            // labelChipID
            // 
            labelChipID.AutoSize = true;
            labelChipID.BackColor = Color.Transparent;
            labelChipID.ForeColor = Color.DarkRed;
            labelChipID.Location = new Point(63, 74);
            labelChipID.Name = "labelChipID";
            labelChipID.Size = new Size(41, 12);
            labelChipID.TabIndex = 3;
            labelChipID.Text = "Ready\n";
            // 
            // labelDLToolInfo
            // 
            labelDLToolInfo.AutoSize = true;
            labelDLToolInfo.BackColor = Color.Transparent;
            labelDLToolInfo.Location = new Point(16, 55);
            labelDLToolInfo.Name = "labelDLToolInfo";
            labelDLToolInfo.Size = new Size(89, 12);
            labelDLToolInfo.TabIndex = 2;
            labelDLToolInfo.Text = "USBBB Version: \n";
            // 
            // toolStrip1
            // 
            toolStrip1.Font = new Font("New Gulim", 10F, FontStyle.Regular, GraphicsUnit.Point, 134);
            toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripCommonSetting, toolStripCommonSetting2, toolStripCommonSetting3, ObnoNor, DLCOMPortNum, DLQcomportInfo, toolStripSeparator2, toolStripRebootModem, OTA_Rec_Version, GpsRefreshButton, DLSWVersionToolStripDropDownButton, GPSCOMPortNum, GpsQcomportInfo });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(445, 26);
            toolStrip1.TabIndex = 12;
            toolStrip1.Text = "toolStrip1";
            // 
            // toolStripCommonSetting
            // 
            toolStripCommonSetting.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripCommonSetting.DropDownItems.AddRange(new ToolStripItem[] { toolStripCommonSettingKEYPAD_LIGHT, toolStripCommonSettingDLE_Cell, genOtaUpdateMenuStripMenuItem,
                toolStripSeparator4, packUpInfoMenuStripMenuItem, toolStripSeparator5, checkVersionMenuStripMenuItem});
            toolStripCommonSetting.Image = Properties.Resources.ToolStripMenuItem;
            toolStripCommonSetting.ImageTransparentColor = Color.Magenta;
            toolStripCommonSetting.Name = "toolStripCommonSetting";
            toolStripCommonSetting.Size = new Size(130, 20);
            toolStripCommonSetting.Text = "升级工具GPS耳机配置";
            toolStripCommonSetting.ToolTipText = "配置升级工具点此";
            // 
            // toolStripCommonSettingKEYPAD_LIGHT
            // 
            toolStripCommonSettingKEYPAD_LIGHT.CheckOnClick = true;
            toolStripCommonSettingKEYPAD_LIGHT.Name = "toolStripCommonSettingKEYPAD_LIGHT";
            toolStripCommonSettingKEYPAD_LIGHT.Size = new Size(154, 22);
            toolStripCommonSettingKEYPAD_LIGHT.Text = "背光调试等级二";
            toolStripCommonSettingKEYPAD_LIGHT.Visible = false;
            // 
            // toolStripCommonSettingDLE_Cell
            // 
            toolStripCommonSettingDLE_Cell.CheckOnClick = true;
            toolStripCommonSettingDLE_Cell.Name = "toolStripCommonSettingDLE_Cell";
            toolStripCommonSettingDLE_Cell.Size = new Size(154, 22);
            toolStripCommonSettingDLE_Cell.Text = "DLE单次传10Kbytes";
            toolStripCommonSettingDLE_Cell.Visible = false;
            // 
            // genOtaUpdateMenuStripMenuItem
            // 
            genOtaUpdateMenuStripMenuItem.Font = new Font("New Gulim", 10F, FontStyle.Regular, GraphicsUnit.Point, 134); 
            genOtaUpdateMenuStripMenuItem.Name = "genOtaUpdateMenuStripMenuItem";
            genOtaUpdateMenuStripMenuItem.Size = new Size(154, 30);
            genOtaUpdateMenuStripMenuItem.Text = "OTA升级软件包制作";
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(151, 6);
            // 
            // packUpInfoMenuStripMenuItem
            // 
            packUpInfoMenuStripMenuItem.Name = "packUpInfoMenuStripMenuItem";
            packUpInfoMenuStripMenuItem.Size = new Size(154, 22);
            packUpInfoMenuStripMenuItem.Text = "打包升级信息";
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new Size(151, 6);
            // 
            // checkVersionMenuStripMenuItem
            // 
            checkVersionMenuStripMenuItem.Name = "checkVersionMenuStripMenuItem";
            checkVersionMenuStripMenuItem.Size = new Size(154, 22);
            checkVersionMenuStripMenuItem.Text = "检测 GPS 版本";
            // 
            // toolStripCommonSetting2
            // 
            toolStripCommonSetting2.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripCommonSetting2.DropDownItems.AddRange(new ToolStripItem[] { toolStripCommondSettingAutoClearLog, 
                toolStripCommondSettingLog, toolStripSeparator1, toolStripCommondSettingOpenLastMMap,toolStripCommondSettingOpenLastNV});
            toolStripCommonSetting2.Image = Properties.Resources.ToolStripMenuItem;
            toolStripCommonSetting2.ImageTransparentColor = Color.Magenta;
            toolStripCommonSetting2.Name = "toolStripCommonSetting2";
            toolStripCommonSetting2.Size = new Size(103, 20);
            toolStripCommonSetting2.Text = "升级工具功能设置";
            toolStripCommonSetting2.ToolTipText = "配置功能选项点此";
            // 
            // toolStripCommondSettingAutoClearLog
            // 
            toolStripCommondSettingAutoClearLog.CheckOnClick = true;
            toolStripCommondSettingAutoClearLog.Font = new Font("华文中宋", 10F, FontStyle.Regular, GraphicsUnit.Point, 134);
            toolStripCommondSettingAutoClearLog.Name = "toolStripCommondSettingAutoClearLog";
            toolStripCommondSettingAutoClearLog.Size = new Size(185, 30);
            toolStripCommondSettingAutoClearLog.Text = "刷机/对比自动清空日志";
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(182, 6);
            // 
            // toolStripCommondSettingOpenLastMMap
            // 
            toolStripCommondSettingOpenLastMMap.CheckOnClick = true;
            toolStripCommondSettingOpenLastMMap.Name = "toolStripCommondSettingOpenLastMMap";
            toolStripCommondSettingOpenLastMMap.Size = new Size(185, 22);
            toolStripCommondSettingOpenLastMMap.Text = "加载上次刷机MMAP路径";
            // 
            // toolStripCommondSettingOpenLastNV
            // 
            toolStripCommondSettingOpenLastNV.CheckOnClick = true;
            toolStripCommondSettingOpenLastNV.Name = "toolStripCommondSettingOpenLastNV";
            toolStripCommondSettingOpenLastNV.Size = new Size(185, 22);
            toolStripCommondSettingOpenLastNV.Text = "加载上次刷机NV路径";
            // 
            // toolStripCommondSettingLog
            // 
            toolStripCommondSettingLog.CheckOnClick = true;
            toolStripCommondSettingLog.Name = "toolStripCommondSettingLog";
            toolStripCommondSettingLog.Size = new Size(185, 22);
            toolStripCommondSettingLog.Text = "保存升级日志";
            // 
            // toolStripCommonSetting3
            // 
            toolStripCommonSetting3.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripCommonSetting3.DropDownItems.AddRange(new ToolStripItem[] { toolStripCmmondSettingOpenSetComport, toolStripSeparator3, toolStripCommondSettingAutoRead, toolStripCommondSettingAutoWrite, toolStripCommondSettingOpenAutoCheck });
            toolStripCommonSetting3.Image = Properties.Resources.ToolStripMenuItem;
            toolStripCommonSetting3.ImageTransparentColor = Color.Magenta;
            toolStripCommonSetting3.Name = "toolStripCommonSetting3";
            toolStripCommonSetting3.Size = new Size(123, 20);
            toolStripCommonSetting3.Text = "低级工具箱功能设置";
            toolStripCommonSetting3.ToolTipText = "低级工具箱功能配置";
            // 
            // toolStripCmmondSettingOpenSetComport
            // 
            toolStripCmmondSettingOpenSetComport.CheckOnClick = true;
            toolStripCmmondSettingOpenSetComport.Name = "toolStripCmmondSettingOpenSetComport";
            toolStripCmmondSettingOpenSetComport.Size = new Size(185, 22);
            toolStripCmmondSettingOpenSetComport.Text = "加载之前设置的端口号";
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(182, 6);
            // 
            // toolStripCommondSettingAutoRead
            // 
            toolStripCommondSettingAutoRead.CheckOnClick = true;
            toolStripCommondSettingAutoRead.Name = "toolStripCommondSettingAutoRead";
            toolStripCommondSettingAutoRead.Size = new Size(185, 22);
            toolStripCommondSettingAutoRead.Text = "自动读取";
            toolStripCommondSettingAutoRead.Visible = false;
            // 
            // toolStripCommondSettingAutoWrite
            // 
            toolStripCommondSettingAutoWrite.CheckOnClick = true;
            toolStripCommondSettingAutoWrite.Name = "toolStripCommondSettingAutoWrite";
            toolStripCommondSettingAutoWrite.Size = new Size(185, 22);
            toolStripCommondSettingAutoWrite.Text = "自动写入";
            // 
            // toolStripCommondSettingOpenAutoCheck
            // 
            toolStripCommondSettingOpenAutoCheck.CheckOnClick = true;
            toolStripCommondSettingOpenAutoCheck.Name = "toolStripCommondSettingOpenAutoCheck";
            toolStripCommondSettingOpenAutoCheck.Size = new Size(185, 22);
            toolStripCommondSettingOpenAutoCheck.Text = "开启自动校验";
            // 
            // ObnoNor
            // 
            ObnoNor.DisplayStyle = ToolStripItemDisplayStyle.Text;
            ObnoNor.Font = new Font("华文中宋", 10F, FontStyle.Regular, GraphicsUnit.Point, 134);
            ObnoNor.Image = Properties.Resources.qcomport64;
            ObnoNor.ImageTransparentColor = Color.Magenta;
            ObnoNor.Name = "ObnoNor";
            ObnoNor.Size = new Size(72, 23);
            ObnoNor.Text = "升级工具";
            ObnoNor.ToolTipText = "切换至升级工具";
            ObnoNor.Click += ObnoNorButtonClick;
            // 
            // DLCOMPortNum
            // 
            DLCOMPortNum.Name = "DLCOMPortNum";
            DLCOMPortNum.Size = new Size(65, 23);
            DLCOMPortNum.Text = "Port:  none";
            DLCOMPortNum.Visible = false;
            DLCOMPortNum.Click += DLCOMPortNum_Click;
            // 
            // DLQcomportInfo
            // 
            DLQcomportInfo.AutoToolTip = false;
            DLQcomportInfo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            DLQcomportInfo.DoubleClickEnabled = true;
            DLQcomportInfo.Image = Properties.Resources.qcomport64;
            DLQcomportInfo.ImageTransparentColor = Color.Magenta;
            DLQcomportInfo.Name = "DLQcomportInfo";
            DLQcomportInfo.Size = new Size(23, 23);
            DLQcomportInfo.Text = "查看升级口串口信息";
            DLQcomportInfo.TextAlign = ContentAlignment.MiddleLeft;
            DLQcomportInfo.Click += QcomportToolButtonClick;
            DLQcomportInfo.DoubleClick += QcomportToolButtonDoubleClick;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 29);
            // 
            // toolStripRebootModem
            // 
            toolStripRebootModem.DisplayStyle = ToolStripItemDisplayStyle.Text;
            toolStripRebootModem.Image = Properties.Resources.arrow_rotate_clockwise;
            toolStripRebootModem.ImageTransparentColor = Color.Magenta;
            toolStripRebootModem.Name = "toolStripRebootModem";
            toolStripRebootModem.Size = new Size(56, 23);
            toolStripRebootModem.Text = "重启";
            toolStripRebootModem.ToolTipText = "重启手机";
            toolStripRebootModem.Click += toolStripRebootModem_Click;
            // 
            // OTA_Rec_Version
            // 
            OTA_Rec_Version.Image = Properties.Resources.GreenLight;
            OTA_Rec_Version.ImageTransparentColor = Color.Magenta;
            OTA_Rec_Version.Name = "OTA_Rec_Version";
            OTA_Rec_Version.Size = new Size(122, 23);
            OTA_Rec_Version.Text = "获取 升级工具 版本";
            OTA_Rec_Version.ToolTipText = "请安装耳机/手机并重启";
            OTA_Rec_Version.Visible = true;
            OTA_Rec_Version.TextAlign = ContentAlignment.MiddleRight;
            // 
            // GpsRefreshButton
            // 
            GpsRefreshButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            GpsRefreshButton.Image = Properties.Resources.arrow_rotate_clockwise;
            GpsRefreshButton.ImageTransparentColor = Color.Magenta;
            GpsRefreshButton.Name = "GpsRefreshButton";
            GpsRefreshButton.Size = new Size(56, 23);
            GpsRefreshButton.Text = "重新读取";
            GpsRefreshButton.ToolTipText = "重新读取 GPS 版本";
            GpsRefreshButton.Click += GpsRefreshButton_Click;
            // 
            // DLSWVersionToolStripDropDownButton
            // 
            DLSWVersionToolStripDropDownButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            DLSWVersionToolStripDropDownButton.Image = Properties.Resources.GreenLight;
            DLSWVersionToolStripDropDownButton.ImageTransparentColor = Color.Magenta;
            DLSWVersionToolStripDropDownButton.Name = "DLSWVersionToolStripDropDownButton";
            DLSWVersionToolStripDropDownButton.Size = new Size(128, 23);
            DLSWVersionToolStripDropDownButton.Text = "获取 GPS 软件版本";
            DLSWVersionToolStripDropDownButton.ToolTipText = "请插入串口线并打开GPS电源";
            DLSWVersionToolStripDropDownButton.Visible = true;
            DLSWVersionToolStripDropDownButton.TextAlign = ContentAlignment.MiddleRight;
            DLSWVersionToolStripDropDownButton.Click += DLSWVersionToolStripDropDownButton_Click;
            // 
            // GPSCOMPortNum
            // 
            GPSCOMPortNum.Font = new Font("宋体", 9.6F, FontStyle.Bold, GraphicsUnit.Point, 134);
            GPSCOMPortNum.Name = "GPSCOMPortNum";
            GPSCOMPortNum.Size = new Size(41, 23);
            GPSCOMPortNum.Text = "Port:";
            // 
            // GpsQcomportInfo
            // 
            GpsQcomportInfo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            GpsQcomportInfo.Image = Properties.Resources.qcomport64;
            GpsQcomportInfo.ImageTransparentColor = Color.Magenta;
            GpsQcomportInfo.Name = "GpsQcomportInfo";
            GpsQcomportInfo.Size = new Size(23, 23);
            GpsQcomportInfo.ToolTipText = "查看 GPS 串口信息";
            GpsQcomportInfo.TextAlign = ContentAlignment.MiddleLeft;
            GpsQcomportInfo.Click += GpsQcomportInfo_Click;
            // 
            // timer1
            // 
            timer1.Enabled = true;
            timer1.Interval = 200;
            timer1.Tick += timer1_Tick;
            // 
            // panelDLTool
            // 
            panelDLTool.BackColor = Color.Transparent;
            panelDLTool.BackgroundImageLayout = ImageLayout.None;
            panelDLTool.Controls.Add(pictureBoxLogo);
            panelDLTool.Controls.Add(labelFWStudio);
            panelDLTool.Controls.Add(GroupControlPort);
            panelDLTool.Controls.Add(groupBoxFileInfo);
            panelDLTool.Controls.Add(GroupControlDLButton);
            panelDLTool.Controls.Add(toolStrip1);
            panelDLTool.Controls.Add(groupBoxDLButton);
            panelDLTool.Controls.Add(groupBoxProcessInfo);
            panelDLTool.Controls.Add(groupBoxInfo);
            panelDLTool.Location = new Point(-312, 2);
            panelDLTool.Name = "panelDLTool";
            panelDLTool.Size = new Size(445, 600);
            panelDLTool.TabIndex = 13;
            panelDLTool.Visible = false;
            // 
            // pictureBoxLogo
            // 
            pictureBoxLogo.Image = Properties.Resources.Logo;
            pictureBoxLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBoxLogo.TabIndex = 18;
            pictureBoxLogo.TabStop = false;
            //
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(192, 255, 255);
            ClientSize = new Size(466, 240);
            Controls.Add(panelDLTool);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            StartPosition = FormStartPosition.Manual;
            Location = new Point(0,0);
            MaximizeBox = false;
            MinimumSize = new Size(400, 300);
            Name = "MainForm";
            FormClosing += ObnoNorClosing;
            Load += Form1_Load;
            GroupControlPort.ResumeLayout(false);
            GroupControlPort.PerformLayout();
            groupBoxFileInfo.ResumeLayout(false);
            groupBoxFileInfo.PerformLayout();
            GroupControlDLButton.ResumeLayout(false);
            GroupControlDLButton.PerformLayout();
            groupBoxDLButton.ResumeLayout(false);
            groupBoxProcessInfo.ResumeLayout(false);
            groupBoxProcessInfo.PerformLayout();
            groupBoxInfo.ResumeLayout(false);
            groupBoxInfo.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            panelDLTool.ResumeLayout(false);
            panelDLTool.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxLogo)).EndInit();
            ResumeLayout(false);
            PerformLayout();
            InitializeJigView();
        }

        #region 线程操作
        /// <summary>
        /// This is a BackgroundWorker body. It polls channel 1 once a second until that channel's
        /// end flag is set, and it reads shared counters without locking.
        /// </summary>
        private void UpdateProgressThread1(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker's thread, so InvokeRequired below is normally true and the Invoke
            // branch is taken.
            BaseLogClass.LogDebug(1, "[UpdateDownLoadThread1] - UpdateDownLoadThread1() is running\n");

            // Each thread must have its own Index (iChannelNumber).
            // The Delegate is used to access the UI objects of the main thread.

            for (; !DLStatusClass.bEndDLStatus[0]; Thread.Sleep(1000))
            {
                // The counter is cast to double so the division is not integer division. For
                // example, 512 of 2048 bytes gives 25.0, which rounds to 25. Without the cast the
                // result would stay 0 until the download finished.
                int rate = Convert.ToInt32(System.Math.Round(((double)DLStatusClass.BaseDownLoadClass[0].DownLoadCounter
                    / DLStatusClass.BaseDownLoadClass[0].FileSize * 100)));

                try
                {
                    if (InvokeRequired)
                    {
                        // The delegate runs on the UI thread, so the controls are touched only by
                        // their owner. The rate is captured before the call.
                        progressBar1.Invoke((MethodInvoker)delegate
                        {
                            // If rate falls outside the bar's Minimum to Maximum range (100 or
                            // 300, set by the start options), Value throws. Invoke rethrows that
                            // here and the catch ends the loop.
                            progressBar1.Value = rate;
                            romProcessLabel1.Text = rate.ToString() + "%";
                        });
                    }
                    else
                    {
                        // In this case the thread does not have a parent window.   
                        progressBar1.Value = rate;
                        romProcessLabel1.Text = rate.ToString() + "%";
                    }
                }
                catch (Exception)
                {
                    // Any failure while updating the UI, such as the form already being disposed,
                    // ends the polling loop. The download itself is not stopped.
                    break;
                }
            }
        }

        /// <summary>
        /// Same polling as UpdateProgressThread1, for index 1, which belongs to jig 2's bar and
        /// label.
        /// </summary>
        private void UpdateProgressThread2(object sender, DoWorkEventArgs e)
        {
            BaseLogClass.LogDebug(2, "[UpdateDownLoadThread2] - UpdateDownLoadThread2() is running\n");

            // Each thread must have its own Index (iChannelNumber).
            // The Delegate is used to access the UI objects of the main thread.

            for (; !DLStatusClass.bEndDLStatus[1]; Thread.Sleep(1000))
            {
                // Index 1 here matches jig 2's controls below; the array slot is one less than the
                // control number.
                int rate = Convert.ToInt32(System.Math.Round(((double)DLStatusClass.BaseDownLoadClass[1].DownLoadCounter
                    / DLStatusClass.BaseDownLoadClass[1].FileSize * 100)));

                try
                {
                    if (InvokeRequired)
                    {
                        progressBar2.Invoke((MethodInvoker)delegate
                        {
                            // Runs on the UI thread through Invoke; an out-of-range value ends
                            // this loop in the catch below.
                            progressBar2.Value = rate;
                            romProcessLabel2.Text = rate.ToString() + "%";
                        });
                    }
                    else
                    {
                        // In this case the thread does not have a parent window.   
                        progressBar2.Value = rate;
                        romProcessLabel2.Text = rate.ToString() + "%";
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same polling as UpdateProgressThread1, for index 2 and jig 3's bar and label.
        /// </summary>
        private void UpdateProgressThread3(object sender, DoWorkEventArgs e)
        {
            BaseLogClass.LogDebug(3,"[UpdateDownLoadThread3] - UpdateDownLoadThread3() is running\n");

            // Each thread must have its own Index (iChannelNumber).
            // The Delegate is used to access the UI objects of the main thread.
            for (; !DLStatusClass.bEndDLStatus[2]; Thread.Sleep(1000))
            {
                // Index 2 pairs with progressBar3 and romProcessLabel3.
                int rate = Convert.ToInt32(System.Math.Round(((double)DLStatusClass.BaseDownLoadClass[2].DownLoadCounter
                    / DLStatusClass.BaseDownLoadClass[2].FileSize * 100)));

                try
                {
                    if (InvokeRequired)
                    {
                        progressBar3.Invoke((MethodInvoker)delegate
                        {
                            progressBar3.Value = rate;
                            romProcessLabel3.Text = rate.ToString() + "%";
                        });
                    }
                    else
                    {
                        // In this case the thread does not have a parent window.   
                        progressBar3.Value = rate;
                        romProcessLabel3.Text = rate.ToString() + "%";
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same polling as UpdateProgressThread1, for index 3 and jig 4's bar and label.
        /// </summary>
        private void UpdateProgressThread4(object sender, DoWorkEventArgs e)
        {
            BaseLogClass.LogDebug(4, "[UpdateDownLoadThread2] - UpdateDownLoadThread2() is running\n");

            // Each thread must have its own Index (iChannelNumber).
            // The Delegate is used to access the UI objects of the main thread.
            for (; !DLStatusClass.bEndDLStatus[3]; Thread.Sleep(1000))
            {
                // Index 3 is the last slot of the four-entry arrays.
                int rate = Convert.ToInt32(System.Math.Round(((double)DLStatusClass.BaseDownLoadClass[3].DownLoadCounter
                    / DLStatusClass.BaseDownLoadClass[3].FileSize * 100)));

                try
                {
                    if (InvokeRequired)
                    {
                        progressBar4.Invoke((MethodInvoker)delegate
                        {
                            progressBar4.Value = rate;
                            romProcessLabel4.Text = rate.ToString() + "%";
                        });
                    }
                    else
                    {
                        // In this case the thread does not have a parent window.   
                        progressBar4.Value = rate;
                        romProcessLabel4.Text = rate.ToString() + "%";
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// This polls the given channel every 200 ms until its end flag is set, and hands each
        /// computed rate to the matching progress helper on the UI thread.
        /// </summary>
        private void OnGetPortsProcess(int iChannelNo, object sender, DoWorkEventArgs e)
        {
            // Each thread must have its own Index (iChannelNumber).
            // The Delegate is used to access the UI objects of the main thread.
            for (; !DLStatusClass.bEndDLStatus[iChannelNo]; Thread.Sleep(200))
            {
                // Invoke blocks this worker until the UI thread has run the delegate. A slow UI
                // therefore slows the 200 ms polling rather than queueing updates.
                Invoke((MethodInvoker)delegate
                {
                    // Unlike the per-channel loops, this does not call Math.Round first.
                    // Convert.ToInt32 still rounds half to even, so 49/200 gives 24.5, which
                    // becomes 24.
                    int rate = Convert.ToInt32((double)DLStatusClass.BaseDownLoadClass[iChannelNo].DownLoadCounter /
                        (double)DLStatusClass.BaseDownLoadClass[iChannelNo].FileSize * 100);

                    // 比较信道，调用函数处理界面GUI
                    // Channel numbers start at 0, while the progress helpers are numbered from 1.
                    // Channel 0 drives DLProgressFunc1, and so on up to channel 3. Any other
                    // number updates nothing.
                    switch (iChannelNo)
                    {
                        case 0:
                            DLProgressFunc1(rate);
                            break;
                        case 1:
                            DLProgressFunc2(rate);
                            break;
                        case 2:
                            DLProgressFunc3(rate);
                            break;
                        case 3:
                            DLProgressFunc4(rate);
                            break;
                    }
                });
            }
        }
    
        #region 升级工具
        /// <summary>
        /// Client width of the jig view saved when the panel opens, so hiding the panel can shrink
        /// the window back to it.
        /// </summary>
        private int jigViewWidth;

        /// <summary>
        /// Shows or hides the upgrade tool to the right of jig 4, the window widening to hold it; its
        /// port and rate lists are filled the first time it opens.
        /// </summary>
        private void ObnoNorButtonClick(object sender, EventArgs e)
        {
            // The panel starts hidden in InitializeComponent, so the first click shows it and
            // stores jigViewWidth before any hide uses it.
            panelDLTool.Visible = !panelDLTool.Visible;
            if (!panelDLTool.Visible)
            {
                ClientSize = new Size(jigViewWidth, ClientSize.Height);
            }
            else
            {
                jigViewWidth = ClientSize.Width;
                // Places the panel 5 pixels right of jig 4 at the top. The next line widens the
                // client area to the panel's right edge so the whole panel fits.
                panelDLTool.Location = new Point(jigGroup4.Right + 5, 0);
                ClientSize = new Size(panelDLTool.Right, ClientSize.Height);
                // Brings the panel above the jig controls, then its own tool strip above the
                // panel's other children.
                panelDLTool.BringToFront();
                toolStrip1.BringToFront();
                // Fills the port list only while it is empty; later refreshes come from
                // double-clicking DLQcomportInfo.
                if (comboBoxDLComPort.Items.Count == 0)
                {
                    QcomportToolButtonDoubleClick(sender, e);
                }
                if (comboBoxBaudRate.Items.Count == 0)
                {
                    // Rates are added as text, so ChosenRate later parses the selected text back
                    // into a number.
                    foreach (int rate in Main.ComConfigsWrapper.Baudlist)
                    {
                        comboBoxBaudRate.Items.Add(rate.ToString());
                    }
                    comboBoxBaudRate.SelectedIndex = Main.ComConfigsWrapper.BaudlistDefaultIndex;
                }
            }
        }

        /// <summary>
        /// Picks the file of the DownloadN button into the path box beside it.
        /// </summary>
        private void FileButtonClick(object sender, EventArgs e)
        {
            Button[] buttons = { pathSelectionButton1, pathSelectionButton2, pathSelectionButton3, pathSelectionButton4 };
            TextBox[] paths = { pathSelectionTextBox1, pathSelectionTextBox2, pathSelectionTextBox3, pathSelectionTextBox4 };
            // The two arrays pair by position, so button N writes into box N; any other sender
            // gives -1 and nothing happens.
            int index = Array.IndexOf(buttons, sender);
            if (index < 0)
            {
                return;
            }
            // The .bin filter comes first, so it is the one selected when the dialog opens.
            using (OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "固件文件|*.bin|所有文件|*.*" })
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    paths[index].Text = openFileDialog.FileName;
                }
            }
        }

        private void buttonAbout_Click(object sender, EventArgs e)
        {
            关于ToolStripMenuItem_Click(sender, e);
        }

        private void ClickExitObnoNorButton(object sender, EventArgs e)
        {
            // Close raises FormClosing, so ObnoNorClosing sets the stop flags before the window
            // goes.
            Close();
        }

        private void comboBoxTargetType_SelectedIndexChanged(object sender, EventArgs e)
        {
            labelTargetInfo.Text = "TARGET TYPE: " + comboBoxTargetType.Text;
        }

        /// <summary>
        /// Upgrades the module on the chosen port with the Download1 file at the chosen rate.
        /// </summary>
        private void buttonNextDL_Click(object sender, EventArgs e)
        {
            // Channel 0 with UpdateProgressThread1 as monitor, so progress shows on progressBar1
            // and romProcessLabel1, and the result text goes to labelFLASHType.
            StartUpgrade(0, comboBoxDLComPort.Text, pathSelectionTextBox1.Text, UpdateProgressThread1, labelFLASHType);
        }

        /// <summary>
        /// Upgrades the module on jig N's port with the DownloadN file, for every DownloadN with a path;
        /// jig N shows its progress and result.
        /// </summary>
        private void buttonMultiDL_Click(object sender, EventArgs e)
        {
            TextBox[] paths = { pathSelectionTextBox1, pathSelectionTextBox2, pathSelectionTextBox3, pathSelectionTextBox4 };
            ComboBox[] ports = { portCombo1, portCombo2, portCombo3, portCombo4 };
            Label[] results = { resultMessageLabel1, resultMessageLabel2, resultMessageLabel3, resultMessageLabel4 };
            // Channels with an empty path are skipped, and each remaining one gets its own worker,
            // so the upgrades run at the same time.
            for (int channel = 0; channel < 4; channel++)
            {
                // The lambda needs its own copy: the for variable is shared by all iterations, and
                // the lambda runs later, after the loop has moved on.
                int channelNo = channel;
                if (paths[channel].Text != string.Empty)
                {
                    StartUpgrade(channel, ports[channel].Text, paths[channel].Text, (s, a) => OnGetPortsProcess(channelNo, s, a), results[channel]);
                }
            }
        }

        /// <summary>
        /// Runs one upgrade through ClassL89H_DL on a worker thread, with its progress shown by the
        /// monitor, and the result label tells how it ended.
        /// </summary>
        private void StartUpgrade(int channel, string portName, string filePath, DoWorkEventHandler monitor, Label result)
        {
            // The rate is read here on the UI thread, because the worker must not read the combo
            // box itself.
            int rate = ChosenRate();
            result.Text = "Downloading " + portName;
            BackgroundWorker upgrade = new BackgroundWorker();
            upgrade.DoWork += (s, e) => e.Result = Upgrade(channel, portName, filePath, rate, monitor);
            // RunWorkerCompleted runs on the UI thread when the worker was started from it. Error
            // is tested first because reading Result throws when DoWork ended with an exception.
            upgrade.RunWorkerCompleted += (s, e) => result.Text = e.Error != null ? "FAIL " + portName + ": " + e.Error.Message : (string)e.Result;
            upgrade.RunWorkerAsync();
        }

        private string Upgrade(int channel, string portName, string filePath, int rate, DoWorkEventHandler monitor)
        {
            string errorString = string.Empty;
            main_regionStruct region = new main_regionStruct();
            // Cleared before anything else so the monitor, once started, keeps polling until the
            // finally block sets it again.
            DLStatusClass.bEndDLStatus[channel] = false;
            try
            {
                ClassL89H_DL download = new ClassL89H_DL(portName, filePath, 0, rate);
                if (!download.LoadDownLoadFirmware(ref region, ref errorString))
                {
                    // A firmware load failure returns before the monitor starts; the finally block
                    // still marks the channel ended.
                    return "FAIL " + portName + ": load firmware " + errorString;
                }
                // Stored before RunWorkerAsync, because the monitor dereferences this slot on its
                // first pass.
                DLStatusClass.BaseDownLoadClass[channel] = download;
                BackgroundWorker progress = new BackgroundWorker();
                progress.DoWork += monitor;
                progress.RunWorkerAsync();
                // Each later stage runs only if the one before it succeeded. The first failure
                // returns its stage name and errorString, e.g. "FAIL COM3: sync ..." for a port
                // named COM3.
                if (!download.SyncWithDeviceAndDownLoadDA(ref errorString))
                {
                    return "FAIL " + portName + ": sync " + errorString;
                }
                if (!download.FormnatArgProcess(ref errorString))
                {
                    return "FAIL " + portName + ": format " + errorString;
                }
                if (!download.DownloadArgProcess(ref errorString))
                {
                    return "FAIL " + portName + ": download " + errorString;
                }
                // The monitor samples only every 200 ms or every second, so the channel is set to
                // 100 directly once all stages pass.
                DLProgressFunc(channel, 100);
                return "PASS " + portName;
            }
            finally
            {
                // Runs on every exit, whether PASS, FAIL or an exception, so the monitor loop for
                // this channel stops.
                DLStatusClass.bEndDLStatus[channel] = true;
            }
        }

        private void DLProgressFunc(int channel, int rate)
        {
            // Channel 0 maps to DLProgressFunc1 up to channel 3 to DLProgressFunc4; any other
            // channel throws IndexOutOfRangeException.
            FBupdate.pdelegate[] progress = { DLProgressFunc1, DLProgressFunc2, DLProgressFunc3, DLProgressFunc4 };
            progress[channel](rate);
        }

        /// <summary>
        /// Shows the line state of the chosen port, read through Com_Port.
        /// </summary>
        private unsafe void QcomportToolButtonClick(object sender, EventArgs e)
        {
            // The label shows either the formatted line state or WithPort's open-failure text.
            labelOpenCOMInfo.Text = WithPort((com, port) =>
            {
                test_info info;
                // The port handle travels as IntPtr through WithPort and is cast back to the
                // pointer Com_Port expects.
                com.GetTest_Com(&info, (void*)port);
                return string.Format("{0} {1}: CTS={2} DSR={3} CD={4} DTR={5} RTS={6}", comboBoxDLComPort.Text, info.BaudRate, info.Cts, info.Dsr, info.Cd, info.Dtr, info.Rts);
            });
        }

        private void GpsQcomportInfo_Click(object sender, EventArgs e)
        {
            // Reads the same port as the upgrade tool, the one chosen in comboBoxDLComPort.
            QcomportToolButtonClick(sender, e);
        }

        private void QcomportToolButtonDoubleClick(object sender, EventArgs e)
        {
            // The list is rebuilt from the current ports, and the previous selection is lost.
            comboBoxDLComPort.Items.Clear();
            comboBoxDLComPort.Items.AddRange(MyNI.LinkItEntry.GetPorts());
            if (comboBoxDLComPort.Items.Count > 0)
            {
                comboBoxDLComPort.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Restarts the module on the chosen port: DTR and RTS drop for half a second, then rise.
        /// </summary>
        private unsafe void toolStripRebootModem_Click(object sender, EventArgs e)
        {
            labelOpenCOMInfo.Text = WithPort((com, port) =>
            {
                com.SetTest_Com((void*)port, false, false);
                // The half-second low period is held on the UI thread, so the form does not
                // respond during it.
                Thread.Sleep(500);
                com.SetTest_Com((void*)port, true, true);
                return "Reboot " + comboBoxDLComPort.Text;
            });
        }

        /// <summary>
        /// Opens the chosen port at the chosen rate through Com_Port for one action.
        /// </summary>
        private unsafe string WithPort(Func<Com_Port, IntPtr, string> action)
        {
            using (Com_Port com = new Com_Port())
            {
                // The unmanaged copy of the name exists only for the Open_Com call, and it is
                // freed before the null test, so both paths release it.
                IntPtr name = Marshal.StringToHGlobalAnsi(comboBoxDLComPort.Text);
                void* port = com.Open_Com((sbyte*)name, ChosenRate());
                Marshal.FreeHGlobal(name);
                if (port == null)
                {
                    return "Open " + comboBoxDLComPort.Text + " fail";
                }
                // Close_Com sits in finally so the port is closed even when the action throws; the
                // using block then disposes the Com_Port.
                try
                {
                    return action(com, (IntPtr)port);
                }
                finally
                {
                    com.Close_Com(port);
                }
            }
        }

        private int ChosenRate()
        {
            // With no selection, the default entry Baudlist[BaudlistDefaultIndex] is used;
            // otherwise the text is parsed, so "115200" gives 115200.
            return comboBoxBaudRate.SelectedIndex < 0 ? Main.ComConfigsWrapper.Baudlist[Main.ComConfigsWrapper.BaudlistDefaultIndex] : Convert.ToInt32(comboBoxBaudRate.Text);
        }

        /// <summary>
        /// Reads the GPS software version of the module on the chosen port.
        /// </summary>
        private void GpsRefreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens at a fixed 9600 with "mtk" and reads the MTK version, whatever rate or
                // start-option platform is chosen. The using block disposes the port on success
                // and on throw.
                using (ModuleSerialPort module = new ModuleSerialPort(comboBoxDLComPort.Text, 9600, "mtk"))
                {
                    labelVersion.Text = "GPS 软件版本: " + module.ReadGPSKernelVersion(MyEnum.GPSPlatform.MTK);
                }
            }
            catch (Exception ex)
            {
                // Any exception from opening or reading is shown in the label instead of
                // propagating.
                labelVersion.Text = "读取 " + comboBoxDLComPort.Text + " 失败 " + ex.Message;
            }
        }

        private void DLSWVersionToolStripDropDownButton_Click(object sender, EventArgs e)
        {
            // The tool-strip version button and the GPS refresh button do the same read.
            GpsRefreshButton_Click(sender, e);
        }

        /// <summary>
        /// Reads from the module on the chosen port what the version read gives.
        /// </summary>
        private void ReadNVButtonClick(object sender, EventArgs e)
        {
            // Gives the same version read as GpsRefreshButton_Click.
            GpsRefreshButton_Click(sender, e);
        }

        private void DLCOMPortNum_Click(object sender, EventArgs e)
        {
            // Shows "none" for an empty selection, while the GPS label then shows just "Port: ".
            DLCOMPortNum.Text = "Port:  " + (comboBoxDLComPort.Text == string.Empty ? "none" : comboBoxDLComPort.Text);
            GPSCOMPortNum.Text = "Port: " + comboBoxDLComPort.Text;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Fires every 200 ms from timer1, so both port labels follow the combo box without a
            // click.
            DLCOMPortNum_Click(sender, e);
        }

        /// <summary>
        /// Before the window closes, stops every jig and upgrade that runs.
        /// </summary>
        private void ObnoNorClosing(object sender, FormClosingEventArgs e)
        {
            // 9876 is the same stop value the start buttons write for each station.
            stopFlag1 = stopFlag2 = stopFlag3 = stopFlag4 = 9876;
            isStopLoop1 = isStopLoop2 = isStopLoop3 = isStopLoop4 = true;
            // Setting every end flag lets each progress loop exit at its next test; closing is not
            // cancelled and nothing waits for the workers.
            for (int channel = 0; channel < 4; channel++)
            {
                DLStatusClass.bEndDLStatus[channel] = true;
            }
        }
        #endregion
}
}
