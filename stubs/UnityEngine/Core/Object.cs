// Stand-in for UnityEngine.Object: the base of every engine object; identity, names, destruction
// (at the end of the frame, as in Unity), Instantiate (copies the object tree and its components'
// serialized fields) and the look-ups by type. A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		int instanceId = nextId++;
		string objectName = "";
		internal bool destroyed;
		internal bool keepOnLoad;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
			{
				return false;
			}
			return this == o;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		#region Destruction

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				obj.DestroyNow();
			}
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
			{
				return;
			}
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null)
			{
				// Only the root object is marked here, so a child, or a component on a child,
				// keeps its whole hierarchy across scene loads. Unity instead only logs a warning
				// for a non-root object and does not mark it.
				go.transform.root.gameObject.keepOnLoad = true;
			}
			else
			{
				target.keepOnLoad = true;
			}
		}

		#endregion

		#region Look-ups

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>Active objects (and the enabled-or-not components of active objects) of the type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.All())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		#endregion

		#region Instantiate

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (original is GameObject)
			{
				return CloneTree((GameObject)original, null);
			}
			if (original is Component)
			{
				Component c = (Component)original;
				GameObject copy = CloneTree(c.gameObject, null);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			// MemberwiseClone shares every reference-typed field, so a list held by the original
			// is the same list in the clone. Unity builds the clone from serialized data and gives
			// it its own copies.
			Object clone = (Object)original.MemberwiseClone();
			clone.instanceId = nextId++;
			clone.name = original.name + "(Clone)";
			return clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : clone is Component ? ((Component)clone).transform : null;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		static GameObject CloneTree(GameObject original, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyObjects(original, map);
			root.name = original.name + "(Clone)";
			Transform originalParent = original.transform.parent;
			if (parent != null || originalParent != null)
			{
				root.transform.SetParentRaw(parent);
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			root.RefreshActive(true);
			return root;
		}

		static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name, false);
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.isStatic = original.isStatic;
			copy.SetActiveRaw(original.activeSelf);
			map[original] = copy;
			Transform t = copy.transform;
			t.localPosition = original.transform.localPosition;
			t.localRotation = original.transform.localRotation;
			t.localScale = original.transform.localScale;
			map[original.transform] = t;
			foreach (Component c in original.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)cc).SetEnabledRaw(b.enabled);
				}
				copy.AttachRaw(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.Children)
			{
				GameObject childCopy = CopyObjects(child.gameObject, map);
				childCopy.transform.SetParentRaw(t);
			}
			return copy;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				// The stand-ins' own components (engine, NGUI) keep their whole state, as the engine
				// serializes theirs.
				bool aStandIn = type.Assembly == typeof(Object).Assembly || type.Assembly.GetName().Name == "NGUI";
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Only serialized fields are copied; the others keep the new instance's initial values.
					if (aStandIn || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized))
					{
						f.SetValue(to, Remap(f.GetValue(from), map));
					}
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				if (typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
				{
					for (int i = 0; i < a.Length; i++)
					{
						a.SetValue(Remap(a.GetValue(i), map), i);
					}
				}
				return a;
			}
			// A list is rebuilt only when its element type derives from Object. A List<int>, or a
			// list of serializable class instances, is handed over as the same instance, so the
			// original and the clone share it; Unity's Instantiate gives the clone its own copy.
			if (value is IList && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
				{
					list.Add(Remap(item, map));
				}
				return list;
			}
			return value;
		}

		#endregion
	}
}
