using System.Runtime.InteropServices;

/// <summary>
/// One chat line; Name and Content are zero-padded UTF-8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_GETWORLDCHAT_TEMP
{
  public long UserId;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.MAX_NAME)] public byte[] Name;
  [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCMafiaMsgConstants.CHAT_MESSAGE)] public byte[] Content;

  /// <summary>
  /// Allocates the fixed arrays; a record needs them before it is written.
  /// </summary>
  public void Init()
  {
    Name = new byte[CCMafiaMsgConstants.MAX_NAME];
    Content = new byte[CCMafiaMsgConstants.CHAT_MESSAGE];
  }
}
