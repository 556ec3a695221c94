namespace ObnoNor
{
    /// <summary>
    /// The program's captions and prompts.
    /// </summary>
    public static class Strings
    {
        /// <summary>The caption of an idle jig's start button.</summary>
        public const string STR_START = "开始";
        /// <summary>The caption of the start-all button.</summary>
        public const string STR_START_ALL = "全部开始";
        /// <summary>The download type shown as 内部代码: new (dlType 0) and traditional (dlType 1).</summary>
        public const string STR_DL_TYPE_NEW = "新型";
        public const string STR_DL_TYPE_TRADITIONAL = "传统型";
        /// <summary>The firmware path caption of each platform: MT3335, MTK, UC6226, ALLYSTAR and GOKE.</summary>
        public const string STR_FIRMWARE_MT3335 = "MT3335固件：";
        public const string STR_FIRMWARE_ROM = "ROM固件：";
        public const string STR_FIRMWARE_UC6226 = "UC6226固件包：";
        public const string STR_FIRMWARE_ALLYSTAR = "ALLYSTAR固件：";
        public const string STR_FIRMWARE_GOKE = "GOKE固件：";
    }

    /// <summary>
    /// The settings file and keys of the test options, the same that MainForm reads at start.
    /// </summary>
    public static class Constant
    {
        public const string ConfigFile_Name2 = "ObnoNor.ini";
        public const string ConfigFile_Name2_OpType = "testOptionID";
        public const string ConfigFile_Name2_Instrument = "testInstrument";
        public const string ConfigFile_Name2_GpibNum = "gpibNum";
        public const string ConfigFile_Name2_GpibAddr = "gpibAddr";
    }
}
