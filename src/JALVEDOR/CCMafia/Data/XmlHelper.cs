/*
 * Static helpers that read typed values from XML attributes and count child elements. In the
 * reader forms without a default, a missing or unparseable value comes back as 0, empty text or
 * null. The scalar readers also have a form that returns a given default in those cases. The array
 * readers split on commas and trim every token.
 */
using UnityEngine;
using System;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class XmlHelper
    {
        public enum NameComparison
		{
			Equals,
			StartsWith,
			EndsWith
		};

		/// <summary>
		/// float.TryParse sets the result to 0 on failure, overwriting the NaN start value. So a
		/// missing attribute, which reads as an empty string, or bad text returns 0. Parsing
		/// follows the current culture's number format.
		/// </summary>
		public static float ReadFloatAttribute(XmlElement pElem, string pName) 
		{
			if (!pElem.HasAttribute(pName))
			{
            }

			float result = float.NaN;
			if (!float.TryParse(pElem.GetAttribute(pName), out result))
			{
			}

			return result;
		}

        public static float ReadFloatAttribute(XmlElement pElem, string pName, float pDefault)
        {
            if (!pElem.HasAttribute(pName))
            {
                return pDefault;
            }

            float result = float.NaN;
            if (!float.TryParse(pElem.GetAttribute(pName), out result))
            {
                return pDefault;
            }

            return result;
        }

        public static int ReadIntegerAttribute(XmlElement pElem, string pName)
        {
            if (!pElem.HasAttribute(pName))
            {
            }

            int result = -1;
            if (!int.TryParse(pElem.GetAttribute(pName), out result))
            {
            }

            return result;
        }

        /// <summary>
        /// Returns pDefault both when the attribute is absent and when its text is not an integer,
        /// so "12a" with default 5 yields 5.
        /// </summary>
        public static int ReadIntegerAttribute(XmlElement pElem, string pName, int pDefault)
        {
            if (!pElem.HasAttribute(pName))
            {
                return pDefault;
            }

            int result = int.MinValue;
            if (!int.TryParse(pElem.GetAttribute(pName), out result))
            {
                return pDefault;
            }

            return result;
        }

		/// <summary>
		/// Returns null for a missing or empty attribute. Otherwise it returns one int per
		/// comma-separated token, storing 0 for any token that fails to parse: "4, 7,x" gives [4,
		/// 7, 0].
		/// </summary>
		public static int[] ReadIntegerArrayAttribute(XmlElement pElem, string pName)
        {
            if (!pElem.HasAttribute(pName))
            {
                return null;
            }

            string rawStr = pElem.GetAttribute(pName);
            if (string.IsNullOrEmpty(rawStr))
            {
                return null;
            }

            string[] tokens = rawStr.Split(",".ToCharArray());

			int[] result = new int[tokens.Length];
			for (int i = 0; i < tokens.Length; i++)
			{
				int conv = int.MinValue;
				if (!int.TryParse(tokens[i].Trim(), out conv))
				{
				}
				
				result[i] = conv;
			}
			
			return result;
		}
		
		/// <summary>
		/// Rows are split on ';' and cells on ','. The array has one row per segment and pDimSize
		/// columns, so "1,2;3,4" with size 2 gives [[1,2],[3,4]]. A shorter row leaves its
		/// remaining cells 0, and each row must have at most pDimSize cells.
		/// </summary>
		public static int[,] ReadInteger2DArrayAttribute(XmlElement pElem, string pName, int pDimSize)
		{
			if (!pElem.HasAttribute(pName))
			{
				return null;
			}
			
			string attribStr = pElem.GetAttribute(pName);
			
			string[] splitRows = attribStr.Split(";".ToCharArray());
			
			int[,] result = new int[splitRows.Length, pDimSize];
			
			for (int r = 0; r < splitRows.Length; r++)
			{
				string[] splitCells = splitRows[r].Trim().Split(",".ToCharArray());
				
				for (int c = 0; c < splitCells.Length; c++)
				{
					int conv = int.MinValue;
					if (!int.TryParse(splitCells[c].Trim(), out conv))
					{
					}
					
					result[r, c] = conv;
				}
			}
			
			return result;
		}

		/// <summary>
		/// Splits the same way as the integer version; unparseable tokens become 0 because
		/// float.TryParse overwrites the MinValue start value.
		/// </summary>
		public static float[] ReadFloatArrayAttribute(XmlElement pElem, string pName)
        {
            if (!pElem.HasAttribute(pName))
            {
                return null;
            }

            string rawStr = pElem.GetAttribute(pName);
            if (string.IsNullOrEmpty(rawStr))
            {
                return null;
            }

            string[] tokens = rawStr.Split(",".ToCharArray());
			
			float[] result = new float[tokens.Length];
			for (int i = 0; i < tokens.Length; i++)
			{
				float conv = float.MinValue;
				if (!float.TryParse(tokens[i].Trim(), out conv))
				{
				}
				
				result[i] = conv;
			}
			
			return result;
		}

		/// <summary>
		/// A missing attribute reads as an empty string, since GetAttribute returns empty for it.
		/// </summary>
		public static string ReadStringAttribute(XmlElement pElem, string pName)
        {
            return pElem.GetAttribute(pName).Trim();
        }

        public static string ReadStringAttribute(XmlElement pElem, string pName, string pDefault)
        {
            if (!pElem.HasAttribute(pName))
            {
                return pDefault;
            }

            return pElem.GetAttribute(pName).Trim();
        }

		/// <summary>
		/// Counts only direct element children whose names match by the chosen comparison; text and
		/// comment nodes are skipped.
		/// </summary>
		public static int CountChildElements(XmlElement pElem, string pElemName, NameComparison pComparison = NameComparison.Equals)
		{
			XmlNodeList children = pElem.ChildNodes;
			
			int count = 0;
			foreach (XmlNode node in children)
			{
				if (node is XmlElement)
				{
					bool valid = false;
					switch (pComparison)
					{
						case NameComparison.Equals:     valid = (node as XmlElement).Name.Equals(pElemName); break;
						case NameComparison.StartsWith: valid = (node as XmlElement).Name.StartsWith(pElemName); break;
						case NameComparison.EndsWith:   valid = (node as XmlElement).Name.EndsWith(pElemName); break;
					}
					
					if (valid)
					{
						++count;
					}
				}
			}
			
			return count;
		}
	}
}
