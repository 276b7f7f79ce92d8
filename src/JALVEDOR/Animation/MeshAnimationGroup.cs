namespace JALVEDOR.Animation
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using JALVEDOR.Animation.Data;
	using JALVEDOR.Util;
	
	/// <summary>
	/// Holds the named animations of one model. They are built one per frame after construction,
	/// and IsLoaded turns true only once all are built.
	/// </summary>
	public class MeshAnimationGroup
	{
		public float Fps{get; private set;}
		public float FrameLength{get; private set;}
		public string ModelName{get; private set;}
		public bool IsLoaded{get;private set;}
		public string[] BoneNames{get;private set;}		
		
		private Dictionary<string, MeshAnimation> animations;	
		public MeshAnimationGroup(MeshAnimationGroupData pData)
		{	
			Fps = pData.Fps;
			// Fps 30 gives about 0.0333 s per frame.
			FrameLength = 1.0f/ Fps;
			ModelName = pData.ModelName;
			IsLoaded = false;
			BoneNames = pData.BoneNames;
			// Until IsLoaded is true, only some animations are present, so lookups can miss.
			MonoBehaviourUtility.Instance.StartCoroutine(BuildAnimations(pData.UV, pData.Triangles, pData.Animations));											
		}	
		
		public float GetAnimationLength(string pName)
		{
			// Throws for an unknown name, unlike GetAnimation. 45 frames at 30 fps gives 1.5 s.
			MeshAnimation anim = animations[pName];
			return anim.FrameCount*FrameLength;
		}
	
		private IEnumerator BuildAnimations(Vector2[] pUV, int[] pTriangles, Dictionary<string, MeshAnimationData> pAnimations)
		{	
			animations = new Dictionary<string, MeshAnimation>();	
			foreach(KeyValuePair<string, MeshAnimationData> entry in pAnimations)
			{							
				MeshAnimation animation = new MeshAnimation(pUV, pTriangles, entry.Value);
				animations.Add(entry.Key, animation);	
				// Building one animation per frame spreads the mesh construction cost.
				yield return new WaitForEndOfFrame();	
			}		
			IsLoaded = true;
			yield return null;					
		}
		
		public MeshAnimation GetAnimation(string pAnimName)
		{
			if(animations.ContainsKey(pAnimName) ) {	
				return animations[pAnimName];
			} else	{
				return null;
			}
		}	
		
		// Must only be used for debugging
		public string LogAnimationNames()
		{
			string str = string.Empty;
			foreach(string name in animations.Keys) {
				str += name + " ";
			}
			return str;
		}
	}
}
