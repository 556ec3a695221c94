/*
 * Flashes an image file to a device over a serial port through the native FlashTool_Core.dll and
 * shows progress in WinForms controls. Download opens the port on channel threadId, passes the
 * image name to ProgramOpen, and then calls ProgramFlash. Any nonzero code is logged, the port is
 * closed and the code is returned. ProgramFlash runs ProgramStart on a background thread and polls
 * TimerIsr about once a second until that thread sets thread_end. The thread that calls Download
 * must not own the controls: the worker's Invoke waits for that thread while it loops waiting on
 * thread_end.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ObnoNor
{
    public class GokeDownload
    {
        /// <summary>
        /// These three controls are replaced by Download's arguments, and every later progress and
        /// log update goes to them.
        /// </summary>
        private RichTextBox richTextBoxinfo;
        private ProgressBar progressBar;
        private Label label;

        private IntPtr ComHandle;
        private IntPtr Sem;

        /// <summary>
        /// Set to 0 while a ProgramStart worker is running and to 1 when it is idle or finished;
        /// ProgramFlash's loop exits on 1.
        /// </summary>
        private Int32 thread_end;
        /// <summary>
        /// Holds -1 until the worker stores ProgramStart's return code here, and ProgramFlash
        /// returns this value.
        /// </summary>
        private int resulterr;

        /// <summary>
        /// Channel id passed to every per-channel native call; it is set once in the constructor.
        /// </summary>
        private int threadId;

        /// <summary>
        /// Each counter goes up by one on every poll that finds the channel working.
        /// </summary>
        private uint g_CostTimeSec;
        private uint g_ProgressTimeSec;

        public delegate void AsyncDelegateSelect(); 

        public struct GokeStruct
        {
            public int jigId;
            public int dlType;
            public string filePath;
            public GokeDownload goke;
            public RichTextBox richTextBox;
        }

        /// <summary>
        /// Takes the image path as bytes ending in a zero byte; Download builds that array.
        /// </summary>
        [DllImport("FlashTool_Core.dll",CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ProgramOpen(byte[] imgName);

        [DllImport("FlashTool_Core.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern int OpenSerialPort(int channalId, int ComNo,PROGRAM_UART_BAUDRATE OriBaudRateMode, PROGRAM_UART_BAUDRATE HighBaudrateMode);

        [DllImport("FlashTool_Core.dll",CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern int CloseSerialPort(int channalId);

        /// <summary>
        /// Writes the numeric rate for a mode into baudrate; Download uses these rates only in its
        /// log lines.
        /// </summary>
        [DllImport("FlashTool_Core.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern void FindSerialPortBaudRateByMode(PROGRAM_UART_BAUDRATE OriBaudRateMode, ref int baudrate);

        [DllImport("FlashTool_Core.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern int ProgramStart(int channalId);

        [DllImport("FlashTool_Core.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ProgramClose();

        [DllImport("FlashTool_Core.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Get_ProgramWorkingStatus(int channalId);

        [DllImport("FlashTool_Core.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Get_ProgramBurnBytes(int channalId, ref int DisplayFinishedBytes, ref int DisplayProgressPercent);

        /// <summary>
        /// Values start at 1 and rise by one, so UART_BAUD_115200 is 4 and UART_BAUD_AUTO is 15.
        /// </summary>
        public enum PROGRAM_UART_BAUDRATE
        {
            UART_BAUD_921600 = 1,
            UART_BAUD_460800,
            UART_BAUD_230400,
            UART_BAUD_115200,
            UART_BAUD_57600,
            UART_BAUD_38400,
            UART_BAUD_19200,
            UART_BAUD_14400,
            UART_BAUD_9600,
            UART_BAUD_4800,
            UART_BAUD_2400,
            UART_BAUD_1200,
            UART_BAUD_300,
            UART_BAUD_110,
            UART_BAUD_AUTO
        };
        public int Download(string filepath, string comnumb, string highbaudrate, ProgressBar dlProgressBar, Label dlProgresslabel, RichTextBox richTextBox)
        {
            int OriBaudRate;
            int HighBaudrate;
            PROGRAM_UART_BAUDRATE OriBaudRateMode;
            PROGRAM_UART_BAUDRATE HighBaudrateMode;
            int ComNum;
            int err;
            string imgFile;

            progressBar = dlProgressBar;
            label = dlProgresslabel;
            richTextBoxinfo = richTextBox;

            imgFile = filepath;
            // Convert.ToInt32 throws on text that is not a number, before anything native is
            // opened.
            ComNum = Convert.ToInt32(comnumb);
            OriBaudRateMode = PROGRAM_UART_BAUDRATE.UART_BAUD_9600;
            // The text is parsed as the numeric enum value, so "1" selects UART_BAUD_921600; the
            // cast accepts any integer.
            HighBaudrateMode = (PROGRAM_UART_BAUDRATE)Convert.ToInt32(highbaudrate);
            OriBaudRate = 0;
            FindSerialPortBaudRateByMode(OriBaudRateMode, ref OriBaudRate);
            HighBaudrate = 0;
            FindSerialPortBaudRateByMode(HighBaudrateMode, ref HighBaudrate);
            richTextBox.Invoke(new MethodInvoker(delegate()
            {
                richTextBox.AppendText(String.Format("==We will open FlashToolImg: {0}\r\n", imgFile));
                richTextBox.AppendText(String.Format("==Doing on ComPort: {0}\r\n", ComNum));
                richTextBox.AppendText(String.Format("==OriBaudRateMode = {0}, OriBaudRate = {1}\r\n", OriBaudRateMode, OriBaudRate.ToString()));
                richTextBox.AppendText(String.Format("==HighBaudrateMode = {0}, HighBaudrate = {1}\r\n", HighBaudrateMode, HighBaudrate.ToString()));
            }));

            // The port is the first resource opened, so a failure here returns without any
            // cleanup.
            err = OpenSerialPort(threadId, ComNum, OriBaudRateMode, HighBaudrateMode);
            if (0 != err)
            {
                richTextBoxinfo.Invoke(new MethodInvoker(delegate()
                {
                    richTextBoxinfo.AppendText(String.Format("==Download error is {0}\r\n", err));
                }));
                return err;
            }

            //open flash tool image file 
            //因为ProgramOpen的参数类型为byte[]，这是必需的。
            byte[] imgName = System.Text.Encoding.Default.GetBytes(imgFile);

            // Grows the array by one slot for the terminator, so "a.img" becomes 6 bytes with the
            // last one 0.
            Array.Resize(ref imgName, imgName.Length + 1);

            imgName[imgName.Length - 1] = 0;// add trailing null character

            err = ProgramOpen(imgName);
            if (0 != err)
            {
                richTextBoxinfo.Invoke(new MethodInvoker(delegate()
                {
                    richTextBoxinfo.AppendText(String.Format("==Download error is {0}\r\n", err));
                }));
                // Only the port is released on this path, mirroring the later failure path.
                CloseSerialPort(threadId);
                return err;
            }

            err = ProgramFlash();
            if (0 != err)
            {
                richTextBoxinfo.Invoke(new MethodInvoker(delegate()
                {
                    richTextBoxinfo.AppendText(String.Format("==Download error is {0}\r\n", err));
                }));
                CloseSerialPort(threadId);
                return err;
            }

            // 10.  close program resources
            err = CloseSerialPort(threadId);
            return err;
        }

        public GokeDownload(int  id)
        {
            // resulterr starts at -1 and thread_end starts at 1, which means no worker is running;
            // the placeholder controls let the fields be used before Download supplies the real
            // ones.
            resulterr = -1;
            thread_end = 1;
            richTextBoxinfo = new RichTextBox();
            progressBar = new ProgressBar();
            threadId = id;
            label = new Label();
        }

        //program start
        public int ProgramFlash()
        {
            Thread newt;

            // Cleared before the worker starts; otherwise the loop would see the earlier value of
            // 1 and return at once.
            thread_end = 0;

            newt = new Thread(new System.Threading.ThreadStart(ProgramStartThread)); //搞一个线程去执行开始下载操作

            // A background thread does not keep the process alive if the application exits while
            // ProgramStart is blocking.
            newt.Priority = ThreadPriority.AboveNormal;
            newt.IsBackground = true;

            newt.Start();

            while(true)
            {
                // The poll runs before the flag check, so one last update happens after the worker
                // finishes.
                TimerIsr();//这一步保证了最后完成之后的进度条数字的正确性
                if (1 == thread_end)
                {
                    break;
                }
                Thread.Sleep(990);//这个数字一定要小于下载完成进度条的速度，1000或者1100的时候，进度条内的数字就会多走一步
            }
           
            return resulterr;
        }

        //program start thread
        public void ProgramStartThread()
        {
            int err;

            err = -1;
            // Blocks until the native flash on this channel ends; its code becomes ProgramFlash's
            // result.
            err = ProgramStart(threadId);
            resulterr = err;
            richTextBoxinfo.Invoke(new MethodInvoker(delegate()
            {
                richTextBoxinfo.AppendText(String.Format("==thread ParameterizedThreadStart err = {0}\r\n", err));
            }));

            // Waiting before setting the flag gives the poll loop at least one more TimerIsr after
            // the flash ends.
            Thread.Sleep(1000);

            thread_end = 1;
            return;
        }

        public void TimerIsr()
        {
            int DisplayFinishedBytes = 0;
            int DisplayProgressPercent = 0;

            // Progress is read only while the status is 1; other statuses leave the controls
            // unchanged.
            if (Get_ProgramWorkingStatus(threadId) == 1)
            {
                g_CostTimeSec++;
                g_ProgressTimeSec++;

                Get_ProgramBurnBytes(threadId, ref DisplayFinishedBytes, ref DisplayProgressPercent);

                label.Invoke(new MethodInvoker(delegate()
                {
                    label.Text = DisplayProgressPercent.ToString() + "%";
                }));

                progressBar.Invoke(new MethodInvoker(delegate()
                {
                    // ProgressBar.Value throws if the percent falls outside the bar's Minimum and
                    // Maximum, which are 0 and 100 by default.
                    progressBar.Value = DisplayProgressPercent;
                }));
            }
        }
    }
}
