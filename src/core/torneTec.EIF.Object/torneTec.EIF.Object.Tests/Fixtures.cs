using System.Collections.Generic;
using System.Xml;
using Xunit;

// ObjectTypeDatabase and the singletons are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.EIF.Tests
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>
    /// The class behind the tests' ObjectTypes. The library loads it from this assembly's file with
    /// Assembly.LoadFile, a second copy: the tests reach it through torneTec.EIF's interfaces and read
    /// its fields through dynamic.
    /// </summary>
    ///-------------------------------------------------------------------------------------------------
    public class Probe : IFObject, IFObjInitHook, IFConfigurationImporter
    {
        private readonly Object owner;
        public int InitCount;
        public List<string> Received = new List<string>();

        public Probe(object baseObject)
        {
            // The library passes the owning Object here, and the cast throws if it passes anything
            // else.
            owner = (Object)baseObject;
        }

        public string GetObjName() { return owner.name; }
        public string GetObjType() { return owner.type; }

        public void InitHook()
        {
            // The tests expect exactly 1 here per object, even when a singleton is asked for
            // again.
            InitCount++;
        }

        public void ImportConfig(List<Location> locations)
        {
            foreach (Location location in locations)
            {
                // The tests expect each location string only once, in first-seen order.
                Received.Add(location.ToString());
            }
        }
    }

    public interface ILoadable
    {
    }

    ///-------------------------------------------------------------------------------------------------
    /// <summary>	The class behind Object.LoadInterface, which makes it with its parameterless constructor. </summary>
    ///-------------------------------------------------------------------------------------------------
    public class Loadable : Object, ILoadable
    {
        /// <summary>
        /// The type given here is a placeholder. The tests expect LoadInterface to set type to the
        /// ObjectType's name afterwards.
        /// </summary>
        public Loadable() : base("unknown") { }
    }

    internal static class Objects
    {
        public static void Import(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // The fragments have several sibling elements, and an XML document needs a single
            // root, so they are wrapped in one.
            doc.LoadXml("<Objects>" + xml + "</Objects>");
            Object.ImportObjectTypes(doc.ChildNodes);
            Object.ImportObjectCompositionTypes(doc.ChildNodes);
            Object.ImportObjectConfig(doc.ChildNodes);
        }

        public static string ObjectType(string type, string attributes = "", string assemblyType = "torneTec.EIF.Tests.Probe", string interfaces = "")
        {
            // Attributes go straight into the start tag. LocationDLL is this assembly's own path,
            // so the library loads the class from here.
            return "<ObjectType " + attributes + "><Type>" + type + "</Type><AssemblyType>" + assemblyType + "</AssemblyType>" + interfaces
                + "<LocationDLL>" + typeof(Probe).Assembly.Location + "</LocationDLL></ObjectType>";
        }
    }
}
