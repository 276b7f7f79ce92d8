using System.Runtime.InteropServices;

/// <summary>
/// One ranked user.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RANKUSERINFO
{
  public long UserId;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;
  public uint BattlePower;
  public int EctypeStar;
  public int Status;

  /// <summary>
  /// Allocates the fixed arrays; a record needs them before it is written.
  /// </summary>
  public void Init()
  {
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
  }
}
