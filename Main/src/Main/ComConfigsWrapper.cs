/*
 * Pairs a native ComConfigs object with the base DevConfigs wrapper and keeps the table of baud
 * rates offered for serial links. The constructor builds the native object, stores it in
 * comConfigs and sets the device type to 0. If anything throws, base disposal runs so the
 * DevConfigs side is still stored and deleted. comConfigs and devConfigs point at the same native
 * object, which starts with its DevConfigs part: disposal releases comConfigs first, then the base
 * class cleanup, in a finally block, stores and deletes that object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Main
	{
	/// <summary>
	///Wrapper for class ComConfigs
	/// </summary>
	public class ComConfigsWrapper : DevConfigsWrapper
		{
		public static System.Int32[] Baudlist;
		
		public static System.Int32 BaudlistDefaultIndex;
		
		/// <summary>
		///Native pointer to the instance of class ComConfigs
		/// </summary>
		public unsafe ComConfigs * comConfigs;


		/// <summary>
		///Class constructor
		/// </summary>
		public unsafe ComConfigsWrapper()
			{
			var Success = false;
			try
				{
				var Ptr = (ComConfigs *)Module1.@new(148);
				var constructed = false;
				ComConfigs * result;
				try
					{
					if (Ptr != null)
						{
						result = Module1.ComConfigs((ComConfigs *)Ptr);
						constructed = true;
						}
					else
						{
						result = null;
						constructed = true;
						}
					}
				finally
					{
					// constructed stays false only if Module1.ComConfigs throws; the raw
					// allocation is then deleted before the exception propagates.
					if (!(constructed))
						{
						Module1.delete(Ptr);
						}
					}
				this.comConfigs = result;
				this.devConfigs = (DevConfigs *)result;
				this.devConfigs->mDevType = 0;
				Success = true;
				}
			finally
				{
				if (!Success)
					{
					base.Dispose(true);
					}
				}
			}

		private unsafe void Finalise()
			{
			var h = this.comConfigs;
			if (h != null)
				{
				Module1.Release(h);
				this.comConfigs = null;
				}
			}
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
			{
			if (disposing)
				{
				try
					{
					Finalise();
					}
				finally
					{
					base.Dispose(true);
					}
				}
			else
				{
				base.Dispose(false);
				}
			}
		static ComConfigsWrapper()
			{
			Baudlist = new System.Int32[9];
			Baudlist[0] = 1200;
			Baudlist[1] = 4800;
			Baudlist[2] = 9600;
			Baudlist[3] = 19200;
			Baudlist[4] = 38400;
			Baudlist[5] = 57600;
			Baudlist[6] = 115200;
			Baudlist[7] = 230400;
			Baudlist[8] = 460800;
			// Index 6 makes 115200 the default rate.
			BaudlistDefaultIndex = 6;
			}
		};
	}
