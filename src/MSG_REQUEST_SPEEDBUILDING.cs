using System.Runtime.InteropServices;

/// <summary>
/// Finishes a running build or upgrade with gems.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_SPEEDBUILDING)]
public class MSG_REQUEST_SPEEDBUILDING : BaseRequestMsg
{
  public int IndexId;
}
