/*
 * Runs one test jig's firmware download on a worker thread and reports the outcome to the form.
 * DownloadFWThread unpacks its parameter and reads the jig's text box and the file paths through
 * blocking Invoke calls. When testOptionID is 1 or 3 it times the run and sends it to the
 * DownloadFWFunc overload for the current GPS platform. It then reports pass or fail, updates the
 * counters and hands the jig to StopToStart. The MTK overload prepares its helper under lockThis
 * and then flashes with that jig's own stop flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using NLog;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Resources;
using FBupdate;



namespace ObnoNor
{
    public partial class MainForm : Form, IMessageFilter
    {
        #region 回调函数  第一阶段
        /// <summary>
        /// 下载操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadFWThread(object para)
        {
            // The thread start argument must be a DownloadFuncPara, or the cast throws
            // InvalidCastException before anything is shown.
            DownloadFuncPara dfp = (DownloadFuncPara)para;
            int portNumber = dfp.portNum;
            DelegateStruct ds = dfp.ds;
            pdelegate callback = dfp.cb;
            UART_BAUDRATE baud = dfp.baud;
            int testJigID = dfp.jigID;
            string daFilePath = string.Empty;
            string romFilePath = string.Empty;
            // This is only a placeholder that the UI thread replaces with the jig's own box; only
            // the GOKE downloader uses it.
            RichTextBox richtextboxruninfo = new RichTextBox();

            // Invoke blocks this worker until the UI thread has run the delegate, so the captured
            // locals are set before they are read below.
            this.Invoke(new MethodInvoker(delegate
            {
                richtextboxruninfo = GetRunInfoTextBox(testJigID);
            }));

            // It stays MinValue when no download runs, and in that case it is never passed on.
            DateTime dt = DateTime.MinValue;

            this.Invoke(new MethodInvoker(delegate
            {
                daFilePath = GetDAFilePath();
                romFilePath = GetRomFilePath();
            }));

            // Any other option skips the download and goes straight to StopToStart.
            if (testOptionID == 1 || testOptionID == 3)
            {
                dt = DateTime.Now;  //开始计时

                DisplayMessage(testJigID, msgRun1, Color.Green);     //正在烧录……
                // The attempt is counted before flashing, so a run that throws still adds to the
                // total.
                CountDLTotal(testJigID);

                // The -1 survives when a downloader throws before returning, and the catch then
                // reports it as the failure code.
                int result = -1;
                try
                {
                    // Each platform's downloader has its own success code: FT_OK for MTK, 0 or 8
                    // for UC6226, and 0 for the rest. A platform not listed reports neither pass
                    // nor fail, but the rate is still updated.
                    switch (this.gpsPlatform)
                    {
                        #region MTK
                        case MyEnum.GPSPlatform.MTK:
                            result = DownloadFWFunc(daFilePath, romFilePath, portNumber, ds, testJigID, baud);
                            if (result == (int)FTReturnCode.FT_OK)
                                ShowDLPASSResult(testJigID, dt);
                            else
                                ShowDLFAILResult(result, testJigID, dt);
                            break;
                        #endregion
                        #region UC6226
                        case MyEnum.GPSPlatform.UC6226:
                            // UC6226 takes the bare port number as a string, with no prefix,
                            // together with the caller's callback.
                            result = DownloadFWFunc(romFilePath, Convert.ToString(portNumber), callback, testJigID);
                            if (result == 0 || result == 8)
                                ShowDLPASSResult(testJigID, dt);
                            else
                                ShowDLFAILResult(result, testJigID, dt);
                            break;
                        #endregion
                        #region MT3335
                        case MyEnum.GPSPlatform.MT3335:
                            new ModuleSerialPort();
                            // The port name is comPortPrefix with the jig's port number appended.
                            result = DownloadFWFunc(romFilePath, comPortPrefix + Convert.ToString(portNumber), testJigID);
                            if (result == 0)
                                ShowDLPASSResult(testJigID, dt);
                            else
                                ShowDLFAILResult(result, testJigID, dt);
                            break;
                        #endregion
                        #region ALLYSTAR
                        case MyEnum.GPSPlatform.ALLYSTAR:
                            new ModuleSerialPort();
                            // 改变波特率为460800下载
                            result = DownloadFWFunc(romFilePath, comPortPrefix + Convert.ToString(portNumber), 115200, 460800, testJigID);
                            if (result == 0)
                                ShowDLPASSResult(testJigID, dt);
                            else
                                ShowDLFAILResult(result, testJigID, dt);
                            break;
                        #endregion
                        #region GOKE
                        case MyEnum.GPSPlatform.GOKE:
                            // The stored GOKE baud value is passed one higher, so a stored value
                            // of 2 is sent as 3.
                            result = DownloadFWFunc(romFilePath, Convert.ToString(portNumber), dfp.gokedownloadbaud + 1, testJigID, richtextboxruninfo);
                            if (result == 0)
                                ShowDLPASSResult(testJigID, dt);
                            else
                                ShowDLFAILResult(result, testJigID, dt);
                            break;
                        #endregion
                        default:
                            break;
                    }
                }
                catch (Exception ex) when (!(ex is ThreadAbortException))
                {
                    // A downloader or helper that throws, a missing native library say, counts as
                    // a failed run, so the rate and the USB reset below still follow. A stop that
                    // aborts the thread is no failure and passes on.
                    DisplayMessage(testJigID, ex.ToString(), MessageFlag.ERROR);
                    // If the exception came from the pass report rather than from the downloader,
                    // result already holds the real code and the run is also counted as failed.
                    ShowDLFAILResult(result, testJigID, dt);
                }

                // This runs after the total and the fail count have changed, so the rate includes
                // this run.
                CountDLRate(testJigID);
            }

            // The call sits outside the option check, so every thread that finishes normally ends
            // here with isStopLoop false.
            StopToStart(testJigID, false);
        }

        /// <summary>
        /// 下载成功操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowDLPASSResult(int jigID,DateTime startdt)
        {
            // The elapsed time is measured from startdt, the time taken just before the download
            // was dispatched.
            this.Invoke(new MethodInvoker(delegate
            { UpdateMessage(jigID, msgDLTime + CalcDLTime(startdt)); }));   // 显示用时

            DisplayMessage(jigID, "--->" + msgStatPass, Color.Green);     //烧录完成
        }
        /// <summary>
        /// 下载失败操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowDLFAILResult(int ret, int jigID, DateTime startdt)
        {
            // The failure is counted before the message is built, so a later exception here does
            // not undo the count.
            CountDLFail(jigID);

            // Every failure line starts with msgID and a full-width colon.
            string errorMessage = msgID.ToString() + "：";
            string descInfo = string.Empty;                    //附加的描述信息
            if (gpsPlatform == MyEnum.GPSPlatform.UC6226)
            {
                // UC6226 return codes are mapped here instead of through GetReturnCodeMessage. Codes 1, 4
                // and 32 are connection failures, 64 is a firmware error and 128 is a flash erase
                // error. Anything else is reported as a format error, and the raw code is always
                // appended.
                switch (ret)
                {
                    case 1:
                    case 4:
                    case 32:
                        descInfo = msgDLFail_CONNECT1;
                        break;
                    case 64:
                        descInfo = msgDLFail_FW;
                        break;
                    case 128:
                        descInfo = msgDLFail_EraseFlash;
                        break;
                    default:
                        descInfo = msgDLFail_FORMAT;
                        break;
                }
                // For example, code 32 gives msgDLFail_CONNECT1 followed by "32" between
                // msgCodeOpen and msgCodeClose.
                errorMessage = errorMessage + descInfo + msgCodeOpen + ret.ToString() + msgCodeClose;
            }
            else
            {
                // The other platforms share the MTK code table. A null or empty text falls back to
                // msgErrorCode plus the raw number, so -1 with no table entry shows msgErrorCode
                // followed by "-1".
                descInfo = MTKHelper.GetReturnCodeMessage(ret);
                if (string.IsNullOrEmpty(descInfo))
                {
                    descInfo = msgErrorCode + ret.ToString();        //错误码
                }
                errorMessage = errorMessage + descInfo;
            }

            this.Invoke(new MethodInvoker(delegate
            {
                UpdateMessage(jigID, errorMessage);
            }));

            DisplayMessage(jigID, msgMonit1, Color.Red);
        }

        /// <summary>
        /// 断开USB
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopToStart(int jigID, bool isStopLoop = false)
        {
            // modPublic.StopToStart runs on the UI thread, and the worker waits for it to return.
            this.Invoke(new MethodInvoker(delegate
            {
                modPublic.StopToStart(jigID, isStopLoop);
            }));            
        }


        /// <summary>
        /// 下载固件的方式
        /// 参数3：波特率950200,2304000,460800
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int DownloadFWFunc(string daFilePath, string romFilePath, int portNum, DelegateStruct ds, 
            int jigID, UART_BAUDRATE baud = UART_BAUDRATE.UART_BAUD_460800)
        {
            #region 函数定义
            // These locals are filled only inside the lock below and are then passed by ref to
            // GPSDownload.
            MTKHelper.COM_PORT_SETTING comportPara;
            MTKHelper.FLASHTOOL_ARG _argFlashtool;
            MTKHelper.FLASHTOOL_DOWNLOAD_ARG downloadArg;

            MTKHelper.CALLBACK_BROM_WRITE_BUF_INIT _bromWriteBufInitDelegate;
            MTKHelper.CALLBACK_BROM_WRITE_BUF _bromWriteBufDelegate;
            MTKHelper.CALLBACK_BEFORE_PROCESS _beforeProcessDelegate;
            MTKHelper.CALLBACK_IN_BROM_STAGE _inBromStageDelegate;
            MTKHelper.CALLBACK_FLASH_DOWNLOAD_INIT _flashDownloadInitDelegate;
            MTKHelper.CALLBACK_FLASH_DOWNLOAD _flashDownloadDelegate;
            MTKHelper.CALLBACK_FLASH_FORMAT_INIT _flashFormatInitDelegate;
            MTKHelper.CALLBACK_FLASH_FORMAT _flashFormatDelegate;
            #endregion

            // Dispose in the finally block releases the helper whether the setup throws or
            // GPSDownload returns.
            MTKHelper mtkHelper = new MTKHelper();
            try
            {
                //块区化
                MTKHelper.DA_REPORT_T daReport = new MTKHelper.DA_REPORT_T();
                // lockThis makes jig threads take turns at loading and setup. The GPSDownload
                // calls sit outside the lock, so several jigs can flash at the same time.
                lock (lockThis)
                {
                    // The DA file, the scatter file from the startup folder and the ROM are loaded
                    // into the helper in this order, after which the packet length is set to 256.
                    mtkHelper.DALoad(daFilePath);
                    mtkHelper.DLLoadScatter(Path.Combine(Application.StartupPath, daConfigFileName));
                    mtkHelper.DLSetPacketLength(256);
                    mtkHelper.DLLoad(romFilePath);

                    // The baud comes from the caller and defaults to UART_BAUD_460800.
                    comportPara = mtkHelper.SetComPara(portNum, baud);

                    // The boot-ROM callbacks are taken from the jig's DelegateStruct. They go to
                    // SetFlashArg with chip type MT3301 and the form's own
                    // SetHighSpeedBaudrateFunc.
                    _bromWriteBufInitDelegate = ds.bromWriteBufInitDelegate;
                    _bromWriteBufDelegate = ds.bromWriteBufDelegate;
                    _beforeProcessDelegate = ds.beforeProcessDelegate;
                    _inBromStageDelegate = ds.inBromStageDelegate;

                    //DA 默认连接模式
                    _argFlashtool = mtkHelper.SetFlashArg(BBCHIP_TYPE.MT3301,
                            _bromWriteBufInitDelegate, _bromWriteBufDelegate,
                            _beforeProcessDelegate, new MTKHelper.CALLBACK_SET_HIGHSPEED_BAUDRATE(SetHighSpeedBaudrateFunc), _inBromStageDelegate);

                    _flashDownloadInitDelegate = ds.flashDownloadInitDelegate;
                    _flashDownloadDelegate = ds.flashDownloadDelegate;
                    _flashFormatInitDelegate = ds.flashFormatInitDelegate;
                    _flashFormatDelegate = ds.flashFormatDelegate;

                    downloadArg = mtkHelper.SetDownloadArg(_flashDownloadInitDelegate, _flashDownloadDelegate, _flashFormatInitDelegate, _flashFormatDelegate);
                    // The one-second pause is still inside the lock, so the next jig's setup waits
                    // as well.
                    System.Threading.Thread.Sleep(1000);
                }

                // A jig ID outside 1 to 4 returns -1 without flashing. Each jig passes its own
                // stop flag by ref, so a stop request for that jig reaches its running download.
                int ret = -1;
                if (jigID == 1)
                {
                    ret = mtkHelper.GPSDownload(ref comportPara, ref _argFlashtool, ref downloadArg, ref stopFlag1, ref daReport);
                }
                if (jigID == 2)
                {
                    ret = mtkHelper.GPSDownload(ref comportPara, ref _argFlashtool, ref downloadArg, ref stopFlag2, ref daReport);
                }
                if (jigID == 3)
                {
                    ret = mtkHelper.GPSDownload(ref comportPara, ref _argFlashtool, ref downloadArg, ref stopFlag3, ref daReport);
                }
                if (jigID == 4)
                {
                    ret = mtkHelper.GPSDownload(ref comportPara, ref _argFlashtool, ref downloadArg, ref stopFlag4, ref daReport);
                }
                return ret;
            }
            finally
            {
                if (mtkHelper != null)
                {
                    mtkHelper.Dispose();
                }
            }
        }
        #endregion
    }
}
