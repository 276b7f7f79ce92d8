/*
 * Holds fixed limits for message data: lengths for text fields such as session keys, names, chat,
 * memos and IP strings, and caps on list sizes for friends, buildings, missions, heroes, rankings
 * and consortia. Two nested enums sort the units lost in battle by attacking or defending side.
 */
using System.Runtime.CompilerServices;

internal static class CCMafiaMsgConstants
{
	/// <summary>
	/// Values follow declaration order from 0, so Soldier is 0 and ConsortiaBuffer is 3; inserting
	/// a member shifts every later value.
	/// </summary>
	public enum BattleLostAttackUnitType
	{
		Soldier,
		Hero,
		Magic,
		ConsortiaBuffer
	}

	/// <summary>
	/// Unlike the attacking side, the defending side can lose buildings but not magic or buffers.
	/// </summary>
	public enum BattleLostDefendUnitType
	{
		Soldier,
		Hero,
		Building
	}

	public const int SESSIONKEY_LENGTH = 128;

	public const int MAX_NAME = 32;

	public const int CHAT_MESSAGE = 64;

	public const int MAX_WORLDCHATNUM = 9;

	public const int VALIDATECODE_LENTH = 25;

	public const int IP_LENGTH = 16;

	public const int MAX_FRIENDNUM = 30;

	public const int MAX_ENEMYNUM = 30;

	public const int MAX_COMPLETESOLDIERKIND = 100;

	public const int MAX_BUILDSOLDIERQUEUE = 10;

	public const int MAX_MAGICNUM = 10;

	public const int MAX_MAGICKIND = 20;

	public const int MAX_BUILDINGBINDHERO = 3;

	public const int MAX_BUYCONSORTIABUF = 4;

	public const int MAX_ALLRESBUILDING = 32;

	public const int MAX_BUILDING_COUNT = 60;

	public const int MAX_WALL_UPDATE_COUNT = 100;

	public const int MAX_UPGRADEHERODELNUM = 5;

	public const int MAX_UPGRADEHEROSTARNUM = 5;

	public const int MAX_CREATEHERONUM = 5;

	public const int MAX_MISSION_BUILDING_COUNT = 80;

	public const int MAX_MISSION_SOLDIER_COUNT = 120;

	public const int MAX_MISSION_COUNT = 250;

	public const int MAX_MISSION_HERO_COUNT = 80;

	public const int MAX_MEMO = 256;

	public const int MAX_HEROBASENUM = 10;

	public const int MAX_RANKING_COUNT = 10;

	public const int MAX_EMAIL_COUNT = 6;

	public const int MAX_RACINGHERONUM = 6;

	public const int MAX_RACINGENEMYNUM = 5;

	public const int MAX_RACINGREPORTNUM = 3;

	public const int MAX_CONSORTIARANKING_COUNT = 10;

	public const int MAX_CONSORTIAMEMBER_COUNT = 10;

	public const int MAX_CONSORTIAVOTEINFO_COUNT = 10;

	public const int MAX_CONSORTIABOSSINF_COUNT = 10;

	public const int MAX_CONSORTIAAUTHUSER_COUNT = 10;

	public const int MAX_CONSORTIABUFFER = 40;

	public const int ACTIVETASKCOMMENT_LENGTH = 128;

	public const int MAX_ACHIEVEMENTCOUNT = 100;

	public const int MSG_RESP_ACTIVETASKCOMMENT_TEMP_COUNT = 5;

	public const int MAX_GAMESERVERLIST = 60;

	/// <summary>
	/// Turns a fixed-point integer into a float by multiplication, so 12500 becomes 1.25.
	/// </summary>
	public const float FIXED_POINT_TO_FLOAT_MULTIPLIER = 0.0001f;
}
