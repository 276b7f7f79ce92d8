// Stand-in for the game's servers: what the game server keeps of one building of a base.
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// One building of a base. PosX/PosY are its centre tile, as the client sends and reads them.
	/// </summary>
	public class BuildingState
	{
		public int IndexId;
		public int BuildingId;
		/// <summary>
		/// -1 while the building is first being built.
		/// </summary>
		public int Level;
		public int PosX;
		public int PosY;
		/// <summary>
		/// A mine's amount produced up to StorageTime; a hero base's hero IndexId (0 for none).
		/// </summary>
		public int Storage;
		/// <summary>
		/// Server time up to which a mine's Storage is counted.
		/// </summary>
		public long StorageTime;
		/// <summary>
		/// Server time in seconds when the running build, upgrade or removal ends; 0 when none runs.
		/// </summary>
		public long WorkEnd;
		/// <summary>
		/// True while the running work is the building's removal.
		/// </summary>
		public bool Removing;
		/// <summary>
		/// A barrack's trained soldiers: soldier id to count.
		/// </summary>
		public readonly Dictionary<int, int> Soldiers = new Dictionary<int, int>();
		/// <summary>
		/// A barrack's training queue, one entry per soldier id in the order ordered; the first
		/// entry's units train one after another from TrainingStart.
		/// </summary>
		public readonly List<SoldierGroup> Training = new List<SoldierGroup>();
		public long TrainingStart;
	}
}
