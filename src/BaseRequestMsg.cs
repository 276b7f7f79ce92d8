using System.Runtime.InteropServices;

/// <summary>
/// Base of the messages the client sends as requests.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class BaseRequestMsg : BaseMsg
{
	/// <summary>
	/// Eight bytes, so the fields of a request keep their natural alignment: on ARM64 the
	/// runtime faults when Serializer reflects over a misaligned field of a packed class.
	/// </summary>
	private long sequence;

	/// <summary>
	/// Numbered by CCMafiaServerConnection when sent. A property, not a field, so it stays off
	/// the wire.
	/// </summary>
	public int seqId
	{
		get { return (int)sequence; }
		set { sequence = value; }
	}
}
