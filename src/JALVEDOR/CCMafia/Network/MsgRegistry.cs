using System;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Network
{
	/// <summary>
	/// Maps opcodes to message classes and back, from the [NetworkMsgAttr] of every class in the
	/// game's assembly.
	/// </summary>
	public static class MsgRegistry
	{
		private static readonly Dictionary<ushort, Type> typesById = new Dictionary<ushort, Type>();
		private static readonly Dictionary<Type, ushort> idsByType = new Dictionary<Type, ushort>();

		static MsgRegistry()
		{
			foreach (Type aType in typeof(BaseMsg).Assembly.GetTypes())
			{
				NetworkMsgAttr aAttr = (NetworkMsgAttr)Attribute.GetCustomAttribute(aType, typeof(NetworkMsgAttr), false);
				if (aAttr != null)
				{
					typesById[aAttr.CCMafiaMsgTypeId] = aType;
					idsByType[aType] = aAttr.CCMafiaMsgTypeId;
				}
			}
		}

		/// <summary>
		/// The message class of an opcode, or null for an opcode no class carries.
		/// </summary>
		public static Type GetType(ushort pTypeId)
		{
			Type aType;
			typesById.TryGetValue(pTypeId, out aType);
			return aType;
		}

		public static ushort GetTypeId(Type pType)
		{
			return idsByType[pType];
		}
	}
}
