using System.Runtime.InteropServices;

/// <summary>
/// Cancels a running build or upgrade. Answered by MSG_RESP_CANCELBUILD.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_CANCELBUILD)]
public class MSG_REQUEST_CANCELBUILD : BaseRequestMsg
{
  public int IndexId;
}
