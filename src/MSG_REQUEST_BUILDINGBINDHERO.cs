using System.Runtime.InteropServices;

/// <summary>
/// Binds heroes to a building. Answered by MSG_RESP_BUILDINGBINDHERO.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_BUILDINGBINDHERO)]
public class MSG_REQUEST_BUILDINGBINDHERO : BaseRequestMsg
{
  public MSG_BUILDINGBINDHERO Data;

  public MSG_REQUEST_BUILDINGBINDHERO()
  {
    Data.Init();
  }
}
