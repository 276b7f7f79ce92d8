/*
 * OpenWindow packs the URL and title into a parameter dictionary and pushes the WebView dialog
 * scene. SetupDialog reads both back under the same private keys, shows the title, opens the URL
 * with Application.OpenURL, and only then lets the base setup finish.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Shows a web page under the given title; the page is opened through the engine.
	/// </summary>
	public class WebViewSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "WebView";

		private const string PARAM_URL		= "__web_url__";
		private const string PARAM_TITLE	= "__web_title__";

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			// The casts throw if a key is missing or holds something other than a string, so the
			// dialog needs both parameters, as OpenWindow sets them.
			TitleName = (string)parameters[PARAM_TITLE];
			SetTitle();

			Application.OpenURL((string)parameters[PARAM_URL]);

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow(string pUrl, string pTitle)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_URL] = pUrl;
			parameters[PARAM_TITLE] = pTitle;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
	}
}
