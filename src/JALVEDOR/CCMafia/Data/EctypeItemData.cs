/*
 * Holds one item record read from an XML element as a map from an enum key to a typed value. A
 * shared static processor, set up once in the static constructor with each key's XML attribute
 * name, value type and an extra value, turns an element into that map when Load is called. The ID
 * property, HasAttribute, GetAttribute and DebugPrint all read that map, so Load must run before
 * any of them, since the map is null until then.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class EctypeItemData
	{
		/// <summary>
		/// Shared by every instance and filled by the static constructor, which runs before the
		/// first instance or static member is used.
		/// </summary>
		private static XmlAttributeProcessor<EctypeItemAttribute> attributeProcessor;
		/// <summary>
		/// Null until Load runs; each Load call replaces the whole map.
		/// </summary>
		private Dictionary<EctypeItemAttribute, object> attributesData;

		public enum EctypeItemAttribute
		{
			ID,
			Name,
			Type,
			LimitID,
			LimitID1,
			Fighting_PowerNum,
			Honor,
			HeroChip,
			ProbabilityChip,
			Gold,
			Crystal,
		}

		public EctypeItemData()
		{
		}

		static EctypeItemData()
		{
			attributeProcessor = new XmlAttributeProcessor<EctypeItemAttribute>();
			// ID and Type pass null as the fourth argument, while every other key passes a zero or
			// empty value of its declared type.
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.ID, "ID", typeof(int), null);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Name, "Name", typeof(string), string.Empty);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Type, "Type", typeof(int), null);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.LimitID, "LimitID", typeof(int[]), new int[0]);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.LimitID1, "LimitID1", typeof(int[]), new int[0]);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Fighting_PowerNum, "Fighting_PowerNum", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Honor, "Honor", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.HeroChip, "HeroChip", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.ProbabilityChip, "ProbabilityChip", typeof(float), 0.0f);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Gold, "Gold", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Crystal, "Crystal", typeof(int), 0);
			

		}
		public int ID
		{
			get
			{
				return GetAttribute<int>(EctypeItemAttribute.ID);
			}
		}
		public void Load(XmlElement pXmlElem)
		{
			attributesData = attributeProcessor.ProcessXmlElement(pXmlElem);
		}

		public bool HasAttribute(EctypeItemAttribute pAttrId)
		{
			return attributesData.ContainsKey(pAttrId);
		}

		/// <summary>
		/// The cast unboxes, so T must match the registered type exactly:
		/// GetAttribute&lt;float&gt;(ProbabilityChip) works, but
		/// GetAttribute&lt;int&gt;(ProbabilityChip) throws InvalidCastException; a key missing from
		/// the map throws KeyNotFoundException.
		/// </summary>
		public T GetAttribute<T>(EctypeItemAttribute pAttrId)
		{
			return (T)attributesData[pAttrId];
		}

		public void DebugPrint()
		{
			string reportText = "{ ";
			// Walks the enum values in declaration order and adds only the keys present in the
			// map.
			foreach (EctypeItemAttribute attributeId in Enum.GetValues(typeof(EctypeItemAttribute))) {
				if (HasAttribute(attributeId)) {
					reportText += "[ " + Enum.GetName(typeof(EctypeItemAttribute), attributeId) 
						+ ", " + attributesData[attributeId] + " ], ";
				}
			}
			reportText += "}";
		}
	}
}
