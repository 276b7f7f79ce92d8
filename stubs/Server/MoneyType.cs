// Stand-in for the game's servers: the kinds of MSG_RESP_UPDATE_MONEY.btMoneyType, in the order
// the client's PlayerManager reads them.

namespace Server
{
	public enum MoneyType
	{
		Gold,
		Honor,
		Mana,
		Gems,
		Might,
		Shards,
		GuildWealth
	}
}
