/*
 * A response of two packed ints, ErrorCode then IndexId; with no arrays, the default constructor
 * is enough.
 */
using System.Runtime.InteropServices;

/// <summary>
/// ErrorCode 0 when cancelled.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CANCELBUILD)]
public class MSG_RESP_CANCELBUILD : BaseMsg
{
  public int ErrorCode;
  public int IndexId;
}
