using System.Runtime.InteropServices;

/// <summary>
/// The result of an arena battle (WinFlag 1 for a win).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_RACINGBATTLEEND)]
public class MSG_REQUEST_RACINGBATTLEEND : BaseRequestMsg
{
  public long UserId;
  public long ObjUserId;
  public uint ReportId;
  public int WinFlag;
}
