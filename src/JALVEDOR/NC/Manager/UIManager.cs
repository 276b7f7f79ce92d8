using System;
using System.Collections.Generic;

namespace JALVEDOR.NC.Manager
{
    /// <summary>
    /// The attribute marks this class as a container of notification keys.
    /// </summary>
    [NotificationKeyContainerAttribute]
    public class UIManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.UI.";

        public const string POPUP_EXIT = PREFIX + "POPUP_EXIT";
        public const string REMOVE_GHOST_BUTTONS = PREFIX + "REMOVE_GHOST_BUTTONS";
        public const string BATTLE_RESULTS_FX_LOADED = PREFIX + "BATTLE_RESULTS_FX_LOADED";
        public const string OVERLAY_ENABLED = PREFIX + "OVERLAY_ENABLED";
        public const string OVERLAY_DISABLED = PREFIX + "OVERLAY_DISABLED";
        public const string FRESH_LOADING_MANAGER = PREFIX + "FRESH_LOADING_MANAGER";

        public UIManagerNotification()
        {
        }
    }
}

namespace JALVEDOR.NC.Manager
{
    /// <summary>
    /// Holds the result of one battle. The loss maps are keyed by unit id and hold the number lost,
    /// and they are rebuilt by each call to ParseContents.
    /// </summary>
    public class BattleResultData
    {
        /// <summary>
        /// Defender means the local player was the one defending, which swaps whose soldier levels
        /// count as "player" in the level lookups below.
        /// </summary>
        public enum Finishing
        {
            Normal = 0,
            Forced = 1,
            Defender = 2
        }

        public int StarsEarned { get; set; }
        public Finishing FinishFlag { get; set; }
        public int DeadHeroCount { get; set; }

        public int EarnedHeroExperience { get; set; }
        public int EarnedShards { get; set; }
        public int EarnedMoney { get; set; }
        public int EarnedCrystal { get; set; }
        public int EarnedHonorPoints { get; set; }

        public Dictionary<int, int> AttackerSoldierLost {get; set;}
        public Dictionary<int, int> AttackerHeroLost { get; set;}
        public Dictionary<int, int> DefenderSoldierLost { get; set;}
        public Dictionary<int, int> DefenderHeroLost { get; set;}
        public List<int> AttackerMagicLost { get; set;}

        /// <summary>
        /// When the player defended, defender levels come from the player's own training data;
        /// otherwise they come from the opponent lookup.
        /// </summary>
        public int GetDefenderSoldierLevel(int pSoldierId)
        {
            if (FinishFlag == Finishing.Defender)
			{
                // Userdata
                return GetPlayerSoldierLevel(pSoldierId);
            }
            // Enemy
            return GetOpponentSoldierLevel(pSoldierId);
        }

        /// <summary>
        /// This is the mirror of GetDefenderSoldierLevel: attacker levels are the player's own
        /// unless the player was defending.
        /// </summary>
        public int GetAttackerSoldierLevel(int pSoldierId)
        {
            if (FinishFlag == Finishing.Defender)
			{
                // Enemy
                return GetOpponentSoldierLevel(pSoldierId);
            }
            // Userdata
            return GetPlayerSoldierLevel(pSoldierId);
        }

        /// <summary>
        /// The stored level is zero-based, so 1 is added; a stored level of 0 is shown as level 1.
        /// </summary>
        private int GetPlayerSoldierLevel(int pSoldierID)
        {
            JALVEDOR.CCMafia.SharedData.TrainingCenterSharedData sharedData = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.CCMafia.SharedData.TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data").Data;
            return sharedData.GetLevelForSoldier(pSoldierID) + 1;
        }

        /// <summary>
        /// Always returns 1, whatever the soldier id.
        /// </summary>
        private int GetOpponentSoldierLevel(int pSoldierID)
        {
            return 1; // Hard-coded data for now. This is actually set during battle through Game code.
        }

