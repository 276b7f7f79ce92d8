using UnityEngine;
using System;
using System.Collections;
using JALVEDOR.Util;

namespace JALVEDOR.UI
{
	/// <summary>
	/// Loads a window that has a scene of its own: the scene is added to the loaded ones by name, and
	/// the window is the controller that scene brought in. Unloading destroys the window.
	/// </summary>
	public class WindowSceneLoader : IWindowLoader
	{
		private string sceneName;
		private WindowSceneController windowController;

		private WindowSceneLoader(string pSceneName)
		{
			sceneName = pSceneName;
		}

		/// <summary>
		/// Nothing is loaded before WindowManager calls LoadWindow.
		/// </summary>
		public static IWindowLoader Loader(string pSceneName)
		{
			return new WindowSceneLoader(pSceneName);
		}

		#region IWindowLoader methods

		/// <summary>
		/// The callback runs on a later frame, once the scene has loaded.
		/// </summary>
		public void LoadWindow(Action<IWindowLoader> pOnWindowLoadedCallback)
		{
			MonoBehaviourUtility.Instance.StartCoroutine(LoadScene(pOnWindowLoadedCallback));
		}

		public void UnloadWindow()
		{
			if (windowController != null)
			{
				windowController.DestroyDialog();
				windowController = null;
			}
		}

		public IWindowController GetWindowController()
		{
			return windowController;
		}

		#endregion

		private IEnumerator LoadScene(Action<IWindowLoader> pOnWindowLoadedCallback)
		{
			AsyncOperation aProgress = Application.LoadLevelAdditiveAsync(sceneName);
			while (!aProgress.isDone)
			{
				yield return null;
			}

			windowController = FindLoadedController();
			windowController.SceneName = sceneName;

			pOnWindowLoadedCallback(this);
		}

		/// <summary>
		/// Every window loaded before has its SceneName set by its loader, so the controller without
		/// one is the one the new scene brought in.
		/// </summary>
		private static WindowSceneController FindLoadedController()
		{
			foreach (WindowSceneController aController in UnityEngine.Object.FindObjectsOfType<WindowSceneController>())
			{
				if (string.IsNullOrEmpty(aController.SceneName))
				{
					return aController;
				}
			}
			return null;
		}
	}
}
