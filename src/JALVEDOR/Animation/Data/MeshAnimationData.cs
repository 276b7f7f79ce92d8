namespace JALVEDOR.Animation.Data
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// One animation ready for building its meshes: the vertices of each frame and each bone's
	/// position and rotation per frame.
	/// </summary>
	public class MeshAnimationData
	{
		public string Name { get; private set; }

		public int FrameCount { get; private set; }

		/// <summary>
		/// The vertex positions of each frame.
		/// </summary>
		public Vector3[][] FrameVertices { get; private set; }

		/// <summary>
		/// Each bone's position per frame, keyed by bone name.
		/// </summary>
		public Dictionary<string, Vector3[]> BonePositions { get; private set; }

		/// <summary>
		/// Each bone's rotation per frame, keyed by bone name.
		/// </summary>
		public Dictionary<string, Quaternion[]> BoneRotations { get; private set; }

		public MeshAnimationData(MeshAnimationSerializable pSource, string[] pBoneNames, int pVertexCount)
		{
			Name = pSource.name;
			FrameCount = pSource.frameCount;
			FrameVertices = new Vector3[FrameCount][];
			for (int frame = 0; frame < FrameCount; frame++)
			{
				Vector3[] vertices = new Vector3[pVertexCount];
				for (int v = 0; v < pVertexCount; v++)
				{
					int i = (frame * pVertexCount + v) * 3;
					vertices[v] = new Vector3(pSource.vertices[i], pSource.vertices[i + 1], pSource.vertices[i + 2]);
				}
				FrameVertices[frame] = vertices;
			}

			BonePositions = new Dictionary<string, Vector3[]>();
			BoneRotations = new Dictionary<string, Quaternion[]>();
			int boneCount = pBoneNames.Length;
			for (int b = 0; b < boneCount; b++)
			{
				Vector3[] positions = new Vector3[FrameCount];
				Quaternion[] rotations = new Quaternion[FrameCount];
				for (int frame = 0; frame < FrameCount; frame++)
				{
					int p = (frame * boneCount + b) * 3;
					positions[frame] = new Vector3(pSource.bonePositions[p], pSource.bonePositions[p + 1], pSource.bonePositions[p + 2]);
					int r = (frame * boneCount + b) * 4;
					rotations[frame] = new Quaternion(pSource.boneRotations[r], pSource.boneRotations[r + 1], pSource.boneRotations[r + 2], pSource.boneRotations[r + 3]);
				}
				BonePositions[pBoneNames[b]] = positions;
				BoneRotations[pBoneNames[b]] = rotations;
			}
		}
	}
}
