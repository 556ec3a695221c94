/*
 * Forces a full garbage collection, waits for pending finalizers, and on Windows NT asks the OS to
 * trim the process working set.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;     

namespace ObnoNor
{
    public class GarbageCollection
    {
        /*
         *功能：垃圾回收
         * */

        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        //调用 .NET Framework 的GC强制回收  
        public static void ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes asks Windows to remove as many pages as it can from
                // this process's working set.
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
        }
    }
}
