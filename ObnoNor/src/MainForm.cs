/*
 * Runs the main window of a tool that downloads firmware to GPS products and tests them on up to
 * four jigs, each with its own port and baud selectors, progress bar, result labels, counters and
 * download tool object. The constructor builds the controls and picks default baud rates. On load,
 * the form registers itself as an application-wide message filter and reads its settings from an
 * ini file in the working directory. It then loads the serial ports, enables as many jig groups as
 * the configured jig count allows, and shows the configured DA and ROM file paths. The filter
 * swallows every mouse-wheel message and turns Enter on two named controls into their button
 * handlers.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using FBupdate;
using NLog;

namespace ObnoNor
{
    /// <summary>
    /// GPS产品下载和测试主窗体.
    /// </summary>
    public partial class MainForm : Form, IMessageFilter
    {
        /// <summary>
        /// Stays empty until Form1_Load builds it, so settings read before loading would use an
        /// empty path.
        /// </summary>
        public string parasConfigFilePath = string.Empty;           //配置文件路径
        /// <summary>
        /// Form1_Load replaces this default with Manual.
        /// </summary>
        private MyEnum.PLCMode plcMode = MyEnum.PLCMode.SemiAuto;   //PLC信号输出模式
        private MyEnum.GPSPlatform gpsPlatform;                     //GPS平台
        /// <summary>
        /// Holds 1 unless other code changes it.
        /// </summary>
        private int dlType = 1;                                     //下载工具(动态库)选项,默认为传统型(1)
        private string model = string.Empty;                        //型号
        private int optionID;                                       //夹具编号
        private int testOptionID;                                   //测试方案编号                       
        /// <summary>
        /// Three separate lock objects: holding one does not block code that locks on either of the
        /// other two.
        /// </summary>
        private object lockThis = new Object();                     //线程锁
        private object lockPLCBefore = new Object();                //线程锁
        private object lockPLCAfter = new Object();                 //线程锁
        private string waveFilePath = string.Empty;                 //波形文件的地址
        /// <summary>
        /// Volatile, so a write from one thread is seen by the others without being cached; the
        /// four stop flags, threads and loop flags are numbered like the four jig groups.
        /// </summary>
        private volatile int stopFlag1 = 0;                         //中止线程的标志1
        private volatile int stopFlag2 = 0;                         //中止线程的标志2
        private volatile int stopFlag3 = 0;                         //中止线程的标志3
        private volatile int stopFlag4 = 0;                         //中止线程的标志4
        private Thread th1 = null;                                  //线程1
        private Thread th2 = null;                                  //线程2
        private Thread th3 = null;                                  //线程3
        private Thread th4 = null;                                  //线程4
        private bool enableCodeCompareSql = true;                   //是否启用验证固件版本是否合规
        private volatile bool isStopLoop1;                          //是否中断当前主循环1
        private volatile bool isStopLoop2;                          //是否中断当前主循环2
        private volatile bool isStopLoop3;                          //是否中断当前主循环3
        private volatile bool isStopLoop4;                          //是否中断当前主循环4
        private string scanTriggerCmd = string.Empty;               //条码扫描触发命令
        private string scanCmdFooter = string.Empty;                //条码扫描字符结尾符
        /// <summary>
        /// Starts as four null slots and is replaced in Form1_Load, where index 0 to 3 maps to jig
        /// 1 to 4.
        /// </summary>
        private Label[] showLabelList = new Label[4];               //供显示信息Label集合
        private ProgressBar[] progressBarsList = new ProgressBar[4];    //供显示进度ProgressBar集合
        private string moNumber = string.Empty;                     //工单
        private string series = string.Empty;                       //系列
        private string type = string.Empty;                         //类型
        private string status = string.Empty;                       //状态
        private string pn = string.Empty;                           //料号  
        private string oc = string.Empty;                           //内部代码
        private string dlVersion = string.Empty;                    //软件固件版本
        private string kernelVersion = string.Empty;                //内核固件版本
        private int testStationQuantity = 0;                        //测试站数量
        private MyEnum.GPSStatus gpsStatus = MyEnum.GPSStatus.GPS_FIX_CNO;        //GPS状态
        /// <summary>
        /// Each jig keeps separate download and test totals and failure counts, so the figures for
        /// one jig never mix with another's.
        /// </summary>
        private int dlTotalCount1 = 0;                              //夹具1的下载总数
        private int dlFailCount1 = 0;                               //夹具1的失败次数
        private int testTotalCount1 = 0;                            //夹具1的测试总数                          
        private int testFailCount1 = 0;                             //夹具1的失败总数         
        private int dlTotalCount2 = 0;                              //夹具2的下载总数
        private int dlFailCount2 = 0;                               //夹具2的失败次数
        private int testTotalCount2 = 0;                            //夹具2的测试总数                                
        private int testFailCount2 = 0;                             //夹具2的失败总数                                        
        private int dlTotalCount3 = 0;                              //夹具3的下载总数
        private int dlFailCount3 = 0;                               //夹具3的失败次数
        private int testTotalCount3 = 0;                            //夹具3的测试总数
        private int testFailCount3 = 0;                             //夹具3的失败总数
        private int dlTotalCount4 = 0;                              //夹具4的下载总数
        private int dlFailCount4 = 0;                               //夹具4的失败次数
        private int testTotalCount4 = 0;                            //夹具4的测试总数
        private int testFailCount4 = 0;                             //夹具4的失败总数
        /// <summary>
        /// Each jig has its own FBupdate instance, so the four downloads do not share one tool
        /// object.
        /// </summary>
        private FBupdate.FBupdate fbu1 = new FBupdate.FBupdate();   //下载工具fbu1
        private FBupdate.FBupdate fbu2 = new FBupdate.FBupdate();   //下载工具fbu2
        private FBupdate.FBupdate fbu3 = new FBupdate.FBupdate();   //下载工具fbu3
        private FBupdate.FBupdate fbu4 = new FBupdate.FBupdate();   //下载工具fbu4

        /// <summary>
        /// Controls are created and placed by InitializeComponent; numbered names such as label2 or
        /// groupBox5 are the designer's defaults.
        /// </summary>
        private Button startAllButton;
        private GroupBox groupBox1;
        private GroupBox jigGroup1;
        private ProgressBar progressBar1;
        private ComboBox baudCombo1;
        private Label label2;
        private ComboBox portCombo1;
        private Label label1;
        private Button startButton1;
        private Label label3;
        private TextBox daFilePathText;
        private TextBox romFilePathText;
        private Label label4;
        private Label resultMessageLabel1;
        private GroupBox jigGroup2;
        private Label label5;
        private Button startButton2;
        private ProgressBar progressBar2;
        private ComboBox baudCombo2;
        private Label label6;
        private ComboBox portCombo2;
        private Label label7;
        private Label romProcessLabel1;
        private Label daProcessLabel1;
        private ToolStrip toolStrip1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel flashPropStatusLabel;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem 关于ToolStripMenuItem;
        private ToolStripStatusLabel nowTimerStatusLabel;
        private System.Windows.Forms.Timer statusTimer;
        private ComboBox baudCombo4;
        private ComboBox portCombo4;
        private ComboBox baudCombo3;
        private ComboBox portCombo3;
        private ToolStripDropDownButton toolStripDropDownButton2;
        private ToolStripMenuItem 启动选项ToolStripMenuItem;
        private GroupBox jigGroup4;
        private Label label11;
        private Button startButton4;
        private ProgressBar progressBar4;
        private Label label12;
        private Label label13;
        private GroupBox jigGroup3;
        private Label label8;
        private Button startButton3;
        private ProgressBar progressBar3;
        private Label label9;
        private Label label10;
        private Label romProcessLabel2;
        private Label daProcessLabel2;
        private Label resultMessageLabel4;
        private Label resultMessageLabel3;
        private Label resultMessageLabel2;
        private Label romProcessLabel4;
        private Label daProcessLabel4;
        private Label romProcessLabel3;
        private Label daProcessLabel3;
        private System.Windows.Forms.Timer gcTimer;
        private ToolStripDropDownButton toolStripDropDownButton3;
        private ToolStripMenuItem 下载ToolStripMenuItem;
        private ToolStripMenuItem pLC配置ToolStripMenuItem;
        private RichTextBox jig1Text;
        private RichTextBox jig4Text;
        private RichTextBox jig3Text;
        private RichTextBox jig2Text;
        private ToolStripStatusLabel plcStatusLabel;
        private CheckBox loopExecutionCheckBox;
        private Label tipBeforeLabel;
        private Label tipAfterLabel;
        private ToolStripDropDownButton toolStripDropDownButton4;
        private ToolStripMenuItem enableCodeCompareSqlButton;
        private ToolStripMenuItem 功能选项ToolStripMenuItem;
        private ToolStripDropDownButton toolStripDropDownButton5;
        private ToolStripMenuItem 工单信息ToolStripMenuItem;
        private Label typeLabel;
        private Label label16;
        private Label ocLabel;
        private Label ocLabel1;
        private ToolStripDropDownButton toolStripDropDownButton6;
        private ToolStripMenuItem 校准夹具1主通道ToolStripMenuItem;
        private ToolStripMenuItem 校准夹具2ToolStripMenuItem;
        private ToolStripMenuItem 校准夹具3ToolStripMenuItem;
        private ToolStripMenuItem 校准夹具4ToolStripMenuItem;
        private ToolStripMenuItem 开启GPS仪器信号输出ToolStripMenuItem;
        private ToolStripMenuItem 关闭GPS仪器信号输出ToolStripMenuItem;
        private GroupBox groupBox2;
        private Label label17;
        private Label label19;
        private Label label18;
        private Label dlPassRateLabel1;
        private Label dlFailLabel1;
        private Label dlTotalLabel1;
        private GroupBox groupBox3;
        private Label testPassRateLabel1;
        private Label testFailLabel1;
        private Label testTotalLabel1;
        private Label label26;
        private Label label27;
        private Label label28;
        private GroupBox groupBox8;
        private Label testPassRateLabel4;
        private Label testFailLabel4;
        private Label testTotalLabel4;
        private Label label50;
        private Label label51;
        private Label label52;
        private GroupBox groupBox9;
        private Label dlPassRateLabel4;
        private Label dlFailLabel4;
        private Label dlTotalLabel4;
        private Label label56;
        private Label label57;
        private Label label58;
        private GroupBox groupBox6;
        private Label testPassRateLabel3;
        private Label testFailLabel3;
        private Label testTotalLabel3;
        private Label label38;
        private Label label39;
        private Label label40;
        private GroupBox groupBox7;
        private Label dlPassRateLabel3;
        private Label dlFailLabel3;
        private Label dlTotalLabel3;
        private Label label44;
        private Label label45;
        private Label label46;
        private GroupBox groupBox4;
        private Label testPassRateLabel2;
        private Label testFailLabel2;
        private Label testTotalLabel2;
        private Label label23;
        private Label label24;
        private Label label25;
        private GroupBox groupBox5;
        private Label dlPassRateLabel2;
        private Label dlFailLabel2;
        private Label dlTotalLabel2;
        private Label label32;
        private Label label33;
        private Label label34;
        private PictureBox pictureBox1;

        //构造函数,初始化界面
        public MainForm()
        {

            // Must run first, because every control touched below is created here.
            InitializeComponent();
            // Set after InitializeComponent, so code that reaches the form through modPublic.form
            // finds its controls already built.
            modPublic.form = this;
            // Selects the second entry of each baud list, which InitializeComponent must already
            // have filled; an index past the end throws ArgumentOutOfRangeException.
            baudCombo1.SelectedIndex = 1;
            baudCombo2.SelectedIndex = 1; 
            baudCombo3.SelectedIndex = 1; 
            baudCombo4.SelectedIndex = 1; 
        }

        /// <summary>
        /// 消息过滤函数,拦截鼠标滚轮消息
        /// This is the application-wide message filter. Any message it returns true for never
        /// reaches the window it was meant for, so each match has to stay narrow.
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public bool PreFilterMessage(ref Message m)
        {
            // 0x20A is WM_MOUSEWHEEL. Returning true drops it for the whole application, so
            // turning the wheel over a baud combo box cannot change the selected rate, and no
            // control scrolls by wheel.
            if (m.Msg == 0x20A)//拦截鼠标滚轮消息
            {
                return true;
            }
            // 256 is WM_KEYDOWN and 13 is VK_RETURN, so this catches Enter before the focused
            // control sees it. Returning true consumes the key, so the control gets no Enter of
            // its own.
            if (m.Msg == 256 && (int)m.WParam == 13 && ActiveControl != null && ActiveControl.Name.Equals("RWNVPath"))
            {
                // Sender and event args are passed as null, so ReadNVButtonClick must not rely on
                // them. The control name must match exactly, case included.
                ReadNVButtonClick(null, null);
                return true;
            }
            if (m.Msg == 256 && (int)m.WParam == 13 && ActiveControl != null && ActiveControl.Name.Equals("pathSelectionButton123"))
            {
                // Unlike the call above, this passes the focused control as sender, so the handler
                // can see which control had focus when Enter was pressed.
                FileButtonClick(this.ActiveControl, null);
                return true;
            }
            else
            {
                // Any other message, including Enter on a differently named control, goes on to
                // its window unchanged.
                return false;
            }
        }

        //窗体加载时,加载夹具选项信息 
        private void Form1_Load(object sender, EventArgs e)
        {

            // The window title shows the tool version taken from AboutForm.
            this.Text = AboutForm.version;                                  //工具版本
            // Registered here, so from now on every message in this thread's loop passes through
            // PreFilterMessage first.
            Application.AddMessageFilter(this);                             //注册消息过滤
            // Built from the current working directory, not the program's folder, so starting the
            // program from another directory reads a different ini file.
            parasConfigFilePath = Directory.GetCurrentDirectory() + @"\ObnoNor.ini";
            // int.Parse throws if the value read is not an integer, and then none of the later
            // loading steps in this method run.
            optionID = int.Parse(CommonFunction.GetAppConfig("optionID", parasConfigFilePath));                    //夹具编号
            serverIP = CommonFunction.GetAppConfig("serverIP", parasConfigFilePath);                              //服务器IP
            testOptionID = int.Parse(CommonFunction.GetAppConfig("testOptionID", parasConfigFilePath));            //测试方案编号
            testInstrument = int.Parse(CommonFunction.GetAppConfig("testInstrument", parasConfigFilePath));        //测试仪器编号
            scanTriggerCmd = CommonFunction.GetAppConfig("scanTriggerCmd", parasConfigFilePath);    //条码扫描触发命令
            // The ini stores line endings as escaped text; the two Replace calls turn the four
            // characters \r\n into a real carriage return and line feed, which are two characters.
            scanCmdFooter = CommonFunction.GetAppConfig("scanCmdFooter", parasConfigFilePath)
                .Replace("\\r", "\r")
                .Replace("\\n", "\n");                                                                     //条码扫描字符结尾符
            waveFilePath = CommonFunction.GetAppConfig("waveFilePath", parasConfigFilePath);        //波形文件路径
            comPortPrefix = CommonFunction.GetAppConfig("comPortPrefix", parasConfigFilePath);      //串口名前缀
            int.Parse(CommonFunction.GetAppConfig("gpsPlatform", parasConfigFilePath));
            int.Parse(CommonFunction.GetAppConfig("dlType", parasConfigFilePath));
            // The order of the labels and bars gives the jig mapping: jig 1 is index 0 and jig 4
            // is index 3.
            showLabelList = new Label[] { romProcessLabel1, romProcessLabel2, romProcessLabel3, romProcessLabel4 };       //供显示信息Label集合
            progressBarsList = new ProgressBar[] { progressBar1, progressBar2, progressBar3, progressBar4 };              //供显示进度ProgressBar集合
            testOptionID = 1;
            plcMode = MyEnum.PLCMode.Manual;
            // Ports are loaded before LoadStartOption enables or disables the jig groups, and that
            // step uses the optionID read above.
            LoadSerialPort();               //加载串口设置信息
            LoadStartOption(optionID);      //加载启动选项
            LoadFile();                     //加载固件和配置文件
        }

        //加载启动选项
        private void LoadStartOption(int optionID)
        {
            // Jig group 1 is never disabled. Value 1 leaves only jig 1 active, 2 adds jig 2, and 3
            // adds jig 3. Any other value, such as 0, 4 or 7, falls to the last branch and enables
            // all four.
            if (optionID == 1)
            {
                jigGroup2.Enabled = false;
                jigGroup3.Enabled = false;
                jigGroup4.Enabled = false;
            }
            else if (optionID == 2)
            {
                jigGroup2.Enabled = true;
                jigGroup3.Enabled = false;
                jigGroup4.Enabled = false;
            }
            else if (optionID == 3)
            {
                jigGroup2.Enabled = true;
                jigGroup3.Enabled = true;
                jigGroup4.Enabled = false;
            }
            else
            {
                jigGroup2.Enabled = true;
                jigGroup3.Enabled = true;
                jigGroup4.Enabled = true;
            }
        }

        //加载DA文件和ROM固件文件
        private void LoadFile()
        {
            // The paths are shown as read from the ini file, and nothing here checks that the
            // files exist.
            daFilePathText.Text = CommonFunction.GetAppConfig("daFile", parasConfigFilePath);      //加载DA文件
            romFilePathText.Text = CommonFunction.GetAppConfig("romFile", parasConfigFilePath);    //加载ROM固件文件
        }
    }
}
