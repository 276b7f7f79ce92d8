/*
 * A response laid out in declared order with 1-byte packing. Six scalar fields come first, then
 * three lists, each a length int followed by a fixed array of MAX_RACINGHERONUM,
 * MAX_RACINGENEMYNUM or MAX_RACINGREPORTNUM entries. The fixed arrays keep the message the same
 * size whatever the lengths hold.
 */
using System.Runtime.InteropServices;

/// <summary>
/// The arena state: rank, reward, battle chances, defending heroes, opponents and reports.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_RACINGINFO)]
public class MSG_RESP_RACINGINFO : BaseMsg
{
  public uint RankId;
  public int RewardValue;
  public uint RacingRewardTime;
  public int RacingNum;
  public uint RacingRefreshTime;
  public int HeroLen;
  /// <summary>
  /// Each length int is placed just before its array, so the order of these fields is part of the
  /// wire layout and must not change.
  /// </summary>
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_RACINGHERONUM)] public MSG_RacingHeroInfo[] HeroData;
  public int EnemyLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_RACINGENEMYNUM)] public MSG_RacingEnemyInfo[] EnemyData;
  public int ReportLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_RACINGREPORTNUM)] public MSG_RacingReportInfo[] ReportData;

  public MSG_RESP_RACINGINFO()
  {
    // The hero slots keep their default values, while the enemy and report slots below each get
    // Init.
    HeroData = new MSG_RacingHeroInfo[CCMafiaMsgConstants.MAX_RACINGHERONUM];
    EnemyData = new MSG_RacingEnemyInfo[CCMafiaMsgConstants.MAX_RACINGENEMYNUM];
    for(int i = 0; i < CCMafiaMsgConstants.MAX_RACINGENEMYNUM; ++i)
    {
      EnemyData[i].Init();
    }
    ReportData = new MSG_RacingReportInfo[CCMafiaMsgConstants.MAX_RACINGREPORTNUM];
    for(int i = 0; i < CCMafiaMsgConstants.MAX_RACINGREPORTNUM; ++i)
    {
      // Both loops cover every slot, because marshalling writes the whole array.
      ReportData[i].Init();
    }
  }
}
