using System;
using JALVEDOR.Network;

namespace JALVEDOR.CCMafia.Network
{
	/// <summary>
	/// The game server's framing, both ways. A frame is a 4-byte header, then the body:
	///   ushort body length (bytes after the header), ushort opcode (NetworkMsgType), body.
	/// All numbers are little-endian. The body is the message's public fields in layout order as
	/// Serializer writes them (fixed arrays at their full SizeConst); there is no checksum and no
	/// encryption, and BaseRequestMsg.seqId is not sent. A frame whose opcode no message class
	/// carries is read and dropped.
	/// </summary>
	public class CCMafiaMessageProcessor : IMessageProcessor
	{
		public const int HEADER_SIZE = 4;
		public const int MAX_FRAME_SIZE = HEADER_SIZE + ushort.MaxValue;

		/// <summary>
		/// True once a whole frame is queued; a partial frame waits for the next read.
		/// </summary>
		public bool HasMessage(ByteQueue pQueue)
		{
			byte[] aHeader = new byte[HEADER_SIZE];
			if (pQueue.Peek(aHeader, 0, HEADER_SIZE) < HEADER_SIZE)
			{
				return false;
			}
			return pQueue.Length >= HEADER_SIZE + BitConverter.ToUInt16(aHeader, 0);
		}

		/// <summary>
		/// Takes one frame off the queue; returns null when its opcode is unknown.
		/// </summary>
		public IMessage ReadMessageFromQueue(ByteQueue pQueue)
		{
			byte[] aHeader = new byte[HEADER_SIZE];
			pQueue.Dequeue(aHeader, 0, HEADER_SIZE);
			byte[] aBody = new byte[BitConverter.ToUInt16(aHeader, 0)];
			pQueue.Dequeue(aBody, 0, aBody.Length);

			Type aType = MsgRegistry.GetType(BitConverter.ToUInt16(aHeader, 2));
			if (aType == null)
			{
				return null;
			}
			return (IMessage)Serializer.BytesToStructEX(aBody, aType);
		}
	}
}
