// Stand-in for UnityEngine.ScriptableObject: a data object that lives outside the scene.
// CreateInstance runs its Awake and OnEnable (found by name, as for a MonoBehaviour).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.RunMessage("Awake");
			instance.RunMessage("OnEnable");
			return instance;
		}

		void RunMessage(string name)
		{
			System.Reflection.MethodInfo m = MonoBehaviour.FindMethod(GetType(), name, 0);
			if (m == null)
			{
				return;
			}
			try
			{
				m.Invoke(this, null);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}
}
