namespace JALVEDOR.Animation
{
	using System.Collections.Generic;
	using ProtoBuf;

	/// <summary>
	/// The stored form (protocol buffers) of one model's animations, as the "_animation" asset
	/// holds it: the model's texture coordinates (u, v for each vertex) and triangles, shared by
	/// every frame, the names of the bones that carry effects, and the animations.
	/// </summary>
	[ProtoContract]
	public class MeshAnimationGroupSerializable
	{
		[ProtoMember(1)]
		public string modelName;

		[ProtoMember(2)]
		public float fps;

		[ProtoMember(3)]
		public List<string> boneNames = new List<string>();

		[ProtoMember(4, IsPacked = true)]
		public List<float> uv = new List<float>();

		[ProtoMember(5, IsPacked = true)]
		public List<int> triangles = new List<int>();

		[ProtoMember(6)]
		public List<MeshAnimationSerializable> animations = new List<MeshAnimationSerializable>();
	}
}
