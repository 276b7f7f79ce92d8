// Stand-in for the game's servers: soldiers of one kind waiting in a barrack's training queue.

namespace Server
{
	public class SoldierGroup
	{
		public int SoldierId;
		public int Num;
	}
}
