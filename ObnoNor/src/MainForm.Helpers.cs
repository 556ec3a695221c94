using System;
using System.Drawing;
using System.Windows.Forms;
using MyNI;

namespace ObnoNor
{
    /// <summary>
    /// How DisplayMessage shows a line in a jig's message box.
    /// </summary>
    public enum MessageFlag
    {
        NORMAL,
        ERROR
    }

    /// <summary>
    /// The jig view's helpers and messages that the download threads use. Each marshals to the UI
    /// thread where it touches a control, so the threads may call it directly.
    /// </summary>
    public partial class MainForm : Form, IMessageFilter
    {
        private const string msgRun1 = "正在烧录……";
        private const string msgDLTime = "用时(秒)：";
        private const string msgStatPass = "烧录完成";
        private const string msgID = "烧录失败";
        private const string msgDLFail_CONNECT1 = "连接模块失败";
        private const string msgDLFail_FW = "固件错误";
        private const string msgDLFail_EraseFlash = "擦除Flash失败";
        private const string msgDLFail_FORMAT = "格式化失败";
        private const string msgCodeOpen = "(错误码 ";
        private const string msgCodeClose = ")";
        private const string msgErrorCode = "错误码 ";
        private const string msgMonit1 = "--->烧录失败";

        /// <summary>
        /// The MTK download's scatter/config file, beside the program.
        /// </summary>
        private const string daConfigFileName = "flash_download.cfg";

        /// <summary>
        /// What goes before a port number to name the port (ObnoNor.ini comPortPrefix).
        /// </summary>
        private string comPortPrefix = string.Empty;

        // The MT3335 monitor: the label that shows each channel's download and the texts it adds.
        private Label[] fileReadlabels = new Label[4];
        private Label[] BPFormnatLabels = { new Label(), new Label(), new Label(), new Label() };
        private Label[] RepeatDLLabels = { new Label(), new Label(), new Label(), new Label() };
        private double[] sentKilobytes = new double[4];

        /// <summary>
        /// Readies a jig for its run on the UI thread: running caption, stop flags cleared, and the
        /// jig's message box handed back.
        /// </summary>
        private RichTextBox GetRunInfoTextBox(int jigID)
        {
            StartJigClosure jig = new StartJigClosure { form = this, jigID = jigID };
            jig.PrepareJig();
            switch (jigID)
            {
                case 1: stopFlag1 = 0; break;
                case 2: stopFlag2 = 0; break;
                case 3: stopFlag3 = 0; break;
                case 4: stopFlag4 = 0; break;
            }
            return jig.richtextboxruninfo;
        }

        private string GetDAFilePath()
        {
            StartJigClosure paths = new StartJigClosure { form = this };
            paths.ReadFilePaths();
            return paths.daFilePath;
        }

        private string GetRomFilePath()
        {
            StartJigClosure paths = new StartJigClosure { form = this };
            paths.ReadFilePaths();
            return paths.romFilePath;
        }

        /// <summary>
        /// Shows text in the jig's result label.
        /// </summary>
        private void UpdateMessage(int jigID, string text)
        {
            new ErrorMessageClosure { form = this, jigID = jigID, errorMessage = text }.ShowError();
        }

        /// <summary>
        /// Seconds since start, to one decimal place.
        /// </summary>
        private string CalcDLTime(DateTime start)
        {
            return Math.Round(DateTime.Now.Subtract(start).Duration().TotalSeconds, 1).ToString("0.0");
        }

        private void ThreadSafety(ProgressBar bar, int value)
        {
            Invoke(new MethodInvoker(delegate { bar.Value = value; }));
        }

        private void SetText(RichTextBox box, string text)
        {
            Invoke(new MethodInvoker(delegate { box.Text = text; }));
        }

        /// <summary>
        /// Shows text in the status strip, as an error.
        /// </summary>
        private void SetText(string text)
        {
            Invoke(new MethodInvoker(delegate { Update1(text, Color.Red, false); }));
        }

        /// <summary>
        /// Shows text in the status strip in colour; with append the text follows what is shown.
        /// </summary>
        private void Update1(string text, Color colour, bool append)
        {
            flashPropStatusLabel.ForeColor = colour;
            flashPropStatusLabel.Text = append ? flashPropStatusLabel.Text + text : text;
        }

        /// <summary>
        /// Adds a line to the jig's message box, red for an error.
        /// </summary>
        private void DisplayMessage(int jigID, string message, MessageFlag flag)
        {
            JigLogMessage line = new JigLogMessage { form = this, message = message, color = flag == MessageFlag.ERROR ? Color.Red : Color.Black };
            MethodInvoker[] append = { line.AppendToJig1, line.AppendToJig2, line.AppendToJig3, line.AppendToJig4 };
            if (jigID >= 1 && jigID <= 4)
            {
                Invoke(append[jigID - 1]);
            }
        }

        private void 开启GPS仪器信号输出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GPSInstrumentHelper.TurnOnGPSState();
            isGPSSignalOpen = true;
        }

        private void 关闭GPS仪器信号输出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GPSInstrumentHelper.TurnOffGPSState();
            isGPSSignalOpen = false;
        }

        /// <summary>
        /// Hands a jig back to the operator: the loop flag the caller gives and the idle caption,
        /// which starts a looping jig again through startButtonN_TextChanged.
        /// </summary>
        private static class modPublic
        {
            internal static MainForm form;

            internal static void StopToStart(int jigID, bool isStopLoop)
            {
                new StopLoopClosure { form = form, jigID = jigID, isStopLoop = isStopLoop }.ResetJig();
                Button[] buttons = { form.startButton1, form.startButton2, form.startButton3, form.startButton4 };
                if (jigID >= 1 && jigID <= 4)
                {
                    buttons[jigID - 1].Text = Strings.STR_START;
                }
            }
        }
    }

    /// <summary>
    /// Log lines of a channel (-1 for the program itself), through TelleLix.
    /// </summary>
    public static class BaseLogClass
    {
        public static void LogInfo(int channel, string text)
        {
            TelleLix.Info("[" + channel + "] " + text);
        }

        public static void LogDebug(int channel, string text)
        {
            TelleLix.Debug("[" + channel + "] " + text);
        }
    }
}
