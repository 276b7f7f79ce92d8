using System.Runtime.InteropServices;

/// <summary>
/// One arena opponent and its defending heroes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RacingEnemyInfo
{
  public long UserId;
  public uint BattlePower;
  public uint RankId;
  public short HeadHeroid;
  public byte HeroLen;
  public byte BuildingLevel;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_RACINGHERONUM)] public MSG_RacingHeroInfo[] HeroData;

  /// <summary>
  /// Allocates the fixed arrays; a record needs them before it is written.
  /// </summary>
  public void Init()
  {
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
    HeroData = new MSG_RacingHeroInfo[CCMafiaMsgConstants.MAX_RACINGHERONUM];
  }
}
