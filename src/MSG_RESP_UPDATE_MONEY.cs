using System.Runtime.InteropServices;

/// <summary>
/// A new total for one currency; btMoneyType follows PlayerManager.MoneyType.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(CCMafiaMsgTypeId = (ushort)NetworkMsgType.MSG_RESP_UPDATE_MONEY)]
public class MSG_RESP_UPDATE_MONEY : BaseMsg
{
  public uint dwMoney;
  public byte btMoneyType;
}
