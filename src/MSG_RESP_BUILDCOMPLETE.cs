using System.Runtime.InteropServices;

/// <summary>
/// A building finished its build or upgrade.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_BUILDCOMPLETE)]
public class MSG_RESP_BUILDCOMPLETE : BaseMsg
{
  public int IndexId;
}
