/*
 * Wraps two native handles, a download-agent handle and a download handle, and turns file paths
 * and options into the structures the native FlashDownload call takes. The constructor creates
 * both handles. DALoad loads the agent into daHandle, while DLLoadScatter, DLSetPacketLength and
 * DLLoad configure dlHandle. SetComPara, SetFlashArg and SetDownloadArg build the port, flash and
 * download argument structs, and the last two embed those same handles. GPSDownload then passes
 * all three structs by reference to FlashDownload, and the static helpers split a combined result
 * code into byte fields and map them to enum names.
 */
using System;
using System.Linq;
using System.Text;

namespace ObnoNor
{
    public partial class MTKHelper : IDisposable
    {
        /// <summary>
        /// Exposes the same handle SetFlashArg copies into da_handle; it is IntPtr.Zero until
        /// DA_Create writes it through its ref argument, and it changes whenever DACreate replaces
        /// it.
        /// </summary>
        public IntPtr DAHandle
        {
            get { return daHandle; }
        }

        public MTKHelper()
        {
            // Both handles start at zero and are passed by ref so the native create calls can
            // write the new handles back; the create calls' return codes are not examined.
            daHandle = IntPtr.Zero;
            dlHandle = IntPtr.Zero;

            DA_Create(ref daHandle);
            DL_Create(ref dlHandle);
        }

        /// <summary>
        /// Calling this after the constructor destroys the earlier handle before making a new one;
        /// ToInt32 throws OverflowException on a 64-bit process if the handle does not fit.
        /// </summary>
        public int DACreate()
        {
            DA_Destroy(ref daHandle);
            DA_Create(ref daHandle);
            return daHandle.ToInt32();
        }

        /// <summary>
        /// Same destroy-then-create pattern as DACreate, applied to dlHandle; the returned int is
        /// the handle value itself, not a status code.
        /// </summary>
        public int DLCreate()
        {
            DL_Destroy(ref dlHandle);
            DL_Create(ref dlHandle);
            return dlHandle.ToInt32();
        }

        public bool DALoad(string daFilePath)
        {
            // The start address is set on the handle before the file is loaded, and only the
            // load's result decides the return value.
            DA_SetStartAddr(daHandle, 0xC00);
            int ret = DA_LoadByFilepath(daHandle, daFilePath);

            // FTHND_RET keeps bits 8 to 15 without shifting, so a result of 0x00012345 is compared
            // as 0x2300 and all other bits are ignored; success means that value equals the
            // integer behind FTHND_OK.
            if (FTHND_RET(ret) == GetFTHNDReturnCode(FTHNDReturnCode.FTHND_OK))
            {
                return true;
            }
            return false;
        }

        public void DLLoadScatter(string scatterFilePath)
        {
            // The native return code is dropped, so this method gives no success indication.
            DL_LoadScatter(dlHandle, scatterFilePath);
        }

        public void DLSetPacketLength(ushort length)
        {
            // Applies to dlHandle, the handle SetDownloadArg later copies into dl_handle; the
            // native result is dropped here too.
            DL_SetPacketLength(dlHandle, length);
        }

        public bool DLLoad(string romFilePath)
        {
            // Both calls use ROM slot 0, which Dispose later unloads; the slot is enabled whatever
            // the load returned, and only the load's result is checked.
            int ret = DL_Rom_LoadByFilepath(dlHandle, 0, romFilePath);
            DL_Rom_SetEnableAttr(dlHandle, 0, _BOOL._TRUE);

            if (FTHND_RET(ret) == GetFTHNDReturnCode(FTHNDReturnCode.FTHND_OK))
            {
                return true;
            }
            return false;
        }

        public COM_PORT_SETTING SetComPara(int portNumber, UART_BAUDRATE baudrate)
        {
            COM_PORT_SETTING com_setting = new COM_PORT_SETTING();

            // GetBytes returns the int's bytes in machine order, so on a little-endian machine
            // index 0 is the low byte: port 3 gives 3, and port 259 (0x103) also gives 3. Because
            // number overlaps the first byte of handle, the rest of handle stays zero from the new
            // struct.
            com_setting.com.number = BitConverter.GetBytes(portNumber)[0];
            com_setting.baudrate = baudrate;
            // 0xFFFFFFF ms is 268,435,455 ms, about 74.6 hours, used for both read and write.
            com_setting.ms_read_timeout = 0xFFFFFFF;
            com_setting.ms_write_timeout = 0xFFFFFFF;

            return com_setting;
        }

