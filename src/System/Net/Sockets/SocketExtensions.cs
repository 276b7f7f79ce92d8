/*
 * Adds a Socket extension that turns TCP keep-alive on and sets its timing through IOControl,
 * packing an on flag, idle time and probe interval as three 4-byte values. A SocketException
 * becomes a false return after a console message.
 */
namespace System.Net.Sockets
{
	using System;
	using System.Timers;

	using JALVEDOR.Network;
	using JALVEDOR.Log;

	public static class SocketExtensions
	{


		private const int BytesPerLong = 4; // 32 / 8
		private const int BitsPerByte = 8;

		public static bool SetKeepAlive(this Socket socket, ulong time, ulong interval)
		{
			try
			{
				// Array to hold input values
				ulong[] input = new[]
					{
					(time == 0 || interval == 0) ? 0UL : 1UL, // on or off
					time,
					interval
				};

				// Pack input into byte struct
				byte[] inValue = new byte[3 * BytesPerLong];

				// Writes each value low byte first, keeping its low 32 bits: a time of 1000
				// (0x3E8) becomes E8 03 00 00. The flag packs as 0 when time or interval is 0.
				for (int i = 0; i < input.Length; i++)
				{
					inValue[i * BytesPerLong + 3] = (byte)(input[i] >> ((BytesPerLong - 1) * BitsPerByte) & 0xff);
					inValue[i * BytesPerLong + 2] = (byte)(input[i] >> ((BytesPerLong - 2) * BitsPerByte) & 0xff);
					inValue[i * BytesPerLong + 1] = (byte)(input[i] >> ((BytesPerLong - 3) * BitsPerByte) & 0xff);
					inValue[i * BytesPerLong + 0] = (byte)(input[i] >> ((BytesPerLong - 4) * BitsPerByte) & 0xff);
				}

				// Create bytestruct for result (bytes pending on server socket)
				byte[] outValue = BitConverter.GetBytes(0);

				// Write SIO_VALS to Socket IOControl
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
				socket.IOControl(IOControlCode.KeepAliveValues, inValue, outValue);
			}
			catch (SocketException e)
			{
				Console.WriteLine("Failed to set keep-alive: {0} {1}", e.ErrorCode, e);
				return false;
			}
			return true;
		}
	}

}
