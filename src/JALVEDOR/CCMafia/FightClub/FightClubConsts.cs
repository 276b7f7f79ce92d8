/*
 * Shared fight club constants: sentinels for a missing opponent and report, resource paths, and
 * the lane, depth and team enums. The counts are read from the enum names when the type is
 * initialized, giving 3 lanes, 3 depths and 2 teams. The lane values 0 to 2 are what the position
 * byte stores.
 */
using System;

namespace JALVEDOR.CCMafia.FightClub
{
	public class FightClubConsts
	{
		public const long NO_OPPONENT = -1L;
		public const uint NO_REPORT = 0;
		
		public static readonly int DEPLOYMENT_POSITION_COUNT = Enum.GetNames(typeof(DeploymentPosition)).Length;
		public static readonly int SUB_POSITION_COUNT = Enum.GetNames(typeof(SubPosition)).Length;
		public static readonly int TEAM_COUNT = Enum.GetNames(typeof(Team)).Length;
		public const int HERO_LIMIT_PER_SIDE = 6;
		
		public const float HERO_HEALTH_MULTIPLIER = 2.0f;
	
		public const string GRID_DEFINITION_PATH = "FightClub/fight_club_grid_definition";
		public const string CAMERA_SETUP_AS_ATTACKER = "FightClub/camera_setup_attack";
		public const string CAMERA_SETUP_AS_DEFENDER = "FightClub/camera_setup_defense";
		public const string CAMERA_SETUP_AT_BATTLE_START = "FightClub/camera_setup_battle_start";
		
		public enum DeploymentPosition // lanes
		{
			Top, Center, Bottom
		};
		
		public enum SubPosition // depth
		{
			Front, Middle, Back
		};
	
		public enum Team
		{
			Attacker,
			Defender
		}
	}
}