        public FLASHTOOL_ARG SetFlashArg(BBCHIP_TYPE chipType, 
            CALLBACK_BROM_WRITE_BUF_INIT bromWriteBufInitDelegate, 
            CALLBACK_BROM_WRITE_BUF bromWriteBufDelegate,
            CALLBACK_BEFORE_PROCESS beforeProcessDelegate,
            CALLBACK_SET_HIGHSPEED_BAUDRATE setHighSpeedBaudrateDelegate,
            CALLBACK_IN_BROM_STAGE inBromStageDelegate)
        {
            FLASHTOOL_ARG flashArg = new FLASHTOOL_ARG();

            // The handle stored here is the one DALoad loaded the agent into, so this struct
            // refers to that agent.
            flashArg.da_handle = daHandle;

            flashArg.bbchip = chipType;
            flashArg.p_bbchip_name = null;  // only useful when setting BBCHIP_TYPE  as BBCHIP_TYPE_USER

            flashArg.ext_clock = EXT_CLOCK.EXT_13M;
            flashArg.m_speedup_brom_baudrate= _BOOL._TRUE;   // TRUE: Bump baudrate from 115200 to 921600 in BROM stage, FALSE: Keep BROM's baudrate 115200
            flashArg.p_bank0_mem_cfg = IntPtr.Zero;  // Only useful when setting BBCHIP_TYPE  as BBCHIP_TYPE_USER, ignore when BROM download
            flashArg.p_bank1_mem_cfg = IntPtr.Zero;  // Only useful when setting BBCHIP_TYPE  as BBCHIP_TYPE_USER, ignore when BROM download

            // Same 0xFFFFFFF millisecond value as the port timeouts; one start-command attempt and
            // one full baudrate sync pass are requested.
            flashArg.ms_boot_timeout = 0xFFFFFFF;
            flashArg.max_start_cmd_retry_count = 1;
            flashArg.m_baudrate_full_sync_count = 1;  // Baudrate full sync. count to improve the ratio of baudrate sync. from 115200 to 921600

            // The delegates are marshaled as function pointers, so the caller needs to keep the
            // delegate objects referenced for as long as native code may call them.
            flashArg.cb_download_da_init = bromWriteBufInitDelegate;
            flashArg.cb_download_da_init_arg = IntPtr.Zero;

            flashArg.cb_download_da = bromWriteBufDelegate;
            flashArg.cb_download_da_arg = IntPtr.Zero;

            flashArg.cb_before_process = beforeProcessDelegate;   // Do check and configuration preparation here.
            flashArg.cb_before_process_arg = IntPtr.Zero;

            flashArg.cb_set_high_speed_baudrate = setHighSpeedBaudrateDelegate;
            flashArg.cb_set_high_speed_baudrate_arg = IntPtr.Zero;

            flashArg.cb_in_brom_stage = inBromStageDelegate;   // Call back handler when BROM is sync.-ed.
            // The chip type enum is cast to int and wrapped as a pointer-sized value, so this
            // argument carries the chip type rather than an address.
            flashArg.cb_in_brom_stage_arg = new IntPtr((int)flashArg.bbchip);

            return flashArg;
        }

