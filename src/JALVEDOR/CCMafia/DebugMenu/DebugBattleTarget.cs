/*
 * Draws a draggable IMGUI window that rebuilds its list on every GUI pass from the battle data
 * held by DataCenter, one label per hero, soldier and building. Nothing is cached, so the numbers
 * follow the running battle.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using UnityEngine;

namespace JALVEDOR.CCMafia.DebugMenu
{
	/// <summary>
	/// Debug window listing the health of every hero, soldier and building in the running battle,
	/// and the heroes' energy, from the shared battle data.
	/// </summary>
	public class DebugBattleTarget : MonoBehaviour
	{
		public Rect windowRect = new Rect(20, 20, 300, 500);

		private void OnGUI()
		{
			// GUI.Window tells windows apart by id, so 3 must differ from the 2 used by
			// DebugBattleSettings; assigning the returned rect back is what keeps a drag.
			windowRect = GUI.Window(3, windowRect, DrawWindowCallback, "Battle Targets");
		}

		private void DrawWindowCallback(int windowID)
		{
			Draw();
			// A rect far larger than the window lets a drag start anywhere in it, not only on a
			// title strip.
			GUI.DragWindow(new Rect(0, 0, 10000, 10000));
		}

		private void Draw()
		{
			BattleData battleData = DataCenter.Instance.GetData<BattleData>(BattleData.BATTLE_DATA_ID).Data;
			GUIStyle style = GUI.skin.label;

			GUILayout.BeginVertical();
			// Null data means no battle is running; the three lists are then skipped and only the
			// notice is shown.
			if (battleData == null)
			{
				GUILayout.Label("No battle", style);
			}
			else
			{
				foreach (KeyValuePair<int, HeroSharedBattleData> hero in battleData.HeroData)
				{
					// Example output, with the dictionary key as the number: "Attacking hero 4:
					// 120/300, energy 50/100".
					GUILayout.Label(Side(hero.Value.AttackUnit) + " hero " + hero.Key + ": " + hero.Value.Health + "/" + hero.Value.MaxHealth
						+ ", energy " + hero.Value.Energy + "/" + hero.Value.MaxEnergy, style);
				}
				foreach (KeyValuePair<int, SoldierSharedBattleData> soldier in battleData.SoldierData)
				{
					GUILayout.Label(Side(soldier.Value.AttackUnit) + " soldier " + soldier.Key + " (type " + soldier.Value.SoldierID + "): "
						+ soldier.Value.Health + "/" + soldier.Value.MaxHealth, style);
				}
				foreach (KeyValuePair<int, BuildingSharedBattleData> building in battleData.BuildingData)
				{
					GUILayout.Label("Building " + building.Key + ": " + building.Value.Health + "/" + building.Value.MaxHealth, style);
				}
			}
			GUILayout.EndVertical();
		}

		private static string Side(bool pIsAttacker)
		{
			return pIsAttacker ? "Attacking" : "Defending";
		}
	}
}
