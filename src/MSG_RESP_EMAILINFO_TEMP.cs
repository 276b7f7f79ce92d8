using System.Runtime.InteropServices;

/// <summary>
/// One battle report: who attacked, when, the outcome (WinFlag) and the loot taken.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_EMAILINFO_TEMP
{
  public int AutoId;
  public long SrcUserId;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;
  public uint DateTime;
  public byte WinFlag;
  public byte ReadFlag;
  public int Money;
  public int Crystal;
  public int HonorPoint;
  public int HeroChip;

  /// <summary>
  /// Allocates the fixed arrays; a record needs them before it is written.
  /// </summary>
  public void Init()
  {
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
  }
}
