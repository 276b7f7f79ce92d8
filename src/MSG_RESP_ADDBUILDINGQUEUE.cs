using System.Runtime.InteropServices;

/// <summary>
/// The new number of builders.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_ADDBUILDINGQUEUE)]
public class MSG_RESP_ADDBUILDINGQUEUE : BaseMsg
{
  public int QueueCount;
}
