using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using JALVEDOR.Core.Speech;
namespace JALVEDOR.CCMafia.Data
{
    /// <summary>
    /// Bag for holding all soldier data, is instantiated clientside from XML
    /// </summary>
    public class SoldierDataBag
    {
        private Dictionary<int, SoldierData> soldierDataMap;
        /// <summary>
        /// Collection of all SoldierData is stored within this list
        /// </summary>
        public SoldierData [] SoldierData
        {
            get;
            protected set;
        }
        /// <summary>
        /// Return's soldier data based on soldier id
        /// </summary>
        /// <param name="pSoldierId">Soldier id</param>
        /// <returns>Returns null if pSoldierId is not found</returns>
        public SoldierData GetSoldierData(int pSoldierId)
        {
            if(!soldierDataMap.ContainsKey(pSoldierId))
            {
                return null;
            }
            return soldierDataMap[pSoldierId];
        }
        /// <summary>
        /// Return's soldier level data based based
        /// </summary>
        /// <param name="pSoldierId">Soldier id</param>
        /// <param name="pLevel">Soldier level</param>
        public SoldierLevelData GetSoldierLevelData(int pSoldierId, int pLevel)
        {
            if(!soldierDataMap.ContainsKey(pSoldierId))
            {
                return null;
            }
            // Levels are 0-based here while the XML Lvl is 1-based, so passing a 1-based level
            // gives the next level up. Values out of range are clamped to the first or last entry.
            // A soldier with no level data throws.
            pLevel = Mathf.Clamp(pLevel, 0, soldierDataMap[pSoldierId].LevelData.Length-1);
            return soldierDataMap[pSoldierId].LevelData[pLevel];
        }
        /// <summary>
        /// Loads Soldier data from XML string
        /// </summary>
        /// <param name="pXmlString">String containing xml struct</param>
        public void LoadFromXML(string pXmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(pXmlString);
            XmlElement dataElem     = doc.DocumentElement;
            // The array and map are sized and filled by the "List" prefix.
            int childReadCount      = XmlHelper.CountChildElements(dataElem, "List", XmlHelper.NameComparison.StartsWith);
            SoldierData             = new SoldierData[childReadCount];
            soldierDataMap          = new Dictionary<int, SoldierData>(childReadCount);
            XmlNodeList children    = dataElem.ChildNodes;
            foreach(XmlNode child in children)
            {
                if(child is XmlElement)
                {
                    XmlElement childElem = (XmlElement)child;
                    if(childElem.Name.StartsWith("List"))
                    {
                        SoldierData item                = new SoldierData();
                        item.Load(childElem);
                        // Ids must run from 1 up to the number of soldiers with no gaps. An Id of
                        // 0 or one above the count throws, and a duplicate Id overwrites an
                        // earlier soldier.
                        SoldierData[item.Id - 1]        = item;
                        soldierDataMap[item.Id]         = item;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Soldier data item containing all attributes read from XML
    /// </summary>
    public class SoldierData
    {
        /// <summary>
        /// Soldier kinds whose status bar is drawn higher. The soldier table has none of them, so
        /// their ids lie outside it.
        /// </summary>
        public enum SoldierType
        {
            GoblinDemolish = -1,
            Giant = -2,
            Wizard = -3,
        }

        /// <summary>
        /// Soldier id
        /// </summary>
        public int Id
        {
            get;
            protected set;
        }
        /// <summary>
        /// Name id
        /// </summary>
        public int NameId
        {
            get;
            protected set;
        }
        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get;
            protected set;
        }

        public int Space
        {
            get;
            protected set;
        }
        public int OccupationType
        {
            get;
            protected set;
        }
        public AttackType Attack_Type
        {
            get;
            protected set;
        }
        public DefenseType Defense_Type
        {
            get;
            protected set;
        }
        public int Range
        {
            get;
            protected set;
        }
        public int Attack_Speed
        {
            get;
            protected set;
        }
        public int Move_Speed
        {
            get;
            protected set;
        }
        public AttackPriority Attack_Favorite
        {
            get;
            protected set;
        }
        public AttackPriority Range_Target
        {
            get;
            protected set;
        }
        public UnitType Attack_Target
        {
            get;
            protected set;
        }
        public string ModelID
        {
            get;
            protected set;
        }
        /// <summary>
        /// Icon
        /// </summary>
        public string Icon
        {
            get;
            protected set;
        }
        /// <summary>
        /// Asset name
        /// </summary>
        public string AssetName
        {
            get;
            protected set;
        }
        /// <summary>
        /// Move type
        /// </summary>
        public UnitType Move_Type
        {
            get;
            protected set;
        }
        public int Death_Sound
        {
            get;
            protected set;
        }
        public int Attack_Sound
        {
            get;
            protected set;
        }
        public int Birth_Sound
        {
            get;
            protected set;
        }
        public int Damage_Reduce
        {
            get;
            protected set;
        }
        public int Frame
        {
            get;
            protected set;
        }
        public ProjectileType Projectile_Type
        {
            get;
            protected set;
        }
        public DamageType Damage_Type
        {
            get;
            protected set;
        }
        public string ProjectileAsset
        {
            get;
            protected set;
        }
        public WeaponFireSync WeaponSynchronization
        {
            get;
            protected set;
        }
        /// <summary>
        /// Soldier level data representing level formulas for this soldier
        /// </summary>
        public SoldierLevelData [] LevelData
        {
            get;
            protected set;
        }


        /// <summary>
        /// Holds information about previous required soldier and its level
        /// to unlock current soldier
        /// </summary>
        public Dependency SoldierDependency
        {
            get;
            private set;
        }

        /// <summary>
        /// Loads description of songle soldier data based on xml element provided to load function
        /// </summary>
        /// <param name="pXmlElem"></param>
        public void Load(XmlElement pXmlElem)
        {
            /* XML element data
                
            <List   Id="1" 
                    NameId="5000" 
                    Name="Survivor" 
                    Space="1" 
                    OccupationType="0" 
                    Attack_Type="0" 
                    Defense_Type="0" 
                    Range="0" 
                    Attack_Speed="1" 
                    Move_Speed="4" 
                    Attack_Favorite="0" 
                    Range_Target="0" 
                    Attack_Target="0" 
                    ModelID="SR_m_ren" AssetName="Soldier/SR_m_ren" 
                    Icon="SR_m_ren" Move_Type="0" 
                    Death_Sound="0" 
                    Attack_Sound="0" 
                    Birth_Sound="0" 
                    Damage_Reduce="0" 
                    Frame="2">

            <List Id="1" NameId="5000" Name="Survivor" Space="1" OccupationType="0" Attack_Type="0" Defense_Type="0" Range="0" Attack_Speed="1" Move_Speed="4" Attack_Favorite="0" Range_Target="0" Attack_Target="0" ModelID="SR_m_ren" AssetName="Soldier/SR_m_ren" Icon="SR_m_ren" Move_Type="0" Death_Sound="0" Attack_Sound="0" Birth_Sound="0" Damage_Reduce="0" Frame="2" Projectile_Type="0" Damage_Type="0">
            */

            Id                  = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id");
            NameId              = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId");
            Name                = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
            Space               = XmlHelper.ReadIntegerAttribute(pXmlElem, "Space");
            OccupationType      = XmlHelper.ReadIntegerAttribute(pXmlElem, "OccupationType");
            Attack_Type         = (AttackType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Type");
            Defense_Type        = (DefenseType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Defense_Type");
            Range               = XmlHelper.ReadIntegerAttribute(pXmlElem, "Range");
            Attack_Speed        = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Speed");
            Move_Speed          = XmlHelper.ReadIntegerAttribute(pXmlElem, "Move_Speed");
            Attack_Favorite     = (AttackPriority)XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Favorite");
            Range_Target        = (AttackPriority)XmlHelper.ReadIntegerAttribute(pXmlElem, "Range_Target");
            Attack_Target       = (UnitType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Target");
            ModelID             = XmlHelper.ReadStringAttribute(pXmlElem, "ModelID");
            AssetName           = XmlHelper.ReadStringAttribute(pXmlElem, "AssetName");
            Icon                = XmlHelper.ReadStringAttribute(pXmlElem, "Icon");
            Move_Type           = (UnitType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Move_Type");
            Death_Sound         = XmlHelper.ReadIntegerAttribute(pXmlElem, "Death_Sound");
            Attack_Sound        = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Sound");
            Birth_Sound         = XmlHelper.ReadIntegerAttribute(pXmlElem, "Birth_Sound");
            Damage_Reduce       = XmlHelper.ReadIntegerAttribute(pXmlElem, "Damage_Reduce");
            Frame               = XmlHelper.ReadIntegerAttribute(pXmlElem, "Frame");
            Projectile_Type     = (ProjectileType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Projectile_Type", 0);
            // A missing Damage_Type becomes (DamageType)-1, which may not be a named member of
            // that enum.
            Damage_Type         = (DamageType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Damage_Type", -1);
            WeaponSynchronization  = (WeaponFireSync)XmlHelper.ReadIntegerAttribute(pXmlElem, "Weapon_Sync", 0);
            ProjectileAsset   = XmlHelper.ReadStringAttribute(pXmlElem, "Projectile", string.Empty);
            int childReadCount  = XmlHelper.CountChildElements(pXmlElem, "List", XmlHelper.NameComparison.StartsWith);

            // NeedLvl holds "soldierId|level". Without it, the dependency is (-1, -1), meaning
            // nothing is needed to unlock. A single value makes the index throw.
            int[] needLvl = XmlHelper.ReadIntegerArrayAttribute(pXmlElem, "NeedLvl");
            if (needLvl != null)
            {
                SoldierDependency = new Dependency(needLvl[0], needLvl[1]);
            }
            else
            {
                SoldierDependency = new Dependency(-1, -1);
            }
            LevelData           = new SoldierLevelData[childReadCount];
            XmlNodeList children  = pXmlElem.ChildNodes;
            foreach(XmlNode child in children)
            {
                if(child is XmlElement)
                {
                    XmlElement childElem = (XmlElement)child;
                    if(childElem.Name.StartsWith("List"))
                    {
                        SoldierLevelData item = new SoldierLevelData();
                        item.Load(childElem);
                        // Each Lvl must lie between 1 and the number of level entries. Lvl 1 goes
                        // to slot 0, and gaps leave null slots that ToString prints as empty.
                        LevelData[item.Level -1] = item;
                    }
                }
            }
        }
        public override string ToString()
        {
            string str = "{ ";
            str += "[ Id = " + Id + " ], ";
            str += "[ NameId = " + NameId + " ], ";
            str += "[ Name = " + Name + " ], ";
            str += "[ Space = " + Space + " ], ";
            str += "[ OccupationType = " + OccupationType + " ], ";
            str += "[ Attack_Type = " + Attack_Type + " ], ";
            str += "[ Defense_Type = " + Defense_Type + " ], ";
            str += "[ Range = " + Range + " ], ";
            str += "[ Attack_Speed = " + Attack_Speed + " ], ";
            str += "[ Move_Speed = " + Move_Speed + " ], ";
            str += "[ Attack_Favorite = " + Attack_Favorite + " ], ";
            str += "[ Range_Target = " + Range_Target + " ], ";
            str += "[ Attack_Target = " + Attack_Target + " ], ";
            str += "[ ModelID = " + ModelID + " ], ";
            str += "[ Icon = " + Icon + " ], ";
            str += "[ Move_Type = " + Move_Type + " ], ";
            str += "[ Death_Sound = " + Death_Sound + " ], ";
            str += "[ Attack_Sound = " + Attack_Sound + " ], ";
            str += "[ Birth_Sound = " + Birth_Sound + " ], ";
            str += "[ Damage_Reduce = " + Damage_Reduce + " ], ";
            str += "[ Frame = " + Frame + " ], ";
            str += "[ LevelData = ";
            foreach(SoldierLevelData level in LevelData)
            {
                str += level + ", ";
            }
            str += " ] }";
            return str;
        }

        /// <summary>
        /// Stores information about what is necessary to unlock soldier
        /// </summary>
        public struct Dependency
        {
            /// <summary>
            /// Expects exactly two values, first one is sodierId and second is Soldier leve;
            /// </summary>
            /// <param name="pId"></param>
            /// <param name="pLevel"></param>
            public Dependency(int pId, int pLevel) : this()
            {
                SoldierId       = pId;
                SoldierLevel    = pLevel;
            }
            /// <summary>
            /// Id of soldier required
            /// </summary>
            public int SoldierId
            {
                get;
                private set;
            }
            /// <summary>
            /// Level of soldier required
            /// </summary>
            public int SoldierLevel
            {
                get;
                private set;
            }
        }
    }
    /// <summary>
    /// Soldier level representation
    /// </summary>
    public class SoldierLevelData
    {
        public SoldierLevelData() { }
        /// <summary>
        /// Current Soldier level
        /// </summary>
        public int Level
        {
            get;
            protected set;
        }
        /// <summary>
        /// Attack formula for given soldier level
        /// </summary>
        public int Attack
        {
            get;
            protected set;
        }
        /// <summary>
        /// Health formula for given soldier level
        /// </summary>
        public int HP
        {
            get;
            protected set;
        }
        /// <summary>
        /// Cost of building new soldier at this level
        /// </summary>
        public int BuildCrystal
        {
            get;
            protected set;
        }
        /// <summary>
        /// Time of building soldier at this level
        /// </summary>
        public int BuildTime
        {
            get;
            protected set;
        }
        /// <summary>
        /// Time of upgrade to next level of this soldier
        /// </summary>
        public int UpgradeTime
        {
            get;
            protected set;
        }
        /// <summary>
        /// Money cost for upgrading to next level of soldier
        /// </summary>
        public int UpgradeMoney
        {
            get;
            protected set;
        }
        /// <summary>
        /// Hows powerful is level
        /// </summary>
        public int FightingPower
        {
            get;
            protected set;
        }
        /// <summary>
        /// Description text ID
        /// </summary>
        public int TextId
        {
            get;
            protected set;
        }
        /// <summary>
        /// Image id of fullscreen image opened on inspect rollover
        /// </summary>
        public string FullImage
        {
            get;
            protected set;
        }
        /// <summary>
        /// Icon id
        /// </summary>
        public string Icon_s
        {
            get;
            protected set;
        }
        /// <summary>
        /// Load's SoldierLevelData from XmlElement provided
        /// </summary>
        /// <param name="pXmlElem"></param>
        public void Load(XmlElement pXmlElem)
        {
            Level           = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lvl");
            Attack          = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack");
            HP              = XmlHelper.ReadIntegerAttribute(pXmlElem, "HP");
            BuildCrystal    = XmlHelper.ReadIntegerAttribute(pXmlElem, "BuildCrystal");
            BuildTime       = XmlHelper.ReadIntegerAttribute(pXmlElem, "BuildTime");
            UpgradeTime     = XmlHelper.ReadIntegerAttribute(pXmlElem, "UpgradeTime");
            UpgradeMoney    = XmlHelper.ReadIntegerAttribute(pXmlElem, "UpgradeMoney");
            FightingPower   = XmlHelper.ReadIntegerAttribute(pXmlElem, "Fighting_Power");
            TextId          = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
            FullImage       = XmlHelper.ReadStringAttribute(pXmlElem, "Full_Image", string.Empty);
            Icon_s          = XmlHelper.ReadStringAttribute(pXmlElem, "Icon_s");
        }
        public override string ToString()
        {
            string str = "{ ";
            str += "[ Full_Image = " + FullImage + " ], ";
            str += "[ Level = " + Level + " ], ";
            str += "[ Attack = " + Attack + " ], ";
            str += "[ HP = " + HP + " ], ";
            str += "[ BuildCrystal = " + BuildCrystal + " ], ";
            str += "[ BuildTime = " + BuildTime + " ], ";
            str += "[ UpgradeTime = " + UpgradeTime + " ], ";
            str += "[ UpgradeMoney = " + UpgradeMoney + " ], ";
            str += "[ FightingPower = " + FightingPower + " ], ";
            str += "[ Icon_s = " + Icon_s + " ], ";
            str += "[ TextId = " + TextId + " ] }";
            return str;
        }
    }
}
