/*
 * Parser contract that turns an XmlElement into a result returned as a plain object.
 */
using JALVEDOR.CCMafia.Data;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public interface XmlAttributeParser
    {
        object Parse(XmlElement pElem);
    }
}
