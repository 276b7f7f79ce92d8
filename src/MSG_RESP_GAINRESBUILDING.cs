using System.Runtime.InteropServices;

/// <summary>
/// The amount left in the mine after collecting.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_GAINRESBUILDING)]
public class MSG_RESP_GAINRESBUILDING : BaseMsg
{
  public int IndexId;
  public int Storage;
}
