using System.Collections.Generic;
using System.Xml;
using JALVEDOR.CCMafia.FightClub;

namespace JALVEDOR.CCMafia.Data
{
	/// <summary>
	/// The arena's honour rates and lanes, from ArenaRoad.xml. Format: root attributes Winhonor and
	/// Losehonor; one &lt;Road&gt; per lane in lane order (the arena has three), each holding its
	/// path as &lt;Point X Y/&gt; tiles in walking order.
	/// </summary>
	public class ArenaRoadDataBag
	{
		private List<ArenaRoadData> roads;

		public int Winhonor { get; protected set; }

		public int Losehonor { get; protected set; }

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			XmlElement rootElem = doc.DocumentElement;

			Winhonor = XmlHelper.ReadIntegerAttribute(rootElem, "Winhonor");
			Losehonor = XmlHelper.ReadIntegerAttribute(rootElem, "Losehonor");
			roads = new List<ArenaRoadData>();
			foreach (XmlNode node in rootElem.ChildNodes)
			{
				XmlElement roadElem = node as XmlElement;
				if (roadElem != null && roadElem.Name == "Road")
				{
					ArenaRoadData road = new ArenaRoadData();
					road.Load(roadElem);
					roads.Add(road);
				}
			}
		}

		/// <summary>
		/// The lane at pIndex, counted from 0.
		/// </summary>
		public ArenaRoadData GetRoad(int pIndex)
		{
			return roads[pIndex];
		}
	}
}
