using System.Runtime.InteropServices;

/// <summary>
/// A user's role. ProtectEndTime and EctypeRefreshTime are seconds from now; BattleResPer is in
/// 1/10000; Guide holds the tutorial steps done, bit n for step n.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_DBSERVER_ROLEINFO)]
public class MSG_DBSERVER_ROLEINFO : BaseMsg
{
  public long UserId;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;
  public int Credit;
  public int Money;
  public int HonorPoint;
  public int Crystal;
  public uint BattlePower;
  public int HeroChip;
  public uint ProtectEndTime;
  public int ConsortiaWealth;
  public int BuildingQueue;
  public int ChargeHeroNum;
  public uint CashRewardInfo;
  public int HonorHeroNum;
  public int EctypeNum;
  public uint EctypeRefreshTime;
  public int BattleResPer;
  public uint ServerTime;
  public int Guide;

  public MSG_DBSERVER_ROLEINFO()
  {
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
  }
}
