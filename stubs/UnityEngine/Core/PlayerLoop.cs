// The engine's frame loop, which the host (stubs/Player) and the tests drive: RunFrame runs one
// frame as Unity orders it (Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of
// frame, destruction, level loads). It also holds the scene-placeholder builder the host sets.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
		}

		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> nextFrame = new List<Action>();

		/// <summary>Builds the placeholder of a scene the game loads (art and layout are not in the
		/// repository). Set by the host; with none set, an empty root named after the scene is made.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>Fills the blank placeholder of a prefab the game loads (from Resources or a bundle;
		/// art is not in the repository) with what the game's code requires of it. Set by the host.</summary>
		public static Action<string, GameObject> PrefabBuilder;

		/// <summary>Gives the bytes of the placeholder of a data asset the game loads from a bundle
		/// (made with the art, not in the repository); null leaves it empty. Set by the host.</summary>
		public static Func<string, byte[]> TextAssetBuilder;

		/// <summary>Set by Application.Quit: the host stops running frames.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs one frame of pDeltaTime seconds (unscaled).</summary>
		public static void RunFrame(float pDeltaTime)
		{
			Time.Advance(pDeltaTime);
			RunQueued(nextFrame);
			foreach (MonoBehaviour mb in Live())
			{
				if (!mb.started && mb.isActiveAndEnabled && mb.awoken && !mb.destroyed)
				{
					mb.started = true;
					IEnumerator routine = mb.RunMessage("Start") as IEnumerator;
					if (routine != null)
					{
						mb.StartCoroutine(routine);
					}
				}
			}
			RunMessage("FixedUpdate");
			RunMessage("Update");
			StepCoroutines(false);
			RunInvokes();
			RunMessage("LateUpdate");
			StepCoroutines(true);
			RunDestroys();
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.All())
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null)
						{
							list.Add(mb);
						}
					}
				}
			}
			return list;
		}

		static void RunMessage(string name)
		{
			foreach (MonoBehaviour mb in Live())
			{
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
				{
					mb.RunMessage(name);
				}
			}
		}

		static void RunQueued(List<Action> queue)
		{
			Action[] actions = queue.ToArray();
			queue.Clear();
			foreach (Action a in actions)
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		/// <summary>Runs pAction at the start of the next frame.</summary>
		public static void NextFrame(Action pAction)
		{
			nextFrame.Add(pAction);
		}

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.Owner == owner && (which == null || which(c)))
				{
					c.Stop();
				}
			}
		}

		static void StepCoroutines(bool atEndOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.Done && c.IsReady(atEndOfFrame))
				{
					c.Advance();
				}
			}
			coroutines.RemoveAll(c => c.Done);
		}

		#endregion

		#region Invoke

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new PendingInvoke { owner = owner, method = method, at = Time.time + time });
		}

		internal static void CancelInvokes(MonoBehaviour owner)
		{
			invokes.RemoveAll(i => i.owner == (object)owner);
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke i in invokes.ToArray())
			{
				if (i.at > Time.time || !invokes.Contains(i))
				{
					continue;
				}
				invokes.Remove(i);
				if (!i.owner.destroyed)
				{
					i.owner.RunMessage(i.method);
				}
			}
		}

		#endregion

		#region Destruction

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
			{
				if (d.Value <= Time.time)
				{
					destroys.Remove(d);
					if (!d.Key.destroyed)
					{
						d.Key.DestroyNow();
					}
				}
			}
		}

		#endregion

		#region Scenes

		/// <summary>Loads a scene: unless additive, destroys every root object not kept by
		/// DontDestroyOnLoad, then hands the name to the SceneBuilder.</summary>
		internal static void LoadScene(string sceneName, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in GameObject.All())
				{
					if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed)
					{
						go.DestroyNow();
					}
				}
				Time.LevelLoaded();
			}
			if (SceneBuilder != null)
			{
				SceneBuilder(sceneName);
			}
			else
			{
				new GameObject(sceneName);
			}
		}

		#endregion
	}
}
