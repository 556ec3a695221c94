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
        public const string PROMPT_11 = "新型";
        public const string PROMPT_12 = "传统型";
        /// <summary>The firmware path caption of each platform: MT3335, MTK, UC6226, ALLYSTAR and GOKE.</summary>
        public const string STRING_PROMPT_1 = "MT3335固件：";
        public const string STRING_PROMPT_3 = "ROM固件：";
        public const string STRING_PROMPT_4 = "UC6226固件包：";
        public const string STRING_PROMPT_5 = "ALLYSTAR固件：";
        public const string STRING_PROMPT_6 = "GOKE固件：";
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
