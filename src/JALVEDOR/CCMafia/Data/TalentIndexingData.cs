/*
 * Holds one talent row read from an XML element: id, level, name, mark, battle power, three chance
 * values and a skill id. Load fills every property from attributes, and ToString prints them on
 * one line.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class TalentIndexingData
    {
        public int Id
        {
            get;
            protected set;
        }

        public int Level
        {
            get;
            protected set;
        }

        public string Name
        {
            get;
            protected set;
        }

        public int Mark
        {
            get;
            protected set;
        }

        public int BattlePower
        {
            get;
            protected set;
        }

        public int ChanceGreen
        {
            get;
            protected set;
        }

        public int ChanceBlue
        {
            get;
            protected set;
        }

        public int ChancePurple
        {
            get;
            protected set;
        }

        public int SkillId
        {
            get;
            protected set;
        }

        /// <summary>
        /// Two attribute names differ from the property names: Level reads "Lvl" and SkillId reads
        /// "SkillID". The three chance values fall back to -1 when absent or unparseable. The other
        /// integer reads have no default, and int.TryParse leaves them at 0 in that case. Name
        /// becomes empty when its attribute is missing.
        /// </summary>
        public void Load(XmlElement pXmlElem)
        {
            Id = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id");
            Level = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lvl");

            Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name", string.Empty);

            Mark = XmlHelper.ReadIntegerAttribute(pXmlElem, "Mark");
            BattlePower = XmlHelper.ReadIntegerAttribute(pXmlElem, "BattlePower");
            ChanceGreen = XmlHelper.ReadIntegerAttribute(pXmlElem, "ChanceGreen", -1);
            ChanceBlue = XmlHelper.ReadIntegerAttribute(pXmlElem, "ChanceBlue", -1);
            ChancePurple = XmlHelper.ReadIntegerAttribute(pXmlElem, "ChancePurple", -1);
            SkillId = XmlHelper.ReadIntegerAttribute(pXmlElem, "SkillID");
        }

        /// <summary>
        /// Builds one line such as " { [ Id = 3 ], [ Level = 1 ], ... [ SkillId = 7 ] }" by string
        /// concatenation.
        /// </summary>
        public override string ToString()
        {
            string str = " { ";

            str += "[ Id = " + Id + " ], ";
            str += "[ Level = " + Level + " ], ";
            str += "[ Name = " + Name + " ], ";
            str += "[ Mark = " + Mark + " ], ";
            str += "[ BattlePower = " + BattlePower + " ], ";
            str += "[ ChanceGreen = " + ChanceGreen + " ], ";
            str += "[ ChanceBlue = " + ChanceBlue + " ], ";
            str += "[ ChancePurple = " + ChancePurple + " ], ";
            str += "[ SkillId = " + SkillId + " ] }";

            return str;
        }
    }
}
