/*
 * Holds three enumerations nested in one class, so code refers to them as MyEnum.GPSPlatform,
 * MyEnum.GPSStatus or MyEnum.PLCMode.
 */
namespace ObnoNor
{
    public class MyEnum
    {
        public enum GPSPlatform
        {
            UDF,
            MTK,
            MT3335,
            SIRF,
            UC6226,
            ZKMicro,
            ALLYSTAR,
            GOKE
        }

        public enum GPSStatus
        {
            /// <summary>
            /// Members take implicit values from zero in declaration order, so inserting or
            /// reordering members changes any stored integer value.
            /// </summary>
            GPS_SN_NO,
            GPS_SN_GEN,
            GPS_DL,
            GPS_TEST_1,
            GPS_TEST_2,
            GPS_TEST_3,
            GPS_FIX_CNO,
            GPS_PACK,
            GPS_SHIP
        }

        public enum PLCMode
        {
            Manual,
            SemiAuto,
            Robot
        }
    }
}
