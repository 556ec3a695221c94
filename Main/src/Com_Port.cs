/*
 * Wraps a native CCom_Interface object so managed code can open, configure, test and close serial
 * ports. The constructor stores the native object in dllHandle. Each wrapper method casts that
 * pointer back and forwards its arguments to the matching Module1 function, so the object must
 * exist before any port call. Port handles returned by Open_Com are passed back unchanged to the
 * other methods.
 */
using System;
using System.Runtime.InteropServices;

public class Com_Port : IDisposable
	{
	/// <summary>
	///Native pointer to the instance of class CCom_Interface
	/// </summary>
	public unsafe void * dllHandle;


	public unsafe Com_Port()
		{
		// Every wrapper below casts dllHandle without checking it for null.
		dllHandle = Module1.@new(1);
		}

	private unsafe void Finalise()
		{
		var h = this.dllHandle;
		if (h != null)
			{
			Module1.delete((CCom_Interface *)h);
			this.dllHandle = null;
			}
		}



	/// <summary>
	///Wrapper for method CCom_Interface::Open_Com
	/// </summary>
	public unsafe void * Open_Com(SByte * name, System.Int32 baud)
		{
		return Module1.comCreate((CCom_Interface *)this.dllHandle, name, baud);
		}


	/// <summary>
	///Wrapper for method CCom_Interface::Close_Com
	/// </summary>
	public unsafe void Close_Com(void * hCom)
		{
		Module1.comRelease((CCom_Interface *)this.dllHandle, hCom);
		}


	/// <summary>
	///Wrapper for method CCom_Interface::Set_Com
	/// </summary>
	public unsafe void Set_Com(void * hCom, System.Int32 BaudRate)
		{
		// Only the baud rate varies; the other three arguments are always the fixed values 8, 0
		// and 1.
		Module1.comConfigure((CCom_Interface *)this.dllHandle, hCom, BaudRate, 8, 0, 1);
		}


	/// <summary>
	///Wrapper for method CCom_Interface::GetTest_Com
	/// </summary>
	public unsafe test_info * GetTest_Com(test_info * s, void * hCom)
		{
		Module1.comGetTestInfo((CCom_Interface *)this.dllHandle, s, hCom);
		// Returns the caller's own pointer s rather than a new allocation, so the call can be used
		// inline.
		return s;
		}


	/// <summary>
	///Wrapper for method CCom_Interface::SetTest_Com
	/// </summary>
	public unsafe void SetTest_Com(void * hCom, [MarshalAs(UnmanagedType.U1)]System.Boolean Dtr, [MarshalAs(UnmanagedType.U1)]System.Boolean Rts)
		{
		Module1.comSetFlags((CCom_Interface *)this.dllHandle, hCom, Dtr, Rts);
		}
		


	/// <summary>
	///IDisposable implementation from the standard dispose pattern
	/// </summary>
	protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
		// Dispose and the finalizer both delete the native object through Finalise, which clears
		// dllHandle, so a second call frees nothing.
		Finalise();
		}

	~Com_Port()
		{
		Dispose(false);
		}

	public void Dispose()
		{
		Dispose(true);
		GC.SuppressFinalize(this);
		}
	};
