/*
 * Builds a native LogConfigs object next to the base DevConfigs wrapper and sets the device type
 * to 1. A construction failure deletes the partial allocation and disposes the base. Disposal
 * calls Finalise and then the base Dispose in a finally block, so base cleanup runs even if
 * Finalise throws.
 */
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Main
	{
	/// <summary>
	///Wrapper for class LogConfigs
	/// </summary>
	public partial class LogConfigsWrapper : DevConfigsWrapper
		{
		/// <summary>
		///Native pointer to the instance of class LogConfigs
		/// </summary>
		public unsafe LogConfigs * logConfigs;


		/// <summary>
		///Class constructor
		/// </summary>
		public unsafe LogConfigsWrapper()
			{
			var Success = false;
			try
				{
				var Ptr = (LogConfigs *)Module1.@new(100);
				var constructed = false;
				LogConfigs * result;
				try
					{
					if (Ptr != null)
						{
						result = Module1.LogConfigs((LogConfigs *)Ptr);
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
					// Deleting only when construction threw keeps the raw allocation from leaking
					// while never deleting a constructed object here.
					if (!(constructed))
						{
						Module1.delete(Ptr);
						}
					}
				this.logConfigs = result;
				this.devConfigs = (DevConfigs *)result;
				// Device type 1 is what distinguishes this wrapper's configs from the com
				// wrapper's type 0.
				this.devConfigs->mDevType = 1;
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
			// logConfigs and devConfigs point at the same native object, which the base stores
			// and deletes.
			this.logConfigs = null;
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
		};
	}
