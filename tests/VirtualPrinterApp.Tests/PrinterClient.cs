using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VirtualPrinterApp.Tests
{
	/// <summary> A print driver on 127.0.0.1 that speaks the emulator's data and command paths, and builds jobs. </summary>
	internal class PrinterClient : IDisposable
	{
		public const string Loopback = "127.0.0.1";
		private static int s_nextPort = 6000;

		private TcpClient m_data;
		private TcpClient m_command;
		private Thread m_reader;
		private readonly List<uint[]> m_frames = new List<uint[]>();
		private readonly List<byte[]> m_payloads = new List<byte[]>();
		private readonly List<int> m_statuses = new List<int>();

		/// <summary> Points the emulators at this machine; every test runs behind this setting. </summary>
		public static int NextPort()
		{
			Environment.SetEnvironmentVariable("VIRTUAL_PRINTER_IP", Loopback);
			s_nextPort += 8;
			return s_nextPort;
		}

		public List<int> Statuses { get { lock (m_frames) return new List<int>(m_statuses); } }

		/// <summary> Whether something listens on the port (a probe connection would start a session). </summary>
		public static bool IsListening(int port)
		{
			foreach (System.Net.IPEndPoint listener in System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners())
				if (listener.Port == port) return true;
			return false;
		}

		/// <summary> Opens the command path. </summary>
		public void Connect(int port)
		{
			WaitFor(() => IsListening(port) && IsListening(port + 2), "listeners on " + port);
			m_command = new TcpClient(Loopback, port + 2);
			m_reader = new Thread(ReadFrames) { IsBackground = true };
			m_reader.Start();
		}

		/// <summary> Opens the command path and the data path, binds the session and starts LPQ and keep-alives. </summary>
		public void Open(int port)
		{
			Connect(port);
			m_data = new TcpClient(Loopback, port);
			byte[] hello = ReadExactly(m_data.GetStream(), 8);
			ushort sessionId = (ushort)((hello[3] << 8) + hello[4]);
			uint error = 9;
			for (int tries = 0; error == 9 && tries < 50; tries++)
			{
				error = Request(2, 1, new byte[] { (byte)(sessionId >> 8), (byte)sessionId })[2];
				if (error != 0) Thread.Sleep(100);
			}
			Assert.Equal(0u, error);
			Request(2, 4, new byte[0]);
			Request(2, 16, new byte[] { 0, 1, 0, 30 });
		}

		/// <summary> Sends the job when the session prints, closes the data path and waits for the job to be sent
		/// (or, closing early, closes the command path at once). </summary>
		public void SendJob(byte[] job, bool closeEarly = false)
		{
			WaitFor(() => Statuses.Contains(4), "status printing");
			m_data.GetStream().Write(job, 0, job.Length);
			m_data.Close();
			if (!closeEarly) WaitFor(() => Statuses.Contains(7), "status job sent");
			m_command.Close();
		}

		/// <summary> Sends a command request and returns the header of its reply (type, id, error, size). </summary>
		public uint[] Request(uint type, uint id, byte[] payload)
		{
			byte[] packet = new byte[16 + payload.Length];
			Put(packet, 0, type); Put(packet, 4, id); Put(packet, 12, (uint)payload.Length);
			payload.CopyTo(packet, 16);
			int seen;
			lock (m_frames) seen = m_frames.Count;
			m_command.GetStream().Write(packet, 0, packet.Length);
			uint[] reply = null;
			WaitFor(() => (reply = FindReply(seen, type, id)) != null, "reply to request " + id);
			return reply;
		}

		public byte[] PayloadOf(uint[] reply)
		{
			lock (m_frames) return m_payloads[m_frames.IndexOf(reply)];
		}

		private uint[] FindReply(int from, uint type, uint id)
		{
			lock (m_frames)
			{
				for (int i = from; i < m_frames.Count; i++)
					if (m_frames[i][0] == type && m_frames[i][1] == id) return m_frames[i];
			}
			return null;
		}

		private void ReadFrames()
		{
			try
			{
				NetworkStream stream = m_command.GetStream();
				while (true)
				{
					byte[] header = ReadExactly(stream, 16);
					uint[] frame = { Get(header, 0), Get(header, 4), Get(header, 8), Get(header, 12) };
					byte[] payload = ReadExactly(stream, (int)frame[3]);
					lock (m_frames)
					{
						m_frames.Add(frame);
						m_payloads.Add(payload);
						if (frame[0] == 2 && (frame[1] == 3 || frame[1] == 4) && payload.Length == 10)
							m_statuses.Add((payload[2] << 8) + payload[3]);
					}
				}
			}
			catch (Exception) { }
		}

		public static void SendRaw(int port, byte[] job)
		{
			using (TcpClient raw = new TcpClient(Loopback, port + 3700))
			{
				raw.GetStream().Write(job, 0, job.Length);
			}
		}

		public static void WaitFor(Func<bool> condition, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(40);
			while (!condition())
			{
				if (DateTime.Now > end) throw new TimeoutException("no " + what);
				System.Windows.Forms.Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		internal static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			for (int read = 0; read < count; )
			{
				int n = stream.Read(buffer, read, count - read);
				if (n == 0) throw new EndOfStreamException();
				read += n;
			}
			return buffer;
		}

		private static void Put(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		private static uint Get(byte[] b, int at) { return (uint)((b[at] << 24) + (b[at + 1] << 16) + (b[at + 2] << 8) + b[at + 3]); }

		public void Dispose()
		{
			if (m_data != null) m_data.Close();
			if (m_command != null) m_command.Close();
		}

		#region Job data

		/// <summary> Print-head geometry of a parser family: bytes dropped left and right of each line. </summary>
		public struct Geometry
		{
			public int Left, Right, Lines;
			public Geometry(int left, int right, int lines) { Left = left; Right = right; Lines = lines; }
			public int BytesPerLine(int pixels) { return Left + pixels + Right; }
		}

		public static readonly Geometry Utopia = new Geometry(128, 7, 1009);
		public static readonly Geometry Armstrong = new Geometry(107, 0, 1035);

		public static byte[] Section(uint id, uint size, byte[] body)
		{
			byte[] section = new byte[8 + body.Length];
			PutLE(section, 0, id, 4); PutLE(section, 4, size, 4);
			body.CopyTo(section, 8);
			return section;
		}

		public static byte[] JobInfo(int bytesPerLine, bool compressed)
		{
			byte[] body = new byte[2 + 28 + 4];
			PutLE(body, 0, 28, 2);
			PutLE(body, 2 + 4, 7, 2);
			PutLE(body, 2 + 12, (uint)bytesPerLine, 2);
			PutLE(body, 2 + 14, compressed ? 1u : 0u, 2);
			return Section(1, (uint)body.Length, body);
		}

		public static byte[] PanelHeader(int side, int colour, int lines)
		{
			byte[] body = new byte[2 + 16 + 4];
			PutLE(body, 0, 16, 2);
			PutLE(body, 2, 1, 2); PutLE(body, 4, (uint)side, 2); PutLE(body, 6, (uint)colour, 2);
			PutLE(body, 12, (uint)lines, 2);
			return Section(15, (uint)body.Length, body);
		}

		/// <summary> One line of pixels repeated, RLE (margins as runs, pixels as one literal run) or raw. </summary>
		public static byte[] Line(Geometry g, byte[] pixels, int repeat, bool compressed)
		{
			List<byte> body = new List<byte> { (byte)repeat, (byte)(repeat >> 8) };
			if (compressed)
			{
				body.Add((byte)(g.Left - 1)); body.Add(0xEE);
				body.Add((byte)(127 + pixels.Length)); body.AddRange(pixels);
				if (g.Right > 0) { body.Add((byte)(g.Right - 1)); body.Add(0xEE); }
			}
			else
			{
				body.AddRange(new byte[g.Left]); body.AddRange(pixels); body.AddRange(new byte[g.Right]);
			}
			return Section(16, (uint)(g.BytesPerLine(pixels.Length) + 2), body.ToArray());
		}

		public static byte[] EndOfJob() { return Section(99, 1, new byte[1]); }

		/// <summary> A one-card job: a yellow front whose lines are the given pixels, and, when given, a cyan back. </summary>
		public static byte[] Stream(Geometry g, byte[] front, byte[] back, bool compressed)
		{
			List<byte> s = new List<byte>();
			s.AddRange(JobInfo(g.BytesPerLine(front.Length), compressed));
			s.AddRange(PanelHeader(1, 1, 2));
			s.AddRange(Line(g, front, 2, compressed));
			if (back != null)
			{
				s.AddRange(PanelHeader(2, 3, 1));
				s.AddRange(Line(g, back, 1, compressed));
			}
			s.AddRange(EndOfJob());
			s.Add(0);
			return s.ToArray();
		}

		/// <summary> Wraps a section stream in data-channel SPackets of at most the given payload size. </summary>
		public static byte[] Packets(byte[] stream, int maxPayload)
		{
			List<byte> job = new List<byte>();
			for (int at = 0; at < stream.Length; at += maxPayload)
			{
				int size = Math.Min(maxPayload, stream.Length - at);
				job.AddRange(new byte[] { 0x46, 0x67, 1, 0, (byte)size, (byte)(size >> 8) });
				for (int i = 0; i < size; i++) job.Add(stream[at + i]);
				job.AddRange(new byte[2]);
			}
			return job.ToArray();
		}

		public static byte[] Job(Geometry g, byte[] front, byte[] back) { return Packets(Stream(g, front, back, true), 4095); }

		/// <summary> A printer command as USB_VENDOR_SET carries it: 3 bytes, then a command-channel SPacket
		/// holding a UtopiaMessage (utility command request) with the utility command. </summary>
		public static byte[] UtilityCommand(uint commandClass, uint instruction, uint parameter1, uint parameter2)
		{
			byte[] command = new byte[3 + 6 + 8 + 20 + 2];
			PutLE(command, 3, 0x6746, 2); PutLE(command, 7, 28, 2);
			PutLE(command, 9, 1, 4);
			PutLE(command, 17, commandClass, 4); PutLE(command, 21, instruction, 4);
			PutLE(command, 25, parameter1, 4); PutLE(command, 29, parameter2, 4);
			return command;
		}

		/// <summary> The text data of a printer reply (SPacket, UtopiaMessage, UtilityCommandResponse). </summary>
		public static string ReplyData(byte[] reply)
		{
			Assert.Equal(2, reply[6]);
			Assert.StartsWith("USR_CMD_SUCCESSFUL", System.Text.Encoding.ASCII.GetString(reply, 30, 24));
			return System.Text.Encoding.ASCII.GetString(reply, 54, reply[22] + (reply[23] << 8));
		}

		private static void PutLE(byte[] b, int at, uint v, int count) { for (int i = 0; i < count; i++) b[at + i] = (byte)(v >> (8 * i)); }

		#endregion
	}
}
