/*
 * Holds a square float table of attack-versus-defense multipliers read from XML. LoadFromXML sizes
 * the table by the number of List elements under the root. Each List's AttackType picks a row, and
 * each nested Items element's DefenseType and Ratio fill one cell of that row. GetRatio reads
 * cells back, with both types 1-based as in the XML.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class AttackRatioTable
	{
		/// <summary>
		/// Addressed as [attack - 1, defense - 1]; cells with no Items entry keep the float default
		/// 0. Null until LoadFromXML runs.
		/// </summary>
		private float[,] attackDefenseRatio;
		
		public AttackRatioTable()
		{
		}
		
		public enum AttackType
		{
			Melee = 0,
			Puncture =1,
			Magic =2,
			Damage =3,
			Hero=4,
		}
		
		/// <summary>
		/// GetRatio(2, 3) reads cell [1, 2]; a type of 0, or one above the List count, throws
		/// IndexOutOfRangeException.
		/// </summary>
		public float GetRatio(int pAttackType, int pDefenseType)
		{
			return attackDefenseRatio[pAttackType - 1, pDefenseType - 1];
		}
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			XmlElement rootElement = doc.DocumentElement;

			int size = XmlHelper.CountChildElements(rootElement, "List", XmlHelper.NameComparison.Equals);
			attackDefenseRatio = new float[size, size];
			
			XmlNodeList childNodes = rootElement.ChildNodes;
			foreach (XmlNode node in childNodes)
			{
				if (node is XmlElement)
				{
					XmlElement childElem = (XmlElement)node;
					if (childElem.Name.Equals("List"))
					{
						// The row comes from this attribute, not from the element's position, so
						// List elements may appear in any order.
						int attackType = XmlHelper.ReadIntegerAttribute(childElem, "AttackType");
						ProcessDefenseItems(size, attackType, childElem);
					}
				}
			}
		}

		public void DebugPrint()
		{
			string output = "Attack x Defense Ratio Table " + "\n";
			for (int i = 0; i < attackDefenseRatio.GetLength(0); i++)
			{
				for (int j = 0; j < attackDefenseRatio.GetLength(1); j++)
				{
					output += attackDefenseRatio[i,j]+"\t\t\t" ;
				}
				output +="\n" ;
			}
		}
		
		private void ProcessDefenseItems(int pTableSize, int pAttackType, XmlElement pElem)
		{
			int defenseCount = XmlHelper.CountChildElements(pElem, "Items", XmlHelper.NameComparison.Equals);
			if (defenseCount != pTableSize)
			{
			}
			XmlNodeList childNodes = pElem.ChildNodes;
			foreach (XmlNode node in childNodes)
			{
				if (node is XmlElement)
				{
					XmlElement childElem = (XmlElement)node;
					if (childElem.Name.Equals("Items"))
					{
						//record the ratio value
						int defenseType = XmlHelper.ReadIntegerAttribute(childElem, "DefenseType");
						float ratio =  XmlHelper.ReadFloatAttribute(childElem, "Ratio");
						attackDefenseRatio[pAttackType-1, defenseType -1] = ratio;
					}
				}
			}
		}
	}
}
