using System.Xml;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.FightClub
{
	/// <summary>
	/// One arena lane: the tiles of its path in walking order.
	/// </summary>
	public class ArenaRoadData
	{
		public FightClubBattleHudData.Point[] Path { get; protected set; }

		/// <summary>
		/// Reads the &lt;Point X Y/&gt; children of a &lt;Road&gt; element.
		/// </summary>
		public void Load(XmlElement pXmlElem)
		{
			XmlNodeList pointNodes = pXmlElem.GetElementsByTagName("Point");
			Path = new FightClubBattleHudData.Point[pointNodes.Count];
			for (int i = 0; i < pointNodes.Count; i++)
			{
				XmlElement pointElem = (XmlElement)pointNodes[i];
				FightClubBattleHudData.Point point = new FightClubBattleHudData.Point();
				point.X = XmlHelper.ReadIntegerAttribute(pointElem, "X");
				point.Y = XmlHelper.ReadIntegerAttribute(pointElem, "Y");
				Path[i] = point;
			}
		}
	}
}
