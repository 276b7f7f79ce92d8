// Stand-in for UnityEngine.Animation and Animator: no clip or state machine is loaded (art is not
// in the repository), so nothing plays.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		/// <summary>Plays the default clip; false, as in Unity, when there is none.</summary>
		public bool Play()
		{
			return false;
		}
	}

	public class Animator : Behaviour
	{
		/// <summary>Plays a state of the controller; there is no controller, so nothing plays.</summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
		}
	}
}
