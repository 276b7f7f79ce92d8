// Stand-in for UnityEngine.Physics and LayerMask: no physics runs, so a raycast hits nothing.
// NameToLayer knows Unity's built-in layers; the project defines no others here.
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct LayerMask
	{
		/// <summary>The mask's bits, one per layer.</summary>
		public int value { get; set; }

		/// <summary>The index of a built-in layer, or -1 for a name that is not one.</summary>
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default":
					return 0;
				case "TransparentFX":
					return 1;
				case "Ignore Raycast":
					return 2;
				case "Water":
					return 4;
				case "UI":
					return 5;
				default:
					return -1;
			}
		}
	}
}
