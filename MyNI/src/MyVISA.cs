/*
 * Wraps one NI-VISA message-based session for text I/O with instruments. mbSession stays null
 * until Open runs, either from the constructor or directly, so every member except the resource
 * searches and checks needs Open first. Async calls pair BeginWrite or BeginRead with EndWrite,
 * EndReadString or Terminate on the same handle. ValidResourceName and the two Verify methods open
 * and dispose a session of their own and never touch mbSession.
 */
using NationalInstruments.VisaNS;

namespace MyNI
{
	public class MyVISA : System.IDisposable
	{
		public MessageBasedSession mbSession = null;
		public delegate void AsyncCallbackRead(System.IAsyncResult result);
		public delegate void AsyncCallbackWrite(System.IAsyncResult result);

		public VisaStatusCode LastStatus
		{
			get
			{
				return this.mbSession.LastStatus;
			}
		}
		public int ResourceManufacturerID
		{
			get
			{
				return this.mbSession.ResourceManufacturerID;
			}
		}
		public string ResourceManufacturerName
		{
			get
			{
				return this.mbSession.ResourceManufacturerName;
			}
		}

		public MyVISA()
		{
		}

		public MyVISA(string resourceStr, bool isAsync = false)
		{
			this.Open(resourceStr, isAsync);
		}


		~MyVISA()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			if (this.mbSession != null)
			{
				this.mbSession.Dispose();
			}
			System.GC.SuppressFinalize(this);
		}

		public string[] FindResources()
		{
			// The VISA pattern "?*" matches every resource the local manager knows.
			return FindResources("?*");
		}

		public string[] FindResources(string filter)
		{
			string[] resources = ResourceManager.GetLocalManager().FindResources(filter);
			return resources;
		}

		public void Open(string resourceStr, bool isAsync = false)
		{
			try
			{
				// Casting to MessageBasedSession throws InvalidCastException for resources that
				// are not message-based, and that is rethrown with a plainer message.
				this.mbSession = (MessageBasedSession)ResourceManager.GetLocalManager().Open(resourceStr);
				if (isAsync)
				{
					this.mbSession.SynchronizeCallbacks = true;
				}
			}
			catch (System.InvalidCastException)
			{
				throw new System.Exception("Resource selected must be a message-based session");
			}
		}

		public string Query(string queryStr)
		{
			string readString = this.mbSession.Query(queryStr);
			return readString;
		}

		public void Write(string writeStr)
		{
			this.mbSession.Write(writeStr);
		}

		public void AsyncWrite(string writeStr, AsyncCallbackWrite onWriteComplete, out System.IAsyncResult asyncHandle)
		{
			// The method group becomes the AsyncCallback, and writeStr.Length is passed as the
			// async state object.
			asyncHandle = this.mbSession.BeginWrite(writeStr, onWriteComplete.Invoke, writeStr.Length);
		}


		public string Read()
		{
			string readString = this.mbSession.ReadString();
			return readString;
		}

		public void AsyncRead(AsyncCallbackRead onReadComplete, out System.IAsyncResult asyncHandle)
		{
			// Reads up to the session's DefaultBufferSize; finish with EndReadString on the
			// returned handle.
			asyncHandle = this.mbSession.BeginRead(this.mbSession.DefaultBufferSize, onReadComplete.Invoke, null);
		}

		public void Terminate(System.IAsyncResult asyncHandle)
		{
			this.mbSession.Terminate(asyncHandle);
		}

		public void EndWrite(System.IAsyncResult result)
		{
			this.mbSession.EndWrite(result);
		}

		public string EndReadString(System.IAsyncResult result)
		{
			return this.mbSession.EndReadString(result);
		}

		public string ValidResourceName(string resourceName)
		{
			Session session = null;
			string validResource = null;

			try
			{
				// Any VisaException leaves validResource null, so null means the resource could
				// not be opened; the session is disposed either way.
				session = ResourceManager.GetLocalManager().Open(resourceName);
				validResource = session.ResourceName;
			}
			catch (VisaException)
			{
			}
			if (session != null)
			{
				session.Dispose();
			}
			return validResource;
		}

		/// <summary>
		/// Builds a VISA TCPIP resource string. For example, hostAddress "host1", boardInstr "0"
		/// and deviceName "inst0" give "TCPIP0::host1::inst0::INSTR", and with both optional parts
		/// empty the result is "TCPIP::host1::INSTR".
		/// </summary>
		public string VerifyInstrumentResource(string hostAddress, string boardInstr = "", string deviceName = "")
		{
			string instrumentResource = null;
			if (boardInstr.Equals(string.Empty))
			{
				instrumentResource = "TCPIP::" + hostAddress;
			}
			else
			{
				instrumentResource = "TCPIP" + boardInstr + "::" + hostAddress;
			}
			if (deviceName.Equals(string.Empty))
			{
				instrumentResource += "::INSTR";
			}
			else
			{
				instrumentResource += "::" + deviceName + "::INSTR";
			}
			return this.ValidResourceName(instrumentResource);
		}

		public string VerifySocketResource(string hostAddress, int port, string boardInstr = "")
		{
			string instrumentResource = null;
			if (boardInstr.Equals(string.Empty))
			{
				instrumentResource = "TCPIP::" + hostAddress;
			}
			else
			{
				instrumentResource = "TCPIP" + boardInstr + "::" + hostAddress;
			}
			// For "host1" and port 5025 this gives "TCPIP::host1::5025::SOCKET".
			instrumentResource += ("::" + port + "::SOCKET");
			return this.ValidResourceName(instrumentResource);
		}

		public void Close()
		{
			this.mbSession.Dispose();
		}
	}
}
