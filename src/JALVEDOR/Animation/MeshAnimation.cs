namespace JALVEDOR.Animation
{
	using System.Collections.Generic;
	using JALVEDOR.Animation.Data;
	using UnityEngine;

	/// <summary>
	/// One animation as a mesh per frame, plus where each bone is in each frame.
	/// </summary>
	public class MeshAnimation
	{
		public string Name { get; private set; }

		public int FrameCount { get; private set; }

		private Mesh[] frames;
		private Dictionary<string, Vector3[]> bonePositions;
		private Dictionary<string, Quaternion[]> boneRotations;

		/// <summary>
		/// Builds the frame meshes; every frame shares the model's texture coordinates and
		/// triangles.
		/// </summary>
		public MeshAnimation(Vector2[] pUV, int[] pTriangles, MeshAnimationData pData)
		{
			Name = pData.Name;
			FrameCount = pData.FrameCount;
			bonePositions = pData.BonePositions;
			boneRotations = pData.BoneRotations;
			frames = new Mesh[FrameCount];
			for (int i = 0; i < FrameCount; i++)
			{
				Mesh mesh = new Mesh();
				mesh.vertices = pData.FrameVertices[i];
				mesh.uv = pUV;
				mesh.triangles = pTriangles;
				frames[i] = mesh;
			}
		}

		public Mesh GetFrame(int pFrame)
		{
			return frames[pFrame];
		}

		/// <summary>
		/// The bone's local position in the frame; zero for a bone the animation does not know.
		/// </summary>
		public Vector3 GetBonePosition(int pFrame, string pBoneName)
		{
			Vector3[] positions;
			if (bonePositions.TryGetValue(pBoneName, out positions))
			{
				return positions[pFrame];
			}
			return Vector3.zero;
		}

		/// <summary>
		/// The bone's local rotation in the frame; identity for a bone the animation does not know.
		/// </summary>
		public Quaternion GetBoneRotation(int pFrame, string pBoneName)
		{
			Quaternion[] rotations;
			if (boneRotations.TryGetValue(pBoneName, out rotations))
			{
				return rotations[pFrame];
			}
			return Quaternion.identity;
		}
	}
}
