using System;

/// <summary>
/// Ties a message class to its opcode; MsgRegistry reads it to map opcodes to classes and back.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class NetworkMsgAttr : Attribute
{
	/// <summary>
	/// The opcode written in the frame header of this message.
	/// </summary>
	public ushort CCMafiaMsgTypeId { get; set; }
}
