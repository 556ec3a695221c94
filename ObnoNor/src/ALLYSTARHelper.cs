using System.Runtime.InteropServices;

namespace ObnoNor
{
    /// <summary>
    /// Wraps the ALLYSTAR module vendor's native download library, as MTKHelper wraps the MTK one.
    /// Each jig downloads on its own channel (0 to 3); dlType 0 is for 合宙AIR202 modules and 1
    /// for 易方达PGS18, as StartOptionsForm sets it.
    /// </summary>
    public class ALLYSTARHelper
    {
        /// <summary>
        /// What the watching thread of one jig needs.
        /// </summary>
        public struct ALLYSTARStruct
        {
            public int jigId;
            public int dlType;
            public ALLYSTARHelper allystar;
        }

        [DllImport("AllystarDownload.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int ALLYSTAR_Init();

        [DllImport("AllystarDownload.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int ALLYSTAR_DownLoad(int dlType, string portName, int testBaud, int dlBaud, string filePath, int channel);

        [DllImport("AllystarDownload.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double ALLYSTAR_GetProgress(int dlType, int channel);

        /// <summary>
        /// Readies the library: every channel is idle again.
        /// </summary>
        public bool InitGPS()
        {
            return ALLYSTAR_Init() == 0;
        }

        /// <summary>
        /// Downloads the firmware file to the module on portName and returns when it ends: true
        /// for a download that finished.
        /// </summary>
        public bool DownLoadProcess(int dlType, string portName, int testBaud, int dlBaud, string filePath, int channel)
        {
            return ALLYSTAR_DownLoad(dlType, portName, testBaud, dlBaud, filePath, channel) == 0;
        }

        /// <summary>
        /// The share of the channel's download of type dlType that is done, from 0 to 1.
        /// </summary>
        public double ALLYSTARCallGetProgress(int dlType, int channel)
        {
            return ALLYSTAR_GetProgress(dlType, channel);
        }
    }
}
