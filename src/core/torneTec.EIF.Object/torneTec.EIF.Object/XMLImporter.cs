using System.Collections.Generic;
using System.Xml;

namespace torneTec.EIF
{
    /// <summary>
    /// This class reads named child elements and attributes out of XML nodes by a schema.
    /// </summary>
    public class XMLImporter
    {
        public enum XMLNodeImportType
        {
            Child,
            Attribute
        }

        public class XMLImportSchema
        {
            public readonly string Name;
            public readonly XMLNodeImportType ImportType;
            public readonly string DefaultValue;

            public XMLImportSchema(string name) : this(name, XMLNodeImportType.Child, null) { }

            public XMLImportSchema(string name, XMLNodeImportType importType) : this(name, importType, null) { }

            /// <summary>
            /// defaultValue is used only when the node has no match. A null default makes the
            /// result a one-element list holding null.
            /// </summary>
            public XMLImportSchema(string name, XMLNodeImportType importType, string defaultValue)
            {
                Name = name;
                ImportType = importType;
                DefaultValue = defaultValue;
            }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>	Reads the values of the schema's entries from the node. </summary>
        ///
        /// <param name="xNode">	The node to read. </param>
        /// <param name="schema">	The child elements and attributes to read. </param>
        ///
        /// <returns>	For each entry, under its name, the inner text of every child element of that name or
        /// 			the attribute's value; the entry's default value where the node has none. </returns>
        ///-------------------------------------------------------------------------------------------------
        public static Dictionary<string, List<string>> GetXMLContent(XmlNode xNode, XMLImportSchema[] schema)
        {
            Dictionary<string, List<string>> content = new Dictionary<string, List<string>>();
            foreach (XMLImportSchema entry in schema)
            {
                List<string> values = new List<string>();
                if (XMLNodeImportType.Attribute == entry.ImportType)
                {
                    // xNode must be an element. For other node kinds Attributes is null.
                    XmlAttribute attribute = xNode.Attributes[entry.Name];
                    if (null != attribute)
                    {
                        values.Add(attribute.Value);
                    }
                }
                else
                {
                    // Name is used as an XPath expression relative to xNode, so a plain name
                    // matches direct child elements only.
                    foreach (XmlNode child in xNode.SelectNodes(entry.Name))
                    {
                        // InnerText joins the text of all descendants of the child.
                        values.Add(child.InnerText);
                    }
                }

                // This guarantees that every schema entry appears in the result with at least one
                // value.
                if (0 == values.Count)
                {
                    values.Add(entry.DefaultValue);
                }
                // This uses assignment rather than Add, so when a name repeats in the schema the
                // later entry wins instead of throwing.
                content[entry.Name] = values;
            }
            return content;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>	Finds every node of the given name in the list or below it. </summary>
        ///-------------------------------------------------------------------------------------------------
        public static List<XmlNode> GetXMLRootNodes(XmlNodeList xNodes, string name)
        {
            List<XmlNode> rootNodes = new List<XmlNode>();
            foreach (XmlNode xNode in xNodes)
            {
                if (name == xNode.Name)
                {
                    rootNodes.Add(xNode);
                }
                // The recursion also descends into matching nodes, so a match nested in a match is
                // listed after its ancestor. The recursion depth equals the XML depth.
                rootNodes.AddRange(GetXMLRootNodes(xNode.ChildNodes, name));
            }
            return rootNodes;
        }
    }
}
