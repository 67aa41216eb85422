// Stand-in for the SQL Server behind LocDbBinaryDataTable.getLatestWiFiDB: a small TDS 7.4 server on
// 127.0.0.1. It answers PRELOGIN with encryption not supported, accepts any LOGIN7, and answers the
// batch "select * from dbo.getAllWiFiLocs()" with the rows of its own WiFi locations table, which it
// reads from a tab-separated file: a header line of column names (a name ending in ":int" is an int
// column, any other an nvarchar one), then one line a row; an empty int field is NULL.
// Usage: SqlServerStandIn <port, 0 for any free one> <data file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
	public class TdsServer
	{
		private const string Query = "select * from dbo.getAllWiFiLocs()";
		private readonly TcpListener listener;
		private readonly string[] columns;
		private readonly bool[] intColumns;
		private readonly List<string[]> rows = new List<string[]>();

		public TdsServer(int port, string dataFile)
		{
			string[] lines = File.ReadAllLines(dataFile);
			string[] header = lines[0].Split('\t');
			columns = new string[header.Length];
			intColumns = new bool[header.Length];
			for (int i = 0; i < header.Length; i++)
			{
				intColumns[i] = header[i].EndsWith(":int");
				columns[i] = intColumns[i] ? header[i].Substring(0, header[i].Length - 4) : header[i];
			}
			for (int i = 1; i < lines.Length; i++)
				if (lines[i].Length > 0)
					rows.Add(lines[i].Split('\t'));
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public static void Main(string[] args)
		{
			TdsServer server = new TdsServer(int.Parse(args[0]), args[1]);
			server.Start();
			Console.WriteLine("Listening on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException)
			{
				// stopped
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					byte type;
					byte[] message;
					while ((message = ReadMessage(stream, out type)) != null)
					{
						if (type == 0x12)
							Send(stream, PreloginResponse());
						else if (type == 0x10)
							Send(stream, LoginResponse());
						else if (type == 0x01)
							Send(stream, BatchResponse(message));
						else if (type == 0x06)
							Send(stream, Done(0x0020, 0, 0));
					}
				}
				catch (IOException)
				{
					// the client went away
				}
			}
		}

		/// <summary>
		/// One message of the client: the payloads of its packets up to the one marked last.
		/// </summary>
		private static byte[] ReadMessage(Stream stream, out byte type)
		{
			MemoryStream message = new MemoryStream();
			type = 0;
			while (true)
			{
				byte[] header = ReadExactly(stream, 8);
				if (header == null)
					return null;
				type = header[0];
				int length = (header[2] << 8) | header[3];
				message.Write(ReadExactly(stream, length - 8), 0, length - 8);
				if ((header[1] & 0x01) != 0)
					return message.ToArray();
			}
		}

		private static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n == 0)
					return null;
				read += n;
			}
			return buffer;
		}

		/// <summary>
		/// Sends a reply as tabular-result packets of at most 4096 bytes.
		/// </summary>
		private static void Send(Stream stream, byte[] payload)
		{
			// Packets are cut at 4096 bytes whatever packet size the client asked for in LOGIN7,
			// and the SPID field stays 0, while a real server uses the agreed size and the
			// session's SPID.
			const int size = 4096 - 8;
			int offset = 0;
			byte packetId = 1;
			do
			{
				int length = Math.Min(size, payload.Length - offset);
				bool last = offset + length == payload.Length;
				byte[] packet = new byte[length + 8];
				packet[0] = 0x04;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)((length + 8) >> 8);
				packet[3] = (byte)(length + 8);
				packet[6] = packetId++;
				Buffer.BlockCopy(payload, offset, packet, 8, length);
				stream.Write(packet, 0, packet.Length);
				offset += length;
			}
			while (offset < payload.Length);
			stream.Flush();
		}

		private static byte[] PreloginResponse()
		{
			// Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID and MARS, each as
			// token, offset and length, then the terminator and the data.
			byte[][] data = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			MemoryStream result = new MemoryStream();
			int offset = data.Length * 5 + 1;
			for (int i = 0; i < data.Length; i++)
			{
				result.WriteByte((byte)i);
				result.WriteByte((byte)(offset >> 8));
				result.WriteByte((byte)offset);
				result.WriteByte((byte)(data[i].Length >> 8));
				result.WriteByte((byte)data[i].Length);
				offset += data[i].Length;
			}
			result.WriteByte(0xFF);
			foreach (byte[] option in data)
				result.Write(option, 0, option.Length);
			return result.ToArray();
		}

		/// <summary>
		/// Only a LOGINACK and a DONE come back, without the ENVCHANGE tokens for database,
		/// language and packet size that a real server sends.
		/// </summary>
		private static byte[] LoginResponse()
		{
			MemoryStream ack = new MemoryStream();
			ack.WriteByte(1);
			ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }, 0, 4);
			WriteBVarChar(ack, "SqlServerStandIn");
			ack.Write(new byte[] { 11, 0, 0, 0 }, 0, 4);
			MemoryStream result = new MemoryStream();
			result.WriteByte(0xAD);
			WriteUShort(result, (int)ack.Length);
			ack.WriteTo(result);
			result.Write(Done(0, 0, 0), 0, 13);
			return result.ToArray();
		}

		private byte[] BatchResponse(byte[] message)
		{
			int headers = BitConverter.ToInt32(message, 0);
			string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers).Trim();
			MemoryStream result = new MemoryStream();
			// Any other batch, even valid SQL or this query with other spacing, gets error 208 of
			// class 16, which SqlClient raises as a SqlException, where a real server would run
			// it.
			if (!string.Equals(sql, Query, StringComparison.OrdinalIgnoreCase))
			{
				MemoryStream error = new MemoryStream();
				error.Write(BitConverter.GetBytes(208), 0, 4);
				error.WriteByte(1);
				error.WriteByte(16);
				string text = "The stand-in answers only: " + Query;
				WriteUShort(error, text.Length);
				WriteText(error, text);
				WriteBVarChar(error, "SqlServerStandIn");
				WriteBVarChar(error, "");
				error.Write(BitConverter.GetBytes(1), 0, 4);
				result.WriteByte(0xAA);
				WriteUShort(result, (int)error.Length);
				error.WriteTo(result);
				result.Write(Done(0x0002, 0, 0), 0, 13);
				return result.ToArray();
			}

			result.WriteByte(0x81);
			WriteUShort(result, columns.Length);
			for (int i = 0; i < columns.Length; i++)
			{
				result.Write(new byte[] { 0, 0, 0, 0, 0x01, 0x00 }, 0, 6);
				if (intColumns[i])
					result.Write(new byte[] { 0x26, 4 }, 0, 2);
				else
					result.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 }, 0, 8);
				WriteBVarChar(result, columns[i]);
			}
			foreach (string[] row in rows)
			{
				result.WriteByte(0xD1);
				for (int i = 0; i < columns.Length; i++)
				{
					string value = i < row.Length ? row[i] : "";
					if (intColumns[i] && value == "")
						result.WriteByte(0);
					else if (intColumns[i])
					{
						result.WriteByte(4);
						result.Write(BitConverter.GetBytes(int.Parse(value)), 0, 4);
					}
					else
					{
						WriteUShort(result, value.Length * 2);
						WriteText(result, value);
					}
				}
			}
			result.Write(Done(0x0010, 0xC1, rows.Count), 0, 13);
			return result.ToArray();
		}

		private static byte[] Done(int status, int command, long count)
		{
			byte[] done = new byte[13];
			done[0] = 0xFD;
			BitConverter.GetBytes((ushort)status).CopyTo(done, 1);
			BitConverter.GetBytes((ushort)command).CopyTo(done, 3);
			BitConverter.GetBytes(count).CopyTo(done, 5);
			return done;
		}

		private static void WriteUShort(Stream stream, int value)
		{
			stream.WriteByte((byte)value);
			stream.WriteByte((byte)(value >> 8));
		}

		private static void WriteText(Stream stream, string text)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		private static void WriteBVarChar(Stream stream, string text)
		{
			stream.WriteByte((byte)text.Length);
			WriteText(stream, text);
		}
	}
}
