// Stand-in for the game's servers: the game server's memory of all users, the open sessions, and
// the game's own data tables (src/StreamingAssets/GameData/Xmls, read by the game's own parsers).
using System;
using System.Collections.Generic;
using System.IO;
using JALVEDOR.CCMafia.Data;

namespace Server
{
	/// <summary>
	/// Users by id; a user signing in for the first time gets the starter base.
	/// </summary>
	public class GameState
	{
		#region Constants

		/// <summary>
		/// The base grid's side in tiles, as the client's Grid has it.
		/// </summary>
		public const int GRID_SIZE = 84;

		/// <summary>
		/// The starter base's buildings, in the order they are laid out from the left.
		/// </summary>
		private static readonly BuildingDataBag.BuildingType[] STARTER_BUILDINGS =
		{
			BuildingDataBag.BuildingType.TownHall,
			BuildingDataBag.BuildingType.Barrack,
			BuildingDataBag.BuildingType.GoldMine,
			BuildingDataBag.BuildingType.GoldVault,
		};

		public const int STARTER_GOLD = 1000;
		public const int STARTER_MANA = 1000;
		public const int STARTER_GEMS = 100;
		public const int STARTER_WORKERS = 2;

		#endregion

		#region Variables

		public readonly BuildingDataBag BuildingData = new BuildingDataBag();
		public readonly DungenDataBag DungenData = new DungenDataBag();
		public readonly Dictionary<long, UserState> Users = new Dictionary<long, UserState>();

		/// <summary>
		/// The session key the login server accepted for each user, which the game login must
		/// repeat.
		/// </summary>
		private readonly Dictionary<long, string> sessionKeys = new Dictionary<long, string>();

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads the tables from pTableFolder.
		/// </summary>
		public GameState(string pTableFolder)
		{
			BuildingData.LoadFromXML(File.ReadAllText(Path.Combine(pTableFolder, "Building.xml")));
			DungenData.LoadFromXML(File.ReadAllText(Path.Combine(pTableFolder, "Dungen.xml")));
		}

		/// <summary>
		/// Server time: whole seconds since 1970 (UTC).
		/// </summary>
		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public void OpenSession(long pUserId, string pSessionKey)
		{
			sessionKeys[pUserId] = pSessionKey;
		}

		public bool IsSessionOpen(long pUserId, string pSessionKey)
		{
			string aKey;
			return sessionKeys.TryGetValue(pUserId, out aKey) && aKey == pSessionKey;
		}

		/// <summary>
		/// The user, made with the starter base if new.
		/// </summary>
		public UserState GetOrCreateUser(long pUserId)
		{
			UserState aUser;
			if (!Users.TryGetValue(pUserId, out aUser))
			{
				aUser = CreateUser(pUserId);
				Users[pUserId] = aUser;
			}
			return aUser;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A new user: starter resources, a full mission count, and the starter buildings finished
		/// at their first level, side by side in a row across the middle of the grid.
		/// </summary>
		private UserState CreateUser(long pUserId)
		{
			UserState aUser = new UserState();
			aUser.UserId = pUserId;
			aUser.Gold = STARTER_GOLD;
			aUser.Mana = STARTER_MANA;
			aUser.Gems = STARTER_GEMS;
			aUser.Workers = STARTER_WORKERS;
			aUser.MissionCount = DungenData.DungenNum;

			int aRowWidth = 0;
			foreach (BuildingDataBag.BuildingType aType in STARTER_BUILDINGS)
			{
				aRowWidth += Footprint(BuildingData.GetBaseBuildingDataById((int)aType)) + 1;
			}
			int aLeft = (GRID_SIZE - aRowWidth) / 2;
			foreach (BuildingDataBag.BuildingType aType in STARTER_BUILDINGS)
			{
				BaseBuildingData aData = BuildingData.GetBaseBuildingDataById((int)aType);
				int aTop = (GRID_SIZE - Footprint(aData)) / 2;

				BuildingState aBuilding = new BuildingState();
				aBuilding.IndexId = aUser.NextIndexId();
				aBuilding.BuildingId = aData.ID;
				aBuilding.PosX = aLeft + aData.Lattice2;
				aBuilding.PosY = aTop + aData.Lattice2;
				aUser.Buildings.Add(aBuilding);
				aLeft += Footprint(aData) + 1;
			}
			return aUser;
		}

		/// <summary>
		/// A building's side in tiles, as the client's BuildingEntity computes it.
		/// </summary>
		private static int Footprint(BaseBuildingData pData)
		{
			return pData.Lattice2 * 2 + pData.Lattice1;
		}

		#endregion
	}
}
