/*
 * Turns an XML element's attributes into a dictionary keyed by caller-chosen ids. Callers first
 * register each key, either with an attribute name, a target type and an optional default, or with
 * a custom parser object. ProcessXmlElement then walks every registration and returns only the
 * values it could produce. Typed reads go through XmlHelper and support int, float, int[] and
 * string.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class XmlAttributeProcessor<KeyType>
    {
        /// <summary>
        /// One registration: either parser is set, or name, type and defaultValue are.
        /// </summary>
        private class AttributeInfo
        {
            public string name;
            public Type type;
            public XmlAttributeParser parser;
            public object defaultValue;
        }

        private Dictionary<KeyType, AttributeInfo> attributeInfoMap;

        public XmlAttributeProcessor()
        {
            attributeInfoMap = new Dictionary<KeyType, AttributeInfo>();
        }

        /// <summary>
        /// Registering the same key again replaces the earlier info. A default must be boxed as the
        /// exact registered type, because ProcessTypedAttributes unboxes it with a direct cast such
        /// as (int).
        /// </summary>
        public void AddAttributeInfo(KeyType pAttrId, string pAttrName, Type pAttrType, object pDefaultValue = null)
        {
            AttributeInfo info  = new AttributeInfo();
            info.name           = pAttrName;
            info.type           = pAttrType;
			info.defaultValue	= pDefaultValue;

            if (pDefaultValue != null && !info.type.Equals(pDefaultValue.GetType()))
            {
            }

            attributeInfoMap[pAttrId] = info;
        }

        public void AddAttributeInfo(KeyType pAttrId, XmlAttributeParser pParser)
        {
            AttributeInfo info  = new AttributeInfo();
            info.parser         = pParser;

            attributeInfoMap[pAttrId] = info;
        }

        /// <summary>
        /// Parser results are kept only when non-null. A key whose value cannot be produced is
        /// simply absent from the result, so callers should check with ContainsKey.
        /// </summary>
        public Dictionary<KeyType, object> ProcessXmlElement(XmlElement pElem)
        {
            Dictionary<KeyType, object> result = new Dictionary<KeyType, object>();

            foreach (KeyValuePair<KeyType, AttributeInfo> pair in this.attributeInfoMap)
            {
                if (pair.Value.parser != null)
                {
                    object parsed = pair.Value.parser.Parse(pElem);
                    if (parsed != null)
                    {
                        result[pair.Key] = parsed;
                    }
                }
                else
                {
                    ProcessTypedAttributes(result, pElem, pair.Value, pair.Key);
                }
            }

            return result;
        }

        /// <summary>
        /// Nothing is written when the attribute is absent, so defaults matter only for a present
        /// attribute. For int and float the default applies when the text fails to parse, and for
        /// int[] when the value is empty. A string default is never used here, since the attribute
        /// exists. Types other than int, float, int[] and string add no entry.
        /// </summary>
        private void ProcessTypedAttributes(Dictionary<KeyType, object> pAttributesData, XmlElement pElem, AttributeInfo pAttrInfo, KeyType pAttrKey)
        { 
            if (pElem.HasAttribute(pAttrInfo.name))
            {
                if (pAttrInfo.type.Equals(typeof(int)))
                {
                    object defaultVal = pAttrInfo.defaultValue;
                    if (defaultVal != null)
                    {
                        pAttributesData[pAttrKey] = XmlHelper.ReadIntegerAttribute(pElem, pAttrInfo.name, (int)defaultVal);
                    }
                    else
                    {
                        pAttributesData[pAttrKey] = XmlHelper.ReadIntegerAttribute(pElem, pAttrInfo.name);
                    }
                }
                else if (pAttrInfo.type.Equals(typeof(float)))
                {
                    object defaultVal = pAttrInfo.defaultValue;
                    if (defaultVal != null)
                    {
                        pAttributesData[pAttrKey] = XmlHelper.ReadFloatAttribute(pElem, pAttrInfo.name, (float)defaultVal);
                    }
                    else
                    {
                        pAttributesData[pAttrKey] = XmlHelper.ReadFloatAttribute(pElem, pAttrInfo.name);
                    }
                }
                else if (pAttrInfo.type.Equals(typeof(int[])))
                {
                    object nArray      = XmlHelper.ReadIntegerArrayAttribute(pElem, pAttrInfo.name);
                    object defaultVal = pAttrInfo.defaultValue;
                    if (defaultVal != null && nArray == null)
                    {
                        nArray = defaultVal;
                    }
                    
                    pAttributesData[pAttrKey] = nArray;
                }
                else if (pAttrInfo.type.Equals(typeof(string)))
                {
                    object str = XmlHelper.ReadStringAttribute(pElem, pAttrInfo.name, (string)pAttrInfo.defaultValue);
                    pAttributesData[pAttrKey] = str;
                }
                else
                { 
                }
            }
        }
    }
}
