using System.Runtime.InteropServices;

/// <summary>
/// Sets a user's tutorial progress.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_UPDATEGUIDE)]
public class MSG_REQUEST_UPDATEGUIDE : BaseRequestMsg
{
  public long UserId;
  public int Guide;
}
