using System.Runtime.InteropServices;

/// <summary>
/// ErrorCode 0 with the report id of the battle; 1 to 3 are refusals.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_RACINGBATTLE)]
public class MSG_RESP_RACINGBATTLE : BaseMsg
{
  public long ObjUserId;
  public int ErrorCode;
  public uint ReportId;
}