        public FLASHTOOL_DOWNLOAD_ARG SetDownloadArg(CALLBACK_FLASH_DOWNLOAD_INIT flashDownloadInitDelegate,
            CALLBACK_FLASH_DOWNLOAD flashDownloadDelegate,
            CALLBACK_FLASH_FORMAT_INIT flashFormatInitDelegate,
            CALLBACK_FLASH_FORMAT flashFormatDelegate)
        {
            FLASHTOOL_DOWNLOAD_ARG dl_arg = new FLASHTOOL_DOWNLOAD_ARG();

            // The download handle configured by DLLoadScatter, DLSetPacketLength and DLLoad is the
            // one this struct carries.
            dl_arg.dl_handle = dlHandle;  // For Download Agent

            // Settings about call back function
            dl_arg.cb_download_flash_init = flashDownloadInitDelegate;
            dl_arg.cb_download_flash_init_arg = IntPtr.Zero;

            dl_arg.download_accuracy = ACCURACY.ACCURACY_AUTO;

            dl_arg.cb_download_flash = flashDownloadDelegate;
            dl_arg.cb_download_flash_arg = IntPtr.Zero;

            dl_arg.cb_format_report_init = flashFormatInitDelegate;
            dl_arg.cb_format_report_init_arg = IntPtr.Zero;

            dl_arg.cb_format_report = flashFormatDelegate;
            dl_arg.cb_format_report_arg = IntPtr.Zero;


            // Download Option
            dl_arg.enable_tgt_res_layout_check = _BOOL._TRUE;
            dl_arg.enable_bbchip_eco_check = _BOOL._TRUE;

            // Format FAT
            dl_arg.enable_fat_format = _BOOL._FALSE;
            dl_arg.fmt_fat.option = FORMAT_FAT_OPTION.FORMAT_FAT_AUTO;
            dl_arg.fmt_fat.fat_begin_addr = 0;  // It's useless, because we set the format FAT option as AUTO.
            dl_arg.fmt_fat.fat_length = 0x100000;   // It's useless, because we set the format FAT option as AUTO.

            // Watch Dog Timer (WDT)
            dl_arg.enable_wdt_timeout = _BOOL._FALSE;  // WDT is disabled when DA is running
            // rom_info is never assigned here, so it keeps the zeroed values of the new struct.
            dl_arg.ms_wdt_timeout_interval = 0;
            return dl_arg;
        }

        public int GPSDownload(ref COM_PORT_SETTING cps, ref FLASHTOOL_ARG fArg, ref FLASHTOOL_DOWNLOAD_ARG fdArg, ref int stopFlag, ref DA_REPORT_T daReport)
        {
            // Passes all three structs by reference along with the stop flag and the report; the
            // returned int is a packed code to split with FT_RET, FTHND_RET and BROM_RET or to
            // name with GetReturnCodeMessage.
            return FlashDownload(ref cps, ref fArg, ref fdArg, ref stopFlag, ref daReport);
        }

        #region Static Methods
        public static int FT_RET(int ret)
        {
            // Keeps the low byte only: 0x00012345 gives 0x45.
            return ret & 0xFF;
        }

        public static int GetFTReturnCode(FTReturnCode code)
        {
            // Round-trips the enum member through its name, which yields that member's integer
            // value, the value the masked result is compared against.
            return (int)Enum.Parse(typeof(FTReturnCode), code.ToString(), true);
        }

        public static int FTHND_RET(int ret)
        {
            // Keeps bits 8 to 15 without shifting, so 0x00012345 gives 0x2300.
            return ret & 0xFF00;
        }

        public static int GetFTHNDReturnCode(FTHNDReturnCode code)
        {
            return (int)Enum.Parse(typeof(FTHNDReturnCode), code.ToString(), true);
        }

        public static int BROM_RET(int ret)
        {
            // Keeps bits 16 to 23 without shifting: 0x00012345 gives 0x010000.
            return ret & 0xFF0000;
        }

        public static int GetBromReturnCode(BromReturnCode code)
        {
            return (int)Enum.Parse(typeof(BromReturnCode), code.ToString(), true);
        }

        public static string GetReturnCodeMessage(int value)
        {
            string message = null;
            // Tries the low byte as an FTReturnCode name first; only if that has no name is the
            // unshifted bits 16 to 23 value looked up in BromReturnCode. Bits 8 to 15 are never
            // consulted, and null comes back when neither enum has a member with that value.
            message = Enum.GetName(typeof(FTReturnCode), FT_RET(value));
            if (message == null || message == string.Empty)
            {
                message = Enum.GetName(typeof(BromReturnCode), BROM_RET(value));
            }
            return message;
        }
        #endregion
    }
}
