/*
 * Base loader for one building level read from an XML element. It parses the level number and
 * upgrade time, an optional asset name, the button type list, a single upgrade cost, an optional
 * upgrade prerequisite and an icon. Derived level classes call this Load first and then read their
 * own attributes from the same element. Each helper fills one property from attributes that only
 * it reads, so their order does not matter.
 */
using System;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	/// <summary>
	/// 
	/// Generic building data that will be inherited by derived building data.
	/// 
	/// </summary>
	public class GeneralBuildingLevelData
	{
		public int Level
		{
			get;
			protected set;
		}
		
		public int UpgradeTime
		{
			get;
			protected set;
		}
		
		public BuildingUpgradeCost UpgradeCost
		{
			get;
			protected set;
		}
		
		public int[] ButtonType
		{
			get;
			protected set;
		}
		
		public BuildingUpgradeCondition UpgradeCondition
		{
			get;
			protected set;
		}

		public string AssetName
		{
			get;
			set;
		}

		public string Icon
		{
			get;
			protected set;
		}

		/// <summary>
		/// 
		/// Loads the building data from a XmlElement.
		/// 
		/// </summary>
		/// <param name='pElem'>
		/// 
		/// Read the building data from here.
		/// 
		/// </param>
		public virtual void Load(XmlElement pElem)
		{
			// XmlElement.GetAttribute returns an empty string for a missing attribute, so a row
			// without Lvl or Upgrade_Time makes int.Parse throw a FormatException.
			this.Level = int.Parse(pElem.GetAttribute("Lvl"));
			this.UpgradeTime = int.Parse(pElem.GetAttribute("Upgrade_Time"));

			string assetName = pElem.GetAttribute("AssetName");
			// A blank or whitespace-only AssetName leaves the property unchanged, so a value set
			// from outside before Load survives.
			if (assetName != null && !String.IsNullOrEmpty(assetName.Trim())) {
				this.AssetName = assetName;
			}
			
			this.ProcessButtonType(pElem);
			this.ProcessUpgradeCost(pElem);
			this.ProcessUpgradeCondition(pElem);
			
			this.Icon = XmlHelper.ReadStringAttribute(pElem, "Icon", string.Empty);
		}
		
		#region privat implementation
		
		private void ProcessButtonType(XmlElement pElem)
		{
			string buttonTypeStr = pElem.GetAttribute("Button_Type");
			if (!string.IsNullOrEmpty(buttonTypeStr))
			{
				// Entries that fail to parse become -1 in place, so "1, 2,x" gives [1, 2, -1] and
				// positions stay aligned with the text.
				string[] buttonTypes = buttonTypeStr.Split(",".ToCharArray());
				this.ButtonType = new int[buttonTypes.Length];
				for (int i = 0; i < buttonTypes.Length; i++)
				{
					int b = -1;
					if (! int.TryParse(buttonTypes[i].Trim(), out b))
					{
						b = -1;
					}
					this.ButtonType[i] = b;
				}
			}
			else
			{
				// Gives an empty array rather than null when the attribute is absent or empty.
				this.ButtonType = new int[0];
			}
			
			return;
		}

		private void ProcessUpgradeCondition(XmlElement pElem)
		{
			var upgradeCondition = XmlHelper.ReadIntegerArrayAttribute(pElem, "Upgrade_Condition");
			// Only a list of exactly two numbers counts; any other length, or no attribute, leaves
			// the condition null.
			if (upgradeCondition != null && upgradeCondition.Length == 2)
			{
				var buildingUpgradeCondition = new BuildingUpgradeCondition();
				buildingUpgradeCondition.BuildingId    = upgradeCondition[0];
				// The stored level is one less than the XML value, so "12,3" gives BuildingId 12
				// and BuildingLevel 2.
				buildingUpgradeCondition.BuildingLevel = upgradeCondition[1] - 1;
				this.UpgradeCondition = buildingUpgradeCondition;
			}
			else
			{
				this.UpgradeCondition = null;
			}

		}
		
		private void ProcessUpgradeCost(XmlElement pElem)
		{
			var cost = new BuildingUpgradeCost();
			// Only one currency is kept, chosen in the order Gold, Point, Crystal; a row with both
			// Upgrade_Gold and Upgrade_Point costs gold.
			if (pElem.HasAttribute("Upgrade_Gold"))
			{
				cost.Amount = XmlHelper.ReadIntegerAttribute(pElem, "Upgrade_Gold");
				cost.Currency = BuildingUpgradeCost.CurrencyType.Gold;
			}
			else if (pElem.HasAttribute("Upgrade_Point"))
			{
				cost.Amount = XmlHelper.ReadIntegerAttribute(pElem, "Upgrade_Point");
				cost.Currency = BuildingUpgradeCost.CurrencyType.Point;
			}
			else if (pElem.HasAttribute("Upgrade_Crystal"))
			{
				cost.Amount = XmlHelper.ReadIntegerAttribute(pElem, "Upgrade_Crystal");
				cost.Currency = BuildingUpgradeCost.CurrencyType.Crystal;
			}
			else
			{
				// With no cost attribute, the upgrade costs 0 with currency None.
				cost.Amount = 0;
				cost.Currency = BuildingUpgradeCost.CurrencyType.None;
			}
			this.UpgradeCost = cost;
		}

		#endregion // privat implementation
	}
}
