namespace JALVEDOR.Animation.Serializer
{
	using System;
	using System.IO;
	using ProtoBuf.Meta;

	/// <summary>
	/// Reads and writes the animation types in protocol buffers, by the members their ProtoMember
	/// attributes mark.
	/// </summary>
	public class MeshAnimationSerializer
	{
		private readonly TypeModel model = RuntimeTypeModel.Create();

		/// <summary>
		/// Reads an object of pType from pSource, into pValue when it is not null.
		/// </summary>
		public object Deserialize(Stream pSource, object pValue, Type pType)
		{
			return model.Deserialize(pSource, pValue, pType);
		}

		public void Serialize(Stream pDestination, object pValue)
		{
			model.Serialize(pDestination, pValue);
		}
	}
}
