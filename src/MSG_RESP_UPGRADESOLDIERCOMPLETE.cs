using System.Runtime.InteropServices;

/// <summary>
/// The soldier upgrade finished.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPGRADESOLDIERCOMPLETE)]
public class MSG_RESP_UPGRADESOLDIERCOMPLETE : BaseMsg
{
  public int SoldierId;
}
