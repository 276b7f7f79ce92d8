/*
 * Highlights a selectable building by swapping each of its mesh renderers between its original
 * material and a copy that uses a selection shader, and plays a short scale pulse when selection
 * turns on. Init must run first. It picks the renderers (the serialized custom set if that is
 * non-empty, otherwise every child renderer, inactive ones included), records each default
 * material and builds its highlight copy. Renderers on objects named with a RangeIndicator or
 * GroundPlane prefix are skipped both in Init and in HightLightGridBorders. The two selection
 * shaders are looked up once and shared by all instances.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Handles the stuff that any selectable building needs after building entity type is known.
	/// Allow building entity to update its graphics and position.
	/// </summary>
	public class SelectableBuildingGraphics : MonoBehaviour
	{
		[SerializeField] private List<MeshRenderer> CustomHighlightableSet;
		
		private Transform cachedTransform;
		public Transform CachedTransform
		{
			get
			{
				if (cachedTransform == null)
					cachedTransform = transform; // cache if first accessed
				
				return cachedTransform;
			}
		}
		
		public Point2D Size
		{
			get;
			private set;
		}
		
		
		public virtual void Init(Point2D pSize)
		{
			Size = pSize;
			
			isSelected = false;

			if(CustomHighlightableSet.Count > 0)
			{
				buildingRenderers = CustomHighlightableSet.ToArray();
			}
			else
			{
				buildingRenderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);
			}
			
			if(opaqueSelectionShader == null)
			{
				opaqueSelectionShader = Shader.Find("Custom/CC_Opaque_Selected");
				if(opaqueSelectionShader == null)
				{
					Debug.LogError("Shader.Find(Custom/CC_Opaque_Selected shader) returned null");
				}
			}
			
			if(transparentSelectionShader == null)
			{
				transparentSelectionShader = Shader.Find("Custom/CC_Transparent_Selected");
				if(transparentSelectionShader == null)
				{
					Debug.LogError("Shader.Find(Custom/CC_Transparent_Selected) returned null");
				}
			}
			// assume that all children materials should behave identically
			foreach(MeshRenderer renderer in buildingRenderers)
			{
				if(renderer.gameObject.name.StartsWith("RangeIndicator") == false && renderer.gameObject.name.StartsWith("GroundPlane") == false)
				{
					
					defaultMaterials[renderer] = renderer.sharedMaterial;	// store the default material
					
					// A separate material per renderer, so swapping the shader leaves the shared
					// default material untouched.
					Material newMaterial = new Material(renderer.sharedMaterial);
					
					// swap in the selection shader unless the material already uses it
					Shader appropriateShader = this.ChooseAppropriateSelectionShader(renderer.sharedMaterial);
					if (renderer.sharedMaterial.shader != appropriateShader)
						newMaterial.shader = appropriateShader;
					
					highlightMaterials[renderer] = newMaterial;
				}
			}
			
			isPlaying = false;
		}
		private System.Collections.Generic.Dictionary<MeshRenderer, Material> defaultMaterials = new System.Collections.Generic.Dictionary<MeshRenderer, UnityEngine.Material>();
		private System.Collections.Generic.Dictionary<MeshRenderer, Material> highlightMaterials = new System.Collections.Generic.Dictionary<MeshRenderer, UnityEngine.Material>();
		
		private Shader ChooseAppropriateSelectionShader(Material pMaterial)
		{
			// Render queue 3000 and above is Unity's transparent range: queue 3000 picks the
			// transparent shader and 2000 picks the opaque one.
			if (pMaterial.renderQueue >= 3000) // transparent materials
				return transparentSelectionShader;
			
			// otherwise opaque
			return opaqueSelectionShader;
		}
		private static Shader opaqueSelectionShader = null;
		private static Shader transparentSelectionShader;
		private MeshRenderer[] buildingRenderers;
		
		private bool isPlaying;
		private bool isSelected;
		
		public virtual void UpdateSelection(bool pIsSelected, bool pIsValidPosition)
		{
			HightLightGridBorders(pIsSelected, pIsValidPosition);
			
			// Materials are refreshed on every call, but an animation starts only when the
			// selected state actually changes.
			if (isSelected == pIsSelected)
				return;
			
			if (pIsSelected == true)
			{
				StartCoroutine(StartSelectionAnimation());
			}
			else
			{
				StartCoroutine(StartDeselectionAnimation());
			}
			
			isSelected = pIsSelected;
		}
		
		public void HightLightGridBorders(bool pIsSelected, bool pIsValidPosition)
		{
			foreach(MeshRenderer renderer in buildingRenderers)
			{
				if(renderer.gameObject.name.StartsWith("RangeIndicator") == false && renderer.gameObject.name.StartsWith("GroundPlane") == false && renderer.gameObject.activeSelf == true)
				{
					// Inactive renderers are skipped, so a renderer that becomes active later
					// keeps whichever material it had.
					renderer.sharedMaterial = pIsSelected ? highlightMaterials[renderer] : defaultMaterials[renderer];
				}
			}
			
		}
		
		
		public virtual IEnumerator StartSelectionAnimation()
		{
			// isPlaying stops a second pulse from overlapping a running one; a call during a pulse
			// ends at once.
			if (isPlaying == true)
				yield break;
			
			Transform groundPlaneObject = null;
			isPlaying = true;
			
			// find the ground plane among the children
			foreach (Transform child in CachedTransform)
			{
				if (child.name.StartsWith("GroundPlane"))
				{
					groundPlaneObject = child;
					
					// reparent
					groundPlaneObject.parent = CachedTransform.parent;
					break;
				}
				
			}
			
			// Scales up to 1.3 over 0.15 s and back to 1.0 over the next 0.15 s, 0.3 s in total.
			TweenScale.Begin(CachedTransform.gameObject, 0.15f, new Vector3(1.3f, 1.3f, 1.3f));
			yield return new WaitForSeconds(0.15f);
			
			TweenScale.Begin(CachedTransform.gameObject, 0.15f, new Vector3(1.0f, 1.0f, 1.0f));
			yield return new WaitForSeconds(0.15f);
			
			// parent back, if the main node still exists
			if (groundPlaneObject != null)
			{
				if (CachedTransform != null) 
				{
					// parent back
					groundPlaneObject.parent = CachedTransform;
					// When the plane returns, it is placed just above the building origin at y
					// 0.01.
					groundPlaneObject.localPosition = new Vector3(0, 0.01f, 0);
				}
				else 
				{
					// if the main node has destroyed since, we need to destroy the plane
					Destroy(groundPlaneObject);
				}
			}
			
			isPlaying = false;
		}
		
		public virtual IEnumerator StartDeselectionAnimation()
		{
			// There is no deselection animation here; subclasses can override this.
			yield break;
		}
	}
}
