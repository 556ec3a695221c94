/*
 * Stand-in for the C++ runtime pieces of the mixed-mode assembly that Main was taken from:
 * the MSVC std:: types, the module start-up types and helpers, and the runtime's own fields that
 * Module1's start-up, exit and string code refers to. Plain stand-ins, compiled into Main.dll: no
 * job of the library reaches them; the std::string helpers say so if one is ever called.
 */
using System;

namespace std
{
	public struct ay { }
	public struct bi { }
	public struct ax { }
	public struct cg { }
	public struct ci { }
	public struct cl { }
	public struct co { }
	public struct exception { }
	public struct runtime_error { }
	public struct system_error { }
	public struct _Exception_ptr { }
	public struct _Container_base12 { }
	public struct _Iterator_base12 { }
	public struct locale { public struct facet { } }
	public struct ios_base { public struct failure { } }
}

namespace a
{
	public struct el { }
}

namespace b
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

public struct er { }
public struct cf { }
public struct _GUID { }
public struct _EXCEPTION_POINTERS { }
public struct _s__ThrowInfo { }
internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

internal partial class Module1
{
	internal static uint __native_dllmain_reason = uint.MaxValue;
	internal static uint __native_vcclrit_reason = uint.MaxValue;
	internal static __enative_startup_state __native_startup_state;
	internal static bool ku, kv, kw, lf;
	internal static int kx;
	internal static uint lj;
	internal static unsafe delegate*<void>* lk;
	internal static unsafe delegate*<void>* ll;
	private static object lockObject;

	internal static bool tg() { return false; }
	internal static bool th() { return false; }
	internal static void tk() { }
	internal static unsafe void tz(b.LanguageSupport* s) { }
	internal static void uc() { }
	internal static void up(object value) { lockObject = value; }
	internal static object uq() { return lockObject; }
	internal static void ur() { lockObject = null; }
	internal static void _app_exit_callback() { }
	internal static void _exit_callback() { }

	internal static unsafe std.ay* rx(std.ay* s, std.ay* right, uint offset, uint count) { throw NoStdString(); }
	internal static unsafe std.ay* rx(std.ay* s, sbyte* text, uint count) { throw NoStdString(); }
	internal static unsafe int rw(std.ay* s, uint offset, uint count, sbyte* text, uint textCount) { throw NoStdString(); }
	internal static unsafe std.bi* nj(std.bi* s, std.bi* right, uint offset, uint count) { throw NoStdString(); }
	internal static unsafe char* od(uint count, int hint) { throw NoStdString(); }

	private static Exception NoStdString()
	{
		return new NotSupportedException("The C++ runtime's std::string is not part of this build");
	}
}
