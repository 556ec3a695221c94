/*
 * Stand-in, not National Instruments' code: the TCP link that the VisaNS and NI4882 stand-ins
 * share. An instrument is reached over TCP; text goes out as ASCII, and a read ends at a newline,
 * which it keeps. Asynchronous calls run on the thread pool and can be aborted while they wait.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments
{
	internal sealed class InstrumentLink : IDisposable
	{
		private readonly TcpClient client;
		private readonly NetworkStream stream;
		private readonly SynchronizationContext context = SynchronizationContext.Current;
		private readonly ConcurrentDictionary<IAsyncResult, CancellationTokenSource> pending = new ConcurrentDictionary<IAsyncResult, CancellationTokenSource>();
		public int Timeout = 2000;
		public bool SynchronizeCallbacks;
		public int LastCount;

		public InstrumentLink(string host, int port)
		{
			client = new TcpClient(host, port) { NoDelay = true };
			stream = client.GetStream();
		}

		/// <summary>Host and port from a "host:port" setting in the environment, or null when it is unset.</summary>
		public static Tuple<string, int> Address(string setting, int portOffset)
		{
			string value = Environment.GetEnvironmentVariable(setting);
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			int colon = value.LastIndexOf(':');
			return Tuple.Create(value.Substring(0, colon), int.Parse(value.Substring(colon + 1)) + portOffset);
		}

		public void Write(string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
			LastCount = bytes.Length;
		}

		public string Read(int maxCount, CancellationToken token)
		{
			StringBuilder text = new StringBuilder();
			int start = Environment.TickCount;
			while (text.Length < maxCount)
			{
				token.ThrowIfCancellationRequested();
				if (!client.Client.Poll(20000, SelectMode.SelectRead))
				{
					if (Environment.TickCount - start > Timeout)
					{
						throw new TimeoutException("No reply from the instrument within " + Timeout + " ms");
					}
					continue;
				}
				int value = stream.ReadByte();
				if (value < 0)
				{
					throw new IOException("The instrument closed the connection");
				}
				text.Append((char)value);
				if (value == '\n')
				{
					break;
				}
			}
			LastCount = text.Length;
			return text.ToString();
		}

		public IAsyncResult Begin<T>(Func<CancellationToken, T> work, AsyncCallback callback, object state)
		{
			CancellationTokenSource abort = new CancellationTokenSource();
			Task<T> task = Task.Factory.StartNew(s => work(abort.Token), state);
			pending[task] = abort;
			task.ContinueWith(t =>
			{
				pending.TryRemove(t, out abort);
				if (callback == null)
				{
					return;
				}
				if (SynchronizeCallbacks && context != null)
				{
					context.Post(s => callback(t), null);
				}
				else
				{
					callback(t);
				}
			});
			return task;
		}

		public T End<T>(IAsyncResult result)
		{
			try
			{
				return ((Task<T>)result).Result;
			}
			catch (AggregateException e)
			{
				throw e.InnerException;
			}
		}

		public void Abort(IAsyncResult result)
		{
			CancellationTokenSource abort;
			if (pending.TryGetValue(result, out abort))
			{
				abort.Cancel();
			}
		}

		public void AbortAll()
		{
			foreach (IAsyncResult result in pending.Keys)
			{
				Abort(result);
			}
		}

		public void Dispose()
		{
			AbortAll();
			client.Close();
		}
	}
}
