/*
 * Parses the hero table. Attributes on the root element give settings that apply to the whole bag,
 * such as the name, costs and hero limits. Each root child element named "List" becomes one
 * HeroData keyed by its Id. LoadFromXML must run before any lookup, and each call replaces the
 * map.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroDataBag
	{
		private Dictionary<int, HeroData> heroDataIdMap;

		public HeroDataBag()
		{
		}

		public string Name { get; protected set; }

		public int NeedCash { get; protected set; }

		public int NeedHonor { get; protected set; }

		public int MaxFreeHeroNum { get; protected set; }

		public int MaxChargeHeroNum { get; protected set; }

		public int TakeHeroCash { get; protected set; }

		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			XmlElement rootElem = xmlDoc.DocumentElement;

			// Only Name passes an explicit empty-string value to its reader; the integer reads use
			// XmlHelper's two-argument form.
			Name = XmlHelper.ReadStringAttribute(rootElem, "Name", string.Empty);
			NeedCash = XmlHelper.ReadIntegerAttribute(rootElem, "NeedCash");
			NeedHonor = XmlHelper.ReadIntegerAttribute(rootElem, "NeedHonor");
			MaxFreeHeroNum = XmlHelper.ReadIntegerAttribute(rootElem, "MaxFreeHeroNum");
			MaxChargeHeroNum = XmlHelper.ReadIntegerAttribute(rootElem, "MaxChargeHeroNum");
			TakeHeroCash = XmlHelper.ReadIntegerAttribute(rootElem, "TakeHeroCash");
			
			heroDataIdMap = new Dictionary<int, HeroData>();
			
			XmlNodeList childNodeList = rootElem.ChildNodes;
			foreach (XmlNode node in childNodeList) {
				if (node is XmlElement) {
					XmlElement listElement = (XmlElement)node;
					if (listElement.Name.Equals("List")) {
						HeroData data = new HeroData();
						data.Load(listElement);
						// If two elements share an Id, the later one replaces the earlier one, so
						// the map keeps one hero per Id.
						heroDataIdMap[data.Id] = data;
					}
				}
			}
		}

		public bool HeroExists(int pHeroId)
		{
			return heroDataIdMap.ContainsKey(pHeroId);
		}

		public IEnumerable<HeroData> GetHeroData()
		{
			// Returns the dictionary's live value collection, whose order is not guaranteed to
			// follow Id.
			return heroDataIdMap.Values;
		}

		public HeroData GetHeroData(int pHeroId)
		{
			// An unknown id gives null instead of throwing; HeroExists runs the same check without
			// fetching the hero.
			if (heroDataIdMap.ContainsKey(pHeroId)) {
				return heroDataIdMap[pHeroId];
			}
			return null;
		}
	}
}