        /// <summary>
        /// Parses the contents that are returned by the server into the names of the
        /// soldiers and heroes and the amount they lost.
        /// </summary>
        /// <param name="pContents">The bytes containing the string that gets returned
        /// by the server.</param>
        public void ParseContents(sbyte[] pContents)
        {
			// All five collections are replaced before parsing, so results from an earlier battle
			// never carry over, even when the input is empty.
			string contentsString = string.Empty;
            DefenderSoldierLost = new Dictionary<int, int>();
            AttackerSoldierLost = new Dictionary<int, int>();
            DefenderHeroLost = new Dictionary<int, int>();
            AttackerHeroLost = new Dictionary<int, int>();
            AttackerMagicLost = new List<int>();

            // Bytes are read up to the first zero byte, like a C string. Each byte is cast
            // straight to a char, so only single-byte characters survive as they are.
            foreach(sbyte sb in pContents)
            {
                if ((char)sb == '\0')
                {
                    break;
                }
                contentsString += (char)sb;
            }
			
			/// Each field is separated by semi-colons. There are five fields:
			/// DefenderSoldiersLost
			/// AttackerSoldiersLost
			/// AttackerMagicUsed
			/// DefenderHeroesLost
			/// AttackerHeroesLost
			string[] fields = contentsString.Split(";".ToCharArray());
			
			/// Each _entry_ is separated by a #. The first number is the Id of the unit
			/// and the second is how many units were lost.
			string[] entries;
            // These values are reused for every entry. TryParse sets unitId to 0 on failure, and
            // the entry is still stored because the success flag is never checked.
            int unitId = 0;
			int amountLost = 0;
            for (int fieldIndex = 0; fieldIndex < fields.Length; fieldIndex++)
            {
                if(fields[fieldIndex] != string.Empty)
                {
                    foreach (string entry in fields[fieldIndex].Split("#".ToCharArray()))
                    {
                        if(entry != string.Empty)
                        {
                            entries = entry.Split(",".ToCharArray());
                            /// Here the 0th entry corresponds to the Id and the 1st the amount.
                            bool success = int.TryParse(entries[0], out unitId);
							
							// An entry with no count, such as "12" instead of "12,3", counts as
							// one unit lost.
							amountLost = 1;
							if(entries.Length > 1)
							{
								success = success && int.TryParse(entries[1], out amountLost);
							}
							
                            // The field's position decides its meaning. For example,
                            // "5,3#201,1;7,2;" gives DefenderSoldierLost[5]=3,
                            // DefenderHeroLost[201]=1 and AttackerSoldierLost[7]=2.
                            switch (fieldIndex)
                            {
                                case 0:
                                    // _Nasty_ It's not safe that we use an integer value, we
                                    // _really_ could make a distinction between soldiers
                                    // and heroes here. But that would require moving a lot
                                    // of the HeroService code into C#. It's a 50-minute job
                                    // so we'll hack it for now...
                                    // Notice the hard-coded number of 200, where everything
                                    // smaller is considered a soldier Id.
                                    if(unitId < 200)
                                    {
                                        // A unit id that appears twice is overwritten, not summed;
                                        // the last entry wins.
                                        DefenderSoldierLost[unitId] = amountLost;
                                    }
                                    else
                                    {
                                        DefenderHeroLost[unitId] = amountLost;
                                    }
                                    break;
                                case 1:
                                    if (unitId < 200)
                                    {
                                        AttackerSoldierLost[unitId] = amountLost;
                                    }
                                    else
                                    {
                                        AttackerHeroLost[unitId] = amountLost;
                                    }
                                    break;
                                case 2:
                                    // Magic is stored as a list of ids, so repeats are kept and
                                    // any count is ignored.
                                    AttackerMagicLost.Add(unitId);
                                    break;
                                case 3:
                                    // This is battle ready army. We don't need this one.
                                    break;
                                case 4:
                                    // This is battle ready army. We don't need this one.
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
