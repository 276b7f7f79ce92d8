// Stand-in for UnityEngine.Application: the paths (streamingAssetsPath is src/StreamingAssets,
// persistentDataPath a folder of this machine, or PERSISTENT_DATA_PATH), the platform (the player
// runs on Linux), Quit (ends the host's frame loop), OpenURL (logs the URL) and the level loads,
// which hand the scene name to PlayerLoop.SceneBuilder.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string root;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Every message of Debug, as in Unity.</summary>
		public static event LogCallback logMessageReceived;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static int targetFrameRate { get; set; } = 30;

		public static string loadedLevelName { get; private set; } = "";

		public static bool isLoadingLevel { get; private set; }

		/// <summary>The folder of the game's sources (the project's Assets folder): src/.</summary>
		public static string dataPath
		{
			get
			{
				if (root == null)
				{
					string dir = AppContext.BaseDirectory;
					while (dir != null && !File.Exists(Path.Combine(dir, "src", "Game.csproj")))
					{
						dir = Path.GetDirectoryName(dir);
					}
					root = Path.Combine(dir ?? Directory.GetCurrentDirectory(), "src");
				}
				return root;
			}
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GamePlayer");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			PlayerLoop.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		#region Levels

		public static void LoadLevel(string name)
		{
			Load(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Load(name, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Load(name, true);
		}

		/// <summary>The level is built at the start of the next frame, as a load completes in Unity.</summary>
		static AsyncOperation Load(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			isLoadingLevel = true;
			PlayerLoop.NextFrame(() =>
			{
				isLoadingLevel = false;
				loadedLevelName = name;
				PlayerLoop.LoadScene(name, additive);
				op.Complete();
			});
			return op;
		}

		#endregion

		internal static void Report(string condition, string stackTrace, LogType type)
		{
			TextWriter writer = type == LogType.Error || type == LogType.Exception ? Console.Error : Console.Out;
			writer.WriteLine("[" + type + "] " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	/// <summary>Stand-in for UnityEngine.AsyncOperation: done when the engine has finished the work.</summary>
	public class AsyncOperation : IYieldWait
	{
		public bool isDone { get; private set; }

		bool IYieldWait.IsDone
		{
			get { return isDone; }
		}

		internal void Complete()
		{
			isDone = true;
		}
	}
}
