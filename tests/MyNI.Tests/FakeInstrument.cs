/*
 * Runs a loopback TCP server. A background thread accepts clients and starts one background thread
 * per connection, and each of those reads ASCII lines, queues them in Received and writes back the
 * reply text. Tests take lines through Next, and Dispose stops the listener.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// An instrument on this machine for the tests: it keeps every line it receives and answers each
// with what the reply function gives (nothing for null).
sealed class FakeInstrument : IDisposable
{
	/// <summary>
	/// Port 0 lets the system choose a free port, and Port reads the chosen one after Start.
	/// </summary>
	private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	public readonly BlockingCollection<string> Received = new BlockingCollection<string>();

	public FakeInstrument(Func<string, string> reply)
	{
		listener.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					// Once Dispose stops the listener this call throws, and the empty catch ends
					// the accept thread.
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client, reply)) { IsBackground = true }.Start();
				}
			}
			catch (Exception)
			{
			}
		}) { IsBackground = true }.Start();
	}

	public int Port
	{
		get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
	}

	public string Next()
	{
		string line;
		// Waits up to five seconds for the next received line and gives null if none arrives.
		return Received.TryTake(out line, 5000) ? line : null;
	}

	private void Serve(TcpClient client, Func<string, string> reply)
	{
		using (client)
		{
			StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
			try
			{
				// ReadLine drops the line end, so lines are stored and compared without it; null
				// means the client closed.
				for (string line; (line = reader.ReadLine()) != null;)
				{
					// The line is recorded before any reply goes out, so it is seen even when the
					// reply function answers nothing.
					Received.Add(line);
					string answer = reply(line);
					if (answer != null)
					{
						byte[] bytes = Encoding.ASCII.GetBytes(answer);
						client.GetStream().Write(bytes, 0, bytes.Length);
					}
				}
			}
			catch (IOException)
			{
			}
		}
	}

	public void Dispose()
	{
		listener.Stop();
	}
}
