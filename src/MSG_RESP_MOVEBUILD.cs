/*
 * A single packed int, IndexId, so the default constructor is enough.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The building moved.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_MOVEBUILD)]
public class MSG_RESP_MOVEBUILD : BaseMsg
{
  public int IndexId;
}
