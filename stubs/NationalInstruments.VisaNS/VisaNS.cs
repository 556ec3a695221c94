/*
 * Stand-in for National Instruments' NationalInstruments.VisaNS driver assembly, which no registry
 * serves: only the members MyNI calls, written from their callers. Resources are reached over TCP:
 *   TCPIP[n]::host::port::SOCKET   a TCP connection to host:port;
 *   TCPIP[n]::host[::name]::INSTR  host at the port that the setting VISA_INSTR_PORT gives;
 *   GPIB[n]::pad[::sad]::INSTR     the GPIB device as the NI4882 stand-in reaches it (GPIB_TCP_ADDRESS).
 * FindResources lists the resources named in the setting VISA_RESOURCES (separated by ';').
 * Settings are environment variables.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace NationalInstruments.VisaNS
{
	public enum VisaStatusCode
	{
		Success = 0,
		ErrorTimeout,
		ErrorAbort,
		ErrorInvalidResourceName,
		ErrorResourceNotFound,
		ErrorIO
	}

	public class VisaException : Exception
	{
		public VisaException(VisaStatusCode errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public VisaStatusCode ErrorCode { get; private set; }
	}

	public class ResourceManager
	{
		private static readonly ResourceManager local = new ResourceManager();

		public static ResourceManager GetLocalManager()
		{
			return local;
		}

		/// <summary>VISA expressions: '?' stands for any one character and '*' repeats the one before it.</summary>
		public string[] FindResources(string expression)
		{
			Regex pattern = new Regex("^" + expression.Replace("?", ".") + "$", RegexOptions.IgnoreCase);
			string known = Environment.GetEnvironmentVariable("VISA_RESOURCES") ?? string.Empty;
			return known.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(r => pattern.IsMatch(r)).ToArray();
		}

		public Session Open(string resourceName)
		{
			string[] parts = resourceName.Split(new[] { "::" }, StringSplitOptions.None);
			Tuple<string, int> address = null;
			string kind = parts[parts.Length - 1].ToUpperInvariant();
			if (parts[0].StartsWith("TCPIP", StringComparison.OrdinalIgnoreCase) && kind == "SOCKET" && parts.Length == 4)
			{
				address = Tuple.Create(parts[1], int.Parse(parts[2]));
			}
			else if (parts[0].StartsWith("TCPIP", StringComparison.OrdinalIgnoreCase) && kind == "INSTR" && parts.Length >= 3)
			{
				string port = Environment.GetEnvironmentVariable("VISA_INSTR_PORT");
				address = port == null ? null : Tuple.Create(parts[1], int.Parse(port));
			}
			else if (parts[0].StartsWith("GPIB", StringComparison.OrdinalIgnoreCase) && kind == "INSTR" && parts.Length >= 3)
			{
				address = InstrumentLink.Address("GPIB_TCP_ADDRESS", int.Parse(parts[1]));
			}
			else
			{
				throw new VisaException(VisaStatusCode.ErrorInvalidResourceName, "Invalid resource name: " + resourceName);
			}
			try
			{
				if (address == null)
				{
					throw new SocketException((int)SocketError.HostNotFound);
				}
				return new MessageBasedSession(resourceName, new InstrumentLink(address.Item1, address.Item2));
			}
			catch (SocketException e)
			{
				throw new VisaException(VisaStatusCode.ErrorResourceNotFound, "Resource not found: " + resourceName + " (" + e.Message + ")");
			}
		}
	}

	public class Session : IDisposable
	{
		internal readonly InstrumentLink link;

		internal Session(string resourceName, InstrumentLink link)
		{
			ResourceName = resourceName;
			this.link = link;
		}

		public string ResourceName { get; private set; }

		public void Dispose()
		{
			link.Dispose();
		}
	}

	public class MessageBasedSession : Session
	{
		internal MessageBasedSession(string resourceName, InstrumentLink link) : base(resourceName, link)
		{
			DefaultBufferSize = 4096;
		}

		public int DefaultBufferSize { get; set; }

		public VisaStatusCode LastStatus { get; private set; }

		/// <summary>
		/// This stub always gives 0, whereas the real session reports the manufacturer ID of the
		/// installed VISA library.
		/// </summary>
		public int ResourceManufacturerID
		{
			get { return 0; }
		}

		/// <summary>
		/// This stub gives fixed text, unlike the real property, which names the maker of the
		/// installed VISA library.
		/// </summary>
		public string ResourceManufacturerName
		{
			get { return "VisaNS stand-in over TCP"; }
		}

		public bool SynchronizeCallbacks
		{
			get { return link.SynchronizeCallbacks; }
			set { link.SynchronizeCallbacks = value; }
		}

		public void Write(string buffer)
		{
			Run(t => { link.Write(buffer); return true; }, CancellationToken.None);
		}

		public string ReadString()
		{
			return Run(t => link.Read(DefaultBufferSize, t), CancellationToken.None);
		}

		public string Query(string buffer)
		{
			Write(buffer);
			return ReadString();
		}

		public IAsyncResult BeginWrite(string buffer, AsyncCallback callback, object userHandle)
		{
			return link.Begin(t => Run(c => { link.Write(buffer); return true; }, t), callback, userHandle);
		}

		public void EndWrite(IAsyncResult result)
		{
			link.End<bool>(result);
		}

		public IAsyncResult BeginRead(int count, AsyncCallback callback, object userHandle)
		{
			return link.Begin(t => Run(c => link.Read(count, c), t), callback, userHandle);
		}

		public string EndReadString(IAsyncResult result)
		{
			return link.End<string>(result);
		}

		public void Terminate(IAsyncResult result)
		{
			link.Abort(result);
		}

		/// <summary>Runs one operation and keeps its status; a failure becomes a VisaException.</summary>
		private T Run<T>(Func<CancellationToken, T> operation, CancellationToken token)
		{
			// Only timeouts, aborts and I/O errors become a VisaException here. Any other
			// exception passes through unchanged and leaves LastStatus as it was, whereas the real
			// library reports its failures as VisaException.
			try
			{
				T value = operation(token);
				LastStatus = VisaStatusCode.Success;
				return value;
			}
			catch (TimeoutException e)
			{
				LastStatus = VisaStatusCode.ErrorTimeout;
				throw new VisaException(LastStatus, e.Message);
			}
			catch (OperationCanceledException e)
			{
				LastStatus = VisaStatusCode.ErrorAbort;
				throw new VisaException(LastStatus, e.Message);
			}
			catch (System.IO.IOException e)
			{
				LastStatus = VisaStatusCode.ErrorIO;
				throw new VisaException(LastStatus, e.Message);
			}
		}
	}
}
