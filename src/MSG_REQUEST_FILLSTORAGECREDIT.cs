using System.Runtime.InteropServices;

/// <summary>
/// Buys Value of gold (Type 0) or mana (Type 1) with gems.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_REQUEST_FILLSTORAGECREDIT)]
public class MSG_REQUEST_FILLSTORAGECREDIT : BaseRequestMsg
{
  public int Type;
  public int Value;
}
