// Stand-in for the game's servers: what the game server keeps of one building of a base.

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
		/// A mine's produced amount; a hero base's hero IndexId.
		/// </summary>
		public int Storage;
		/// <summary>
		/// Server time in seconds when the running build or upgrade ends; 0 when none runs.
		/// </summary>
		public long WorkEnd;
	}
}
