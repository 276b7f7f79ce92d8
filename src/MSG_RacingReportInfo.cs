using System.Runtime.InteropServices;

/// <summary>
/// One arena report: an attack (Type 0) or a defence, with the rank change.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RacingReportInfo
{
  public uint ReportId;
  public uint Time;
  public int Type;
  public int RankChange;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;

  /// <summary>
  /// Allocates the fixed arrays; a record needs them before it is written.
  /// </summary>
  public void Init()
  {
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
  }
}
