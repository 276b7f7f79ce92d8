/*
 * Draws a draggable IMGUI window that is laid out again on every GUI pass. The upper buttons write
 * straight into the settings object fetched from DataCenter, with no copy or save step. The lower
 * buttons only post notification keys through NotificationCenter, and whatever listens for them
 * does the killing or destroying.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Battle;
using UnityEngine;

namespace JALVEDOR.Utility
{
	/// <summary>
	/// Debug window that switches the battle settings on and off and kills or destroys whole sides
	/// of the running battle.
	/// </summary>
	public class DebugBattleSettings : MonoBehaviour
	{
		public Rect windowRect = new Rect(200, 20, 300, 500);

		private void OnGUI()
		{
			// Id 2 keeps this window apart from DebugBattleTarget, which uses 3.
			windowRect = GUI.Window(2, windowRect, DrawWindowCallback, "Battle Settings");
		}

		private void DrawWindowCallback(int windowID)
		{
			Draw();
			GUI.DragWindow(new Rect(0, 0, 10000, 10000));
		}

		private void Draw()
		{
			// The settings are fetched on every pass, so the switches appear as soon as the
			// settings object exists.
			BattleSettingsData settings = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS).Data;

			GUILayout.BeginVertical();

			// The settings exist once the game has created them.
			if (settings != null)
			{
				settings.DoUnitsRetaliate = Switch("Units retaliate", settings.DoUnitsRetaliate);
				settings.IsAttackingSoldierInvincible = Switch("Attacking soldiers invincible", settings.IsAttackingSoldierInvincible);
				settings.IsAttackingHeroInvincible = Switch("Attacking heroes invincible", settings.IsAttackingHeroInvincible);
				settings.IsDefendingSoldierInvincible = Switch("Defending soldiers invincible", settings.IsDefendingSoldierInvincible);
				settings.IsDefendingHeroInvincible = Switch("Defending heroes invincible", settings.IsDefendingHeroInvincible);
				settings.IsDefendingBuildingInvincible = Switch("Defending buildings invincible", settings.IsDefendingBuildingInvincible);
				settings.ShouldLogMobileUnit = Switch("Log units", settings.ShouldLogMobileUnit);
				settings.ShouldLogSkillRealTime = Switch("Log skills", settings.ShouldLogSkillRealTime);
				settings.ShouldLogTalentRealTime = Switch("Log talents", settings.ShouldLogTalentRealTime);
				settings.ShouldLogFightClubSetup = Switch("Log fight club setup", settings.ShouldLogFightClubSetup);
			}

			// The kill buttons are drawn even when the settings are null, because they only post
			// notifications.
			GUILayout.Space(10);

			// Buildings get only a defending button; each click posts its key once.
			Post("Kill attacking soldiers", BattleSettingsNotification.KILL_ATTACKING_SOLDIERS);
			Post("Kill attacking heroes", BattleSettingsNotification.KILL_ATTACKING_HEROS);
			Post("Kill defending soldiers", BattleSettingsNotification.KILL_DEFENDING_SOLDIERS);
			Post("Kill defending heroes", BattleSettingsNotification.KILL_DEFENDING_HEROS);
			Post("Destroy defending buildings", BattleSettingsNotification.KILL_DEFENDING_BUILDINGS);

			GUILayout.EndVertical();
		}

		/// <summary>
		/// A button showing the setting; pressing it flips the setting.
		/// </summary>
		private static bool Switch(string pLabel, bool pValue)
		{
			// Example: with pValue true the button reads "Units retaliate: on"; a click returns
			// false, the caller stores it, and the next pass shows "off".
			return GUILayout.Button(pLabel + ": " + (pValue ? "on" : "off")) ? !pValue : pValue;
		}

		private static void Post(string pLabel, string pNotificationKey)
		{
			if (GUILayout.Button(pLabel))
			{
				// GUILayout.Button is true only on the pass that handles the click, so each click
				// sends exactly one notification.
				NotificationCenter.Instance.Notify(pNotificationKey);
			}
		}
	}
}
