/*
 * Wraps a native GPS simulator library. Each private extern binds one export by its exact entry
 * point with Cdecl, and each public static method forwards to it unchanged, so no state is kept on
 * the managed side. A typical order is InitGPSTester to connect with a message callback, then
 * InitGPSBasic for the base setup, then satellite queries and power, then output on or off.
 */
using System.Runtime.InteropServices;

namespace MyNI
{
	public class GPSInstrumentHelper
	{
		//初始化GPS测试设备
		[DllImport("GPS_Instrument.dll", EntryPoint = "?INIT_GPS_Tester@@YA_NHHHP6GXPB_W_NPAX@Z2@Z", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		static extern bool INIT_GPS_Tester(int gpibID, int gpibPrimaryAddress, int gpibSencondaryAddress, ShowInitMessage callbackFunc, System.IntPtr param4);

		static public bool InitGPSTester(int gpibID, int gpibPrimaryAddress, int gpibSencondaryAddress, ShowInitMessage callbackFunc, System.IntPtr param4)
		{
			return INIT_GPS_Tester(gpibID, gpibPrimaryAddress, gpibSencondaryAddress, callbackFunc, param4);
		}

		//初始化GPS测试设备配置
		[DllImport("GPS_Instrument.dll", EntryPoint = "?INIT_GPS_BASIC@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
		static extern void INIT_GPS_BASIC();

		static public void InitGPSBasic()
		{
			INIT_GPS_BASIC();
		}

		//获取当前使用的GPS卫星编号
		[DllImport("GPS_Instrument.dll", EntryPoint = "?Get_GPS_Satellite_SVID@@YAXHPAH@Z", CallingConvention = CallingConvention.Cdecl)]
		static extern void Get_GPS_Satellite_SVID(int param0, ref int param1);

		/// <summary>
		/// The native function receives the address of the first element and fills the array in
		/// place. The result always has eight entries whatever count is, and any entry it does not
		/// write stays zero.
		/// </summary>
		static public int[] GetGPSSatelliteSVID(int count)
		{
			int[] param = new int[8]; ;
			Get_GPS_Satellite_SVID(count, ref param[0]);
			return param;
		}

		//设置GPS卫星功率
		[DllImport("GPS_Instrument.dll", EntryPoint = "?Set_GPS_Satellite_Power@@YAXHPAN@Z", CallingConvention = CallingConvention.Cdecl)]
		static extern void Set_GPS_Satellite_Power(int param0, double[] param1);

		static public void SetGPSSatellitePower(int count, double[] powers)
		{
			Set_GPS_Satellite_Power(count, powers);
		}
		//关闭GPS信号输出
		[DllImport("GPS_Instrument.dll", EntryPoint = "?Turn_Off_GPS_State@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
		static extern void Turn_Off_GPS_State();

		static public void TurnOffGPSState()
		{
			Turn_Off_GPS_State();
		}

		//开启GPS信号输出
		[DllImport("GPS_Instrument.dll", EntryPoint = "?Turn_On_GPS_State@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
		static extern void Turn_On_GPS_State();

		static public void TurnOnGPSState()
		{
			Turn_On_GPS_State();
		}

		/// <summary>
		/// The callback for init messages uses StdCall while the exports use Cdecl. The text
		/// arrives as a UTF-16 string and bRN as a one-byte bool. Keep the delegate referenced for
		/// as long as InitGPSTester's native side may still call it.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void ShowInitMessage([In, MarshalAs(UnmanagedType.LPWStr)] string wcpMsg, [MarshalAs(UnmanagedType.I1)] bool bRN, System.IntPtr usrArguments);
	};


}
