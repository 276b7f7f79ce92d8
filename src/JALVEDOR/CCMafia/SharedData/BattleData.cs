/*
 * Plain holders for battle state: health records for soldiers, buildings and heroes, each with a
 * Unity Transform, and a BattleData aggregate with result totals, a camera and three int-keyed
 * dictionaries of those records. There is no logic apart from constructors and ToString.
 */
using JALVEDOR.DC;
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
    /// <summary>
    /// Every property has a public setter, so any holder can change health or id after
    /// construction.
    /// </summary>
    public class SoldierSharedBattleData
	{
		public SoldierSharedBattleData (int pID, float health, float maxHealth, Transform trans, bool attackUnit)
		{
			Health = health;
			MaxHealth = maxHealth;
			Transform = trans;
			AttackUnit = attackUnit;

			SoldierID = pID;
		}

		public float Health { get; set; }
		public float MaxHealth { get; set; }
		public Transform Transform { get; set; }
		public bool AttackUnit { get; set; }

		public int SoldierID { get; set; }
	}

	public class BuildingSharedBattleData
	{
		public BuildingSharedBattleData(float health, float maxHealth, Transform trans)
		{
			Health = health;
			MaxHealth = maxHealth;
			Transform = trans;
		}
		
		public float Health { get; set; }
        public float MaxHealth { get; set; }
		public Transform Transform { get; set; }
	}
	
	public class HeroSharedBattleData
	{
		/// <summary>
		/// Arguments map one-to-one onto the properties; the Transform parameter is named pos.
		/// </summary>
		public HeroSharedBattleData(float health, float maxHealth, 
		                            float energy, float maxEnergy, Transform pos, bool attackUnit,
		                            int level, int talentId)
		{
			Health = health;
			MaxHealth = maxHealth;
			Energy = energy;
			MaxEnergy = maxEnergy;
			Transform = pos;
			AttackUnit = attackUnit;
			Level = level;
			TalentId = talentId;
		}
		
		public float Health {get; set;}
        public float MaxHealth { get; set; }
		public float Energy {get; set;}
        public float MaxEnergy { get; set; }
		public Transform Transform { get; set; }
		public bool AttackUnit { get; set; }
		public int Level { get; set; }
		public int TalentId { get; set; }
	}

	public class BattleData
	{
		public const string BATTLE_DATA_ID = "JALVEDOR.SharedData.BattleData";
		
		/// <summary>
		/// Starts with zero totals, a null camera and empty dictionaries, so callers can add
		/// records without creating them first.
		/// </summary>
		public BattleData()
		{
			DestructionPercent = 0.0f;
			WinFlags = 0;
			AvailableGold = 0;
			AvailableCrystal = 0;
			HonorForWinning = 0;
			HonorForLosing = 0;

            BattleCamera = null;

			SoldierData = new Dictionary<int, SoldierSharedBattleData> ();
			HeroData = new Dictionary<int, HeroSharedBattleData> ();
			BuildingData = new Dictionary<int, BuildingSharedBattleData> ();
		}

		public float DestructionPercent { get; set; }
		public int WinFlags { get; set; }
		public int AvailableGold { get; set; }
		public int AvailableCrystal { get; set; }
		public int HonorForWinning { get; set; }
		public int HonorForLosing { get; set; }
  
		/// <summary>
		/// These are public fields, not properties, so any caller can replace a dictionary as well
		/// as change its contents.
		/// </summary>
		public Dictionary<int, SoldierSharedBattleData> SoldierData;
		public Dictionary<int, HeroSharedBattleData> HeroData;
		public Dictionary<int, BuildingSharedBattleData> BuildingData;

        public Camera BattleCamera { get; set; }

		/// <summary>
		/// AvailableCrystal is printed under the label AbailableMana and HonorForWinning under
		/// AvailableHonor. HonorForLosing, the dictionaries and the camera are left out.
		/// </summary>
		public override string ToString ()
        {
			return string.Format ("[BattleData: DestructionPercent={0}, WinFlags={1}, AvailableGold={2}, AbailableMana={3}, AvailableHonor={4}]", DestructionPercent, WinFlags, AvailableGold, AvailableCrystal, HonorForWinning);
		}
    }
}
