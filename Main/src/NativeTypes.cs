/*
 * The native types of the serial-link library, as unmanaged structs sized by the offsets that
 * Module1, the wrappers and the streams use. A ComConfigs or LogConfigs starts with its DevConfigs
 * part, so a pointer to either is also a DevConfigs pointer.
 */
using System.Runtime.InteropServices;

/// <summary>The native serial-port interface object; it holds no state of its own.</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct CCom_Interface
{
}

/// <summary>Line state of an open port, as GetTest_Com reads it.</summary>
public struct test_info
{
	public bool Cts;
	public bool Dsr;
	public bool Cd;
	public bool Dtr;
	public bool Rts;
	public int BaudRate;
	public int BytesToRead;
}

public struct DevConfigs
{
	public enum ReceiverBrand
	{
		HD = 0,
		Other = 1,
		Ashtech = 2,
		Javad = 3,
		LanraBex = 6
	}

	public ReceiverBrand Brand;
	/// <summary>0 for a ComConfigs, 1 for a LogConfigs.</summary>
	public int mDevType;
}

public unsafe struct ComConfigs
{
	public DevConfigs Dev;
	public fixed sbyte PortName[128];
	public int BaudRate;
	public int DataBits;
	public int StopBits;
}

public unsafe struct LogConfigs
{
	public DevConfigs Dev;
	public fixed sbyte LogPath[84];
	public int MaxFileSize;
	public int Binary;
}

[StructLayout(LayoutKind.Sequential, Size = 2900)]
public struct NMEA
{
	public enum MsgType
	{
		GGA,
		GLL,
		GSA,
		GSV,
		RMC,
		VTG,
		ZDA,
		TXT
	}
}

[StructLayout(LayoutKind.Sequential, Size = 88)]
public struct GGA
{
	public enum GGAQuality
	{
		Invalid,
		GPS,
		DGPS,
		PPS,
		RTK,
		FloatRTK,
		Estimated,
		Manual,
		Simulation
	}
}

[StructLayout(LayoutKind.Sequential, Size = 688)]
public struct GLL
{
	public enum GLLQuality
	{
		Invalid,
		Valid
	}
}

[StructLayout(LayoutKind.Sequential, Size = 680)]
public struct GSA
{
	public enum GSAMode
	{
		Manual = 1,
		Automatic
	}

	public enum GSAFix
	{
		NoFix = 1,
		Fix2D,
		Fix3D
	}
}

[StructLayout(LayoutKind.Sequential, Size = 1296)]
public struct GSV
{
}

[StructLayout(LayoutKind.Sequential, Size = 80)]
public struct RMC
{
	public enum RMCQuality
	{
		Invalid,
		Valid
	}
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
public struct VTG
{
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
public struct ZDA
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct TXT
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct Ymodem
{
}

/// <summary>Firmware-update commands of the FUR protocol.</summary>
public enum FUR_CMD_NAME
{
	FUR_START,
	FUR_DATA_PACKET,
	FUR_END
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct FUR_HEADER
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct FUR_DATA
{
}

namespace FirmwareDll
{
	/// <summary>The managed firmware download that a native root keeps alive through a GCHandle.</summary>
	public class FwDown
	{
	}
}
