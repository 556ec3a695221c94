/*
 * Wraps the native IQmeasure.dll in C# methods that each call one cdecl export and turn its
 * integer status into true or a thrown Exception. Private extern declarations hold the raw
 * signatures. The public wrappers pass their arguments straight through and compare the result
 * with ERR_OK (zero). Any other code throws an Exception whose message is the error enum's member
 * name, from GetErrorStr. The class has no fields, so any session, configuration or capture state
 * lives inside the native library, and no call order is tracked or enforced here.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;


namespace MyNI
{
    /// <summary>
    /// Not static, so it can be instantiated; only the two instance methods,
    /// LP_GetVectorMeasurement and LP_Agc, need an instance, and every other method is static.
    /// </summary>
    public class IQmeasureHelper
    {
        #region 參數類別

        /// <summary>
        /// Implicit values follow declaration order, from ALC_MANUAL as 0 to
        /// ALC_MANUAL_HIGH_PRECISION as 3.
        /// </summary>
        private enum IQAPI_ALC_MODES
        {
            ALC_MANUAL,
            ALC_AUTO_ON_TIMEOUT,
            ALC_OFF,
            ALC_MANUAL_HIGH_PRECISION,

        };

        /// <summary>
        /// Numbering starts at 1, so PORT_LEFT is 2, PORT_RIGHT 3 and PORT_BB 4. The port
        /// parameters of SetVSG, SetVsa and the others are plain ints, so nothing in this class
        /// converts to or checks against these members.
        /// </summary>
        private enum IQAPI_PORT_ENUM
        {
            PORT_OFF = 1,
            PORT_LEFT,
            PORT_RIGHT,
            PORT_BB,
        }

        /// <summary>
        /// Public because VsaDataCapture takes it; it reaches the library as its underlying int, so
        /// BLOCKING is 0, ARM_TRIGGER 1 and CHECK_DATA 2.
        /// </summary>
        public enum IQMEASURE_CAPTURE_NONBLOCKING_STATES
        {
            BLOCKING,
            ARM_TRIGGER,
            CHECK_DATA,
        };

        /// <summary>
        /// GetErrorStr names native status codes by casting them to this enum, so each member's
        /// position is its code: ERR_OK is 0, ERR_NO_CONNECTION 1, ERR_CAPTURE_FAILED 8 and
        /// ERR_INIT_GLOBAL_DATA_FAILED 116. Inserting, removing or reordering a member shifts every
        /// later value, and thrown messages would then name the wrong error.
        /// </summary>
        private enum IQMEASURE_ERROR_CODES
        {
            /// <summary>
            /// Every wrapper treats only this value as success.
            /// </summary>
            ERR_OK = 0,

            ERR_NO_CONNECTION,
            ERR_NOT_INITIALIZED,
            ERR_SAVE_WAVE_FAILED,
            ERR_LOAD_WAVE_FAILED,
            ERR_SET_TX_FAILED,
            ERR_SET_WAVE_FAILED,
            ERR_SET_RX_FAILED,
            ERR_CAPTURE_FAILED,
            ERR_NO_CAPTURE_DATA,
            ERR_VSA_NUM_OUT_OF_RANGE,
            ERR_ANALYSIS_FAILED,
            ERR_NO_VALID_ANALYSIS,
            ERR_VSG_PORT_IS_OFF,
            ERR_NO_MOD_FILE_LOADED,
            ERR_NO_CONT_FOR_MULTI_SEGMENT,
            ERR_MEASUREMENT_NAME_NOT_FOUND,
            ERR_INVALID_ANALYSIS_TYPE,
            ERR_NO_ANALYSIS_RESULT_AVAILABLE,
            ERR_NO_MEASUREMENT_RESULT,
            ERR_INVALID_IP_ADDRESS,
            ERR_GENERAL_ERR,
            ERR_TX_NOT_DONE,
            ERR_SET_TOKEN_FAILED,
            ERR_TOKEN_RETRIEVAL_TIMEDOUT,
            ERR_GET_TOKEN_FAILED,
            ERR_INVALID_CAPTURE_INDEX,
            ERR_VSG_POWER_EXCEED_LIMIT,
            ERR_ANALYSIS_NULL_POINTER,
            ERR_ANALYSIS_UNSUPPORTED_PARAM_NAME,
            ERR_ANALYSIS_INVALID_PARAM_VALUE,
            ERR_INVALID_DATA_CAPTURE_RANGE,
            ERR_DATARATE_DOES_NOT_EXIST,
            ERR_BUFFER_OVERFLOW,
            ERR_SET_PATH_NOT_DONE,
            ERR_FM_NOT_INITIALIZED,
            ERR_FM_SET_TX_FAILED,
            ERR_FM_GET_TX_FAILED,
            ERR_FM_SET_AUDIO_TONE_FAILED,
            ERR_FM_GET_AUDIO_TONE_FAILED,
            ERR_FM_NO_CAPTURE_DATA,
            ERR_FM_VSA_CAPTURE_FAILED,
            ERR_FM_SET_RX_FAILED,
            ERR_FM_GET_RX_FAILED,
            ERR_FM_ANALYSIS_FAILED,
            ERR_FM_CAPTURE_AUDIO_FAILED,
            ERR_FM_GENERATE_AUDIO_FAILED,
            ERR_FM_QUERY_AIM_FAILED,
            ERR_FM_SAVE_WAV_AUDIO_FAILED,
            ERR_FM_PLAY_AUDIO_FAILED,
            ERR_FM_LOAD_AUDIO_FAILED,
            ERR_FM_STOP_AUDIO_PLAY_FAILED,
            ERR_GPS,
            ERR_SET_MULTI_THREAD_FAILED,
            ERR_UNKNOWN_TESTER_TYPE,
            ERR_WRONG_TESTER_TYPE,
            ERR_INVALID_TESTER_CONTROL,
            ERR_NO_RESPONSE_FROM_TESTER,
            ERR_MPTA_NOT_ENABLE,
            ERR_MPTA_NOT_DISENABLE,
            ERR_MPTA_SET_TXRX,
            ERR_MPTA_CAPTURE_FAILED,
            ERR_INVALID_TEST_TYPE,
            ERR_INVALID_SEQUENCE_NUM,
            ERR_TX_RX_FREQ_NOT_EQUAL,
            ERR_INVALID_RF_PORT_SETTING,
            ERR_INVALID_PACKET_COUNT,
            ERR_NOT_SUPPORTED_RF_MODE,
            ERR_EMPTY_WAVEFORM_NAME,
            ERR_ZERO_WAVEFROM_SIZE,
            ERR_NOT_DEFINED_CHANGE_DIRECTION_TIME,
            ERR_WRONG_EXEC_PARAM_SIZE,
            ERR_INVALID_PACKET_TYPE,
            ERR_INVALID_MODULATION,
            ERR_NOT_ENOUGH_RETURN_ACK,
            ERR_INVALID_PARAM_SETTING,
            ERR_UNKNOWN,
            ERR_FUNCTION_NOT_SUPPROTED,
            ERR_VSG_TRANSMIT_PKT_NOT_FINISHED,
            ERR_SET_VSG_POWER_STATE_FAILED,
            ERR_VSG_PLAY_WAVE_FAILED,
            ERR_WAVEFORM_NOT_EXISTED_IN_TESTER,
            ERR_INVALID_HANDLE,
            ERR_CANNOT_FIND_TESTER_FOLDER,
            ERR_WAVEFORM_NOT_FOUND,
            ERR_SET_VSA_VSG_SEPARATION_FAILED,
            ERR_NO_VALUE_DEFINED,
            ERR_WRONG_SCPI_RETURN_SIZE,
            ERR_NAV_ACTIVATE_FAILED,
            ERR_NAV_DEACTIVATE_FAILED,
            ERR_NAV_SET_CONTINUE_WAVE_FAILED,
            ERR_NAV_SET_MODULATE_MODE_FAILED,
            ERR_NAV_SET_TIME_OF_WEEK_FAILED,
            ERR_NAV_SET_GLONASS_CHANNEL_FAILED,
            ERR_NAV_SET_POWER_FAILED,
            ERR_NAV_LOAD_SCENARIO_FILE_FAILED,
            ERR_NAV_PLAY_SCENARIO_FILE_FAILED,
            ERR_INVALID_FREQ_BAND,
            ERR_OPEN_FILE_FAILD,
            ERR_NOT_SUPPORTED_TECHNOLOGY,
            ERR_IQLINK_DISASSOCIATE_FAILED,
            ERR_IQLINK_SET_TCP_FAILED,
            ERR_IQLINK_SET_UDP_FAILED,
            ERR_IQLINK_SET_AP_FAILED,
            ERR_IQLINK_SET_AP_OUT_OF_RANGE,
            ERR_IQLINK_UPLINK_FAILED,
            ERR_IQLINK_DOWNLINK_FAILED,
            ERR_IQLINK_PER_FAILED,
            ERR_IQLINK_PORT_ENABLE_FAILED,
            ERR_IQLINK_SET_PATH_LOSS_FAILED,
            ERR_IQLINK_SET_IPERF_FAILED,
            ERR_IQLINK_TX_POWER_FAILED,
            ERR_IQLINK_SET_RXPER_ACK_FAILED,
            ERR_IQLINK_SET_DUT_AP_FAILED,
            ERR_IQLINK_DUT_NOT_CONNECTED,
            ERR_MODULE_DEF_NOT_SUPPORTED,
            ERR_INIT_GLOBAL_DATA_FAILED,

        };

        /// <summary>
        /// Reaches the GPS channel externs as its underlying int, so IQV_GPS_CHANNEL_NUMBER_1 is
        /// sent as 0 and IQV_GPS_CHANNEL_NUMBER_6 as 5.
        /// </summary>
        public enum IQV_GPS_CHANNEL_NUMBER
        {
            IQV_GPS_CHANNEL_NUMBER_1,
            IQV_GPS_CHANNEL_NUMBER_2,
            IQV_GPS_CHANNEL_NUMBER_3,
            IQV_GPS_CHANNEL_NUMBER_4,
            IQV_GPS_CHANNEL_NUMBER_5,
            IQV_GPS_CHANNEL_NUMBER_6,
        }

        /// <summary>
        /// Init casts the chosen member to int, so the trailing comments give the number the
        /// library receives; these numbers hold only while the members keep this order.
        /// </summary>
        public enum IQTESTER_TYPE
        {
            IQTYPE_2010,  //0
            IQTYPE_XEL,   //1
            IQTYPE_NFC,   //2
            IQTYPE_XEL_M,   //3
            IQTYPE_XEL_M8B,   //4
            IQTYPE_XEL_M16,   //5
            IQTYPE_XEL_M16_IQBEAM,   //6
            IQTYPE_XEL_M6,   //7
            IQTYPE_XEL_M8,   //8
            IQTYPE_XEL_80,   //9
            IQTYPE_XEL_160,  //10
            IQTYPE_XEL_280,  //11
            IQTYPE_Z,   //12
            IQTYPE_LINK,   //13
            IQTYPE_NFC_PLUS,   //14
            IQTYPE_XEL_M8W,   //15
            IQTYPE_XEL_M16W,   //16
        };

        /// <summary>
        /// Marshaled as an int in both directions. GPSGetChannelInfo receives it by ref, and a C#
        /// enum can hold any int, so a value other than 0 or 1 written by the library lands in the
        /// variable as an unnamed value.
        /// </summary>
        public enum IQV_GPS_MODULATION_STATE
        {
            IQV_MODULATION_STATE_OFF,    //0
            IQV_MODULATION_STATE_ON,     //1
        }

        /// <summary>
        /// GPSLoadScenarioFile sends this as an int, 0 for IQV_TRIGGER_STATE_INT and 1 for
        /// IQV_TRIGGER_STATE_EXT.
        /// </summary>
        public enum IQV_GPS_TRIGGER_STATE
        {
            IQV_TRIGGER_STATE_INT,   //0
            IQV_TRIGGER_STATE_EXT,   //1
        }

        /// <summary>
        /// ANALYSIS_MAX_NUM has value 17, which equals the number of analysis kinds declared before
        /// it; it counts them rather than naming one.
        /// </summary>
        private enum LP_ANALYSIS_TYPE_ENUM
        {
            ANALYSIS_80211AG,
            ANALYSIS_80211B,
            ANALYSIS_MIMO,
            ANALYSIS_POWER,
            ANALYSIS_FFT,
            ANALYSIS_CCDF,
            ANALYSIS_CW,
            ANALYSIS_WAVE,
            ANALYSIS_SIDELOBE,
            ANALYSIS_POWERRAMPOFDM,
            ANALYSIS_POWERRAMP80211B,
            ANALYSIS_BLUETOOTH,
            ANALYSIS_ZIGBEE,
            ANALYSIS_HT40,
            ANALYSIS_80211AC,
            ANALYSIS_80211p,
            ANALYSIS_VHT80,

            /// <summary>
            /// Adding a kind above this member raises its value by one, so it stays equal to the
            /// count.
            /// </summary>
            ANALYSIS_MAX_NUM,

        };

        /// <summary>
        /// Implicit values from LEFT_ONLY as 0 to LEFT_EQUALS_MINUS_RIGHT as 4.
        /// </summary>
        private enum LP_FM_CHANNEL_ENUM
        {
            LEFT_ONLY,
            RIGHT_ONLY,
            LEFT_RIGHT,
            LEFT_EQUALS_RIGHT,
            LEFT_EQUALS_MINUS_RIGHT,
        };

        /// <summary>
        /// BLACKMAN_HARRIS is 0, HANNING 1 and FLAT_TOP 2, by declaration order.
        /// </summary>
        private enum LP_FM_FILTER_ENUM
        {
            BLACKMAN_HARRIS,
            HANNING,
            FLAT_TOP,
        };

        private enum LP_FM_MODE_ENUM
        {
            FM_MONO,
            FM_STEREO,
            FM_AUTO,
        };

        /// <summary>
        /// PRE_EMPHASIS_NONE is 0 and PRE_EMPHASIS_75US is 3, by declaration order.
        /// </summary>
        private enum LP_FM_PREEMPHASIS_ENUM
        {
            PRE_EMPHASIS_NONE,
            PRE_EMPHASIS_25US,
            PRE_EMPHASIS_50US,
            PRE_EMPHASIS_75US,
        };

        /// <summary>
        /// The values are written out explicitly, so reordering these members would not change
        /// their numbers, unlike the implicit enums around it.
        /// </summary>
        private enum LP_MEASUREMENT_VSG_MODE
        {
            VSG_NO_MOD_FILE_LOADED = 0,
            VSG_SINGLE_MOD_FILE = 1,
            VSG_MULTI_SEGMENT_MOD_FILE = 2,
            VSG_INVALID_MODE = 3,
        };

        private enum LP_RSD_PHASE_ENUM
        {
            RDS_PHASE_SHIFT_NONE,
            RDS_PHASE_SHIFT_90,
        };

         private enum LP_SAMPLE_ENUM
        {
            SAMPLE_640KHz,
            SAMPLE_5_12MHz,
        };

        /// <summary>
        /// TECHNOLOGY_MAX_NUM is 7, the count of technologies declared before it, in the same
        /// pattern as ANALYSIS_MAX_NUM.
        /// </summary>
        private enum LP_TECHNOLOGY_TYPE_ENUM
        {
            TECHNOLOGY_80211AG,
            TECHNOLOGY_80211B,
            TECHNOLOGY_MIMO,
            TECHNOLOGY_WAVE,
            TECHNOLOGY_BLUETOOTH,
            TECHNOLOGY_ZIGBEE,
            TECHNOLOGY_HT40,
            TECHNOLOGY_MAX_NUM,
        };

        /// <summary>
        /// TESTER_CONTROL_IQAPI is 0 and TESTER_CONTROL_SCPI is 1; InitTester uses the IQAPI value
        /// as its default connection type.
        /// </summary>
        private enum LP_TESTER_CONTROL
        {
            TESTER_CONTROL_IQAPI,
            TESTER_CONTROL_SCPI,
        };

        #endregion

        

        #region private dll
        #region 沒有return值，沒參數
        /// <summary>
        /// Every extern here uses cdecl, so the caller clears the stack. A declaration whose
        /// parameter list or types differ from the export corrupts the call rather than failing
        /// cleanly. Most externs return an int status that the wrappers compare with ERR_OK.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GPS_SetDeactivate();

        /// <summary>
        /// Called only by Terminate.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_Term();
        #endregion

        #region 沒有return值，有參數
        /// <summary>
        /// setGapPowerOff is a C# bool, which default marshaling sends as a 4-byte Win32 BOOL, 1 or
        /// 0. LP_SetVsg_GapPower takes the same kind of flag as a plain int.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SetVsg(double rfFreqHz, double rfPowerLeveldBm, int port, bool setGapPowerOff, double dFreqShiftHz);

        /// <summary>
        /// Receives the IQTESTER_TYPE value that Init has already cast to int.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_Init(int IQtype, int testerControlMethod);
        #endregion

        #region 有return值，有參數
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private string LP_GetErrorString(int err);

        /// <summary>
        /// ipAddress goes out as a null-terminated ANSI pointer, the default for strings in
        /// DllImport.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_InitTester(string ipAddress, int IQxelConnectionType);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GPS_SetActivate();

        /// <summary>
        /// The trigger enum is sent as its int value.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GPS_LoadScenarioFile(string fileName, IQV_GPS_TRIGGER_STATE triggerState);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GPS_PlayScenarioFile(double powerDbm, double pathlossDb);

        /// <summary>
        /// Both strings are marked LPStr explicitly, which is the same ANSI form the other string
        /// parameters get by default.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GPS_SetData([In, MarshalAs(UnmanagedType.LPStr)] string inputName, [In, MarshalAs(UnmanagedType.LPStr)] string inputValue);

        /// <summary>
        /// The three ref parameters pass addresses, so the library writes the satellite number,
        /// power and modulation state directly into the caller's variables.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GPS_GetChannelInfo(IQV_GPS_CHANNEL_NUMBER channelNumber, ref int satelliteNumber, ref double powerDbm, ref IQV_GPS_MODULATION_STATE modulationState);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GPS_SetChannelInfo(IQV_GPS_CHANNEL_NUMBER channelNumber, int satelliteNumber, double powerDbm, IQV_GPS_MODULATION_STATE modulationState);
      
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SetVsg_Compensation(double dcErrI, double dcErrQ, double phaseErr, double gainErr, double delayErr);

        /// <summary>
        /// enabled is a plain int rather than a bool, so any integer passes through unchanged.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_EnableVsgRF(int enabled);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SetVsgModulation(string modFileName, int loadInternalWaveform);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SetFrameCnt(int frameCnt);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SetVsgTriggerType(int trigger);

        /// <summary>
        /// gapPowerOff is an int here, while LP_SetVsg carries the same setting as a marshaled
        /// bool.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SetVsg_GapPower(double rfFreqHz, double rfPowerLeveldBm, int port, int gapPowerOff);

        /// <summary>
        /// Seven values are passed by value in this exact order. Swapping two of the doubles still
        /// compiles and silently sends the wrong settings.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SetVsa(double rfFreqHz, double rfAmplDb, int port, double extAttenDb, double triggerLevelDb, double triggerPreTime, double dFreqShiftHz);

        /// <summary>
        /// nonBlockingState is marshaled as its int value.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_VsaDataCapture(double samplingTimeSecs, int triggerType, double sampleFreqHz, int ht40Mode, IQMEASURE_CAPTURE_NONBLOCKING_STATES nonBlockingState);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SaveVsaSignalFile(string sigFileName);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_Analyze80211b(int eq_taps, int DCremove11b_flag, int method_11b, double prePowStartSec, double prePowStopSec);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_Analyze80211ag(int ph_corr_mode, int ch_estimate, int sym_tim_corr, int freq_sync, int ampl_track, double prePowStartSec, double prePowStopSec);

        /// <summary>
        /// type, mode and referenceFile are sent as ANSI pointers; a null string is sent as a null
        /// pointer.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_Analyze80211n(string type, string mode, int enablePhaseCorr, int enableSymTimingCorr, int enableAmplitudeTracking, int decodePSDU, int enableFullPacketChannelEst, string referenceFile, int packetFormat, int frequencyCorr, double prePowStartSec, double prePowStopSec);

        /// <summary>
        /// Returns a plain float rather than a status, so GetScalarMeasurement has no error code to
        /// check.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private float LP_GetScalarMeasurement(string measurement, int index);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_AnalyzeHT40Mask();

        /// <summary>
        /// NFFT is a double on both sides, so an integer argument is widened before the call.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_AnalyzeFFT(double NFFT, double res_bw, string window_type);
        
        /// <summary>
        /// The library fills bufferLength floats of each buffer.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GetVectorMeasurement(string measurement, float[] bufferReal, float[] bufferImag, int bufferLength);

        /// <summary>
        /// The bool result is marshaled as a 4-byte BOOL. The StringBuilder is passed as a writable
        /// ANSI buffer, and buf_size must not exceed its capacity.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private bool LP_GetVersion(StringBuilder buffer, int buf_size);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_SetVsaBluetooth(double rfFreqHz, double rfAmplDb, int port, double triggerLevelDb, double triggerPreTime);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_AnalyzeBluetooth(double data_rate, string analysis_type);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_AnalyzePower(double T_interval, double max_pow_diff_dB);

        /// <summary>
        /// triggerState and freqOffset are plain ints here, unlike the enum used by
        /// LP_GPS_LoadScenarioFile.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_GPS_ContinueWave(double powerDbm, double pathlossDb, int triggerState, int freqOffset);

        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_TxDone();

        /// <summary>
        /// rfAmplDb is passed by address so the library can write the level back; allTesters is
        /// marshaled as a 4-byte BOOL. The instance overload LP_Agc(int) below wraps this extern.
        /// </summary>
        [DllImport("IQmeasure.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int LP_Agc(ref double rfAmplDb,bool allTesters);

        #endregion
        #endregion


        #region public dll

        /// <summary>
        /// Returns true only on ERR_OK and otherwise throws, so it never returns false. Every bool
        /// wrapper in this class follows this pattern, so callers need try/catch rather than a
        /// check of the result.
        /// </summary>
        public static bool GPSSetDeactivate()
        {
            int returnError = LP_GPS_SetDeactivate();
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                // The message is only the member name; for example, code 2 gives
                // ERR_NOT_INITIALIZED.
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// Same call-check-throw shape as GPSSetDeactivate.
        /// </summary>
        public static bool GPSSetActivate()
        {
            int returnError = LP_GPS_SetActivate();
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// Casting an int to an enum never fails in C#, so a code with no member yields its digits
        /// instead of a name. GetErrorStr(8) gives "ERR_CAPTURE_FAILED", while GetErrorStr(500)
        /// gives "500" and GetErrorStr(-1) gives "-1".
        /// </summary>
        public static string GetErrorStr(int err)
        {
            return ((IQMEASURE_ERROR_CODES)err).ToString();
        }
        
        /// <summary>
        /// type is sent as its int value, so IQTYPE_XEL_M8 becomes 8; testerControlMethod is
        /// forwarded without any check.
        /// </summary>
        public static bool Init(IQTESTER_TYPE type, int testerControlMethod)
        {
            int returnError = LP_Init((int)type, testerControlMethod);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The default connection type is TESTER_CONTROL_IQAPI, which is 0. That enum is private,
        /// so callers outside this class pass a raw int to choose another value.
        /// </summary>
        public static bool InitTester(string ipAddress, int IQxelConnectionType = (int)LP_TESTER_CONTROL.TESTER_CONTROL_IQAPI)
        {
            int returnError = LP_InitTester(ipAddress, IQxelConnectionType);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true; 
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// fileName is not checked here. An empty or null name reaches the library as it is, and
        /// any failure comes back as a thrown error name.
        /// </summary>
        public static bool GPSLoadScenarioFile(string fileName, IQV_GPS_TRIGGER_STATE triggerState)
        {
            int returnError = LP_GPS_LoadScenarioFile(fileName, triggerState);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// Both doubles are forwarded unchanged; any adjustment for path loss is left to the
        /// library.
        /// </summary>
        public static bool GPSPlayScenarioFile(double powerDbm, double pathlossDb)
        {
            int returnError = LP_GPS_PlayScenarioFile(powerDbm, pathlossDb);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// Both strings are forwarded as ANSI pointers; a rejected name or value is reported only
        /// by the thrown error's enum name.
        /// </summary>
        public static bool GPSSetData(string inputName, string inputValue)
        {
            int returnError = LP_GPS_SetData(inputName, inputValue);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The ref arguments go straight to the extern, so on success they hold the library's
        /// values. C# requires the caller to initialize them before the call.
        /// </summary>
        public static bool GPSGetChannelInfo(IQV_GPS_CHANNEL_NUMBER channelNumber, ref int satelliteNumber, ref double powerDbm, ref IQV_GPS_MODULATION_STATE modulationState)
        {
            int returnError = LP_GPS_GetChannelInfo(channelNumber, ref satelliteNumber, ref powerDbm, ref modulationState);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The same four values that GPSGetChannelInfo reads are written here, and the enum is sent
        /// as its int value.
        /// </summary>
        public static bool GPSSetChannelInfo(IQV_GPS_CHANNEL_NUMBER channelNumber, int satelliteNumber, double powerDbm, IQV_GPS_MODULATION_STATE modulationState)
        {
            int returnError = LP_GPS_SetChannelInfo(channelNumber, satelliteNumber, powerDbm, modulationState);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// A nonzero status throws, so a caller that needs later cleanup to run anyway must catch
        /// the exception.
        /// </summary>
        public static bool Terminate()
        {
            int returnError = LP_Term();
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// setGapPowerOff stays a bool and is marshaled as a BOOL; SetVsgGapPower offers the int
        /// form of the same setting.
        /// </summary>
        public static bool SetVSG(double rfFreqHz, double rfPowerLeveldBm, int port, bool setGapPowerOff, double dFreqShiftHz)
        {
            int returnError = LP_SetVsg(rfFreqHz, rfPowerLeveldBm, port, setGapPowerOff, dFreqShiftHz);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// All five doubles are forwarded unchanged, in this order.
        /// </summary>
        public static bool SetVsgCompensation(double dcErrI, double dcErrQ, double phaseErr, double gainErr, double delayErr)
        {
            int returnError = LP_SetVsg_Compensation(dcErrI, dcErrQ, phaseErr, gainErr, delayErr);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// enabled is forwarded as given, so 0, 1 or any other int reaches the library.
        /// </summary>
        public static bool EnableVsgRF(int enabled)
        {
            int returnError = LP_EnableVsgRF(enabled);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// loadInternalWaveform defaults to 0, so a call with only the file name sends 0 as the
        /// second argument.
        /// </summary>
        public static bool SetVsgModulation(string modFileName, int loadInternalWaveform = 0)
        {
            int returnError = LP_SetVsgModulation(modFileName, loadInternalWaveform);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// frameCnt is not range-checked here; zero or a negative count is left to the library,
        /// which answers with a status.
        /// </summary>
        public static bool SetFrameCnt(int frameCnt)
        {
            int returnError = LP_SetFrameCnt(frameCnt);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// trigger is a raw int with no enum behind it in this class.
        /// </summary>
        public static bool SetVsgTriggerType(int trigger)
        {
            int returnError = LP_SetVsgTriggerType(trigger);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// gapPowerOff is an int here, in contrast to the bool taken by SetVSG.
        /// </summary>
        public static bool SetVsgGapPower(double rfFreqHz, double rfPowerLeveldBm, int port, int gapPowerOff)
        {
            int returnError = LP_SetVsg_GapPower(rfFreqHz, rfPowerLeveldBm, port, gapPowerOff);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The arguments keep the extern's order, and each one is a separate double, so the
        /// compiler cannot catch two of them swapped.
        /// </summary>
        public static bool SetVsa(double rfFreqHz, double rfAmplDb, int port, double extAttenDb, double triggerLevelDb, double triggerPreTime, double dFreqShiftHz)
        {
            int returnError = LP_SetVsa(rfFreqHz, rfAmplDb, port, extAttenDb, triggerLevelDb, triggerPreTime, dFreqShiftHz);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The state enum reaches the library as 0, 1 or 2, and this wrapper keeps no record of
        /// which state was last sent.
        /// </summary>
        public static bool VsaDataCapture(double samplingTimeSecs, int triggerType, double sampleFreqHz, int ht40Mode, IQMEASURE_CAPTURE_NONBLOCKING_STATES nonBlockingState)
        {
            int returnError = LP_VsaDataCapture(samplingTimeSecs, triggerType, sampleFreqHz, ht40Mode, nonBlockingState);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// sigFileName is forwarded as an ANSI string; any file-system failure surfaces only as a
        /// thrown error name.
        /// </summary>
        public static bool SaveVsaSignalFile(string sigFileName)
        {
            int returnError = LP_SaveVsaSignalFile(sigFileName);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The three flags are ints, so values other than 0 and 1 pass through unchecked along with
        /// the two time bounds.
        /// </summary>
        public static bool Analyze80211b(int eq_taps, int DCremove11b_flag, int method_11b, double prePowStartSec, double prePowStopSec)
        {
            int returnError = LP_Analyze80211b(eq_taps, DCremove11b_flag, method_11b,prePowStartSec, prePowStopSec);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The five mode flags and the two time bounds are forwarded in the extern's order without
        /// checks.
        /// </summary>
        public static bool Analyze80211ag(int ph_corr_mode, int ch_estimate, int sym_tim_corr, int freq_sync, int ampl_track, double prePowStartSec, double prePowStopSec)
        {
            int returnError = LP_Analyze80211ag(ph_corr_mode, ch_estimate, sym_tim_corr, freq_sync, ampl_track, prePowStartSec, prePowStopSec);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The twelve arguments go out in the extern's order; a null referenceFile reaches the
        /// library as a null pointer.
        /// </summary>
        public static bool Analyze80211n(string type, string mode, int enablePhaseCorr, int enableSymTimingCorr, int enableAmplitudeTracking, int decodePSDU, int enableFullPacketChannelEst, string referenceFile, int packetFormat, int frequencyCorr, double prePowStartSec, double prePowStopSec)
        {
            int returnError = LP_Analyze80211n(type, mode, enablePhaseCorr, enableSymTimingCorr, enableAmplitudeTracking, decodePSDU, enableFullPacketChannelEst, referenceFile, packetFormat, frequencyCorr, prePowStartSec, prePowStopSec);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// The extern returns no status, so this method cannot throw on a failed lookup and returns
        /// whatever float the library produced.
        /// </summary>
        public static float GetScalarMeasurement(string measurement, int index)
        {
            float returnValue = LP_GetScalarMeasurement(measurement, index);
            return returnValue;
        }

        /// <summary>
        /// Takes no arguments; it works only on whatever the native library already holds.
        /// </summary>
        public static bool AnalyzeHT40Mask()
        {
            int returnError = LP_AnalyzeHT40Mask();
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// window_type is passed as text, and the spellings it accepts are decided by the library.
        /// </summary>
        public static bool AnalyzeFFT(double NFFT, double res_bw, string window_type)
        {
            int returnError = LP_AnalyzeFFT(NFFT,res_bw,window_type);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// Returns a new dictionary holding exactly two entries, "REALBuf" and "IMAGBuf". Each
        /// value is the first float the native call wrote into the matching buffer, turned into
        /// text with the current culture's format. A failed read throws with the native error's
        /// name, as the other wrappers do.
        /// </summary>
        public Dictionary<string, string> LP_GetVectorMeasurement(string measurement, int bufferLength)
        {
            int errorCode=0;
            // Math.Max keeps each array at least one element long, so the [0] reads below stay in
            // range when bufferLength is 0 or negative. For example, with bufferLength 0 each
            // array has length 1, while the library is still told 0.
            float[] bufferRealValue = new float[Math.Max(1, bufferLength)];
            float[] bufferImageValue = new float[Math.Max(1, bufferLength)];
            Dictionary<string, string> retList = new Dictionary<string, string>();
            // With four arguments, this call resolves to the static extern rather than to this
            // two-argument instance method. The float arrays are blittable, so they are pinned for
            // the call and the library writes into them in place.
            errorCode = LP_GetVectorMeasurement(measurement, bufferRealValue, bufferImageValue, bufferLength);
            if (errorCode != (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                throw new Exception(GetErrorStr(errorCode));
            }
            // If the library wrote 0.25 and -0.5 into the first slots, the result maps REALBuf to
            // "0.25" and IMAGBuf to "-0.5" under a culture that uses a dot as the decimal
            // separator.
            retList.Add("REALBuf", bufferRealValue[0].ToString());
            retList.Add("IMAGBuf", bufferImageValue[0].ToString());
            return retList;
           
        }

        /// <summary>
        /// Reads the library's version text and checks a hardware version in it. An empty reply
        /// gives "The tester connect fail". A hardware version whose first four characters are
        /// "1.10" returns the whole trimmed text, and anything else returns a mismatch message that
        /// embeds the text. It throws no exception of its own and reports every outcome as a
        /// string, so callers must compare the text to tell the outcomes apart.
        /// </summary>
        public static string GetVersion()
        {
            bool Return_bool = false;
            string Data = "";
            // Buffer_Char only supplies its length, 1024, which is sent as buf_size to match the
            // StringBuilder's capacity.
            char[] Buffer_Char = new char[1024];
            StringBuilder Buffer_String = new StringBuilder(1024);

            // The returned flag is stored, but the outcome below depends only on the buffer text.
            Return_bool = LP_GetVersion(Buffer_String, Buffer_Char.Length);
            Data = Buffer_String.ToString();
            // Trim removes surrounding whitespace, so a reply of only spaces counts as empty
            // below.
            Data = Data.Trim();
            string Return_Str = string.Empty;
            string State = string.Empty;
            

            if (Data == "")
            {
                return Return_Str= "The tester connect fail"; 
            }
            string[] Spile_Str_1 = { "Tester 1 firmware version" };
            string[] Spile_Str_2 = { "hardware version" };
            // Keeps the text before the first "Tester 1 firmware version", so a hardware version
            // mentioned after that marker is never examined. Without the marker, Data_1[0] is the
            // whole text.
            string[] Data_1 = Data.Split(Spile_Str_1, StringSplitOptions.None);
            // Data_2[1] is the text between the first "hardware version" and the next one, or the
            // end of that part.
            string[] Data_2 = Data_1[0].Split(Spile_Str_2, StringSplitOptions.None);

            // For "... hardware version: 1.10.3 Tester 1 firmware version ...", the segment is ":
            // 1.10.3 ", removing colons gives " 1.10.3 ", and trimming gives "1.10.3". With no
            // "hardware version" at all, State is empty.
            State = (Data_2.Length > 1 ? Data_2[1] : "").Replace(":", "").Trim();
            // Math.Min keeps Substring in range for short values. "1.10.3" becomes "1.10", while
            // "1.1" stays "1.1" and fails the test. "1.100" passes, since only four characters are
            // compared.
            State = State.Substring(0, Math.Min(4, State.Length));

            // String == compares ordinally, so case and every character count.
            if (State== "1.10")
            {
                Return_Str  = "OK";
            }
            else {
                // The mismatch message includes the full trimmed reply, not just the extracted
                // version.
                return Return_Str= string.Format("Hardware version is not match({0})",Data);
            }
            // On a match, the caller receives the full trimmed reply.
            return Data;
        }

        /// <summary>
        /// Unlike SetVsa, this takes no external attenuation or frequency shift argument; the five
        /// values are forwarded in order.
        /// </summary>
        public static bool SetVsaBluetooth(double rfFreqHz, double rfAmplDb, int port, double triggerLevelDb, double triggerPreTime)
        {
            int returnError = LP_SetVsaBluetooth(rfFreqHz, rfAmplDb, port, triggerLevelDb, triggerPreTime);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// data_rate goes out as a double and analysis_type as ANSI text, without checks.
        /// </summary>
        public static bool AnalyzeBluetooth(double data_rate, string analysis_type)
        {
            int returnError = LP_AnalyzeBluetooth(data_rate,analysis_type);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// Both doubles are forwarded unchanged.
        /// </summary>
        public static bool AnalyzePower(double T_interval, double max_pow_diff_dB)
        {
            int returnError = LP_AnalyzePower(T_interval,max_pow_diff_dB);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// triggerState and freqOffset are forwarded as plain ints with no range check.
        /// </summary>
        public static bool GPSContinueWave(double powerDbm, double pathlossDb, int triggerState, int freqOffset)
        {
            int returnError = LP_GPS_ContinueWave(powerDbm, pathlossDb, triggerState, freqOffset);
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// Takes no arguments and reports its result only as true or a thrown error name.
        /// </summary>
        public static bool TxDone()
        {
            int returnError = LP_TxDone();
            if (returnError == (int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                return true;
            }
            else
            {
                throw new Exception(GetErrorStr(returnError));
            }
        }

        /// <summary>
        /// This instance method overloads the static extern by parameter list. It sends allTesters
        /// == 1 as true and any other value, including 2 or -1, as false. It then returns the level
        /// the library wrote into rfAmplDb, narrowed to float.
        /// </summary>
        public float LP_Agc(int allTesters)
        {
            int returnError = 0;
            // Starts at 0 and is filled by address through the ref argument.
            double rfAmplDb = 0;
            if (allTesters == 1)
            {
                returnError= LP_Agc(ref rfAmplDb, true);
            }
            else {
                returnError = LP_Agc(ref rfAmplDb, false);
            }
            
            // On failure, the measured level is discarded and the error name is thrown.
            if (returnError!=(int)IQMEASURE_ERROR_CODES.ERR_OK)
            {
                throw new Exception(GetErrorStr(returnError));
            }
            // A float keeps about seven significant digits, so -23.456789012 comes back as roughly
            // -23.45679.
            return (float)rfAmplDb;
        }
        #endregion
    }
}
