/*
 * Declares the nested types MainForm uses for flashing and barcode checks: three delegate
 * signatures for asynchronous work, a struct bundling MTKHelper callback delegates, a parameter
 * struct for one download call, and an enum of barcode check results. DownloadFuncPara holds a
 * DelegateStruct by value, so a download routine receives its callbacks together with port, baud
 * and jig settings in one argument.
 */
using System.Windows.Forms;
using FBupdate;

using MyNI;
using System.Runtime.CompilerServices;
using NLog;

namespace ObnoNor
{
    public partial class MainForm : Form, IMessageFilter
    {
        public delegate void AsyncALLYSTARDelegateSelect(object objectpara);

        public delegate void AsyncGokeDelegateSelect(object objectpara);

        public delegate void AsyncDelegateSelect(int iChannelNo);

        /// <summary>
        /// A default instance has every callback field null, because a struct starts zeroed and no
        /// constructor sets them.
        /// </summary>
        public struct DelegateStruct
        {
            public MTKHelper.CALLBACK_BROM_WRITE_BUF_INIT bromWriteBufInitDelegate;

            public MTKHelper.CALLBACK_BROM_WRITE_BUF bromWriteBufDelegate;

            public MTKHelper.CALLBACK_BEFORE_PROCESS beforeProcessDelegate;

            public MTKHelper.CALLBACK_SET_HIGHSPEED_BAUDRATE setHighSpeedDelegate;

            public MTKHelper.CALLBACK_IN_BROM_STAGE inBromStageDelegate;

            public MTKHelper.CALLBACK_FLASH_DOWNLOAD_INIT flashDownloadInitDelegate;

            public MTKHelper.CALLBACK_FLASH_DOWNLOAD flashDownloadDelegate;

            public MTKHelper.CALLBACK_FLASH_FORMAT_INIT flashFormatInitDelegate;

            public MTKHelper.CALLBACK_FLASH_FORMAT flashFormatDelegate;
        }

        public struct DownloadFuncPara
        {
            public int portNum;

            public pdelegate cb;

            public DelegateStruct ds;

            public UART_BAUDRATE baud;

            /// <summary>
            /// Plain integer baud value, kept separately from the UART_BAUDRATE enum field baud.
            /// </summary>
            public int gokedownloadbaud;
            public int jigID;
        }
        /// <summary>
        /// Zero means the barcode check passed, and values 1 to 7 each name a distinct failure,
        /// from scanning problems to work order and station mismatches.
        /// </summary>
        private enum CheckCodeErrorInfo {

            /// <summary>
            /// 条码检查完成
            /// </summary>
            条码检查完成 = 0,

            /// <summary>
            /// 扫码失败
            /// </summary>
            扫码失败 = 1,

            /// <summary>
            /// 扫码枪设置有误
            /// </summary>
            扫码枪设置有误 = 2,
            /// <summary>
            /// 模块位置放置不正确
            /// </summary>
            模块位置放置不正确 = 3,
            /// <summary>
            /// 数据库查询工单号失败
            /// </summary>
            数据库查询工单号失败 = 4,
            /// <summary>
            /// 模块所属工单与提供的工单不一致
            /// </summary>
            模块所属工单与提供的工单不一致 = 5,
            /// <summary>
            /// 模块无需测试该站位
            /// </summary>
            模块无需测试该站位 = 6,
            /// <summary>
            /// 模块不允许测试该站位
            /// </summary>
            模块不允许测试该站位 = 7

        }
    }
}
