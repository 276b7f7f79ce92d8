using System.Runtime.InteropServices;

/// <summary>
/// Moves a building; PosX/PosY is the centre tile. Answered by MSG_RESP_MOVEBUILD.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_MOVEBUILD)]
public class MSG_REQUEST_MOVEBUILD : BaseRequestMsg
{
  public int IndexId;
  public ushort PosX;
  public ushort PosY;
}
