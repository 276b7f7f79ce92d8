namespace JALVEDOR.Animation
{
	using System.Collections.Generic;
	using ProtoBuf;

	/// <summary>
	/// The stored form of one animation, frame after frame: the position (x, y, z) of every vertex,
	/// and the position (x, y, z) and rotation (x, y, z, w) of every bone in the group's bone
	/// order.
	/// </summary>
	[ProtoContract]
	public class MeshAnimationSerializable
	{
		[ProtoMember(1)]
		public string name;

		[ProtoMember(2)]
		public int frameCount;

		[ProtoMember(3, IsPacked = true)]
		public List<float> vertices = new List<float>();

		[ProtoMember(4, IsPacked = true)]
		public List<float> bonePositions = new List<float>();

		[ProtoMember(5, IsPacked = true)]
		public List<float> boneRotations = new List<float>();
	}
}
