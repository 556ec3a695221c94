/*
 * Declares the native interop used to build and run a download: sequential structures that mirror
 * native layouts field for field, stdcall delegate types whose instances go into those structures
 * as callbacks, and extern entry points, mostly in brom_dll.dll. The class owns two native
 * handles, created and loaded through these externs, and Dispose releases them by unloading before
 * destroying. Fixed-size string and array fields are marshaled inline, so their SizeConst values
 * set the native sizes and every later field offset.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace ObnoNor
{
    public partial class MTKHelper : IDisposable
    {
        #region Structure

        /// <summary>
        /// Pack=1 plus the default ANSI character set makes this a 513-byte inline buffer; a longer
        /// string is cut to 512 characters plus a terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct ROM_File_Path
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 513)]
            public string romFilePath;
        }

        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct Region_Name
        {
            /// <summary>
            /// Same inline scheme as ROM_File_Path, sized at 129 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
            public string regionName;
        }

        public struct BootRegionSetting
        {
            public Alignment alignment;
            /// <summary>
            /// ByValArray embeds 35 entries inline, so the managed array must hold exactly 35
            /// elements when the struct is marshaled; the same count applies to every region
            /// setting below.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.ByValTStr)]
            public ROM_File_Path[] romFilePath;  // support multibile BIN
        }

        public struct ControlBlockRegionSetting
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.ByValTStr)]
            public ROM_File_Path[] romFilePath;  // support multibile BIN
        }

        public struct MainRegionSetting
        {
            public Alignment alignment;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.ByValTStr)]
            public ROM_File_Path[] romFilePath;  // support multibile BIN
        }

        public struct FileSystemRegionSetting
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.ByValTStr)]
            public ROM_File_Path[] romFilePath;  // support multibile BIN
        }

        public struct PartitionSetting
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
            public string partitionName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 513)]
            public string romFilePath;
            /// <summary>
            /// loadAddr and partitionType follow the two inline strings, so their native offsets
            /// depend on the 129 and 513 sizes staying as they are.
            /// </summary>
            public uint loadAddr;
            public PartitionType partitionType;
        }

        public struct LinuxPartitionSetting
        {
            public uint bmt_pool_address; 
            /// <summary>
            /// Holds 35 whole PartitionSetting entries inline after the pool address.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.Struct)]
            public PartitionSetting[] partition;
        }

        public struct RawRegionSetting
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.ByValTStr)]
            public ROM_File_Path[] romFilePath;  // support multibile BIN
        }

        public struct GPSRegionSetting
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.ByValTStr)]
            public ROM_File_Path[] romFilePath;  // support multibile BIN
        }

        public struct ROMSetting_v01
        {
            /// <summary>
            /// numValidEntries is followed by three 35-slot inline arrays, and isOffset marshals
            /// each _BOOL as a 4-byte integer.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)] 
            public uint numValidEntries;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.ByValTStr)]
            public Region_Name[] regionName;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.I4)]
            public uint[] loadAddr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 35, ArraySubType = UnmanagedType.I4)]
            public _BOOL[] isOffset;
        }

        public struct ROMSetting_v02
        {
            public BBCHIP_TYPE chipType;
            public BootRegionSetting bootRegion;
            public ControlBlockRegionSetting controlBlockRegion;
            public MainRegionSetting mainRegion;
            public FileSystemRegionSetting fileSystemRegion;
            public LinuxPartitionSetting linuxRegion;
            public RawRegionSetting rawRegion;
            public GPSRegionSetting gpsRegion;
        }
        
        [StructLayout(LayoutKind.Explicit)]
        public struct UROMSetting_v
        {
            /// <summary>
            /// Both views start at offset 0 and share the same bytes, so writing one variant
            /// overwrites the other.
            /// </summary>
            [FieldOffset(0)]
            public ROMSetting_v01 v01;
            [FieldOffset(0)]
            public ROMSetting_v02 v02;
        }

        public struct ROMSetting
        {
            public uint version;
            public UROMSetting_v v;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct COM_PORT_HANDLE
        {
            /// <summary>
            /// number and handle overlap, so the struct is pointer-sized and setting number changes
            /// only the first byte of handle; SetComPara relies on the remaining bytes being zero.
            /// </summary>
            [FieldOffset(0)]
            public byte number;
            [FieldOffset(0)]
            public IntPtr handle;
        };

        public struct COM_PORT_SETTING
        {
            public COM_PORT_HANDLE com;
            public UART_BAUDRATE baudrate;

            public uint ms_read_timeout; 
            public uint ms_write_timeout;
        }

        public struct DA_INFO
        {
            /// <summary>
            /// A 256-byte inline ANSI path followed by a buffer pointer and its length;
            /// FLASHTOOL_ARG embeds this struct whole, and SetFlashArg leaves it zeroed.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string filepath; 
            public uint start_addr;
            public IntPtr buf;
            public uint buf_len; 
        }

        public struct ROM_INFO 
        { 
            /// <summary>
            /// Inline name of 64 bytes and path of 256 bytes; FLASHTOOL_DOWNLOAD_ARG embeds one
            /// ROM_INFO, which SetDownloadArg leaves at default values.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] 
            public string name; 
            public uint region_addr; 
            
            public REGION_ADDR_TYPE addr_type; 
 
            // Address and size  
            public uint begin_addr; 
            public uint end_addr; 
            
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] 
            public string filepath; 
            public uint filesize; 
 
            public ushort index; 
            
            public ROM_TYPE rom_type; 
            public _BOOL enable; 
        }

        public struct DA_REPORT_T
        {
            /// <summary>
            /// Expected and actual agent version bytes are kept separately; this struct is passed
            /// by reference to FlashDownload and to CALLBACK_BEFORE_PROCESS.
            /// </summary>
            public byte expected_da_major_ver;
            public byte expected_da_minor_ver; 
            
            public byte da_major_ver; 
            public byte da_minor_ver; 
            public DEVICE_INFO flash_device_id;

            public uint flash_size;
            public uint fat_begin_addr;
            public uint fat_length;
            public uint ext_sram_size; 
        }

        public struct FORMAT_FAT_CONFIG_T 
        { 
            public FORMAT_FAT_OPTION option; 
            public uint fat_begin_addr; 
            public uint fat_length; 
        }

        public struct FLASHTOOL_ARG
        {
            /// <summary>
            /// Field order here is the native layout order, so reordering fields or changing their
            /// types shifts every later offset; delegate fields marshal as function pointers and
            /// p_bbchip_name as a pointer to an ANSI string, a null pointer when SetFlashArg leaves
            /// it null.
            /// </summary>
            public BBCHIP_TYPE bbchip; 
            public EXT_CLOCK ext_clock;
 
            public IntPtr p_bank0_mem_cfg; 
            public IntPtr p_bank1_mem_cfg; 
 
            public IntPtr da_handle; 
 
            public CALLBACK_BROM_WRITE_BUF_INIT  cb_download_da_init; 
            public IntPtr cb_download_da_init_arg; 
 
            public CALLBACK_BROM_WRITE_BUF       cb_download_da; 
            public IntPtr cb_download_da_arg; 
 
            public CALLBACK_BEFORE_PROCESS       cb_before_process; 
            public IntPtr cb_before_process_arg; 
 
            public CALLBACK_SET_HIGHSPEED_BAUDRATE cb_set_high_speed_baudrate;
            public IntPtr cb_set_high_speed_baudrate_arg; 
 
            public uint ms_boot_timeout; 
            public uint max_start_cmd_retry_count; 
 
            public DA_INFO da_info; 
            [MarshalAs(UnmanagedType.LPStr)]
            public string p_bbchip_name; 
            public CALLBACK_IN_BROM_STAGE cb_in_brom_stage; 
            public IntPtr cb_in_brom_stage_arg; 
            public byte m_baudrate_full_sync_count; 
            public _BOOL m_speedup_brom_baudrate;
        };

        public struct FLASHTOOL_DOWNLOAD_ARG 
        { 
            /// <summary>
            /// Same ordering rule as FLASHTOOL_ARG; each callback is followed by its own
            /// pointer-sized argument, and SetDownloadArg sets every one of them to IntPtr.Zero.
            /// </summary>
            public IntPtr dl_handle; 
            
            // Call before download first byte 
            public CALLBACK_FLASH_DOWNLOAD_INIT cb_download_flash_init; 
            public IntPtr cb_download_flash_init_arg; 
 
            // Download acccuracy 
            public ACCURACY download_accuracy; // New, could let user to control download accuracy 
            
            // Call after download first byte 
            public CALLBACK_FLASH_DOWNLOAD cb_download_flash; 
            public IntPtr cb_download_flash_arg; 
 
            // Call before format first byte 
            public CALLBACK_FLASH_FORMAT_INIT cb_format_report_init; 
            public IntPtr cb_format_report_init_arg; 
 
            // Call after format first byte 
            public CALLBACK_FLASH_FORMAT cb_format_report; 
            public IntPtr cb_format_report_arg; 

            // Target resource layout 
            public ROM_INFO rom_info;
            public _BOOL enable_tgt_res_layout_check;
            // BBCHIP eco 
            public _BOOL enable_bbchip_eco_check;

            // Format FAT 
            public _BOOL enable_fat_format;
            public FORMAT_FAT_CONFIG_T fmt_fat;

            // Watch Dog Timer  
            public _BOOL enable_wdt_timeout; 
            /// <summary>
            /// A ushort, unlike the uint timeouts elsewhere, so the interval tops out at 65,535 ms.
            /// </summary>
            public ushort ms_wdt_timeout_interval; 
        };

        #endregion
        #region Callback Function

        /// <summary>
        /// Every callback type here uses StdCall and returns an int to native code; the IntPtr
        /// usr_arg parameter has the same type as the pointer-sized arg fields placed next to each
        /// callback in the argument structs.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_BEFORE_PROCESS(ref DA_REPORT_T p_da_report, IntPtr usr_arg);
        
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_BROM_WRITE_BUF(byte finished_percentage, uint sent_bytes, uint total_bytes, IntPtr usr_arg);
        
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_BROM_WRITE_BUF_INIT(IntPtr usr_arg);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_FLASH_DOWNLOAD(byte finished_percentage, uint sent_bytes, uint total_bytes, IntPtr usr_arg); 

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_FLASH_DOWNLOAD_INIT(IntPtr usr_arg);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_FLASH_FORMAT(byte finished_percentage, IntPtr usr_arg);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_FLASH_FORMAT_INIT(IntPtr usr_arg); 

        /// <summary>
        /// SetFlashArg fills the matching cb_in_brom_stage_arg field with the chip type cast to a
        /// pointer-sized value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_IN_BROM_STAGE(uint brom_handle, IntPtr hCOM, IntPtr usr_arg);

        /// <summary>
        /// p_baudrate is passed by ref, so the callback can write a baudrate value back to its
        /// native caller.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int CALLBACK_SET_HIGHSPEED_BAUDRATE(byte BaudrateId, ref uint p_baudrate, IntPtr usr_arg);

        #endregion
        #region Private Method Declaration

        /// <summary>
        /// These imports use the default platform calling convention and ANSI strings; the create
        /// and destroy calls take the handle by ref so native code can write it back.
        /// </summary>
        [DllImport("brom_dll.dll")]
        static extern int DA_Create(ref IntPtr daHandle);

        [DllImport("brom_dll.dll")]
        static extern int DA_Destroy(ref IntPtr daHandle);

        [DllImport("brom_dll.dll")]
        static extern int DA_IsReady(IntPtr daHandle, ref DA_INFO daInfo, _BOOL checkIfUpdated);

        [DllImport("brom_dll.dll")]
        static extern int DA_SetStartAddr(IntPtr daHandle, uint daStartAddr);

        [DllImport("brom_dll.dll")]
        static extern int DA_LoadByFilepath(IntPtr daHandle, [MarshalAs(UnmanagedType.LPStr), In] string daFilePath);

        [DllImport("brom_dll.dll")]
        static extern int DA_Unload(IntPtr daHandle);

        [DllImport("brom_dll.dll")]
        static extern int DL_Create(ref IntPtr dlHandle);

        [DllImport("brom_dll.dll")]
        static extern int DL_IsReady(IntPtr dlHandle, ref ROM_INFO p_rom_info, _BOOL checkIfUpdated);

        [DllImport("brom_dll.dll")]
        static extern int DL_Rom_Unload(IntPtr dlHandle, UInt16 index);

        [DllImport("brom_dll.dll")]
        static extern int DL_Destroy(ref IntPtr dlHandle);

        [DllImport("brom_dll.dll")]
        static extern int DL_LoadScatter(IntPtr dlHandle, [MarshalAs(UnmanagedType.LPStr), In] string scatterFilePath);

        [DllImport("brom_dll.dll")]
        static extern int DL_SetPacketLength(IntPtr dlHandle, ushort length);

        [DllImport("brom_dll.dll")]
        static extern int DL_Rom_LoadByFilepath(IntPtr dlHandle, UInt16 index, [MarshalAs(UnmanagedType.LPStr), In] string romFilePath);

        [DllImport("brom_dll.dll")]
        static extern int DL_Rom_SetEnableAttr(IntPtr dlHandle, UInt16 index, _BOOL attr);

        /// <summary>
        /// By-ref arguments are marshaled in and out, so native changes to the structs, the stop
        /// flag and the report are visible to the caller after the call returns.
        /// </summary>
        [DllImport("brom_dll.dll")]
        static extern int FlashDownload(
            ref COM_PORT_SETTING p_com_setting,
            ref FLASHTOOL_ARG p_arg,
            ref FLASHTOOL_DOWNLOAD_ARG p_dl_arg,
            ref int p_stopflag,
            ref DA_REPORT_T p_da_report);

        /// <summary>
        /// Imported from brom.dll, not brom_dll.dll; the path string marshals as ANSI and
        /// romSetting is copied in and back out.
        /// </summary>
        [DllImport("brom.dll")]
        static extern int GetROMSetting(string cfgFilePath, 
            [In, Out]ref ROMSetting romSetting, IntPtr dlHandle);

        /// <summary>
        /// These three entry points load from a fixed full path rather than through the DLL search
        /// order; the two Cdecl ones return bool, which the marshaler reads as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(@"E:\Project\MTKLibrary\test\MTKLib\Debug\MTKLib.dll")]
        public static extern int getCTestInstance();

        [DllImport(@"E:\Project\MTKLibrary\test\MTKLib\Debug\MTKLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool LOAD_DA_FILE(string wcp_DA_File_Path);

        [DllImport(@"E:\Project\MTKLibrary\test\MTKLib\Debug\MTKLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool LOAD_SCAT_FILE(string scat_File_Path);
        #endregion

        #region Fields
        /// <summary>
        /// Set by Dispose(bool) so the native handles are released only once.
        /// </summary>
        bool IsDisposed = false;
        /// <summary>
        /// Owned by this instance: created in the constructor, replaced by DACreate and DLCreate,
        /// copied into the argument structs, and destroyed in Dispose.
        /// </summary>
        IntPtr daHandle = IntPtr.Zero;
        IntPtr dlHandle = IntPtr.Zero;
        #endregion

        #region Dispose
        //Implement IDisposable.
        //Do not make this method virtual.
        //A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // Take this object off the finalization queue.
            GC.SuppressFinalize(this);
        }

        // Unloads and destroys the native download agent and download handles once.
        protected void Dispose(bool Disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.IsDisposed)
            {
                // Unloading comes before destroying for both handles; ROM slot 0 is the only slot
                // DLLoad uses. The Disposing argument is never read, so both dispose paths release
                // the handles.
                DA_Unload(daHandle);
                DL_Rom_Unload(dlHandle, 0);
                DA_Destroy(ref daHandle);
                DL_Destroy(ref dlHandle);
            }
            // Set outside the check, so repeat calls keep it true and skip the native calls.
            IsDisposed = true;
        }
        #endregion
    }
}
