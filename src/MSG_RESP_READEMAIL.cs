using System.Runtime.InteropServices;

/// <summary>
/// A battle report's contents, one value a slot in the layout BattleResultData.ParseContents reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_READEMAIL)]
public class MSG_RESP_READEMAIL : BaseMsg
{
  public int AutoId;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_MEMO)] public uint[] Content;

  public MSG_RESP_READEMAIL()
  {
    Content = new uint[CCMafiaMsgConstants.MAX_MEMO];
  }
}
