using JALVEDOR.CCMafia.Buildings;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Used in editing mode, highlight an area which this building will take on the ground
	/// </summary>
	public class GroundPlaneGraphic : MonoBehaviour
	{
		// set in the editor
		public Material defaultGroundPlaneMaterial;
		
		// set in the editor
		public Material selectedGroundPlaneMaterialGreen;
		
		// set in the editor
		public Material selectedGroundPlaneMaterialRed;
		
		// set in the editor
		public Material selectedGroundPlaneMaterialOrange;
		
		MeshRenderer groundPlaneRenderer;

		// begin with only these demands: must have entity, and access to the container graphics object for the entity
		public void Init(BuildingEntityGraphics pEntityGraphics)
		{
			// the ground plane renderer is found by its child name
			foreach (Transform child in gameObject.transform)
			{
				// Only the first direct child whose name starts with "GroundPlane" is used.
				// Without one, every highlight call does nothing.
				if (child.name.StartsWith("GroundPlane") == true)
				{
					groundPlaneRenderer = child.GetComponent<MeshRenderer>();
					break;
				}
			}
		}

		public void HightLightGroundPlane(bool pIsHightLight, bool pIsValidPosition)
	    {
			if (groundPlaneRenderer == null)
				return;

			// An invalid position always shows red, whether or not the building is picked.
			if (pIsValidPosition == true)
			{
				if (pIsHightLight == true)
				{
					
					groundPlaneRenderer.material = selectedGroundPlaneMaterialGreen;
				}
				else 
				{
					groundPlaneRenderer.material = defaultGroundPlaneMaterial;
				}
			}
			else
			{
				groundPlaneRenderer.material = selectedGroundPlaneMaterialRed;
			}
		}

		public void ShowArea(bool pIsShowArea) 
		{
			if (groundPlaneRenderer == null)
				return;

			if (pIsShowArea == true)
			{
				groundPlaneRenderer.material = selectedGroundPlaneMaterialOrange;
			}
			else 
			{
				groundPlaneRenderer.material = defaultGroundPlaneMaterial;
			}
		}
	}
}
