using System.Runtime.InteropServices;

/// <summary>
/// One achievement or daily task: progress (Num, LevelId) and whether it is complete and its reward
/// taken.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AchievementTask
{
  public int TaskId;
  public uint Num;
  public byte LevelId;
  public byte CompleteFlag;
  public byte GainFlag;
}
