namespace JALVEDOR.Animation.Data
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// A model's animations converted from their stored form, from which a MeshAnimationGroup is
	/// built.
	/// </summary>
	public class MeshAnimationGroupData
	{
		public string ModelName { get; private set; }

		public float Fps { get; private set; }

		public string[] BoneNames { get; private set; }

		public Vector2[] UV { get; private set; }

		public int[] Triangles { get; private set; }

		/// <summary>
		/// The animations keyed by name.
		/// </summary>
		public Dictionary<string, MeshAnimationData> Animations { get; private set; }

		public MeshAnimationGroupData(MeshAnimationGroupSerializable pSource)
		{
			ModelName = pSource.modelName;
			Fps = pSource.fps;
			BoneNames = pSource.boneNames.ToArray();
			UV = new Vector2[pSource.uv.Count / 2];
			for (int i = 0; i < UV.Length; i++)
			{
				UV[i] = new Vector2(pSource.uv[i * 2], pSource.uv[i * 2 + 1]);
			}
			Triangles = pSource.triangles.ToArray();
			Animations = new Dictionary<string, MeshAnimationData>();
			foreach (MeshAnimationSerializable animation in pSource.animations)
			{
				Animations[animation.name] = new MeshAnimationData(animation, BoneNames, UV.Length);
			}
		}

		/// <summary>
		/// Builds the group and hands it to pCallback once all its animations are built.
		/// </summary>
		public IEnumerator GetAnimationGroup(Action<MeshAnimationGroup> pCallback)
		{
			MeshAnimationGroup group = new MeshAnimationGroup(this);
			while (!group.IsLoaded)
			{
				yield return null;
			}
			pCallback(group);
		}
	}
}
