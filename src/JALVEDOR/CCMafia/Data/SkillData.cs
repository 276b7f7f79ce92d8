using System.Collections.Generic;
using System.Xml;
using UnityEngine;
namespace JALVEDOR.CCMafia.Data
{
    /// <summary>
    /// Skill data item containing attributes read from XML
    /// </summary>
    public class SkillData
    {
        /// <summary>
        /// One processor is shared by every SkillData. It maps XML attribute names to SkillAttr
        /// keys, with types and defaults.
        /// </summary>
        private static XmlAttributeProcessor<SkillAttr> attributeProcessor;

        /// <summary>
        /// Static constructor that initializes processor configuration for <c>SkillData</c>
        /// </summary>
        static SkillData()
        {
            attributeProcessor = new XmlAttributeProcessor<SkillAttr>();
            attributeProcessor.AddAttributeInfo(SkillAttr.SkillColor     , "SkillColor", typeof(string), string.Empty);
            attributeProcessor.AddAttributeInfo(SkillAttr.EnglishName    , "EnglishName", typeof(string), string.Empty);
            // TextId and Lvl are registered with a null default. Reading them through
            // GetAttribute<int> when they are absent or null will throw.
            attributeProcessor.AddAttributeInfo(SkillAttr.TextId         , "TextId", typeof(int), null);
            attributeProcessor.AddAttributeInfo(SkillAttr.TargetType     , "Target_Type", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.Level          , "Lvl", typeof(int), null);
            attributeProcessor.AddAttributeInfo(SkillAttr.Mark           , "Mark", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.Type           , "Type", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.SkillLevelType , "SkillLv_Type", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.Condition      , "Condition", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.Chance         , "Chance", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.BufferType     , "BufferType", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.BufferAppend   , "BufferAppend", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.BufferValue    , "BufferValue", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.LastTime       , "LastTime", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.Icon           , "Icon", typeof(string), string.Empty);
            attributeProcessor.AddAttributeInfo(SkillAttr.Action         , "Action", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.MagicLastTime  , "MagicLastTime", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.GameObjectType , "GameObjectType", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.FormulaID      , "FormulaID", typeof(int), 0);
            attributeProcessor.AddAttributeInfo(SkillAttr.Enhance        , "Enhance", typeof(int), 0);
            // AttackFavorite and AttackTarget default to -1 rather than 0, so an unset value is
            // distinct from the first enum value.
            attributeProcessor.AddAttributeInfo(SkillAttr.AttackFavorite , "Attack_Favorite", typeof(int), -1);
            // The AttackTarget key is filled from the XML attribute "MagicTime".
            attributeProcessor.AddAttributeInfo(SkillAttr.AttackTarget   , "MagicTime", typeof(int), -1);
            // Cast has no attribute name. Its processor builds a SkillCastData from several Cast_*
            // attributes on the same element.
            attributeProcessor.AddAttributeInfo(SkillAttr.Cast           , new SkillCastData.SkillCastProcessor());
        }
        public int Id
        {
            get;
            protected set;
        }
        public string Name
        {
            get;
            protected set;
        }
        public int NameId
        {
            get;
            protected set;
        }
        public int TextId
        {
            get;
            protected set;
        }
        /// <summary>
        /// Loads description from XmlElement provided
        /// </summary>
        public void Load(XmlElement pXmlElem)
        {
            // A missing Id gives 0, and bags keyed by Id will merge all such skills into one
            // entry.
            Id              = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id", 0);
            Name            = XmlHelper.ReadStringAttribute(pXmlElem, "Name", string.Empty);
            NameId          = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId");
            TextId          = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
            // Must run after the static processor setup. It replaces any attributes from an
            // earlier Load.
            attributesData  = attributeProcessor.ProcessXmlElement(pXmlElem);

        }
            /// <summary>
            /// Skill attributes used in loader
            /// Used for identification of parameters for loader and are mostly described as 
            /// XML attribute names
            /// </summary>
            public enum SkillAttr
            {
                SkillColor   ,
                EnglishName  ,
                TextId       ,
                TargetType   ,      
                
                Level        ,
                Mark         ,
                Type         ,
                SkillLevelType ,
                
                Condition      ,
                Chance         ,
                BufferType     ,
                BufferAppend   ,

                BufferValue   ,
                LastTime      ,
                Icon          ,
                Action        ,

                MagicLastTime ,
                GameObjectType ,
                FormulaID ,
                Enhance,

                AttackFavorite ,
                AttackTarget ,
                Cast

            }
            /// <summary>
            /// Checks if skill data has attribute with given id
            /// </summary>
            /// <param name="pAttrId">Target attibute ID</param>
            /// <returns>true if there is attribute with that ID</returns>
            public bool HasAttribute(SkillAttr pAttrId)
            {
                return attributesData.ContainsKey(pAttrId);
            }
            /// <summary>
            /// Returns attribute value returns <c>pAttrId</c>, unsafe function,
            /// casts value to given type without checking it
            ///  <exception cref="System.InvalidCastException">Value cannot be cast</exception>
            /// </summary>
            public T GetAttribute<T>(SkillAttr pAttrId)
            {
                return (T)attributesData[pAttrId];
            }
            /// <summary>
            /// <strong>Used for debug purposes only</strong>
            /// prints all the attribute data inside XmlElement
            /// </summary>
            public void DebugPrint()
            {
                string str = "{ ";
                foreach(object val in System.Enum.GetValues(typeof(SkillAttr)))
                {
                    if(HasAttribute((SkillAttr)val))
                    {
                        str += "[ " + System.Enum.GetName(typeof (SkillAttr), val) + ", " + attributesData[(SkillAttr)val].ToString() + " ], ";
                    }
                }
                str += "}";

            }
            /// <summary>
            /// Holds all skill attributes within this dictionary
            /// </summary>
            private Dictionary<SkillAttr, object> attributesData;

        /// <summary>
        /// Skill icon, used as image id for fetching icon sprite
        /// </summary>
        public string Icon
        {
            get { return GetAttribute<string>(SkillAttr.Icon); }
        }
        /// <summary>
        /// Skill name
        /// </summary>
        public string EnglishName
        {
            get { return GetAttribute<string>(SkillAttr.EnglishName); }
        }
        /// <summary>
        /// Skill level
        /// </summary>
        public int Level
        {
            get { return GetAttribute<int>(SkillAttr.Level); }
        }
        /// <summary>
        /// Skill mark, used as ID identifier on server so skills can be combined
        /// </summary>
        public int Mark
        {
            get { return GetAttribute<int>(SkillAttr.Mark); }
        }
        /// <summary>
        /// Skill description text Id
        /// </summary>
        public int TextID
        {
            get { return GetAttribute<int>(SkillAttr.TextId); }
        }
    }
}
