using System;
using System.Collections;
using System.Xml;

namespace Meltazo
{
    /// <summary>
    /// Reads a profile file into a flat table of strings.
    /// </summary>
    public static class XmlParserUtil
    {
        /// <summary>
        /// The table is emptied first. For each section under the root element (info, settings)
        /// every element's attributes become "&lt;section&gt;_&lt;element&gt;_&lt;attribute&gt;"
        /// keys, e.g. &lt;settings&gt;&lt;color mode="ZetaC"/&gt; gives "settings_color_mode"; an
        /// element without attributes gives "&lt;section&gt;_&lt;element&gt;" with its text, e.g.
        /// "info_profile_name". Returns false when the file is missing or is not well-formed XML.
        /// </summary>
        public static bool LoadXmlFile(string AFilename, Hashtable AHashList)
        {
            AHashList.Clear();
            XmlDocument XmlDoc = new XmlDocument();
            try
            {
                XmlDoc.Load(AFilename);
            }
            catch (Exception ex)
            {
                Util.PrintDebug("Cannot read " + AFilename + ": " + ex.Message);
                return false;
            }

            foreach (XmlNode Section in XmlDoc.DocumentElement.ChildNodes)
            {
                if (Section.NodeType != XmlNodeType.Element) continue;
                foreach (XmlNode Element in Section.ChildNodes)
                {
                    if (Element.NodeType != XmlNodeType.Element) continue;
                    string Key = Section.Name + "_" + Element.Name;
                    if (Element.Attributes.Count == 0) AHashList[Key] = Element.InnerText;
                    foreach (XmlAttribute Attribute in Element.Attributes)
                        AHashList[Key + "_" + Attribute.Name] = Attribute.Value;
                }
            }
            return true;
        }
    }
}
