/*
 * Checks XMLImporter. GetXMLRootNodes finds ObjectType nodes at any depth: one is nested in Group
 * and one is direct, giving 2. GetXMLContent reads child elements and attributes into lists of
 * strings, using each entry's default when the node lacks it.
 */
using System.Collections.Generic;
using System.Xml;
using Xunit;

namespace torneTec.EIF.Tests
{
    public class XMLImporterTests
    {
        [Fact]
        public void GetXMLContentReadsChildrenAndAttributesWithDefaults()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Objects><Group><ObjectType LoadType=\"Pre\"><Type>A</Type><Interface>I1</Interface><Interface>I2</Interface></ObjectType></Group>"
                + "<ObjectType><Type>B</Type></ObjectType></Objects>");

            List<XmlNode> nodes = XMLImporter.GetXMLRootNodes(doc.ChildNodes, "ObjectType");
            Assert.Equal(2, nodes.Count);

            XMLImporter.XMLImportSchema[] schema = new XMLImporter.XMLImportSchema[]
            {
                new XMLImporter.XMLImportSchema("Type"),
                new XMLImporter.XMLImportSchema("Interface", XMLImporter.XMLNodeImportType.Child, ""),
                new XMLImporter.XMLImportSchema("CreateType", XMLImporter.XMLNodeImportType.Attribute),
                new XMLImporter.XMLImportSchema("LoadType", XMLImporter.XMLNodeImportType.Attribute, "Post")
            };
            Dictionary<string, List<string>> a = XMLImporter.GetXMLContent(nodes[0], schema);
            Dictionary<string, List<string>> b = XMLImporter.GetXMLContent(nodes[1], schema);

            Assert.Equal(new List<string> { "A" }, a["Type"]);
            // Repeated child elements give all their texts in document order.
            Assert.Equal(new List<string> { "I1", "I2" }, a["Interface"]);
            Assert.Equal(new List<string> { "Pre" }, a["LoadType"]);
            // CreateType has no default, so a missing attribute gives a one-element list holding
            // null, not an empty list.
            Assert.Equal(new List<string> { null }, a["CreateType"]);
            // B has no Interface element, so the entry's "" default fills the list.
            Assert.Equal(new List<string> { "" }, b["Interface"]);
            Assert.Equal(new List<string> { "Post" }, b["LoadType"]);
        }
    }
}
