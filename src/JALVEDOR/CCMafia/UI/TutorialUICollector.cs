using UnityEngine;
using System.Collections.Generic;

using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.CCMafia.Tutorial;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Keeps the player on a tutorial step's path: the controls outside the step are disabled and
	/// darkened until the step is completed, when all of them are given back. One exists at a time.
	/// </summary>
	public class TutorialUICollector : MonoBehaviour
	{
		private static readonly Color DARKEN_COLOR = new Color(0.35f, 0.35f, 0.35f);

		private static TutorialUICollector instance;
		public static TutorialUICollector Instance { get { return instance; } }

		private TutorialManager.GameTutorial step;

		private List<Collider> disabledColliders = new List<Collider>();
		private Dictionary<UIWidget, Color> darkenedWidgets = new Dictionary<UIWidget, Color>();

		/// <summary>
		/// Replaces the collector of an earlier step, then darkens the menu and, when given, the
		/// player base.
		/// </summary>
		public static void Create(TutorialManager.GameTutorial pStep, GameObject pMenuRoot, GameObject pPlayerBase = null)
		{
			if (instance != null)
			{
				instance.GiveBack();
				Destroy(instance.gameObject);
			}

			instance = new GameObject("_TutorialUICollector").AddComponent<TutorialUICollector>();
			instance.step = pStep;

			instance.DisableAndDarkenRecursively(pMenuRoot);
			if (pPlayerBase != null)
			{
				instance.DisableAndDarkenRecursively(pPlayerBase);
			}
		}

		/// <summary>
		/// Skips the controls marked for this step, with everything under them.
		/// </summary>
		public void DisableAndDarkenRecursively(GameObject pRoot)
		{
			TutorialStepItem stepItem = pRoot.GetComponent<TutorialStepItem>();
			if (stepItem != null && stepItem.Step == step)
			{
				return;
			}

			foreach (Collider aCollider in pRoot.GetComponents<Collider>())
			{
				if (aCollider.enabled)
				{
					aCollider.enabled = false;
					disabledColliders.Add(aCollider);
				}
			}

			// A widget darkened before, as a window shown again is, keeps its first colour.
			foreach (UIWidget aWidget in pRoot.GetComponents<UIWidget>())
			{
				if (!darkenedWidgets.ContainsKey(aWidget))
				{
					darkenedWidgets[aWidget] = aWidget.color;
					aWidget.color = aWidget.color * DARKEN_COLOR;
				}
			}

			foreach (Transform child in pRoot.transform)
			{
				DisableAndDarkenRecursively(child.gameObject);
			}
		}

		private void Awake()
		{
			NotificationCenter.Instance.AddListener<TutorialManager.GameTutorial>(TutorialManagerNotification.TUTORIAL_COMPLETE_STEP, OnStepCompleted);
		}

		private void OnStepCompleted(TutorialManager.GameTutorial pStep)
		{
			if (pStep == step)
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Controls destroyed in the meantime, such as those of closed windows, are left out.
		/// </summary>
		private void GiveBack()
		{
			foreach (Collider aCollider in disabledColliders)
			{
				if (aCollider != null)
				{
					aCollider.enabled = true;
				}
			}
			foreach (KeyValuePair<UIWidget, Color> aWidget in darkenedWidgets)
			{
				if (aWidget.Key != null)
				{
					aWidget.Key.color = aWidget.Value;
				}
			}
			disabledColliders.Clear();
			darkenedWidgets.Clear();
		}

		private void OnDestroy()
		{
			NotificationCenter.Instance.RemoveListener<TutorialManager.GameTutorial>(TutorialManagerNotification.TUTORIAL_COMPLETE_STEP, OnStepCompleted);
			GiveBack();
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
