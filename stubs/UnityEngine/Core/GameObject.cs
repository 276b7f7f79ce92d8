// Stand-in for UnityEngine.GameObject: an object in the scene with its components, name, tag,
// layer and active state (its own and in the hierarchy). AddComponent runs Awake at once (and
// OnEnable) when the object is active, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> all = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		bool activeSelfFlag = true;
		bool activeInHierarchyFlag;
		Transform transformComponent;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool activate)
		{
			this.name = name;
			tag = "Untagged";
			transformComponent = new Transform();
			AttachRaw(transformComponent);
			all.Add(this);
			if (activate)
			{
				RefreshActive(true);
			}
		}

		internal static List<GameObject> All()
		{
			return new List<GameObject>(all);
		}

		/// <summary>A prefab asset: kept out of the scene, so it is not found, run or unloaded with it.</summary>
		internal static GameObject NewAsset(string name)
		{
			GameObject go = new GameObject(name, false);
			all.Remove(go);
			return go;
		}

		#region Properties

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag { get; set; }

		/// <summary>
		/// This stub accepts any int, while Unity only allows layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get { return activeInHierarchyFlag; }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public ParticleSystem particleSystem
		{
			get { return GetComponent<ParticleSystem>(); }
		}

		#endregion

		#region Active state

		public void SetActive(bool value)
		{
			// In this stub, a destroyed object silently ignores SetActive, while Unity throws
			// MissingReferenceException.
			if (destroyed || activeSelfFlag == value)
			{
				return;
			}
			activeSelfFlag = value;
			RefreshActive(false);
		}

		internal void SetActiveRaw(bool value)
		{
			activeSelfFlag = value;
		}

		/// <summary>Works out the active state in the hierarchy again, for this object and its children,
		/// running Awake/OnEnable on what becomes active and OnDisable on what stops being active.</summary>
		internal void RefreshActive(bool force)
		{
			Transform parent = transformComponent.parent;
			bool now = activeSelfFlag && (parent == null || parent.gameObject.activeInHierarchy) && !destroyed;
			if (now != activeInHierarchyFlag || force)
			{
				bool was = activeInHierarchyFlag;
				activeInHierarchyFlag = now;
				if (now && (!was || force))
				{
					foreach (Component c in components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.destroyed)
						{
							mb.OnBecameActive();
						}
					}
				}
				else if (!now && was)
				{
					BecameInactive();
				}
			}
			foreach (Transform child in transformComponent.Children.ToArray())
			{
				child.gameObject.RefreshActive(force);
			}
		}

		/// <summary>Runs OnDisable on the behaviours of an object that stops being active.</summary>
		void BecameInactive()
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.OnBecameInactive();
				}
			}
		}

		#endregion

		#region Components

		internal void AttachRaw(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in r.types)
				{
					if (GetComponent(required) == null)
					{
						AddComponent(required);
					}
				}
			}
			// DisallowMultipleComponent is not checked in this stub, while Unity refuses a second
			// such component and returns null.
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachRaw(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchyFlag)
			{
				mb.OnBecameActive();
			}
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			components.Remove(c);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			return Collect(type, false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Collect(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transformComponent; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null && t.gameObject.activeInHierarchy)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		List<Component> Collect(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInto(found, type, includeInactive);
			return found;
		}

		void CollectInto(List<Component> found, Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchyFlag)
			{
				return;
			}
			found.AddRange(GetComponents(type));
			foreach (Transform child in transformComponent.Children)
			{
				child.gameObject.CollectInto(found, type, includeInactive);
			}
		}

		#endregion

		#region Messages

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed)
				{
					received |= mb.Call(methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		#endregion

		#region Find

		/// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in all)
				{
					if (go.activeInHierarchy && !go.destroyed && go.transform.parent == null && go.name == parts[0])
					{
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy)
						{
							return t.gameObject;
						}
					}
				}
				return null;
			}
			return all.FirstOrDefault(go => go.activeInHierarchy && !go.destroyed && go.name == name);
		}

		public bool CompareTag(string tag)
		{
			// In this stub, an undefined tag only gives false, while Unity reports an error for a
			// tag that is not defined.
			return this.tag == tag;
		}

		#endregion

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			foreach (Transform child in transformComponent.Children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			if (activeInHierarchyFlag)
			{
				activeInHierarchyFlag = false;
				BecameInactive();
			}
			// The behaviours go first, so their OnDestroy still finds the object's engine components, as in Unity.
			foreach (Component c in components.OrderBy(c => c is MonoBehaviour ? 0 : 1).ToArray())
			{
				c.DestroyComponent();
			}
			transformComponent.SetParentRaw(null);
			destroyed = true;
			all.Remove(this);
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
