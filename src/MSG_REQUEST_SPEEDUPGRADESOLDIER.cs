using System.Runtime.InteropServices;

/// <summary>
/// Finishes the running soldier upgrade with gems.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_SPEEDUPGRADESOLDIER)]
public class MSG_REQUEST_SPEEDUPGRADESOLDIER : BaseRequestMsg
{
}
