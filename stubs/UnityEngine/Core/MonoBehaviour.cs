// Stand-in for UnityEngine.MonoBehaviour: the script base. Its messages (Awake, OnEnable, Start,
// Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy) are found by name, public or not, and run
// by the PlayerLoop; coroutines and Invoke are run by the PlayerLoop too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal bool awoken;
		internal bool started;

		public bool useGUILayout { get; set; }

		#region Messages

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name, argCount), out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			methods[(type, name, argCount)] = found;
			return found;
		}

		/// <summary>Runs the named message if the behaviour has it; an exception is logged, as in Unity.</summary>
		internal object RunMessage(string name)
		{
			MethodInfo m = FindMethod(GetType(), name, 0);
			if (m == null)
			{
				return null;
			}
			try
			{
				return m.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return null;
		}

		/// <summary>SendMessage: a method of that name with no parameter or one; true when one was found.</summary>
		internal bool Call(string name, object value)
		{
			MethodInfo m = FindMethod(GetType(), name, 1);
			object[] args = new object[] { value };
			if (m == null)
			{
				m = FindMethod(GetType(), name, 0);
				args = null;
			}
			if (m == null)
			{
				return false;
			}
			try
			{
				m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		internal void OnBecameActive()
		{
			if (!awoken)
			{
				awoken = true;
				RunMessage("Awake");
				if (destroyed || !gameObject.activeInHierarchy)
				{
					return;
				}
			}
			if (enabled)
			{
				RunMessage("OnEnable");
			}
		}

		internal void OnBecameInactive()
		{
			PlayerLoop.StopCoroutines(this, null);
			if (awoken && enabled)
			{
				RunMessage("OnDisable");
			}
		}

		internal override void EnabledChanged(bool value)
		{
			if (awoken && gameObject != null && gameObject.activeInHierarchy)
			{
				RunMessage(value ? "OnEnable" : "OnDisable");
			}
		}

		internal override void DestroyComponent()
		{
			PlayerLoop.StopCoroutines(this, null);
			PlayerLoop.CancelInvokes(this);
			if (awoken)
			{
				RunMessage("OnDestroy");
			}
			base.DestroyComponent();
		}

		#endregion

		#region Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return PlayerLoop.StartCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			PlayerLoop.StopCoroutines(this, c => c.Root == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			PlayerLoop.StopCoroutines(this, c => c == routine);
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this, null);
		}

		#endregion

		#region Invoke

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time);
		}

		#endregion
	}
}
