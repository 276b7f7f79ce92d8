using System.Runtime.InteropServices;

/// <summary>
/// The hired heroes; Type 3 and typeId 4 are hires paid with honor.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_CREATEHERO)]
public class MSG_RESP_CREATEHERO : BaseMsg
{
  public int Type;
  public int typeId;
  public int DataLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_CREATEHERONUM)] public MSG_RESP_HEROINFO_TEMP[] Data;

  public MSG_RESP_CREATEHERO()
  {
    Data = new MSG_RESP_HEROINFO_TEMP[CCMafiaMsgConstants.MAX_CREATEHERONUM];
  }
}
