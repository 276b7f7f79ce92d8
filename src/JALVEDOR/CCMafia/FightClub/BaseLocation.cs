/*
 * Exposes a team value set in the inspector on a scene object.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.FightClub
{
	public class BaseLocation : MonoBehaviour
	{
		[SerializeField]
		private FightClubConsts.Team team;

		public FightClubConsts.Team GetTeam(){
			return team;
		}
	}
}
