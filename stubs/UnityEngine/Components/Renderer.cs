// Stand-in for UnityEngine.Renderer, MeshRenderer and TrailRenderer: plain state holders;
// nothing is drawn. Art is not in the repository, so a renderer starts with a blank material;
// material gives the renderer its own copy of the shared one, as in Unity.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;
		Material instance;

		public bool enabled { get; set; } = true;

		/// <summary>The material the renderer shares with others.</summary>
		public Material sharedMaterial
		{
			get
			{
				if (shared == null)
				{
					shared = new Material();
				}
				return shared;
			}
			set
			{
				shared = value;
				instance = null;
			}
		}

		/// <summary>The renderer's own material: a copy of the shared one, made on first use.</summary>
		public Material material
		{
			get
			{
				if (instance == null)
				{
					instance = new Material(sharedMaterial);
					shared = instance;
				}
				return instance;
			}
			set
			{
				shared = value;
				instance = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}
}
