/*
 * Holds a skill's casting values: type, mana, cooldown, distance, range and maximum effect count.
 * The nested SkillCastProcessor builds one instance from six Cast attributes on an element, and
 * SkillData registers it under SkillAttr.Cast. Any attribute that is absent is passed int.MinValue
 * as its fallback.
 */
using JALVEDOR.Core.Speech;
using System.Xml;
namespace JALVEDOR.CCMafia.Data
{
    public class SkillCastData
    {
        /// <summary>
        /// Parser for retrieving <c>SkillCastData</c> instance.
        /// </summary>
        public class SkillCastProcessor : XmlAttributeParser
        {
            /// <summary>
            /// The object initializer can use the protected setters because this processor is
            /// nested inside SkillCastData. The attribute names are exact strings, so
            /// "cast_distance" with a lowercase c must match the XML as written.
            /// </summary>
            public object Parse(XmlElement pElem)
            {
                return new SkillCastData()
                {
                    Type            = XmlHelper.ReadIntegerAttribute(pElem, "Cast_Type",        int.MinValue),   //Grants error code if value not set
                    Mana            = XmlHelper.ReadIntegerAttribute(pElem, "Cast_mana",        int.MinValue),
                    CoolDownTime    = XmlHelper.ReadIntegerAttribute(pElem, "Cast_cooldownTime",int.MinValue),
                    Distance        = XmlHelper.ReadIntegerAttribute(pElem, "cast_distance",    int.MinValue),
                    Range           = XmlHelper.ReadIntegerAttribute(pElem, "Cast_Range",       int.MinValue),
                    MaxEffectNum    = XmlHelper.ReadIntegerAttribute(pElem, "Cast_MaxEffectNum",int.MinValue)
                };
            }
        }
        public SkillCastData() { }
        /// <summary>
        /// Cast_Type
        /// </summary>
        public int Type
        {
            get;
            protected set;
        }
        /// <summary>
        /// Cast_mana
        /// </summary>
        public int Mana
        {
            get;
            protected set;
        }
        /// <summary>
        /// Cast_cooldownTime
        /// </summary>
        public int CoolDownTime
        {
            get;
            protected set;
        }
        /// <summary>
        /// cast_distance
        /// </summary>
        public int Distance
        {
            get;
            protected set;
        }
        /// <summary>
        /// Cast_Range
        /// </summary>
        public int Range
        {
            get;
            protected set;
        }
        /// <summary>
        /// Cast_MaxEffectNum
        /// </summary>
        public int MaxEffectNum
        {
            get;
            protected set;
        }
        /// <summary>
        /// Prints all six values, so an int.MinValue here shows that an attribute was not found
        /// when the data was parsed.
        /// </summary>
        public override string ToString()
        {
            string str = "SkillCastData = { ";
            str += "[ Type = " + Type + " ], ";
            str += "[ Mana = " + Mana + " ], ";
            str += "[ CoolDownTime = " + CoolDownTime + " ], ";
            str += "[ Distance = " + Distance + " ], ";
            str += "[ Range = " + Range + " ], ";
            str += "[ MaxEffectNum = " + MaxEffectNum + " ] }";
            return str;
        }
    }
}
