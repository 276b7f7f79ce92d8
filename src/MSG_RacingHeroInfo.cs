using System.Runtime.InteropServices;

/// <summary>
/// One arena hero; Pos is the lane.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RacingHeroInfo
{
  public short HeroId;
  public byte Level;
  public byte Pos;
  public byte SkillLevel;
  public byte TalentId;
}
