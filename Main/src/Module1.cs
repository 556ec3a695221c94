/*
 * Gives native code the managed services it needs, and gives managed code views into native
 * structs. Serial ports are opened as SerialPort objects and handed to native callers as GCHandle
 * pointers. Every other com* function turns that pointer back into the port, until comRelease
 * closes the port and frees the handle. Device configs are copied into a locked dictionary keyed
 * by device type and copied back when a new config is built. The std string, NMEA sentence and
 * Ymodem helpers work on native memory at fixed byte offsets. The rest runs module load and
 * unload: a reference-counted lock guards the encoded exit lists, a domain counter decides which
 * unload tears down default-domain state, and each startup stage records its failure text in a
 * GCHandle-backed string root before it runs.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Diagnostics;

internal partial class Module1
{
	/// <summary>
	/// The first domainUnload to get past Interlocked.Exchange sets this to 1, so later unload
	/// events return early; resetUninitialized puts it back to 0. FixedAddressValueType keeps each
	/// of these static fields at one address for the life of the domain.
	/// </summary>
	[FixedAddressValueType]
	internal static int uninitialized;

	/// <summary>
	/// Progress states for the stages of module startup; the reset helpers further down return each
	/// one to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State vtablesState;

	[FixedAddressValueType]
	internal static bool isDefaultDomain;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State nativeState;

	/// <summary>
	/// domainUnload does nothing while this is 0; resetInitialized clears it.
	/// </summary>
	[FixedAddressValueType]
	internal static int initialized;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State perProcessState;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State perAppDomainState;

	/// <summary>
	/// Capacity of the app-domain exit list in entries, not bytes. _initatexit_app_domain starts it
	/// at 32, which matches its 128-byte block of 4-byte entries.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Begin and end of that exit list, stored encoded through EncodePointer. They must go through
	/// DecodePointer before use, as _atexit_helper does. Right after _initatexit_app_domain both
	/// encode the same address, which means the list is empty.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle for the lock object, or null. getLockHandle boxes it back into a GCHandle, and
	/// setLockObject and addLockRef clear it before a new lock object is stored.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Counts the holders of the lock. addLockRef raises it; removeLockRef and releaseLockRef lower
	/// it and free the lock object when it reaches 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// DecodePointer and EncodePointer are the Windows pair for obscuring a stored pointer. A value
	/// encoded by one must be read back through the other in the same process.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* DecodePointer(void* Ptr);

	/// <summary>
	/// Runtime export that gives a null pointer in the encoded form that EncodePointer produces.
	/// </summary>
	[DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public static extern unsafe void* _encoded_null();

	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* EncodePointer(void* Ptr);

	// The CCom_Interface functions: the handle they pass around is a GCHandle to the
	// System.IO.Ports.SerialPort that stands behind it.
	private static unsafe SerialPort comPort(void* hCom)
	{
		// The cast throws if the handle's target is not a SerialPort. A handle already freed by
		// comRelease must not be passed here.
		return (SerialPort)GCHandle.FromIntPtr((IntPtr)hCom).Target;
	}

	[SuppressUnmanagedCodeSecurity]
	internal static unsafe void comSetFlags(CCom_Interface* com, void* hCom, [MarshalAs(UnmanagedType.U1)] bool dtr, [MarshalAs(UnmanagedType.U1)] bool rts)
	{
		// Sets both output line states at once. Only the handle is used; the com pointer is
		// ignored.
		SerialPort port = comPort(hCom);
		port.DtrEnable = dtr;
		port.RtsEnable = rts;
	}

	[SuppressUnmanagedCodeSecurity]
	internal static unsafe test_info* comGetTestInfo(CCom_Interface* com, test_info* info, void* hCom)
	{
		// Fills the caller's test_info with a snapshot of the input lines (CTS, DSR, CD), the
		// output lines this side drives (DTR, RTS), the rate and the bytes waiting. It returns the
		// same pointer, so the call can sit inside an expression.
		SerialPort port = comPort(hCom);
		info->Cts = port.CtsHolding;
		info->Dsr = port.DsrHolding;
		info->Cd = port.CDHolding;
		info->Dtr = port.DtrEnable;
		info->Rts = port.RtsEnable;
		info->BaudRate = port.BaudRate;
		info->BytesToRead = port.BytesToRead;
		return info;
	}

	/// <summary>
	/// Reads what has already arrived, at most size bytes, without waiting; false when the port fails.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool comTryRead(CCom_Interface* com, void* hCom, sbyte* buffer, int size, int* read)
	{
		*read = 0;
		// Any failure, such as a closed port or a handle whose target is not a SerialPort, becomes
		// false. Because *read was zeroed first, a failure before the read leaves it at 0.
		try
		{
			SerialPort port = comPort(hCom);
			// Asking only for what BytesToRead reports keeps Read from waiting. With size 64 and
			// 10 bytes waiting, the buffer is 10 long. With nothing waiting, the length is 0 and
			// Read is skipped, giving true with *read 0.
			byte[] data = new byte[Math.Min(size, port.BytesToRead)];
			*read = data.Length == 0 ? 0 : port.Read(data, 0, data.Length);
			Marshal.Copy(data, 0, (IntPtr)buffer, *read);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Waits up to the port's read timeout and reads at most size bytes; gives the count, 0 when
	/// nothing came, -1 when the port fails.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	internal static unsafe int comRead(CCom_Interface* com, void* hCom, sbyte* buffer, int size, int* read)
	{
		// The managed buffer gets the caller's full size. Read may fill fewer bytes, and only
		// *read of them are copied out.
		byte[] data = new byte[size];
		*read = 0;
		// SerialPort.Read blocks until at least one byte arrives or ReadTimeout passes (500 ms for
		// ports made by comCreate). The timeout is swallowed, so it reads as 0 bytes rather than
		// as an error.
		try
		{
			*read = comPort(hCom).Read(data, 0, size);
		}
		catch (TimeoutException)
		{
		}
		catch (Exception)
		{
			return -1;
		}
		// Reached on success or on timeout; after a timeout *read is still 0, so nothing is
		// copied.
		Marshal.Copy(data, 0, (IntPtr)buffer, *read);
		return *read;
	}

	[SuppressUnmanagedCodeSecurity]
	internal static unsafe int comWrite(CCom_Interface* com, void* hCom, sbyte* buffer, int count)
	{
		// Copies count bytes out of native memory before writing. Exceptions from Write, including
		// a timeout after WriteTimeout, are not caught and reach the caller. On success the full
		// count is returned, because SerialPort.Write sends all of it or throws.
		byte[] data = new byte[count];
		Marshal.Copy((IntPtr)buffer, data, 0, count);
		comPort(hCom).Write(data, 0, count);
		return count;
	}

	[SuppressUnmanagedCodeSecurity]
	internal static unsafe void comConfigure(CCom_Interface* com, void* hCom, int baudRate, int dataBits, int parity, int stopBits)
	{
		// parity and stopBits are cast straight to the System.IO.Ports enums, so the caller must
		// pass their numeric values: Parity 0 is None and 2 is Even; StopBits 1 is One and 2 is
		// Two.
		SerialPort port = comPort(hCom);
		port.BaudRate = baudRate;
		port.DataBits = dataBits;
		port.Parity = (Parity)parity;
		port.StopBits = (StopBits)stopBits;
	}

	[SuppressUnmanagedCodeSecurity]
	internal static unsafe void comRelease(CCom_Interface* com, void* hCom)
	{
		// The port is closed through the handle's target before the handle is freed, because after
		// Free the target can no longer be reached. hCom is invalid once this returns.
		GCHandle handle = GCHandle.FromIntPtr((IntPtr)hCom);
		((SerialPort)handle.Target).Close();
		handle.Free();
	}

	/// <summary>
	/// Opens the named port at the given rate; a port that cannot be opened gives a null handle.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	internal static unsafe void* comCreate(CCom_Interface* com, sbyte* name, int baudRate)
	{
		// name is read as a zero-terminated ANSI string, e.g. "COM3". The 500 ms timeouts set here
		// bound the waits in comRead and comWrite.
		SerialPort port = new SerialPort(new string(name), baudRate);
		port.ReadTimeout = 500;
		port.WriteTimeout = 500;
		// If Open fails, the port object is dropped and null is returned, so callers must test for
		// null before using the handle. The GCHandle is only allocated after a successful open, so
		// a failed open leaves nothing to free.
		try
		{
			port.Open();
		}
		catch (Exception)
		{
			return null;
		}
		// A normal GCHandle keeps the SerialPort alive while native code holds only this pointer.
		// The port stays reachable until comRelease frees the handle.
		return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(port));
	}

	[DllImport("msvcrt.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0);

	[DllImport("msvcrt.dll", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* @new(uint p0);

	/// <summary>
	/// Raises the reference count of a locale facet; localeAssign calls it after sharing a facet
	/// pointer.
	/// </summary>
	[DllImport("MSVCP100.dll", EntryPoint = "?_Incref@facet@locale@std@@QAEXXZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void facetIncref(std.locale.facet* p0);

	/// <summary>
	/// These two runtime exports raise the C++ length_error and out_of_range exceptions with the
	/// given message and do not return normally.
	/// </summary>
	[DllImport("MSVCP100.dll", EntryPoint = "?_Xlength_error@std@@YAXPBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void raiseLengthError(sbyte* p0);

	[DllImport("MSVCP100.dll", EntryPoint = "?_Xout_of_range@std@@YAXPBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void raiseOutOfRange(sbyte* p0);

	[DllImport("MSVCR100.dll", EntryPoint = "__CxxUnregisterExceptionObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("MSVCR100.dll", EntryPoint = "__CxxQueryExceptionSize", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("MSVCR100.dll", EntryPoint = "__CxxDetectRethrow", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxDetectRethrow(void* p0);

	[DllImport("MSVCR100.dll", EntryPoint = "__CxxRegisterExceptionObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("MSVCR100.dll", EntryPoint = "__CxxExceptionFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// The two exceptionConstruct overloads are thiscall constructors of std::exception: this one
	/// copies another exception, and the one further down builds one from a pointer to a message
	/// pointer.
	/// </summary>
	[DllImport("MSVCR100.dll", EntryPoint = "??0exception@std@@QAE@ABV01@@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe std.exception* exceptionConstruct(std.exception* p0, std.exception* p1);

	/// <summary>
	/// Throws a native C++ exception object described by the throw info; control does not come back
	/// to the caller.
	/// </summary>
	[DllImport("MSVCR100.dll", EntryPoint = "_CxxThrowException", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("msvcrt.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void freeBlock(void* p0);

	[DllImport("msvcrt.dll", EntryPoint = "memmove", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

	[DllImport("MSVCR100.dll", EntryPoint = "__ExceptionPtrCopy", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

	[DllImport("MSVCR100.dll", EntryPoint = "??1exception@std@@UAE@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void exceptionDestroy(std.exception* p0);

	[DllImport("MSVCR100.dll", EntryPoint = "??0exception@std@@QAE@ABQBD@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe std.exception* exceptionConstruct(std.exception* p0, sbyte** p1);

	/// <summary>
	/// getpacketid, parsefur and genfurcmd have no DllImport, so they bind to native code in this
	/// module rather than to a named DLL export.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void getpacketid(FUR_CMD_NAME p0, byte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint parsefur(byte* p0, uint p1, FUR_DATA* p2);

	[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void genfurcmd(FUR_CMD_NAME p0, uint p1, FUR_HEADER* p2);

	/// <summary>
	/// atof and atoi parse a zero-terminated ANSI number and give 0 when no digits lead the text.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "atof", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe double atof(sbyte* p0);

	[DllImport("msvcrt.dll", EntryPoint = "atoi", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int atoi(sbyte* p0);

	[DllImport("msvcrt.dll", EntryPoint = "memchr", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* memchr(void* p0, int p1, uint p2);

	/// <summary>
	/// _itoa_s writes the value in the given radix into a buffer of the stated size and returns 0
	/// on success; intToString passes 20 as that size.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "_itoa_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int _itoa_s(int p0, sbyte* p1, uint p2, int p3);

	/// <summary>
	/// strtok_s keeps its position in the context pointer p2 instead of in hidden state, so
	/// separate tokenizing loops do not disturb each other.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "strtok_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* strtok_s(sbyte* p0, sbyte* p1, sbyte** p2);

	[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();

	[DllImport("MSVCR100.dll", EntryPoint = "_amsg_exit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	/// <summary>
	/// Takes milliseconds and blocks the calling thread.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	/// <summary>
	/// Runs the C runtime's exit-time cleanup without ending the process. exitCallbackForDomain
	/// calls it only when native startup ran from a static constructor.
	/// </summary>
	[DllImport("MSVCR100.dll", EntryPoint = "_cexit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("MSVCR100.dll", EntryPoint = "__FrameUnwindFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("MSVCR100.dll", EntryPoint = "?terminate@@YAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	[SpecialName]
	internal static unsafe std._Exception_ptr* exceptionPtrAssign(std._Exception_ptr* s, std._Exception_ptr* _Rhs)
	{
		// Hands the copy to the runtime's __ExceptionPtrCopy and returns s, so assignments can be
		// chained.
		__ExceptionPtrCopy(s, _Rhs);
		return s;
	}

	unsafe internal static char* wmemmove(char* _S1, char* _S2, uint _N)
	{
		// _N counts 2-byte chars, so one left shift turns it into bytes: 5 chars move 10 bytes.
		// memmove copes with overlapping ranges.
		return (char*)memmove(_S1, _S2, _N << 1);
	}

	unsafe internal static char* wcharMove(char* _First1, char* _First2, uint _Count)
	{
		// Same conversion as wmemmove: a count of 3 moves 6 bytes.
		return (char*)memmove(_First1, _First2, _Count << 1);
	}

	/// <summary>
	/// Copies one 2-byte char through ushort pointers.
	/// </summary>
	unsafe internal static void wcharAssign(char* _Left, char* _Right)
	{
		*(ushort*)_Left = *(ushort*)_Right;
	}

	unsafe internal static void charAssign(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	internal unsafe static void iteratorAdopt(std._Iterator_base12* s, std._Container_base12* _Parent)
	{
		// A null parent leaves the iterator as it is; otherwise the iterator's first word takes
		// the parent's first word.
		if (_Parent != null)
		{
			*(int*)s = *(int*)_Parent;
		}
	}

	[SpecialName]
	internal unsafe static std.bad_cast* badCastAssign(std.bad_cast* s, std.bad_cast* t)
	{
		// Copies nothing and only returns s.
		return s;
	}

	unsafe internal static void runtimeErrorDestroy(std.runtime_error* s)
	{
		// The runtime_error, system_error and ios_base failure destructors all forward to the
		// std::exception destructor. Each relies on that part sitting at the start of its object.
		exceptionDestroy((std.exception*)s);
	}

	[SpecialName]
	internal unsafe static std.locale* localeAssign(std.locale* s, std.locale* _Right)
	{
		// Shares the facet pointer instead of copying the facet, then raises the facet's reference
		// count so both locales count as holders. The facet that s held before is left untouched.
		int facet = *(int*)_Right;
		*(int*)s = facet;
		facetIncref((std.locale.facet*)facet);
		return s;
	}

	unsafe internal static void systemErrorDestroy(std.system_error* s)
	{
		exceptionDestroy((std.exception*)s);
	}

	unsafe internal static void ioFailureDestroy(std.ios_base.failure* s)
	{
		exceptionDestroy((std.exception*)s);
	}

	/// <summary>
	/// Destroys the config, then frees its memory only when bit 0 of t is set. So t = 1 destroys
	/// and frees, while t = 0 only destroys. s is returned either way and must not be dereferenced
	/// after it was freed.
	/// </summary>
	unsafe internal static void* devConfigsDelete(DevConfigs* s, uint t)
	{
		devConfigsDestroy(s);
		if ((t & 1U) != 0U)
		{
			delete(s);
		}
		return s;
	}

	/// <summary>
	/// Same flag rule as devConfigsDelete, but going through comConfigsDestroy.
	/// </summary>
	unsafe internal static void* comConfigsDelete(ComConfigs* s, uint t)
	{
		comConfigsDestroy(s);
		if ((t & 1U) != 0U)
		{
			delete(s);
		}
		return s;
	}

	/// <summary>
	/// The configs that Store kept, one for each device type; a new config of that type starts
	/// from it.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<int, byte[]> storedConfigs = new System.Collections.Generic.Dictionary<int, byte[]>();

	unsafe internal static ComConfigs* ComConfigs(ComConfigs* s)
	{
		// Device type 0 is the ComConfigs slot. With a stored copy, all sizeof(ComConfigs) bytes
		// come from it. Otherwise the struct is zeroed and given the wrapper's default baud rate,
		// 8 data bits and 1 stop bit.
		if (!Restore((DevConfigs*)s, 0, sizeof(ComConfigs)))
		{
			*s = default(ComConfigs);
			s->BaudRate = Main.ComConfigsWrapper.Baudlist[Main.ComConfigsWrapper.BaudlistDefaultIndex];
			s->DataBits = 8;
			s->StopBits = 1;
		}
		return s;
	}

	unsafe internal static LogConfigs* LogConfigs(LogConfigs* s)
	{
		// Device type 1 is the LogConfigs slot; with nothing stored, the struct is just zeroed.
		if (!Restore((DevConfigs*)s, 1, sizeof(LogConfigs)))
		{
			*s = default(LogConfigs);
		}
		return s;
	}

	/// <summary>
	/// Returns false without touching s when nothing is stored for devType. Only the lookup is
	/// locked: Store always inserts a fresh array and never changes one afterwards, so the copy can
	/// run outside the lock. The stored array must hold at least size bytes, which holds when
	/// devType and size match what Store used.
	/// </summary>
	unsafe private static bool Restore(DevConfigs* s, int devType, int size)
	{
		byte[] stored;
		lock (storedConfigs)
		{
			if (!storedConfigs.TryGetValue(devType, out stored))
			{
				return false;
			}
		}
		Marshal.Copy(stored, 0, (IntPtr)s, size);
		return true;
	}

	/// <summary>
	/// Keeps a copy of the whole config, a ComConfigs or a LogConfigs as its device type says.
	/// </summary>
	unsafe internal static void Store(DevConfigs* s)
	{
		// Type 0 is kept as a ComConfigs and every other type as a LogConfigs, matching the sizes
		// ComConfigs and LogConfigs read back. A later Store for the same type replaces the
		// earlier copy.
		byte[] copy = new byte[s->mDevType == 0 ? sizeof(ComConfigs) : sizeof(LogConfigs)];
		Marshal.Copy((IntPtr)s, copy, 0, copy.Length);
		lock (storedConfigs)
		{
			storedConfigs[s->mDevType] = copy;
		}
	}

	/// <summary>
	/// A config owns no memory or port beyond itself, so releasing and destroying one frees
	/// nothing; the memory goes with delete.
	/// </summary>
	unsafe internal static void Release(ComConfigs* s)
	{
	}

	unsafe internal static void devConfigsDestroy(DevConfigs* s)
	{
	}

	unsafe internal static void comConfigsDestroy(ComConfigs* s)
	{
		devConfigsDestroy((DevConfigs*)s);
	}

	/// <summary>
	/// Layout shared by every std.@string helper here: the size is an int at byte 16 and the
	/// capacity an int at byte 20. Capacity 15 means the text sits inline in the first 16 bytes.
	/// From 16 up, the first word is a pointer to a heap block. A new string is empty and inline:
	/// capacity 15, size 0, first byte 0.
	/// </summary>
	unsafe internal static std.@string* stringConstruct(std.@string* s)
	{
		*(int*)((sbyte*)s + 20) = 15;
		*(int*)((sbyte*)s + 16) = 0;
		*(sbyte*)s = 0;
		return s;
	}

	unsafe internal static void stringTidy(std.@string* s)
	{
		// Frees the heap block only when capacity is 16 or more, since an inline buffer is part of
		// the object itself. Afterwards the string is back in the empty inline state.
		if (16U <= (uint)(*(int*)((sbyte*)s + 20)))
		{
			delete((void*)(*(int*)s));
		}
		*(int*)((sbyte*)s + 20) = 15;
		*(int*)((sbyte*)s + 16) = 0;
		*(sbyte*)s = 0;
	}

	/// <summary>
	/// std.wstring uses the same offsets with 2-byte chars, so the inline buffer holds 7 chars plus
	/// a terminator, and a capacity of 8 or more means heap. The string is made empty before
	/// wstringAssign copies _Right into it.
	/// </summary>
	[SpecialName]
	unsafe internal static std.wstring* wstringConstruct(std.wstring* s, std.wstring* _Right)
	{
		*(int*)((sbyte*)s + 20) = 7;
		*(int*)((sbyte*)s + 16) = 0;
		*(short*)s = 0;
		wstringAssign(s, _Right, 0U, uint.MaxValue);
		return s;
	}

	unsafe internal static void wstringTidy(std.wstring* s)
	{
		// Same rule as stringTidy, with the wide threshold of 8.
		if (8U <= (uint)(*(int*)((sbyte*)s + 20)))
		{
			delete((void*)(*(int*)s));
		}
		*(int*)((sbyte*)s + 20) = 7;
		*(int*)((sbyte*)s + 16) = 0;
		*(short*)s = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	unsafe internal static FwDownRoot* fwDownRootCreate(FwDownRoot* s)
	{
		// Allocates a GCHandle with no target and stores it in the first 4 bytes of the native
		// struct, so native code can hold a managed FwDown. fwDownRootSet and fwDownRootGet go
		// through this handle, and fwDownRootFree must release it exactly once.
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)s = (int)handle;
		return s;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	unsafe internal static void fwDownRootFree(FwDownRoot* s)
	{
		IntPtr pointer = new IntPtr(*(int*)s);
		GCHandle gchandle = (GCHandle)pointer;
		// The slot is zeroed after freeing, so the struct no longer names the released handle.
		gchandle.Free();
		*(int*)s = 0;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	unsafe internal static FwDownRoot* fwDownRootSet(FwDownRoot* s, FirmwareDll.FwDown t)
	{
		IntPtr pointer = new IntPtr(*(int*)s);
		GCHandle gchandle = (GCHandle)pointer;
		// Replaces the target; the previous FwDown is no longer kept alive by this root.
		gchandle.Target = t;
		return s;
	}

	[SecuritySafeCritical]
	unsafe internal static FirmwareDll.FwDown fwDownRootGet(FwDownRoot* s)
	{
		IntPtr pointer = new IntPtr(*(int*)s);
		GCHandle gchandle = (GCHandle)pointer;
		// The cast throws if the target is not an FwDown; a root that was never set gives null.
		return (FirmwareDll.FwDown)gchandle.Target;
	}

	/// <summary>
	/// These allocators hold no state, so constructing or destroying the containers, the allocators
	/// and their copies does nothing beyond returning the pointer.
	/// </summary>
	unsafe internal static std._List_val* listValConstruct(std._List_val* s, std.char_allocator* _Al)
	{
		return s;
	}

	unsafe internal static void listValDestroy(std._List_val* s) {}

	unsafe internal static std.char_allocator* charAllocatorConstruct(std.char_allocator* s)
	{
		return s;
	}

	[SpecialName]
	unsafe internal static std.char_allocator* charAllocatorConstruct(std.char_allocator* s, std.char_allocator* t)
	{
		return s;
	}

	/// <summary>
	/// Reads the size int at byte 16, counted in chars rather than bytes.
	/// </summary>
	unsafe internal static uint wstringSize(std.wstring* s)
	{
		return (uint)(*(int*)((sbyte*)s + 16));
	}

	unsafe internal static std._Vector_val* vectorValConstruct(std._Vector_val* s, std.wchar_allocator* _Al)
	{
		return s;
	}

	unsafe internal static void vectorValDestroy(std._Vector_val* s) {}

	[SpecialName]
	unsafe internal static std.wchar_allocator* wcharAllocatorAssign(std.wchar_allocator* s, std.wchar_allocator* t)
	{
		return s;
	}

	/// <summary>
	/// The size argument is ignored; the block goes straight to free.
	/// </summary>
	unsafe internal static void charAllocatorDeallocate(std.char_allocator* s, sbyte* _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Stores the new size and writes a 2-byte zero just past it: in the heap block when capacity
	/// is 8 or more, otherwise inline. With _Newsize 3, the zero lands at byte 6 of the buffer.
	/// </summary>
	unsafe internal static void wstringEos(std.wstring* s, uint _Newsize)
	{
		*(int*)((sbyte*)s + 16) = (int)_Newsize;
		char* ptr;
		if (8U <= (uint)(*(int*)((sbyte*)s + 20)))
		{
			ptr = (char*)(*(int*)s);
		}
		else
		{
			ptr = (char*)s;
		}
		*(short*)((sbyte*)ptr + _Newsize * 2U) = 0;
	}

	unsafe internal static void wcharAllocatorDeallocate(std.wchar_allocator* s, char* _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Fixed limits: 2147483646 chars for a wstring, one less than the allocator's 2147483647.
	/// </summary>
	unsafe internal static uint wstringMaxSize(std.wstring* s)
	{
		return 2147483646U;
	}

	unsafe internal static char* wcharAllocatorAllocate(std.wchar_allocator* s, uint _Count)
	{
		// wcharAllocate gets the count in chars, with 0 as its second argument.
		return wcharAllocate(_Count, 0);
	}

	unsafe internal static uint wcharAllocatorMaxSize(std.wchar_allocator* s)
	{
		return 2147483647U;
	}

	/// <summary>
	/// Compares byte by byte as unsigned values and stops at the first difference: "abc" against
	/// "abd" with count 3 gives -1, and equal runs give 0. A count of 0 gives 0 without reading
	/// either pointer. Only the second pointer is stepped; the first is read through the fixed
	/// distance between the two.
	/// </summary>
	unsafe internal static int charCompare(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		int result = 0;
		if (_Count != 0U)
		{
			byte left = *(byte*)_First1;
			byte right = *(byte*)_First2;
			sbyte* ptr = _First2;
			uint count = _Count;
			int offset = (int)(_First1 - _First2);
			while (true)
			{
				if (left < right)
				{
					result = -1;
					break;
				}
				if (left > right)
				{
					result = 1;
					break;
				}
				if (count == 1U)
				{
					break;
				}
				count -= 1U;
				ptr++;
				left = *(byte*)(ptr + offset);
				right = *(byte*)ptr;
			}
		}
		return result;
	}

	/// <summary>
	/// Counts bytes up to the zero terminator: "GGA" gives 3, and an empty string gives 0.
	/// </summary>
	unsafe internal static uint charLength(sbyte* _First)
	{
		sbyte* ptr = _First;
		if (*_First != 0)
		{
			do
			{
				ptr++;
			}
			while (*ptr != 0);
		}
		return (uint)(int)(ptr - _First);
	}

	/// <summary>
	/// memchr returns null when the byte does not occur within _Count bytes.
	/// </summary>
	unsafe internal static sbyte* charFind(sbyte* _First, uint _Count, sbyte* _Ch)
	{
		return (sbyte*)memchr(_First, *_Ch, _Count);
	}

	unsafe internal static sbyte* charMove(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		return (sbyte*)memmove(_First1, _First2, _Count);
	}

	/// <summary>
	/// Zeroes the doubles at 0 and 8, the int at 24 and the byte at 28. With the GLL placed at byte
	/// 88 of an NMEA, these are exactly what gllLatitude, gllLongitude, gllQuality and gllMode
	/// read.
	/// </summary>
	unsafe internal static GLL* gllConstruct(GLL* s)
	{
		*(double*)s = 0.0;
		*(double*)((sbyte*)s + 8) = 0.0;
		*(int*)((sbyte*)s + 24) = 0;
		*(sbyte*)((sbyte*)s + 28) = 0;
		return s;
	}

	/// <summary>
	/// The ints at 4 and 8 start at 1, not 0. Inside an NMEA they are what gsaMode and gsaFix read
	/// at 780 and 784. The int at 652 is the satellite count read at 1428, so a fresh GSA reports
	/// no satellites.
	/// </summary>
	unsafe internal static GSA* gsaConstruct(GSA* s)
	{
		*(sbyte*)s = 0;
		*(int*)((sbyte*)s + 4) = 1;
		*(int*)((sbyte*)s + 8) = 1;
		*(int*)((sbyte*)s + 652) = 0;
		*(double*)((sbyte*)s + 656) = 0.0;
		*(double*)((sbyte*)s + 664) = 0.0;
		*(double*)((sbyte*)s + 672) = 0.0;
		return s;
	}

	/// <summary>
	/// Zeroes the ints at 1280 to 1292, which inside an NMEA are bytes 2736 to 2748. Among them are
	/// the message count, message index and satellites-in-view fields.
	/// </summary>
	unsafe internal static GSV* gsvConstruct(GSV* s)
	{
		*(int*)((sbyte*)s + 1280) = 0;
		*(int*)((sbyte*)s + 1284) = 0;
		*(int*)((sbyte*)s + 1288) = 0;
		*(int*)((sbyte*)s + 1292) = 0;
		return s;
	}

	/// <summary>
	/// The ints at 48, 52 and 56 start at 1. Inside an NMEA they are the three date fields
	/// rmcDateTime reads at 2800 to 2808, so a fresh RMC prints "1/1/0001 00:00:00.0".
	/// </summary>
	unsafe internal static RMC* rmcConstruct(RMC* s)
	{
		*(double*)((sbyte*)s + 16) = 0.0;
		*(double*)((sbyte*)s + 24) = 0.0;
		*(int*)((sbyte*)s + 8) = 0;
		*(double*)((sbyte*)s + 32) = 0.0;
		*(double*)((sbyte*)s + 40) = 0.0;
		*(double*)((sbyte*)s + 64) = 0.0;
		*(int*)((sbyte*)s + 48) = 1;
		*(int*)((sbyte*)s + 52) = 1;
		*(int*)((sbyte*)s + 56) = 1;
		*(sbyte*)s = 0;
		*(sbyte*)((sbyte*)s + 1) = 0;
		*(sbyte*)((sbyte*)s + 2) = 0;
		*(short*)((sbyte*)s + 4) = 0;
		return s;
	}

	/// <summary>
	/// Zeroes three doubles and the byte after them. Inside an NMEA the doubles are what
	/// vtgTrueCourse, vtgMagneticCourse and vtgSpeed read at 2832, 2840 and 2848.
	/// </summary>
	unsafe internal static VTG* vtgConstruct(VTG* s)
	{
		*(double*)s = 0.0;
		*(double*)((sbyte*)s + 8) = 0.0;
		*(double*)((sbyte*)s + 16) = 0.0;
		*(sbyte*)((sbyte*)s + 24) = 0;
		return s;
	}

	unsafe internal static void ggaDestroy(GGA* s)
	{
		// The GGA owns a std.@string at byte 60 and releases it by the same rule as stringTidy.
		// Because the GGA sits at byte 0 of an NMEA, nmeaDestroy below tidies this very string.
		std.@string* ptr = (std.@string*)((sbyte*)s + 60);
		if (16u <= (uint)(*(int*)((sbyte*)ptr + 20)))
		{
			delete((void*)(*(int*)ptr));
		}
		*(int*)((sbyte*)ptr + 20) = 15;
		*(int*)((sbyte*)ptr + 16) = 0;
		*(sbyte*)ptr = 0;
	}

	unsafe internal static void nmeaDestroy(NMEA* s)
	{
		std.@string* ptr = (std.@string*)((sbyte*)s + 60);
		if (16u <= (uint)(*(int*)((sbyte*)ptr + 20)))
		{
			delete((void*)(*(int*)ptr));
		}
		*(int*)((sbyte*)ptr + 20) = 15;
		*(int*)((sbyte*)ptr + 16) = 0;
		*(sbyte*)ptr = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool isMessageEnabled(NMEA* s, NMEA.MsgType type)
	{
		// The int at 2896 holds one enable bit per message type, so type 3 tests mask 8.
		// enableMessage, disableMessage and disableAllMessages change only this mask, never the
		// received flags at 2892.
		return ((*(int*)((sbyte*)s + 2896)) & 1 << (int)type) != 0;
	}
	unsafe internal static void enableMessage(NMEA* s, NMEA.MsgType type)
	{
		*(int*)((sbyte*)s + 2896) |= 1 << (int)type;
	}
	unsafe internal static void disableMessage(NMEA* s, NMEA.MsgType type)
	{
		*(int*)((sbyte*)s + 2896) &= ~(1 << (int)type);
	}
	unsafe internal static void disableAllMessages(NMEA* s)  { *(int*)((sbyte*)s + 2896) = 0; }
	/// <summary>
	/// The received flags live at 2892, one bit per message type; clearReceivedMessages zeroes all
	/// of them at once.
	/// </summary>
	unsafe internal static uint receivedMessages(NMEA* s)  { return (uint)(*(int*)((sbyte*)s + 2892)); }
	unsafe internal static void clearReceivedMessages(NMEA* s)  { *(int*)((sbyte*)s + 2892) = 0; }

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool isMessageReceived(NMEA* s, NMEA.MsgType type)
	{
		// Same bit layout as the enable mask, applied to the received flags: with 2892 holding 5,
		// types 0 and 2 count as received.
		return 0 != ((uint)(*(int*)((sbyte*)s + 2892)) >> (int)type & 1);
	}

	unsafe internal static NMEA.MsgType txtParse(TXT* Obj, std.@string* SeparatedFields, int NumOfFields)
	{
		// Ignores its fields and only reports the TXT type.
		return NMEA.MsgType.TXT;
	}

	/// <summary>
	/// Base offsets of each sentence record inside an NMEA. The accessors below add field offsets
	/// to these bases; for example, the GLL time at 104 is 88 + 16.
	/// </summary>
	unsafe internal static GGA* getGga(NMEA* s)  { return (GGA*)s; }
	unsafe internal static GLL* getGll(NMEA* s)  { return (GLL*)((sbyte*)s + 88); }
	unsafe internal static GSA* getGsa(NMEA* s)  { return (GSA*)((sbyte*)s + 776); }
	unsafe internal static GSV* getGsv(NMEA* s)  { return (GSV*)((sbyte*)s + 1456); }
	unsafe internal static RMC* getRmc(NMEA* s)  { return (RMC*)((sbyte*)s + 2752); }
	unsafe internal static VTG* getVtg(NMEA* s)  { return (VTG*)((sbyte*)s + 2832); }
	unsafe internal static ZDA* getZda(NMEA* s)  { return (ZDA*)((sbyte*)s + 2864); }

	unsafe internal static string ggaTime(NMEA* s)
	{
		// Bytes 0, 1 and 2 hold hour, minute and second, and the short at 4 is divided by 100 to
		// give the single fractional digit. Hour 12, minute 5, second 7 and 450 print as
		// "12:05:07.4".
		int tenths = *(short*)((sbyte*)s + 4) / 100;
		sbyte second = *(sbyte*)((sbyte*)s + 2);
		sbyte minute = *(sbyte*)((sbyte*)s + 1);
		sbyte hour = *(sbyte*)((sbyte*)s);
		return hour.ToString("D2") + ":" + minute.ToString("D2") + ":" + second.ToString("D2") + "." + tenths.ToString("D1");
	}

	unsafe internal static double ggaLatitude(NMEA* s) { return *(double*)((sbyte*)s + 8); }
	unsafe internal static double ggaLongitude(NMEA* s) { return *(double*)((sbyte*)s + 16); }
	unsafe internal static GGA.GGAQuality ggaQuality(NMEA* s)  { return (GGA.GGAQuality)(*(int*)((sbyte*)s + 24)); }
	unsafe internal static int ggaSatellites(NMEA* s)  { return *(int*)((sbyte*)s + 28); }
	unsafe internal static double ggaHdop(NMEA* s) { return *(double*)((sbyte*)s + 32); }
	unsafe internal static double ggaAltitude(NMEA* s) { return *(double*)((sbyte*)s + 40); }
	unsafe internal static double ggaGeoidSeparation(NMEA* s) { return *(double*)((sbyte*)s + 48); }
	unsafe internal static int ggaStationId(NMEA* s)  { return *(int*)((sbyte*)s + 56); }
	/// <summary>
	/// GLL latitude and longitude at 88 and 96 are the doubles gllConstruct zeroes.
	/// </summary>
	unsafe internal static double gllLatitude(NMEA* s) { return *(double*)((sbyte*)s + 88); }
	unsafe internal static double gllLongitude(NMEA* s) { return *(double*)((sbyte*)s + 96); }

	/// <summary>
	/// Same time layout as ggaTime, based at byte 104.
	/// </summary>
	unsafe internal static string gllTime(NMEA* s)
	{
		int tenths = *(short*)((sbyte*)s + 104 + 4) / 100;
		sbyte second = *(sbyte*)((sbyte*)s + 104 + 2);
		sbyte minute = *(sbyte*)((sbyte*)s + 104 + 1);
		sbyte hour = *(sbyte*)((sbyte*)s + 104);
		return hour.ToString("D2") + ":" + minute.ToString("D2") + ":" + second.ToString("D2") + "." + tenths.ToString("D1");
	}

	unsafe internal static GLL.GLLQuality gllQuality(NMEA* s) { return (GLL.GLLQuality)(*(int*)((sbyte*)s + 112)); }
	unsafe internal static sbyte gllMode(NMEA* s)  { return *(sbyte*)((sbyte*)s + 116); }

	/// <summary>
	/// Second time in the GLL record, with the same layout, based at byte 120.
	/// </summary>
	unsafe internal static string gllFixTime(NMEA* s)
	{
		int tenths = *(short*)((sbyte*)s + 120 + 4) / 100;
		sbyte second = *(sbyte*)((sbyte*)s + 120 + 2);
		sbyte minute = *(sbyte*)((sbyte*)s + 120 + 1);
		sbyte hour = *(sbyte*)((sbyte*)s + 120);
		return hour.ToString("D2") + ":" + minute.ToString("D2") + ":" + second.ToString("D2") + "." + tenths.ToString("D1");
	}

	unsafe internal static GSA.GSAMode gsaMode(NMEA* s) { return (GSA.GSAMode)(*(int*)((sbyte*)s + 780)); }
	unsafe internal static GSA.GSAFix gsaFix(NMEA* s)  { return (GSA.GSAFix)(*(int*)((sbyte*)s + 784)); }
	unsafe internal static int gsaSatelliteCount(NMEA* s)  { return *(int*)((sbyte*)s + 1428); }

	unsafe internal static int[] gsaSatellites(NMEA* s)
	{
		// The count at 1428 sets the length, and IDs are read as consecutive ints from 788. A
		// count of 3 reads 788, 792 and 796; a count of 0 gives an empty array.
		int[] satellites = new int[*(int*)((sbyte*)s + 1428)];
		int index = 0;
		if (0 < satellites.Length)
		{
			do
			{
				satellites[index] = *(int*)((sbyte*)s + 788 + index * 4);
				index++;
			}
			while (index < satellites.Length);
		}
		return satellites;
	}

	unsafe internal static double gsaPdop(NMEA* s) { return *(double*)((sbyte*)s + 1432); }
	unsafe internal static double gsaHdop(NMEA* s) { return *(double*)((sbyte*)s + 1440); }
	unsafe internal static double gsaVdop(NMEA* s) { return *(double*)((sbyte*)s + 1448); }
	/// <summary>
	/// The GSV message count, message index and satellites in view sit at 2740, 2744 and 2748,
	/// bytes that gsvConstruct zeroes.
	/// </summary>
	unsafe internal static int gsvMessageCount(NMEA* s) { return *(int*)((sbyte*)s + 2740); }
	unsafe internal static int gsvMessageIndex(NMEA* s) { return *(int*)((sbyte*)s + 2744); }

	unsafe internal static int gsvPrn(NMEA* s, int Index)
	{
		// Each satellite takes 16 bytes starting at 1456, the GSV base, since (Index + 91) * 16
		// equals Index * 16 + 1456. Index 2 reads its PRN at 1488, with elevation, azimuth and SNR
		// following at +4, +8 and +12.
		return *(int*)((sbyte*)s + (Index + 91) * 16);
	}

	unsafe internal static int gsvElevation(NMEA* s, int Index) { return *(int*)((sbyte*)s + Index * 16 + 1460); }
	unsafe internal static int gsvAzimuth(NMEA* s, int Index) { return *(int*)((sbyte*)s + Index * 16 + 1464); }
	unsafe internal static int gsvSnr(NMEA* s, int Index) { return *(int*)((sbyte*)s + Index * 16 + 1468); }
	unsafe internal static int gsvSatellitesInView(NMEA* s) { return *(int*)((sbyte*)s + 2748); }

	unsafe internal static string rmcDateTime(NMEA* s)
	{
		// The time uses the ggaTime layout from 2752. The date prints the int at 2808 first, then
		// the one at 2804, then the one at 2800 padded to four digits.
		int tenths = *(short*)((sbyte*)s + 2752 + 4) / 100;
		sbyte second = *(sbyte*)((sbyte*)s + 2752 + 2);
		sbyte minute = *(sbyte*)((sbyte*)s + 2752 + 1);
		sbyte hour = *(sbyte*)((sbyte*)s + 2752);
		int year = *(int*)((sbyte*)s + 2800);
		return (*(int*)((sbyte*)s + 2800 + 8)).ToString() + "/" + (*(int*)((sbyte*)s + 2800 + 4)) + "/" + year.ToString("D4") + " " + hour.ToString("D2") + ":" + minute.ToString("D2") + ":" + second.ToString("D2") + "." + tenths.ToString("D1");
	}

	/// <summary>
	/// RMC fields as offsets from its base at 2752: quality +8, latitude +16, longitude +24, speed
	/// +32, course +40, magnetic variation +64.
	/// </summary>
	unsafe internal static double rmcLatitude(NMEA* s) { return *(double*)((sbyte*)s + 2768); }
	unsafe internal static double rmcLongitude(NMEA* s) { return *(double*)((sbyte*)s + 2776); }
	unsafe internal static RMC.RMCQuality rmcQuality(NMEA* s) { return (RMC.RMCQuality)(*(int*)((sbyte*)s + 2760)); }
	unsafe internal static double rmcSpeed(NMEA* s) { return *(double*)((sbyte*)s + 2784); }
	unsafe internal static double rmcCourse(NMEA* s) { return *(double*)((sbyte*)s + 2792); }
	unsafe internal static double rmcMagneticVariation(NMEA* s) { return *(double*)((sbyte*)s + 2816); }
	unsafe internal static double vtgTrueCourse(NMEA* s) { return *(double*)((sbyte*)s + 2832); }
	unsafe internal static double vtgMagneticCourse(NMEA* s) { return *(double*)((sbyte*)s + 2840); }
	unsafe internal static double vtgSpeed(NMEA* s) { return *(double*)((sbyte*)s + 2848); }

	/// <summary>
	/// Same scheme for ZDA from 2864: the time bytes, then the ints at 2880, 2876 and 2872 in that
	/// order.
	/// </summary>
	unsafe internal static string zdaDateTime(NMEA* s)
	{
		int tenths = *(short*)((sbyte*)s + 2864 + 4) / 100;
		sbyte second = *(sbyte*)((sbyte*)s + 2864 + 2);
		sbyte minute = *(sbyte*)((sbyte*)s + 2864 + 1);
		sbyte hour = *(sbyte*)((sbyte*)s + 2864);
		int year = *(int*)((sbyte*)s + 2872);
		return (*(int*)((sbyte*)s + 2872 + 8)).ToString() + "/" + (*(int*)((sbyte*)s + 2872 + 4)) + "/" + year.ToString("D4") + " " + hour.ToString("D2") + ":" + minute.ToString("D2") + ":" + second.ToString("D2") + "." + tenths.ToString("D1");
	}

	[SpecialName]
	unsafe internal static std.@string* stringConstruct(std.@string* s, std.@string* _Right)
	{
		*(int*)((sbyte*)s + 20) = 15;
		*(int*)((sbyte*)s + 16) = 0;
		*(sbyte*)s = 0;
		// Starts empty and inline, then stringAssign fills it from _Right with offset 0 and count
		// uint.MaxValue.
		stringAssign(s, _Right, 0U, uint.MaxValue);
		return s;
	}

	unsafe internal static std.@string* stringConstruct(std.@string* s, sbyte* _Ptr)
	{
		*(int*)((sbyte*)s + 20) = 15;
		*(int*)((sbyte*)s + 16) = 0;
		*(sbyte*)s = 0;
		// Measures _Ptr up to its zero terminator, as charLength does, then assigns that many
		// bytes.
		sbyte* ptr = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				ptr++;
			}
			while (*ptr != 0);
		}
		int count = (int)(ptr - _Ptr);
		stringAssign(s, _Ptr, (uint)count);
		return s;
	}

	unsafe internal static std.@string* stringAssignOperator(std.@string* s, std.@string* _Right)
	{
		// This form goes through the two-argument stringAssign, which moves the text out of _Right
		// instead of copying it. stringCopyAssign and stringCopyAssignOperator use the
		// four-argument form instead.
		return stringAssign(s, _Right);
	}

	unsafe internal static std.@string* stringCopyAssign(std.@string* s, std.@string* _Right)
	{
		return stringAssign(s, _Right, 0U, uint.MaxValue);
	}

	unsafe internal static std.@string* stringAssignOperator(std.@string* s, sbyte* _Ptr)
	{
		sbyte* ptr = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				ptr++;
			}
			while (*ptr != 0);
		}
		int count = (int)(ptr - _Ptr);
		return stringAssign(s, _Ptr, (uint)count);
	}

	unsafe internal static uint stringSize(std.@string* s)
	{
		return (uint)(*(int*)((sbyte*)s + 16));
	}

	unsafe internal static int stringCompare(std.@string* s, sbyte* _Ptr)
	{
		sbyte* ptr = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				ptr++;
			}
			while (*ptr != 0);
		}
		int count = (int)(ptr - _Ptr);
		// Compares the whole of s, from 0 for its stored size, against the measured length of
		// _Ptr.
		return stringCompare(s, 0U, (uint)(*(int*)((sbyte*)s + 16)), _Ptr, (uint)count);
	}

	unsafe internal static std.@string* stringConstruct(std.@string* s, std.@string* _Right, uint _Roff, uint _Count, std.char_allocator* _Al)
	{
		*(int*)((sbyte*)s + 20) = 15;
		*(int*)((sbyte*)s + 16) = 0;
		*(sbyte*)s = 0;
		stringAssign(s, _Right, _Roff, _Count);
		return s;
	}

	unsafe internal static std.@string* stringAssign(std.@string* s, std.@string* _Right)
	{
		// Assigning a string to itself changes nothing. Otherwise s is emptied first, then takes
		// over _Right's text. A text with capacity below 16 is copied inline together with its
		// terminator; a heap text is taken by moving its pointer and zeroing it in _Right. Either
		// way _Right ends with size and capacity both 0.
		if (s != _Right)
		{
			if (16U <= (uint)(*(int*)((sbyte*)s + 20)))
			{
				delete((void*)(*(int*)s));
			}
			*(int*)((sbyte*)s + 20) = 15;
			*(int*)((sbyte*)s + 16) = 0;
			*(sbyte*)s = 0;
			// Example: _Right holding "abc" inline has size 3, so 4 bytes move, including the
			// terminator.
			if ((uint)(*(int*)((sbyte*)_Right + 20)) < 16U)
			{
				memmove(s, _Right, (uint)(*(int*)((sbyte*)_Right + 16) + 1));
			}
			else
			{
				*(int*)s = *(int*)_Right;
				*(int*)_Right = 0;
			}
			*(int*)((sbyte*)s + 16) = *(int*)((sbyte*)_Right + 16);
			*(int*)((sbyte*)s + 20) = *(int*)((sbyte*)_Right + 20);
			*(int*)((sbyte*)_Right + 16) = 0;
			*(int*)((sbyte*)_Right + 20) = 0;
		}
		return s;
	}

	unsafe internal static std.@string* stringCopyAssignOperator(std.@string* s, std.@string* _Right)
	{
		return stringAssign(s, _Right, 0U, uint.MaxValue);
	}

	unsafe internal static std.@string* stringAssign(std.@string* s, sbyte* _Ptr)
	{
		sbyte* ptr = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				ptr++;
			}
			while (*ptr != 0);
		}
		int count = (int)(ptr - _Ptr);
		return stringAssign(s, _Ptr, (uint)count);
	}

	unsafe internal static uint stringLength(std.@string* s)
	{
		return (uint)(*(int*)((sbyte*)s + 16));
	}

	unsafe internal static std.char_allocator* stringGetAllocator(std.@string* s, std.char_allocator* t)
	{
		return t;
	}

	unsafe internal static uint stringMaxSize(std.@string* s)
	{
		// Fixed limits: 4294967294 chars for a string, one less than the allocator's 4294967295.
		return 4294967294U;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool stringInside(std.@string* s, sbyte* _Ptr)
	{
		// True only when _Ptr points into the current text, from its first char up to but not
		// including the terminator; null gives false. For a 5-char inline string at s, s + 4 is
		// inside and s + 5 is not.
		if (_Ptr != null)
		{
			uint capacity = (uint)(*(int*)((sbyte*)s + 20));
			sbyte* ptr;
			if (16u <= capacity)
			{
				ptr = (sbyte*)(*(int*)s);
			}
			else
			{
				ptr = (sbyte*)s;
			}
			if ((nuint)_Ptr >= (nuint)ptr)
			{
				sbyte* end;
				if (16u <= capacity)
				{
					end = (sbyte*)(*(int*)s);
				}
				else
				{
					end = (sbyte*)s;
				}
				if ((nuint)(end + *(int*)((sbyte*)s + 16)) > (nuint)_Ptr)
				{
					return true;
				}
			}
		}
		return false;
	}

	unsafe internal static uint charAllocatorMaxSize(std.char_allocator* s)
	{
		return 4294967295U;
	}

	/// <summary>
	/// Returns its argument unchanged; callers pass the result to the overloads that take a string
	/// to move from.
	/// </summary>
	unsafe internal static std.@string* stringMove(std.@string* _Arg)
	{
		return _Arg;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool allocatorNotEqual(std.char_allocator* _Left, std.char_allocator* _Right)
	{
		// These allocators hold no state, so any two compare equal and never unequal.
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool allocatorEqual(std.char_allocator* s, std.char_allocator* t)
	{
		return true;
	}

	/// <summary>
	/// Sets the ints at 0 and 8 to -1, and the int at 4, the short at 12 and the byte at 14 to 0.
	/// </summary>
	unsafe internal static Ymodem* ymodemConstruct(Ymodem* s)
	{
		*(int*)s = -1;
		*(int*)((sbyte*)s + 4) = 0;
		*(int*)((sbyte*)s + 8) = -1;
		*(short*)((sbyte*)s + 12) = 0;
		*(sbyte*)((sbyte*)s + 14) = 0;
		return s;
	}

	unsafe internal static int ymodemCrc16(sbyte* s, int t)
	{
		// Works high bit first: each byte is xored into the top of a 16-bit value. Then, for each
		// of its 8 bits, the value is shifted left and xored with 4129 whenever bit 15 was set. It
		// starts at 0 and is masked to 16 bits at the end, so a length of 0 or less reads nothing
		// and gives 0.
		int crc = 0;
		t--;
		if (t >= 0)
		{
			do
			{
				crc ^= *s << 8;
				s++;
				for (int bit = 0; bit < 8; bit++)
				{
					if ((crc & 32768) != 0)
					{
						crc = (crc << 1 ^ 4129);
					}
					else
					{
						crc *= 2;
					}
				}
				t--;
			}
			while (t >= 0);
		}
		return crc & 65535;
	}

	unsafe internal static MemoryStream ymodemUnpackFirmware(Ymodem* s, FileStream File)
	{
		// Expects gzip data whose decompressed form starts with a 16-byte MD5 digest of everything
		// after it. Only that remainder is returned, positioned at 0. null means the size limit,
		// the length check or the digest check failed.
		GZipStream gzipStream = new GZipStream(File, CompressionMode.Decompress);
		MemoryStream memoryStream = new MemoryStream();
		// Output is capped at 100 times the compressed file length. A 2000-byte file may expand to
		// at most 200000 bytes before reading stops and null is returned.
		long limit = File.Length * 100L;
		MemoryStream decompressed = new MemoryStream();
		byte[] chunk = new byte[4096];
		int read;
		while ((read = gzipStream.Read(chunk, 0, chunk.Length)) > 0)
		{
			if (decompressed.Length + read > limit)
			{
				gzipStream.Close();
				return null;
			}
			decompressed.Write(chunk, 0, read);
		}
		// GetBuffer can be longer than the data, so the length comes from the stream. Fewer than
		// 16 bytes cannot even hold the digest.
		byte[] data = decompressed.GetBuffer();
		int length = (int)decompressed.Length;
		if (length < 16)
		{
			gzipStream.Close();
			return null;
		}
		// Hashes bytes 16 onward and compares the result byte by byte with the first 16; any
		// mismatch returns null.
		byte[] digest = new MD5CryptoServiceProvider().ComputeHash(data, 16, length - 16);
		for (int i = 0; i < 16; i++)
		{
			if (digest[i] != data[i])
			{
				gzipStream.Close();
				return null;
			}
		}
		// memoryStream receives only the payload after the digest.
		memoryStream.Write(data, 16, length - 16);
		gzipStream.Close();
		memoryStream.Position = 0L;
		return memoryStream;
	}

	/// <summary>
	/// Sends the byte 24 five times, one byte per SendCmd call.
	/// </summary>
	unsafe internal static void ymodemCancel(Ymodem* s, FIFOStream t)
	{
		byte[] cancel = new byte[1];
		cancel[0] = 24;
		uint count = 5U;
		do
		{
			t.SendCmd(cancel, 0, 1);
			count -= 1U;
		}
		while (count > 0U);
	}

	unsafe internal static void ymodemCancel(Ymodem* s, SerialPort t)
	{
		int count = 0;
		byte[] cancel = new byte[1];
		cancel[0] = 24;
		// An IOException ends the loop early and is swallowed. Other exceptions, including a
		// TimeoutException from a stalled write, reach the caller.
		try
		{
			while (count < 5)
			{
				t.Write(cancel, 0, 1);
				count++;
			}
		}
		catch (IOException)
		{
		}
	}

	unsafe internal static int intToString(int _Value, DigitBuffer* _Dest, int _Radix)
	{
		// Treats DigitBuffer as 20 bytes; with radix 10, -123 becomes "-123".
		return _itoa_s(_Value, (sbyte*)_Dest, 20u, _Radix);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool hasDllMainReason()
	{
		// uint.MaxValue means no DllMain reason has been recorded; 1 is process attach and 0 is
		// process detach.
		return __native_dllmain_reason != uint.MaxValue;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isProcessAttach()
	{
		return __native_dllmain_reason == 1U;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isProcessDetach()
	{
		return __native_dllmain_reason == 0U;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool hasVcclritReason()
	{
		return __native_vcclrit_reason != uint.MaxValue;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool canInitializeManaged()
	{
		// Managed setup may go ahead when no DllMain reason is recorded, when a vcclrit reason is
		// recorded, or when the recorded reason is neither attach nor detach. It is refused only
		// during attach or detach with no vcclrit reason.
		return __native_dllmain_reason == uint.MaxValue || __native_vcclrit_reason != uint.MaxValue || (__native_dllmain_reason != 1U && __native_dllmain_reason != 0U);
	}

	internal static void throwNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
	  // Carries both the first failure and the one raised while handling it.
	  throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void throwModuleLoadException(string errorMessage)
	{
	  throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
	}

	internal static void throwModuleLoadException(string errorMessage, Exception innerException)
	{
	  throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
	}

	internal static void registerModuleUninitializer(EventHandler handler)
	{
		CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	[SecuritySafeCritical]
	internal unsafe static Guid toGuid(_GUID* guid)
	{
		// Reads the native GUID as one uint, two ushorts and eight bytes, in the field order the
		// Guid constructor takes.
		return new Guid((uint)(*(int*)guid), *(ushort*)((sbyte*)guid + 4), *(ushort*)((sbyte*)guid + 6), *(byte*)((sbyte*)guid + 8), *(byte*)((sbyte*)guid + 9), *(byte*)((sbyte*)guid + 10), *(byte*)((sbyte*)guid + 11), *(byte*)((sbyte*)guid + 12), *(byte*)((sbyte*)guid + 13), *(byte*)((sbyte*)guid + 14), *(byte*)((sbyte*)guid + 15));
	}

	[SecuritySafeCritical]
	internal unsafe static int defaultDomainCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool needsInitialization()
	{
		// True when per-process setup is expected in the default domain and has not run. It is
		// also true when native setup is expected, has not run, and the native startup state is
		// still uninitialized.
		return defaultDomainHasPerProcess() && !initializedPerProcess || defaultDomainHasNative() && !initializedNative && __native_startup_state == __enative_startup_state.__uninitialized;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool hasNative()
	{
		return hasNativeCode;
	}

	/// <summary>
	/// Each reset helper returns one shared static field to its starting value: 0, false or
	/// Uninitialized.
	/// </summary>
	internal static void resetInitialized()
	{
		initialized = 0;
	}

	internal static void resetUninitialized()
	{
		uninitialized = 0;
	}

	internal static void resetIsDefaultDomain()
	{
		isDefaultDomain = false;
	}

	internal static void resetPerProcessState()
	{
		perProcessState = CrtImplementationDetails.Progress.State.Uninitialized;
	}

	internal static void resetNativeState()
	{
		nativeState = CrtImplementationDetails.Progress.State.Uninitialized;
	}

	internal static void resetPerAppDomainState()
	{
		perAppDomainState = CrtImplementationDetails.Progress.State.Uninitialized;
	}

	internal static void resetVtablesState()
	{
		vtablesState = CrtImplementationDetails.Progress.State.Uninitialized;
	}

	[SecurityCritical]
	internal unsafe static void initializeDefaultDomain(CrtImplementationDetails.LanguageSupport* s)
	{
		// The failure text is stored before the work, so a failure during it is reported with this
		// stage's text. languageSupportInitialize reads that text through stringRootGet when it
		// wraps the exception.
		stringRootSet((StringRoot*)s, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		initializeDefaultDomainCore();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void initializeUninitializer(CrtImplementationDetails.LanguageSupport* s)
	{
		stringRootSet((StringRoot*)s, "The C++ module failed to load during registration for the unload events.\n");
		// After setting this stage's failure text, registers domainUnload to run on unload events.
		EventHandler handler = new EventHandler(domainUnload);
		CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	[SecurityCritical]
	internal static void appExitCallback()
	{
		_app_exit_callback();
	}

	[SecurityCritical]
	internal unsafe static int exitCallbackForDomain(void* cookie)
	{
		// Runs the domain's exit callbacks, then clears the per-process flag. C runtime cleanup
		// through _cexit runs only when native startup came from a static constructor; native
		// startup is then marked uninitialized again. Returns 0.
		_exit_callback();
		initializedPerProcess = false;
		if (initializedNativeFromCctor)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			initializedNativeFromCctor = false;
		}
		initializedNative = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[PrePrepareMethod]
	internal static void domainUnload(object source, EventArgs arguments)
	{
		// There is nothing to undo when this module never finished initializing.
		if (initialized == 0)
		{
			return;
		}
		// Interlocked.Exchange lets only the first caller through: it writes 1 and sees 0, while
		// every later caller sees 1 and returns.
		if (Interlocked.Exchange(ref uninitialized, 1) != 0)
		{
			return;
		}
		// The domain that brings the count to 0 is the last one. After running its own exit
		// callbacks, it also tears down default-domain state.
		bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
		_app_exit_callback();
		if (lastDomain)
		{
			uninitializeDefaultDomain();
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void cleanup(CrtImplementationDetails.LanguageSupport* s, Exception innerException)
	{
		// Same teardown as domainUnload, for a load that failed after counting itself. An
		// exception here is wrapped together with innerException, so the first failure is kept.
		// The bare catch handles thrown objects that are not Exception.
		try
		{
			bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
			appExitCallback();
			if (lastDomain)
			{
				uninitializeDefaultDomain();
			}
		}
		catch (Exception nestedException)
		{
			throwNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			throwNestedModuleLoadException(innerException, null);
		}
	}

	[SecurityCritical]
	internal unsafe static CrtImplementationDetails.LanguageSupport* languageSupportConstruct(CrtImplementationDetails.LanguageSupport* s)
	{
		// A LanguageSupport begins with a StringRoot, so construct and destroy just create and
		// free that root.
		stringRootCreate((StringRoot*)s);
		return s;
	}

	[SecurityCritical]
	internal unsafe static void languageSupportDestroy(CrtImplementationDetails.LanguageSupport* s)
	{
		stringRootFree((StringRoot*)s);
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void languageSupportInitialize(CrtImplementationDetails.LanguageSupport* s)
	{
		// counted records whether this domain added itself to domainCount, so a failure undoes the
		// count only when it was taken.
		bool counted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			stringRootSet((StringRoot*)s, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment sits in the finally of an empty try inside a constrained region. It
			// and the setting of counted therefore run together and cannot be split by a thread
			// abort.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref domainCount);
				counted = true;
			}
			languageSupportInitializeCore(s);
		}
		catch (Exception ex)
		{
			if (counted)
			{
				cleanup(s, ex);
			}
			// The ModuleLoadException carries the stage text last stored by stringRootSet, which
			// tells which step failed.
			throw new CrtImplementationDetails.ModuleLoadException(stringRootGet((StringRoot*)s), ex);
		}
		catch
		{
			if (counted)
			{
				cleanup(s, null);
			}
			throw new CrtImplementationDetails.ModuleLoadException(stringRootGet((StringRoot*)s), (Exception)null);
		}
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static StringRoot* stringRootCreate(StringRoot* s)
	{
		// Same GCHandle scheme as fwDownRootCreate, but for a string. The handle starts without a
		// target in the first 4 bytes, is filled by stringRootSet, read by stringRootGet, and
		// released once by stringRootFree.
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)s = (int)handle;
		return s;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void stringRootFree(StringRoot* s)
	{
		IntPtr pointer = new IntPtr(*(int*)s);
		GCHandle gchandle = (GCHandle)pointer;
		gchandle.Free();
		*(int*)s = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static StringRoot* stringRootSet(StringRoot* s, string t)
	{
		IntPtr pointer = new IntPtr(*(int*)s);
		GCHandle gchandle = (GCHandle)pointer;
		gchandle.Target = t;
		return s;
	}

	[SecuritySafeCritical]
	internal unsafe static string stringRootGet(StringRoot* s)
	{
		IntPtr pointer = new IntPtr(*(int*)s);
		GCHandle gchandle = (GCHandle)pointer;
		return (string)gchandle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static ValueType getLockHandle()
	{
		// Returns the stored handle boxed as a GCHandle, or null when none is stored.
		if (lockHandle != null)
		{
			return (ValueType)GCHandle.FromIntPtr(new IntPtr(lockHandle));
		}
		return null;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void setLockObject(object value)
	{
		// Clears the raw handle so getLockHandle reports none, then stores value through
		// lockRootSet.
		lockHandle = null;
		lockRootSet(value);
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isLockInitialized()
	{
		return lockRootGet() != null;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void addLockRef()
	{
		// The first reference creates the lock object and restarts the count at 0, so the count is
		// 1 after this call; later references only add to it. With two holders the count is 2, and
		// the second removeLockRef frees the lock when it reaches 0.
		if (!isLockInitialized())
		{
			lockHandle = null;
			lockRootSet(new object());
			lockRefCount = 0;
		}
		lockRefCount++;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void removeLockRef()
	{
		lockRefCount--;
		if (lockRefCount == 0)
		{
			lockRootFree();
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void enterLock()
	{
		// enterLock and exitLock assume the lock exists. tryEnterLock and tryExitLock check first
		// and return false, without locking, when it does not.
		Monitor.Enter(lockRootGet());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void exitLock()
	{
		Monitor.Exit(lockRootGet());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool tryEnterLock()
	{
		bool result = false;
		if (isLockInitialized())
		{
			Monitor.Enter(lockRootGet());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool tryExitLock()
	{
		bool result = false;
		if (isLockInitialized())
		{
			Monitor.Exit(lockRootGet());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool initializeLock()
	{
		// Takes a reference, creating the lock if needed, and reports whether the lock now exists.
		addLockRef();
		return isLockInitialized();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void releaseLockRef()
	{
		// Same steps as removeLockRef.
		lockRefCount--;
		if (lockRefCount == 0)
		{
			lockRootFree();
		}
	}

	[SecurityCritical]
	internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		// Appends func to a growable list of 4-byte entries whose begin and end pointers are
		// stored encoded. Returns 0 once func is stored. Returns -1 for a null func, a missing
		// lock, or memory that could not be obtained.
		bool flag = true;
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		if (tryEnterLock() == flag)
		{
			try
			{
				try
				{
					delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
					delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
					int usedBytes = (int)((nint)end - (nint)begin);
					// The list is full when the used entries reach capacity. With capacity 32, 128
					// used bytes make 32 entries, and 31 < 32 triggers growth.
					if (*__pexit_list_size - 1U < (uint)usedBytes >> 2)
					{
						try
						{
							// The block doubles until it is 2048 bytes, then grows by 2048 bytes
							// each time. Capacity in entries grows to match, doubling up to 512
							// and then adding 512. From 32 entries, 128 bytes become 256 and
							// capacity becomes 64.
							uint currentBytes = *__pexit_list_size * 4U;
							uint growBytes;
							if (currentBytes < 2048U)
							{
								growBytes = currentBytes;
							}
							else
							{
								growBytes = 2048U;
							}
							IntPtr newBlock = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(currentBytes + growBytes)));
							end = (delegate*<void>*)((byte*)newBlock.ToPointer() + usedBytes);
							begin = (delegate*<void>*)newBlock.ToPointer();
							uint listSize = *__pexit_list_size;
							uint growCount;
							if (512U < listSize)
							{
								growCount = 512U;
							}
							else
							{
								growCount = listSize;
							}
							*__pexit_list_size = listSize + growCount;
						}
						catch (OutOfMemoryException)
						{
							// If the larger block cannot be obtained, a second try grows by only 8
							// bytes, room for two entries. end is rebased onto the new block at
							// its old distance from begin.
							IntPtr newBlock = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(*__pexit_list_size * 4U) + 8));
							end = (delegate*<void>*)((nint)newBlock.ToPointer() - (nint)begin + (nint)end);
							begin = (delegate*<void>*)newBlock.ToPointer();
							*__pexit_list_size = *__pexit_list_size + 2U;
						}
					}
					*end = func;
					end++;
					// registered is set only after func is written, so a failed allocation leaves
					// it null and the method returns -1. Both pointers are re-encoded only after a
					// successful store.
					registered = func;
					*__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
					*__ponexitend_e = (delegate*<void>*)EncodePointer(end);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			finally
			{
				// The lock is released on every path out of the try.
				tryExitLock();
			}
			if (registered != null)
			{
				return 0;
			}
		}
		return -1;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		// Sets up the process-wide exit list only when the lock could be created: a 128-byte
		// block, capacity 32, and begin and end the same encoded pointer, so the list starts
		// empty. Returns 1 on success and 0 otherwise.
		if (initializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		// Same setup for the app-domain list, except it returns 1 whether or not the lock was
		// created.
		if (initializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle getModuleHandle()
	{
		// ThisModule is used only to reach this module's handle.
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static delegate*<void*> resolveFunctionPointer(delegate*<void*> methodToken)
	{
		// The pointer value is taken as a metadata method token and resolved in this module to the
		// method's native entry point.
		RuntimeMethodHandle handle = getModuleHandle().ResolveMethodHandle((int)methodToken);
		IntPtr pointer = handle.GetFunctionPointer();
		return (delegate*<void*>)pointer.ToPointer();
	}
}
