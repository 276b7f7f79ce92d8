using UnityEngine;
using System;
using System.Collections.Generic;

namespace JALVEDOR.UI
{
	/// <summary>
	/// Base of every window that WindowManager shows. The window sits in a scene of its own, which
	/// WindowSceneLoader loads. The base version is set up and animated at once.
	/// </summary>
	public class WindowSceneController : MonoBehaviour, IWindowSceneController
	{
		/// <summary>
		/// The name of the scene this window was loaded from; set by WindowSceneLoader.
		/// </summary>
		public string SceneName { get; set; }

		public virtual void Awake()
		{
		}

		#region IWindowController methods

		/// <summary>
		/// Overrides read their parameters first, then call this, which reports the setup done.
		/// </summary>
		public virtual void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			if (onSetupDone != null)
			{
				onSetupDone();
			}
		}

		public virtual void BeginShowAnimation(Action onAnimationFinished)
		{
			onAnimationFinished();
		}

		public virtual void BeginHideAnimation(Action onAnimationFinished)
		{
			onAnimationFinished();
		}

		/// <summary>
		/// Turns on or off every collider of the window, so its buttons take touches or not.
		/// </summary>
		public virtual void EnableInput(bool pEnable)
		{
			foreach (Collider aCollider in GetComponentsInChildren<Collider>(true))
			{
				aCollider.enabled = pEnable;
			}
		}

		/// <summary>
		/// Activating the window's GameObject runs its OnEnable again on every show.
		/// </summary>
		public virtual void ActivateWindow(bool pActivate)
		{
			gameObject.SetActive(pActivate);
		}

		/// <summary>
		/// A deeper camera draws later, so each window pushed draws above the ones below it.
		/// </summary>
		public virtual void SetCameraDepth(int pDepth)
		{
			Camera aCamera = GetComponentInChildren<Camera>();
			if (aCamera != null)
			{
				aCamera.depth = pDepth;
			}
		}

		public virtual void DestroyDialog()
		{
			Destroy(gameObject);
		}

		#endregion
	}
}
