/*
 * Stand-in for the C++ runtime pieces of the mixed-mode assembly that Main was taken from:
 * the MSVC std:: types, the module start-up types and helpers, and the runtime's own fields that
 * Module1's start-up, exit and string code refers to. Plain stand-ins, compiled into Main.dll: no
 * job of the library reaches them; the std::string helpers say so if one is ever called.
 */
using System;

namespace std
{
	/// <summary>
	/// Every type here is an empty struct, with none of the fields or members of the C++ library's
	/// classes of these names.
	/// </summary>
	public struct @string { }
	public struct wstring { }
	public struct bad_cast { }
	public struct char_allocator { }
	public struct wchar_allocator { }
	public struct _List_val { }
	public struct _Vector_val { }
	public struct exception { }
	public struct runtime_error { }
	public struct system_error { }
	public struct _Exception_ptr { }
	public struct _Container_base12 { }
	public struct _Iterator_base12 { }
	public struct locale { public struct facet { } }
	public struct ios_base { public struct failure { } }
}

namespace CrtImplementationDetails
{
	public struct LanguageSupport { }

	internal class Progress
	{
		internal enum State { Uninitialized, Started, Completed }
	}

	internal class ThisModule { }

	internal class ModuleLoadException : Exception
	{
		public ModuleLoadException(string message) : base(message) { }
		public ModuleLoadException(string message, Exception inner) : base(message, inner) { }
	}

	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		public ModuleLoadExceptionHandlerException(string message, Exception inner, Exception nested) : base(message, inner) { }
	}

	internal class ModuleUninitializer
	{
		internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		internal void AddHandler(EventHandler handler)
		{
			AppDomain.CurrentDomain.DomainUnload += handler;
		}
	}
}

public struct DigitBuffer { }
public struct StringRoot { }
public struct FwDownRoot { }
public struct _GUID { }
public struct _EXCEPTION_POINTERS { }
public struct _s__ThrowInfo { }
internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

internal partial class Module1
{
	internal static uint __native_dllmain_reason = uint.MaxValue;
	internal static uint __native_vcclrit_reason = uint.MaxValue;
	internal static __enative_startup_state __native_startup_state;
	internal static bool initializedPerProcess, hasNativeCode, initializedNative, initializedNativeFromCctor;
	internal static int domainCount;
	internal static uint __exit_list_size;
	internal static unsafe delegate*<void>* __onexitbegin_m;
	internal static unsafe delegate*<void>* __onexitend_m;
	private static object lockObject;

	internal static bool defaultDomainHasPerProcess() { return false; }
	internal static bool defaultDomainHasNative() { return false; }
	internal static void initializeDefaultDomainCore() { }
	internal static unsafe void languageSupportInitializeCore(CrtImplementationDetails.LanguageSupport* s) { }
	internal static void uninitializeDefaultDomain() { }
	internal static void lockRootSet(object value) { lockObject = value; }
	internal static object lockRootGet() { return lockObject; }
	internal static void lockRootFree() { lockObject = null; }
	internal static void _app_exit_callback() { }
	internal static void _exit_callback() { }

	/// <summary>
	/// Each of these helpers throws NotSupportedException, where the C++ library's assign, compare
	/// and allocate calls would copy, compare or hand out characters.
	/// </summary>
	internal static unsafe std.@string* stringAssign(std.@string* s, std.@string* right, uint offset, uint count) { throw NoStdString(); }
	internal static unsafe std.@string* stringAssign(std.@string* s, sbyte* text, uint count) { throw NoStdString(); }
	internal static unsafe int stringCompare(std.@string* s, uint offset, uint count, sbyte* text, uint textCount) { throw NoStdString(); }
	internal static unsafe std.wstring* wstringAssign(std.wstring* s, std.wstring* right, uint offset, uint count) { throw NoStdString(); }
	internal static unsafe char* wcharAllocate(uint count, int hint) { throw NoStdString(); }

	private static Exception NoStdString()
	{
		return new NotSupportedException("The C++ runtime's std::string is not part of this build");
	}
}
