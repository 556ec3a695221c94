using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

// Two serial ports joined by a null-modem line: a socat pseudo-terminal pair, linked as
// /dev/ttyS<n> and /dev/ttyS<n+1> so that the serial port lists of this machine show them.
sealed class PtyPair : IDisposable
{
	private static int next = 100 + Process.GetCurrentProcess().Id % 400 * 2;
	private readonly Process socat;
	public readonly string A;
	public readonly string B;

	public PtyPair()
	{
		int n = Interlocked.Add(ref next, 2);
		A = "/dev/ttyS" + n;
		B = "/dev/ttyS" + (n + 1);
		File.Delete(A);
		File.Delete(B);
		socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + A + " pty,raw,echo=0,link=" + B) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
		for (int i = 0; i < 100 && !(File.Exists(A) && File.Exists(B)); i++)
		{
			Thread.Sleep(50);
		}
	}

	public void Dispose()
	{
		socat.Kill();
		socat.WaitForExit();
		File.Delete(A);
		File.Delete(B);
	}
}
