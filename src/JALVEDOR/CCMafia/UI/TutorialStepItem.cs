using UnityEngine;

using JALVEDOR.CCMafia.Tutorial;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Marks a control on a tutorial step's path; TutorialUICollector leaves the controls of its
	/// own step working while it disables and darkens the rest.
	/// </summary>
	public class TutorialStepItem : MonoBehaviour
	{
		public TutorialManager.GameTutorial Step;

		/// <summary>
		/// For controls built at run time; those placed in a scene have it set there.
		/// </summary>
		public void SetGuideStep(TutorialManager.GameTutorial pStep, int pGuideStep)
		{
			Step = pStep;
		}
	}
}
