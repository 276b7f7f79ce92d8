using System.Runtime.InteropServices;

/// <summary>
/// Removes a building. Answered by MSG_RESP_DELETEBUILDING.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_DELETEBUILDING)]
public class MSG_REQUEST_DELETEBUILDING : BaseRequestMsg
{
  public int IndexId;
  public int QueueCreditFlag;
}
