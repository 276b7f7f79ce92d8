// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: a part attached to a GameObject;
// Behaviour adds the enabled switch (OnEnable/OnDisable on a MonoBehaviour when it changes).
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner == null ? null : owner.transform; }
		}

		public override string name
		{
			get { return owner == null ? base.name : owner.name; }
			set
			{
				if (owner != null)
				{
					owner.name = value;
				}
			}
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return owner.GetComponentInParent<T>();
		}

		public bool CompareTag(string tag)
		{
			return owner.CompareTag(tag);
		}

		internal override void DestroyNow()
		{
			// In this stub, destroying a Transform takes down its whole GameObject, while Unity
			// refuses and logs an error.
			if (this is Transform)
			{
				owner.DestroyNow();
				return;
			}
			if (!destroyed)
			{
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && owner.activeInHierarchy)
				{
					mb.OnBecameInactive();
				}
				DestroyComponent();
			}
		}

		/// <summary>Runs OnDestroy where the behaviour woke, and takes the component off its object.</summary>
		internal virtual void DestroyComponent()
		{
			destroyed = true;
			owner.RemoveComponent(this);
		}
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
				{
					return;
				}
				enabledFlag = value;
				EnabledChanged(value);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && owner != null && owner.activeInHierarchy; }
		}

		internal void SetEnabledRaw(bool value)
		{
			enabledFlag = value;
		}

		internal virtual void EnabledChanged(bool value)
		{
		}
	}
}
