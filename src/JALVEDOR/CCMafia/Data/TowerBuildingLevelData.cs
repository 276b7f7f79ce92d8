/*
 * Loads a defensive tower level: after the general and defense fields it reads attack,
 * area-of-effect and projectile attributes and turns Building_Evolution pairs into an array. When
 * the level row has no projectile, it falls back to the parent element for one. The static helper
 * picks, for a given level, the nearest level at or below it whose row names a projectile asset.
 */
using System;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class TowerBuildingLevelData: DefendableBuildingLevelData
	{
		public BuildingEvolution[] Evolution
		{
			get;
			protected set;
		}

		public int DefenseAttack
		{
			get;
			protected set;
		}
		
		public int DefenseAttackSpeed
		{
			get;
			protected set;
		}
		
		public AttackType DefenseAttackType
		{
			get;
			protected set;
		}
		
		public int AttackTarget
		{
			get;
			protected set;
		}
		
		public int AttackFavorite
		{
			get;
			protected set;
		}
		
		public int AttackPercent
		{
			get;
			protected set;
		}
		
		public int WarType
		{
			get;
			protected set;
		}
		public AOEType AOEType
		{
			get;
			protected set;
		}
		
		public int AOENumber
		{
			get;
			protected set;
		}

		public int AOERange
		{
			get;
			protected set;
		}

		public string ProjectileAsset
		{
			get;
			protected set;
		}

		public ProjectileType Projectile_Type
		{
			get;
			protected set;
		}

		public override void Load (XmlElement pElem)
		{
			base.Load(pElem);
			

			/*load attack data*/
			
			this.DefenseAttack = XmlHelper.ReadIntegerAttribute(pElem, "Defense_Attack", -1);
			this.DefenseAttackSpeed = XmlHelper.ReadIntegerAttribute(pElem, "Defense_Attack_Speed", -1);
			this.DefenseAttackType = (AttackType)XmlHelper.ReadIntegerAttribute(pElem, "Defense_Attack_Type");
			this.AttackTarget = XmlHelper.ReadIntegerAttribute(pElem, "Attack_Target");
			this.AttackFavorite = XmlHelper.ReadIntegerAttribute(pElem, "Attack_Favorite");
			this.AttackPercent = XmlHelper.ReadIntegerAttribute(pElem, "Attack_Percent", -1);
			this.WarType = XmlHelper.ReadIntegerAttribute(pElem, "War_Type");
			
			// AOE_Type and Projectile_Type pass Single and Unguided as their fallback values.
			this.AOEType = (AOEType)XmlHelper.ReadIntegerAttribute(pElem, "AOE_Type", (int)AOEType.Single);
			this.AOENumber = XmlHelper.ReadIntegerAttribute(pElem, "AOE_Number");
			this.AOERange = XmlHelper.ReadIntegerAttribute(pElem, "AOE_Range", 0);
			//load projectile's data
			this.ProjectileAsset = XmlHelper.ReadStringAttribute(pElem, "Projectile", string.Empty);
			this.Projectile_Type = (ProjectileType)XmlHelper.ReadIntegerAttribute(pElem, "Projectile_Type", (int)ProjectileType.Unguided);
			
			// A level row without Projectile takes both the asset and the type from its parent
			// element, so a type given on the level row itself is then replaced by the parent's.
			if (this.ProjectileAsset.Length == 0)
			{
				this.ProjectileAsset = XmlHelper.ReadStringAttribute((pElem.ParentNode as XmlElement), "Projectile", string.Empty);
				this.Projectile_Type = (ProjectileType)XmlHelper.ReadIntegerAttribute((pElem.ParentNode as XmlElement), "Projectile_Type", (int)ProjectileType.Unguided);
			}

			// Pairs of building ID and level; a missing attribute gives an empty array, not null.
			int[,] buildingEvolution = XmlHelper.ReadInteger2DArrayAttribute(pElem, "Building_Evolution", 2);
			if (buildingEvolution == null)
			{
				this.Evolution = new BuildingEvolution[0];
			}
			else
			{
				int n = buildingEvolution.GetLength(0);
				this.Evolution = new BuildingEvolution[n];
				for (int i = 0; i < n; i++)
				{
					BuildingEvolution evolution = new BuildingEvolution();
					evolution.BuildingId = buildingEvolution[i, 0];
					evolution.BuildingLevel = buildingEvolution[i, 1];
					this.Evolution[i] = evolution;
				}
			}
		}

		/// <summary>
		/// The start level is clamped into the array, then the loop walks down to the nearest entry
		/// with a non-empty ProjectileAsset; with five entries and pStartLevel 7, the search starts
		/// at 4 and returns entry 2 if entries 4 and 3 have no asset.
		/// </summary>
		public static TowerBuildingLevelData GetValidLevelDataWithProjectileInfo(TowerBuildingLevelData[] pLevelDataArray, int pStartLevel)
		{
			if (pStartLevel < 0)
			{
				pStartLevel = 0;
			}
			if (pStartLevel >= pLevelDataArray.Length)
				pStartLevel = pLevelDataArray.Length - 1;
			int i = pStartLevel;
			// Callers need at least one entry at or below the start with an asset; otherwise i
			// ends at -1 and the final indexing throws, as it also does for an empty array.
			for (; i >= 0; -- i)
			{
				if (!String.IsNullOrEmpty(pLevelDataArray[i].ProjectileAsset))
					break;
			}
			return pLevelDataArray[i];
		}
	}
}
