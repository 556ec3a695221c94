/*
 * Starts and stops firmware download workers for up to four fixtures, and reports their progress
 * on the form. A start click or a loop restart leads to CreateNewDownloadThread, which packs the
 * selected port, baud and per-platform callbacks into a DownloadFuncPara and runs DownloadFWThread
 * on a background thread stored in th1 to th4. Workers write back through DisplayMessage and the
 * tip methods, which use Invoke to reach the UI thread. When a worker sets a start button's
 * caption back to Strings.STR_START, that button's TextChanged handler can start the next run.
 * Keyboard shortcuts, the options dialog and the kernel version check over a serial port share the
 * same form fields.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

using System.Runtime;
using System.Runtime.CompilerServices;
using NLog;

using FBupdate;
using MyNI;

namespace ObnoNor
{
    public partial class MainForm : Form, IMessageFilter
    {
        /// <summary>
        /// Shared by every fixture: the labels and combos are passed per jig, so one method serves
        /// fixtures 1 to 4. The port choice is saved under the key "SerialPort_" plus jigID, for
        /// example "SerialPort_3" for fixture 3, before the worker starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateNewDownloadThread(ref Label resultMessageLabel, ref Label daProcessLabel, ref Label romProcessLabel, ref ComboBox portCombo, ref ComboBox baudCombo, int jigID)
        {
            DownloadFuncPara dfp;
            Thread th = null;

            try
            {
                // Results from the previous run are cleared first, so a failed new run never shows
                // old output.
                resultMessageLabel.Text = string.Empty;
                daProcessLabel.Text = string.Empty;
                romProcessLabel.Text = string.Empty;
                // SelectedItem is read twice here; with no port selected the ToString call throws,
                // and the catch below reports it before any thread starts.
                SavePortConfig("SerialPort_" + jigID, portCombo.SelectedItem.ToString());

                dfp = new DownloadFuncPara();
                dfp.portNum = FilterPortNum(portCombo.SelectedItem.ToString());
                dfp.baud = ConvertBaudrate(baudCombo.SelectedIndex);

                // The GOKE downloader gets the raw combo index, while dfp.baud holds the value
                // ConvertBaudrate derives from the same index.
                if (gpsPlatform == MyEnum.GPSPlatform.GOKE)
                {
                    dfp.gokedownloadbaud = baudCombo.SelectedIndex;
                }

                // Only one of dfp.ds and dfp.cb is filled: UC6226 gets the structure from
                // SetDelegateStruct, and every other platform gets the one from
                // SetDelegateStructMTK.
                if (gpsPlatform != MyEnum.GPSPlatform.UC6226)
                {
                    dfp.ds = SetDelegateStructMTK(jigID);
                }
                else
                {
                    dfp.cb = SetDelegateStruct(jigID);
                }
                dfp.jigID = jigID;

                th = new Thread(new ParameterizedThreadStart(DownloadFWThread));
                // As a background thread the worker does not keep the process alive once the form
                // closes.
                th.IsBackground = true;
                th.Priority = ThreadPriority.AboveNormal;
                th.Start(dfp);
                // The handle is kept so the stop path can test IsAlive and abort it; a jigID
                // outside 1 to 4 still starts the thread but stores no handle.
                switch (jigID)
                {
                    case 1:
                        th1 = th;
                        break;
                    case 2:
                        th2 = th;
                        break;
                    case 3:
                        th3 = th;
                        break;
                    case 4:
                        th4 = th;
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "线程异常", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void startButton4_Click(object sender, EventArgs e)
        {
            // The button caption doubles as the run state: the idle caption starts a run, and any
            // other caption means a run is active and the click stops it.
            if (startButton4.Text.Equals(Strings.STR_START))
            {
                if (!CheckEnvironment(4))
                {
                    return;
                }
                StartButton4Func();
            }
            else
            {
                // The flag is raised first and the thread gets one second to react to it; only a
                // worker still alive after that is aborted and its button reset.
                stopFlag4 = 9876;
                Thread.Sleep(1000);

                if (th4.IsAlive)
                {
                    th4.Abort();
                    startButton4.Text = Strings.STR_START;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartButton4Func()
        {
            jig4Text.Text = string.Empty;
            CreateNewDownloadThread(ref resultMessageLabel4, ref daProcessLabel4, ref romProcessLabel4, ref portCombo4, ref baudCombo4, 4);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void gcTimer_Tick(object sender, EventArgs e)
        {
            GC.Collect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowBeforeTips(string message)
        {
            // Invoke waits until the UI thread has set the label, so worker threads may call this.
            this.Invoke(new MethodInvoker(() => { tipBeforeLabel.Text = "警告信息：" + message; }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowAfterTips(string message)
        {
            this.Invoke(new MethodInvoker(() => { tipAfterLabel.Text = "警告信息：" + message; }));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisplayMessage(int jigID, string message, Color color)
        {
            // Each fixture owns its own text box; a jigID outside 1 to 4 matches no case and
            // nothing is shown.
            switch (jigID)
            {
                case 1:
                    this.Invoke(new MethodInvoker(delegate
                    {
                        jig1Text.ForeColor = color;
                        jig1Text.Text = message;
                    }));
                    break;
                case 2:
                    this.Invoke(new MethodInvoker(delegate
                    {
                        jig2Text.ForeColor = color;
                        jig2Text.Text = message;
                    }));
                    break;
                case 3:
                    this.Invoke(new MethodInvoker(delegate
                    {
                        jig3Text.ForeColor = color;
                        jig3Text.Text = message;
                    }));
                    break;
                case 4:
                    this.Invoke(new MethodInvoker(delegate
                    {
                        jig4Text.ForeColor = color;
                        jig4Text.Text = message;
                    }));
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int CheckCodeInfo(int jigID, ref string sn)
        {
            // Always assigns the same fixed serial and returns 0, whatever the jigID.
            sn = "GL0T17113000044";
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void jig1Text_TextChanged(object sender, EventArgs e)
        {
            // Moving the caret to the end and scrolling keeps the newest line in view as output is
            // appended.
            jig1Text.SelectionStart = jig1Text.Text.Length;
            jig1Text.ScrollToCaret();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void jig2Text_TextChanged(object sender, EventArgs e)
        {
            jig2Text.SelectionStart = jig2Text.Text.Length;
            jig2Text.ScrollToCaret();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void jig3Text_TextChanged(object sender, EventArgs e)
        {
            jig3Text.SelectionStart = jig3Text.Text.Length;
            jig3Text.ScrollToCaret();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void jig4Text_TextChanged(object sender, EventArgs e)
        {
            jig4Text.SelectionStart = jig4Text.Text.Length;
            jig4Text.ScrollToCaret();
        }

        /// <summary>
        /// Workers hand a button back by setting its text to the idle caption (Strings.STR_START). That text change restarts the
        /// fixture when loop mode is on and its stop flag is clear, which is how looping runs
        /// continue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void startButton1_TextChanged(object sender, EventArgs e)
        {
            if (startButton1.Text.Equals(Strings.STR_START) && loopExecutionCheckBox.Checked && !isStopLoop1)
            {
                StartButton1Func();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void startButton2_TextChanged(object sender, EventArgs e)
        {
            // Same restart rule as fixture 1, gated by this fixture's own isStopLoop2 flag.
            if (startButton2.Text.Equals(Strings.STR_START) && loopExecutionCheckBox.Checked && !isStopLoop2)
            {
                StartButton2Func();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void startButton3_TextChanged(object sender, EventArgs e)
        {
            if (startButton3.Text.Equals(Strings.STR_START) && loopExecutionCheckBox.Checked && !isStopLoop3)
            {
                StartButton3Func();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void startButton4_TextChanged(object sender, EventArgs e)
        {
            if (startButton4.Text.Equals(Strings.STR_START) && loopExecutionCheckBox.Checked && !isStopLoop4)
            {
                StartButton4Func();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The flags OR to 0x31, the value of Keys.D1, plus Alt, so this matches Alt+1; the
            // next three branches give 0x32, 0x33 and 0x34, which are Alt+2, Alt+3 and Alt+4 for
            // fixtures 2 to 4.
            if (keyData == (Keys.LButton | Keys.ShiftKey | Keys.Space | Keys.Alt)) //Shift+Alt+Space to start 1#
            {
                // PerformClick goes through the normal click handler, so the environment check and
                // start/stop toggle apply just as with a mouse click.
                startButton1.PerformClick();
                return true;
            }
            else if (keyData == (Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Alt)) //Shift+Alt+Space to start 2#
            {
                startButton2.PerformClick();
                return true;
            }
            else if (keyData == (Keys.LButton | Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Alt)) //Shift+Alt+Space to star button3.
            {
                startButton3.PerformClick();
                return true;
            }
            else if (keyData == (Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Alt)) //Shift+Alt+Space to start 4#
            {
                startButton4.PerformClick();
                return true;
            }
            else if (keyData == (Keys.A | Keys.Shift | Keys.Control)) //Ctrl + A 清除系统生成结果或者比对结果文件
            {
                if (!toolStripDropDownButton4.Visible)
                {
                    toolStripDropDownButton4.Visible = true;
                }
                else
                {
                    toolStripDropDownButton4.Visible = false;
                }
                return true;
            }
            // Unmatched keys go to the base handler so standard shortcuts and control navigation
            // still work.
            return base.ProcessCmdKey(ref msg, keyData);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void enableCodeCompareSqlButton_Click(object sender, EventArgs e)
        {
            // Each click flips the flag, and the caption is set to match the new mode.
            if (enableCodeCompareSql)
            {
                enableCodeCompareSql = false;
                enableCodeCompareSqlButton.Text = "全部比码";
            }
            else
            {
                enableCodeCompareSql = true;
                enableCodeCompareSqlButton.Text = "部分比码";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void 功能选项ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int gpibNum;
            int gpibAddr;

            // The using block disposes the dialog on every path, including the early returns
            // below.
            using (TestOptionsForm tof = new TestOptionsForm())
            {
                if (tof.ShowDialog() == DialogResult.OK)
                {
                    //保存新工位号
                    testOptionID = tof.testOptionID;
                    // testOptionID and testInstrument are form fields and are set before any
                    // check; a failed check resets testOptionID to 1 but leaves testInstrument as
                    // chosen.
                    testInstrument = tof.testInstrument;
                    gpibNum = tof.gpibNum;
                    gpibAddr = tof.gpibAddr;

                    // In manual PLC mode only option 1 is allowed; any other choice is reverted to
                    // 1 and instrument init is skipped.
                    if (testOptionID != 1 && plcMode.Equals(MyEnum.PLCMode.Manual))
                    {
                        MessageBox.Show("GPIB卡仪器初始化不成功", "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        testOptionID = 1;
                        return;
                    }

                    if (testInstrument == 1)
                    {
                        // IgnoreInitMessage is passed as the callback, so the tester's init
                        // messages are dropped and only the false return is reported.
                        if (!GPSInstrumentHelper.InitGPSTester(gpibNum, gpibAddr, 0, new GPSInstrumentHelper.ShowInitMessage(IgnoreInitMessage), IntPtr.Zero))
                        {
                            MessageBox.Show("选择LTE测试仪器未插GPIB卡！请插入GPIB USB后重试!", "警告", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty on purpose as a callback target, so instrument init messages are silently
        /// discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void IgnoreInitMessage(string message, bool flag, IntPtr ptr)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GPIBInitCallbackFunc(string initMessage, bool flag, IntPtr ptr)
        {
            // Shows each init message in a blocking box, unlike IgnoreInitMessage.
            MessageBox.Show(initMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CheckKernelVersion(string portName, int jigID)
        {
            bool ret;

            // The port is opened at 9600 baud with "mtk" as the last argument, and the using block
            // closes it on both outcomes.
            using (ModuleSerialPort msp = new ModuleSerialPort(portName, 9600, "mtk"))
            {
                string deviceVersion = msp.ReadGPSKernelVersion(MyEnum.GPSPlatform.MTK);

                // The stored kernelVersion is trimmed, but the version read from the device is
                // compared exactly as returned.
                if (deviceVersion.Equals(kernelVersion.Trim()))
                {
                    DisplayMessage(jigID, "读卡失败", Color.Green);
                    msp.Close();
                    ret = true;
                }
                else
                {
                    // Both the device value and the expected value go into the yellow message, so
                    // a mismatch shows what each side held.
                    DisplayMessage(jigID, string.Format("地址0x{0}开始的数据啊{1}不匹配", deviceVersion, kernelVersion), Color.Yellow);
                    ret = false;
                }
            }

            return ret;
        }
    }
}
