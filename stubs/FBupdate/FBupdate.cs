/*
 * Stand-in for the UC6226 chip maker's FBupdate download library, which cannot be had here; only
 * what the program calls, written from its callers. Fastboot_download reads the package it is
 * given in steps, reports the percentage done through the delegate after each step, and returns
 * the library's result: 0 for a finished download, 1 when the port is not a port number, 64
 * (firmware error) for a package it cannot read or that is empty. No module is attached, so the
 * "download" ends once the package has been read.
 */
using System.IO;

namespace FBupdate
{
	public delegate int pdelegate(int rate);

	public class FBupdate
	{
		public int Fastboot_download(string pkgFilePath, string portNum, pdelegate progress)
		{
			int port;
			if (!int.TryParse(portNum, out port))
			{
				return 1;
			}
			byte[] package;
			try
			{
				package = File.ReadAllBytes(pkgFilePath);
			}
			catch (IOException)
			{
				return 64;
			}
			catch (System.UnauthorizedAccessException)
			{
				return 64;
			}
			if (package.Length == 0)
			{
				return 64;
			}
			const int steps = 20;
			for (int step = 1; step <= steps; step++)
			{
				System.Threading.Thread.Sleep(20);
				progress(step * 100 / steps);
			}
			return 0;
		}
	}
}
