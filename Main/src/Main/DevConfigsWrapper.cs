/*
 * Holds a pointer to a native DevConfigs object and turns its brand code into a name; derived
 * wrappers add their own native config objects. Before the object is deleted, Module1.Store is
 * called on it, and both disposal paths keep that store-then-delete order.
 */
using System;
using System.Runtime.InteropServices;

namespace Main
	{
	/// <summary>
	///Wrapper for class DevConfigs
	/// </summary>
	public class DevConfigsWrapper : IDisposable
		{
		/// <summary>
		///Native pointer to the instance of class DevConfigs
		/// </summary>
		public unsafe DevConfigs * devConfigs;



		/// <summary>
		///Wrapper for method DevConfigs::GetBrandName
		/// </summary>
		public unsafe System.String GetBrandName()
			{
			int s;
			var h = this.devConfigs;
			if (h != null)
				{
				// Brand code 0 gives "HD" and 6 gives "LanraBex"; any other code, or a null
				// pointer, gives null.
				s = (int)h->Brand;
				switch(s)
					{
					case 0:
						return "HD";
					case 6:
						return "LanraBex";
					default:
						return null;
					}
				}
			else
				{
				return null;
				}
			}


		private unsafe void Finalise()
			{
			var h = this.devConfigs;
			if (h != null)
				{
				Module1.Store(h);
				Module1.delete(h);
				this.devConfigs = null;
				}
			}
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
			{
			if (disposing)
				{
				Finalise();
				}
			}

		public void Dispose()
			{
			Dispose(true);
			GC.SuppressFinalize(this);
			}
		};
	}
