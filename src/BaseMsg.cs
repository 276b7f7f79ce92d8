using System.Runtime.InteropServices;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Network;

/// <summary>
/// Base of every game-server message. The public fields of a subclass, in layout order, are the
/// body; the frame around it is laid out in CCMafiaMessageProcessor.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class BaseMsg : IMessage
{
	/// <summary>
	/// The opcode from the class's [NetworkMsgAttr].
	/// </summary>
	public int GetTypeId()
	{
		return MsgRegistry.GetTypeId(GetType());
	}

	/// <summary>
	/// The size of the whole frame, header included.
	/// </summary>
	public int GetSize()
	{
		return GetBytes(new byte[CCMafiaMessageProcessor.MAX_FRAME_SIZE], 0);
	}

	/// <summary>
	/// Writes the frame (header, then the body as Serializer writes it) and returns its length.
	/// </summary>
	public int GetBytes(byte[] pBytes, int pOffset)
	{
		int aEnd = Serializer.SerializeData(this, pBytes, pOffset + CCMafiaMessageProcessor.HEADER_SIZE);
		ByteArrayConverter.Convert((ushort)(aEnd - pOffset - CCMafiaMessageProcessor.HEADER_SIZE), pBytes, pOffset);
		ByteArrayConverter.Convert((ushort)GetTypeId(), pBytes, pOffset + 2);
		return aEnd - pOffset;
	}

	public void OnDispose()
	{
	}

	public void WriteToByteQueue(ByteQueue pQueue)
	{
		byte[] aBytes = new byte[CCMafiaMessageProcessor.MAX_FRAME_SIZE];
		pQueue.Enqueue(aBytes, 0, GetBytes(aBytes, 0));
	}
}
