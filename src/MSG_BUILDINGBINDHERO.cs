using System.Runtime.InteropServices;

/// <summary>
/// The heroes bound to one building: the first HeroLen slots of HeroIndexId.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_BUILDINGBINDHERO
{
  public ushort BuildingIndexId;
  public byte HeroLen;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_BUILDINGBINDHERO)] public byte[] HeroIndexId;

  /// <summary>
  /// Allocates the fixed arrays; a record needs them before it is written.
  /// </summary>
  public void Init()
  {
    HeroIndexId = new byte[CCMafiaMsgConstants.MAX_BUILDINGBINDHERO];
  }
}
