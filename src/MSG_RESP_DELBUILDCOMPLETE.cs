using System.Runtime.InteropServices;

/// <summary>
/// The building is gone.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_DELBUILDCOMPLETE)]
public class MSG_RESP_DELBUILDCOMPLETE : BaseMsg
{
  public int IndexId;
}
