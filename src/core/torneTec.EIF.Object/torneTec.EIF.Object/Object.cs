/*
 * Builds objects from a static type registry filled from XML. ImportObjectTypes adds
 * assembly-backed implementations under a type's unnamed child, ImportObjectCompositionTypes adds
 * composed types whose named children point at registered types, and ImportObjectConfig attaches
 * configuration locations. CreateObject wraps a registry entry in an Object and asks it for the
 * wanted interface, keeping singleton types in a static table. The static GetInterface helpers
 * route a request to the object's parent first. The instance GetInterface answers itself, or via
 * registered slave objects, a per-name cache, or a lazily instantiated child. Types must be
 * imported before the compositions that name them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;

namespace torneTec.EIF
{
    public class Object : IFObject, IFInterfaceGetter, IFParentGetter
    {
        #region XML Schemes
        /// <summary>
        /// Field names here are the keys later read from the GetXMLContent result of an ObjectType
        /// node, e.g. xNodeData["CreateType"][0]; LoadType carries "Post" as its extra argument.
        /// </summary>
        private static XMLImporter.XMLImportSchema[] torneTec_EIF_ObjectType = new XMLImporter.XMLImportSchema[]
		{
			new XMLImporter.XMLImportSchema("Type"),
			new XMLImporter.XMLImportSchema("AssemblyType"),
			new XMLImporter.XMLImportSchema("Interface", XMLImporter.XMLNodeImportType.Child, ""),
			new XMLImporter.XMLImportSchema("LocationDLL"),
			new XMLImporter.XMLImportSchema("CreateType", XMLImporter.XMLNodeImportType.Attribute),
			new XMLImporter.XMLImportSchema("LoadType", XMLImporter.XMLNodeImportType.Attribute, "Post")
		};

        /// <summary>
        /// Root element name that ImportObjectTypes selects from the imported node list.
        /// </summary>
        private const string ObjectXmlNodeTypeType = "ObjectType";

        /// <summary>
        /// Name and Type are read both from a composition node itself and from each of its Child
        /// nodes.
        /// </summary>
        private static XMLImporter.XMLImportSchema[] torneTec_EIF_ObjectComposition = new XMLImporter.XMLImportSchema[]
		{
			new XMLImporter.XMLImportSchema("Name", XMLImporter.XMLNodeImportType.Child, ""),
			new XMLImporter.XMLImportSchema("Type", XMLImporter.XMLNodeImportType.Child, "")
		};

        private const string ObjectXmlNodeCompositionType = "ObjectComposition";

        /// <summary>
        /// Type and Location are read from an ObjectConfig node; every value found for Location is
        /// passed on to AddConfig.
        /// </summary>
        private static XMLImporter.XMLImportSchema[] torneTec_EIF_ObjectConfigType = new XMLImporter.XMLImportSchema[]
		{
			new XMLImporter.XMLImportSchema("Type"),
			new XMLImporter.XMLImportSchema("Location")
		};
        #endregion

        /// <summary>
        /// Parent of this object; GetParent returns it, and the static GetInterface helpers route
        /// requests to it before looking at this object. Set by LoadChildObjectPerform for virtual
        /// children and by LoadPreloadObject.
        /// </summary>
        public object baseObject;
        /// <summary>
        /// Objects added through RegisterSlaveObject, keyed by child name; GetInterface(name)
        /// consults these before any cache or lazy load.
        /// </summary>
        Dictionary<string, Object> Child = new Dictionary<string,Object>();

        /// <summary>
        /// Registry from type name to type info, shared by all instances and filled only by the
        /// Import methods. Its values are virtual roots and composition types, while assembly
        /// entries hang below them under the empty child name.
        /// </summary>
        private static Dictionary<string, ObjectTypeInfo> ObjectTypeDatabase = new Dictionary<string, ObjectTypeInfo>();
        /// <summary>
        /// One Object per singleton type name, filled by CreateObject; an existing entry
        /// short-circuits later CreateObject calls for that type.
        /// </summary>
        private static Dictionary<string, Object> SingeltonObjects = new Dictionary<string, Object>();

        private string _name = "unnamed";
        private string _type = "unknown";
        private ObjectTypeInfo objectInfo;

        private List<string> LocationConfig = new List<string>();

        // These are the dynamically created sub-objects of the callee.
        private Dictionary<string, Dictionary<string, Object>> ChildObjectsByType = new Dictionary<string, Dictionary<string, Object>>();
        /// <summary>
        /// Per child name, maps an interface's full name to the instance serving it; filled by
        /// LoadChildObjectPerform so a repeated request for the same name and interface reuses that
        /// instance instead of creating another.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> ChildInterfacesByInterface = new Dictionary<string, Dictionary<string, object>>();

		/// <summary>
		/// Executable directory with trailing separator, computed once by GetExecDir.
		/// </summary>
		private static string ToolHome = null;

        #region General Interface
        public string name { get { return GetObjName(); } }
        public string type { get { return GetObjType(); } }

        public string GetObjName() { return _name; }
        public string GetObjType() { return _type; }

        /// <summary>
        /// The parent answers first: when obj exposes IFParentGetter with a non-null parent that is
        /// an IFInterfaceGetter, the parent's child names are returned instead of obj's own. A
        /// parent without IFInterfaceGetter falls through to obj itself; null or interface-less
        /// objects give an empty list.
        /// </summary>
        public static IEnumerable<string> GetChildNames(object obj)
        {
            if (null == obj)
            {
                return new List<string>();
            }

            // Interfaces are compared by the full type name strings produced by
            // GetInterfaces(Type).
            List<string> objInterfaces = Object.GetInterfaces(obj.GetType());
            if (objInterfaces.Contains(typeof(IFParentGetter).ToString()))
            {
                IFParentGetter pGetter = (IFParentGetter) obj;
                object parent = pGetter.GetParent();
                if (null != parent)
                {
                    List<string> parentInterfaces = Object.GetInterfaces(parent.GetType());

                    if (parentInterfaces.Contains(typeof(IFInterfaceGetter).ToString()))
                    {
                        IFInterfaceGetter iGetter = (IFInterfaceGetter)parent;
                        return iGetter.GetChildNames();
                    }
                }
            }

            if (objInterfaces.Contains(typeof(IFInterfaceGetter).ToString()))
            {
                IFInterfaceGetter iGetter = (IFInterfaceGetter)obj;
                return iGetter.GetChildNames();
            }

            return new List<string>();
        }

        /// <summary>
        /// Same routing as GetChildNames: a parent with IFInterfaceGetter answers for the named
        /// child, otherwise obj's own IFInterfaceGetter does, even if it returns default. Only an
        /// object implementing neither is cast directly, and only if it lists IFType.
        /// </summary>
        public static IFType GetInterface<IFType>(object obj, string name)
        {
            if (null == obj)
            {
                return default(IFType);
            }
            
            List<string> objInterfaces = Object.GetInterfaces(obj.GetType());
            if (objInterfaces.Contains(typeof(IFParentGetter).ToString()))
            {
                IFParentGetter pGetter = (IFParentGetter)obj;
                object parent = pGetter.GetParent();
                if (null != parent)
                {
                    List<string> parentInterfaces = Object.GetInterfaces(parent.GetType());

                    if (parentInterfaces.Contains(typeof(IFInterfaceGetter).ToString()))
                    {
                        IFInterfaceGetter iGetter = (IFInterfaceGetter)parent;
                        return iGetter.GetInterface<IFType>(name);
                    }
                }
            }

            if (objInterfaces.Contains(typeof(IFInterfaceGetter).ToString()))
            {
                IFInterfaceGetter iGetter = (IFInterfaceGetter)obj;
                return iGetter.GetInterface<IFType>(name);
            }

            // Criteria seems to be fulfilled, check otherwise...
            if (objInterfaces.Contains(typeof(IFType).ToString()))
            {
                return (IFType)obj;
            }

            return default(IFType);
        }

        /// <summary>
        /// Resolves an unnamed interface request. Asking for object, or for obj's exact runtime
        /// type, returns obj itself without any routing; otherwise the parent, then obj's
        /// IFInterfaceGetter, then a direct cast are tried as in the named overload.
        /// </summary>
        public static IFType GetInterface<IFType>(object obj)
        {
			if (null == obj)
			{
				return default(IFType);
			}
            
			if (typeof(object) == typeof(IFType))
			{
				return (IFType)obj;
			}

			// only when object is not singleton!
			if (obj.GetType() == typeof(IFType))
			{
				return (IFType)obj;
			}

            List<string> objInterfaces = Object.GetInterfaces(obj.GetType());
            if (objInterfaces.Contains(typeof(IFParentGetter).ToString()))
            {
                IFParentGetter pGetter = (IFParentGetter)obj;
                object parent = pGetter.GetParent();
                if (null != parent)
                {
                    List<string> parentInterfaces = Object.GetInterfaces(parent.GetType());

                    if (parentInterfaces.Contains(typeof(IFInterfaceGetter).ToString()))
                    {
                        IFInterfaceGetter iGetter = (IFInterfaceGetter)parent;
                        return iGetter.GetInterface<IFType>();
                    }
                }
            }

            if (objInterfaces.Contains(typeof(IFInterfaceGetter).ToString()))
            {
                IFInterfaceGetter iGetter = (IFInterfaceGetter)obj;
                return iGetter.GetInterface<IFType>();
            }
            
            // Criteria seems to be fulfilled, check otherwise...
            if (objInterfaces.Contains(typeof(IFType).ToString()))
            {
                return (IFType)obj;
            }

            return default(IFType);
        }

        /// <summary>
        /// Breadth-first walk over the interfaces of type and of each interface found, returning
        /// every full name once. The queue holds arrays; a name already collected is not expanded
        /// again, so shared base interfaces are visited only once.
        /// </summary>
        private static List<string> GetInterfaces(Type type)
        {
            List<string> interfaces = new List<string>();
            List<Type[]> typesList = new List<Type[]>();
            
            typesList.Add(type.GetInterfaces());
            while (0 < typesList.Count)
            {
                foreach (Type t in typesList[0])
                {
                    string typeName = t.ToString();
                    if (! interfaces.Contains(typeName))
                    {
                        interfaces.Add(t.ToString());
                        Type[] innerTypeList = t.GetInterfaces();
                        if (0 < innerTypeList.Length)
                        {
                            typesList.Add(innerTypeList);
                        }
                    }
                }
                typesList.RemoveAt(0);
            }

            return interfaces;
        }
        #endregion

        #region IFInterfaceGetter implementation
        /// <summary>
        /// Names come from the type info's child table, so a type's unnamed assembly entries appear
        /// as the empty string. Objects added by RegisterSlaveObject are not listed, and an Object
        /// built without type info reports no children.
        /// </summary>
        public virtual IEnumerable<string> GetChildNames()
        {
            if (null == objectInfo)
            {
                return new List<string>();
            }

            return (new List<string>(objectInfo.Child.Keys));
        }

        /// <summary>
        /// Order: preload Pre children, then return this for object, the exact type or a listed
        /// interface; without type info, reflect over this type's interfaces; otherwise delegate to
        /// the unnamed child through GetInterface("").
        /// </summary>
        public virtual IFType GetInterface<IFType>()
        {
            Type ifType = typeof(IFType);
            string ifTypeName = ifType.ToString();

            Type objType = this.GetType();
            // check if we have any childObject preload!
            if ((null != objectInfo) && (LoadType.Pre == objectInfo.LoadType))
            {
                // Only for Pre types: each child type marked Pre and not yet recorded in
                // ChildObjectsByType for that name is instantiated, so repeated GetInterface calls
                // do not load it again.
                foreach (string childName in objectInfo.Child.Keys)
                {
                    foreach (ObjectTypeInfo childObject in objectInfo.Child[childName].Values)
                    {
                        if (!ChildObjectsByType.ContainsKey(childName)
                            || !ChildObjectsByType[childName].ContainsKey(childObject.Type)
                            )
                        {
                            if (LoadType.Pre == childObject.LoadType)
                            {
                                LoadChildObjectPerform<object>(childName, childObject, this);
                            }
                        }
                    }
                }
            }

            if ((objType == ifType) || (typeof(object) == ifType))
            {
                return (IFType)((object)this);
            }

            if (null == objectInfo)
            {
                List<string> ifList = GetInterfaces(this.GetType());
                if (ifList.Contains(ifTypeName))
                {
                    return (IFType)((object)this);
                }
                return default(IFType);
            }

            // Registry entries handed to CreateObject are virtual, and a virtual entry's Interface
            // list is empty because it has no DLL, so such requests fall through to the unnamed
            // child.
            if (objectInfo.Interface.Contains(ifTypeName))
            {
                return (IFType)((object)this);
            }

            return this.GetInterface<IFType>("");
        }

        /// <summary>
        /// Lookup order for a named child: a registered slave object, then the per-name interface
        /// cache keyed by the interface's full name, then a lazy load from the type info.
        /// </summary>
        public virtual IFType GetInterface<IFType>(string name)
        {
            string ifTypeName = typeof(IFType).ToString();

            // check if we have a child object that can handle the Interface request.
            if (Child.ContainsKey(name))
            {
                return Child[name].GetInterface<IFType>();
            }

            // Ok, local children list could not deal with this, but maybe our some child can do so?
            if (ChildInterfacesByInterface.ContainsKey(name))
            {
                if (ChildInterfacesByInterface[name].ContainsKey(ifTypeName))
                {
                    return (IFType)ChildInterfacesByInterface[name][ifTypeName];
                }
            }
            // LoadChildObject returns default when this object has no type info or no child of
            // that name.
            return LoadChildObject<IFType>(name, objectInfo, this);
        }

        /// <summary>
        /// Chooses which of the alternative child types registered under name to instantiate: the
        /// first in enumeration order that lists the interface directly, else the first whose
        /// unnamed descendants provide it. Example: child "io" with type A listing IFa and type B
        /// listing IFb; asking for IFb loads B.
        /// </summary>
        private static IFType LoadChildObject<IFType>(string name, ObjectTypeInfo objectInfo, Object parent)
        {
            string ifTypeName = typeof(IFType).ToString();

            if (null == objectInfo)
            {
                return default(IFType);
            }

            if (!objectInfo.Child.ContainsKey(name))
            {
                return default(IFType);
            }

            // we need to get the new object type from our child objects getTypes.
            // big problem ... if we have multiple objects of the same type then
            // they can produce different interfaces.

            // so we first search for all the objects  with the required interface as virtual interface
            foreach (ObjectTypeInfo childObject in objectInfo.Child[name].Values)
            {
                if (childObject.Interface.Contains(ifTypeName))
                {
                    return LoadChildObjectPerform<IFType>(name, childObject, parent);
                }
            }

            // if nobody produce that interface we need to search for a second interface chain
            // that will produce the wanted one.
            foreach (ObjectTypeInfo childObject in objectInfo.Child[name].Values)
            {
                if (HasChildInterface("", ifTypeName, childObject))
                {
                    return LoadChildObjectPerform<IFType>(name, childObject, parent);
                }
            }
            return default(IFType);
        }

        /// <summary>
        /// Instantiates one child entry and records it on parent. Assembly entries are built by
        /// CreateInstance with parent as constructor argument; virtual entries become a new Object
        /// whose baseObject is parent, and whose own GetInterface loads its assembly child, with
        /// the interface list gathered from the entry's unnamed subtree.
        /// </summary>
        private static IFType LoadChildObjectPerform<IFType>(string name, ObjectTypeInfo objectInfo, Object parent)
        {
            IFType retObj = default(IFType);
            List<string> ifList = null;
            if (!objectInfo.VirtualObject)
            {
                retObj = LoadAssembly<IFType>(objectInfo, parent);
                ifList = objectInfo.Interface;
            }
            else
            {
                // For a singleton type CreateObject returns the existing shared Object, whose
                // baseObject is then reassigned to this parent.
                Object obj = Object.CreateObject<Object>(objectInfo.Type);
                obj.baseObject = parent;
                retObj = obj.GetInterface<IFType>();

                ifList = new List<string>();
                Object.GetInterfaces("", objectInfo, ref ifList);
            }

            // entry one to our local interface -> childInterface chain dict
            if (0 < ifList.Count)
            {
                // Every interface name in the list maps to the same retObj for this child name,
                // keeping the first mapping when a name is already present; later
                // GetInterface(name) calls for any of them return this instance.
                if (!parent.ChildInterfacesByInterface.ContainsKey(name))
                {
                    parent.ChildInterfacesByInterface.Add(name, new Dictionary<string, object>());
                }

                foreach (string ifName in ifList)
                {
                    if (!parent.ChildInterfacesByInterface[name].ContainsKey(ifName))
                    {
                        parent.ChildInterfacesByInterface[name].Add(ifName, retObj);
                    }
                }
            }

            // entry two to our local interface -> childInterface chain dict
            if (!parent.ChildObjectsByType.ContainsKey(name))
            {
                parent.ChildObjectsByType.Add(name, new Dictionary<string, Object>());
            }
            // The recorded value is parent itself; the preload loop in GetInterface only tests
            // whether the key exists.
            if (!parent.ChildObjectsByType[name].ContainsKey(objectInfo.Type))
            {
                parent.ChildObjectsByType[name].Add(objectInfo.Type, parent);
            }

            // configuration copy
            if (0 < objectInfo.LocationConfig.Count)
            {
                // Locations added by ImportObjectConfig to this entry are pushed into the new
                // instance through its IFConfigurationImporter.
                IFConfigurationImporter cImport = Object.GetInterface<IFConfigurationImporter>(retObj);
                cImport.ImportConfig(objectInfo.LocationConfig);
            }

            // Call Init() Hook if available.
            IFObjInitHook initHook = Object.GetInterface<IFObjInitHook>(retObj);
            // Virtual entries skip the hook here because the assembly child behind them passes
            // through this method itself when the nested GetInterface loads it.
            if ((null != initHook) && !objectInfo.VirtualObject)
            {
                initHook.InitHook();
            }

            return retObj;
        }

        /// <summary>
        /// True when objectInfo lists type or any child under name does, recursing into unnamed
        /// children below the first level. LoadChildObject passes the empty name, so the search
        /// follows chains of unnamed children.
        /// </summary>
        private static bool HasChildInterface(string name, string type, ObjectTypeInfo objectInfo)
        {
            if (objectInfo.Interface.Contains(type))
            {
                return true;
            }
            if (objectInfo.Child.ContainsKey(name))
            {
                foreach (ObjectTypeInfo childObject in objectInfo.Child[name].Values)
                {
                    if (HasChildInterface("", type, childObject))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the interface names of the Object found behind obj, including those of its
        /// children under name; a null obj gives an empty list.
        /// </summary>
        private static List<string> GetInterfaces(string name, object obj)
        {
            Object o = Object.GetInterface<Object>(obj);
            List<string> ifList = new List<string>();
            
            if (null != obj)
            {
                Object.GetInterfaces(name, o.objectInfo, ref ifList);
            }
            return ifList;
        }

        /// <summary>
        /// Adds objInfo's interface names, then those of its children under name, recursing with
        /// the empty name and skipping names already present. Example: a virtual root whose unnamed
        /// child lists IFa and IFb yields [IFa, IFb].
        /// </summary>
        private static void GetInterfaces(string name, ObjectTypeInfo objInfo, ref List<string> ifList)
        {
            foreach (string str in objInfo.Interface)
            {
                if (!ifList.Contains(str))
                {
                    ifList.Add(str);
                }
            }

            if (objInfo.Child.ContainsKey(name))
            {
                foreach (ObjectTypeInfo oInfo in objInfo.Child[name].Values)
                {
                    GetInterfaces("", oInfo, ref ifList);
                }
            }
        }
       
        /// <summary>
        /// The entry's CreateInstance may return a cached singleton; a null instance gives default,
        /// and a non-null one that is not an ObjType makes the cast throw InvalidCastException.
        /// </summary>
        private static ObjType LoadAssembly<ObjType>(ObjectTypeInfo objectInfo, Object baseObject)
        {
			object obj = objectInfo.CreateInstance(baseObject);
			if (null == obj)
			{
				return default(ObjType);
			}

            return (ObjType)obj;
        }
        #endregion

        /// <summary>
        /// Two Objects are equal when they share a runtime type and a name; type string, parent and
        /// children are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((null == obj) || (obj.GetType() != this.GetType()))
            {
                return false;
            }

            Object o = (Object)obj;
            if (o.name != this.name)
            {
                return false;
            }

            return true;
        }


        #region Constructors
        /// <summary>
        /// Constructors taking strings leave objectInfo null, so such objects answer GetInterface
        /// by reflection on their own type and report no children; the name defaults to "unnamed".
        /// </summary>
        public Object(string type)
        {
            _type = type;
        }

        public Object(string type, object baseObject)
        {
            _type = type;
            this.baseObject = baseObject;
        }

        public Object(string name, string type)
        {
            _type = type;
            _name = name;
        }

        /// <summary>
        /// Used by CreateObject; the type name comes from the registry entry, and the name stays
        /// "unnamed" until CreateObject(name, type) sets it.
        /// </summary>
        internal Object(ObjectTypeInfo objectInfo)
        {
            this.objectInfo = objectInfo;
            _type = objectInfo.Type;
        }
        #endregion

        #region XML Object loader stuff
        protected void SetObjName(string name)
        {
            _name = name;
        }

        protected void SetObjType(string type)
        {
            _type = type;
        }

        /// <summary>
        /// Checks the singleton table first, then the registry; unknown types give default. A new
        /// Object of a Singleton type replaces any earlier table entry, and the result is what
        /// GetInterface gives for IFType, which may come from a lazily loaded child.
        /// </summary>
        public static IFType CreateObject<IFType>(string type)
        {
            if ((SingeltonObjects.ContainsKey(type)) && (null != SingeltonObjects[type]))
            {
                return SingeltonObjects[type].GetInterface<IFType>();
            }

            if (!ObjectTypeDatabase.ContainsKey(type))
            {
                return default(IFType);
            }
            ObjectTypeInfo objectInfo = ObjectTypeDatabase[type];
            Object obj = new Object(objectInfo);

            if (CreateType.Singleton == objectInfo.CreateType)
            {
                if (!SingeltonObjects.ContainsKey(type))
                {
                    SingeltonObjects.Add(type, obj);
                }
                else
                {
                    SingeltonObjects[type] = obj;
                }
            }
            return obj.GetInterface<IFType>();
        }

        /// <summary>
        /// Only when a singleton Object exists for type: returns the instance cached on the first
        /// unnamed assembly entry, which CreateInstance keeps only for Singleton entries, so it is
        /// null until that entry has created one.
        /// </summary>
        public IFType GetObject<IFType>(string type)
        {
            if (Object.SingeltonObjects.ContainsKey(type))
            {
                ObjectTypeInfo objectInfo = Object.ObjectTypeDatabase[type];

                foreach (ObjectTypeInfo childObject in objectInfo.Child[""].Values)
                {
                    return (IFType)childObject.GetObj();
                }
            }
            return default(IFType);
        }

        /// <summary>
        /// Unknown types give default. For a singleton type this renames the shared instance:
        /// CreateObject("a", T) then CreateObject("b", T) leaves one Object named "b".
        /// </summary>
        public static returnType CreateObject<returnType>(string name, string type)
        {
            Object obj = CreateObject<Object>(type);
            if (null == obj)
            {
                return default(returnType);
            }
			
            obj.SetObjName(name);
            return obj.GetInterface<returnType>();
        }

        /// <summary>
        /// Builds a fresh Object for a registered type without consulting or updating the singleton
        /// table; null for unknown types.
        /// </summary>
        private static Object CreateObject(string type)
        {
            if (!ObjectTypeDatabase.ContainsKey(type))
            {
                return null;
            }
            return new Object(ObjectTypeDatabase[type]);
        }

		///-------------------------------------------------------------------------------------------------
		/// <summary>	Load the XML file which has to load the actual object. </summary>
		///
		/// <param name="objectType">	Type of the object which should be loaded. </param>
		/// <param name="interfaceType">	Type of the interface which is requested from the loaded object. </param>
		///
		/// <returns>	The new. </returns>
		///-------------------------------------------------------------------------------------------------
        public Object LoadInterface(string objectType, /* typename */ string interfaceType)
        {
            // Loads an implementation straight from the DLL of the type's first unnamed entry,
            // only if interfaceType is among that entry's listed interface names. Unlike
            // CreateInstance it uses the parameterless constructor, sets no parent and caches
            // nothing.
            if (!ObjectTypeDatabase.ContainsKey(objectType) || !ObjectTypeDatabase[objectType].Child.ContainsKey("")) { return null; }
            ObjectTypeInfo objectInfo = ObjectTypeDatabase[objectType].Child[""].Values.First();
            if (!objectInfo.Interface.Contains(interfaceType)) { return null; }

			// Build path to file which should have been parsed from the location 
			string pathToDll = GetFilePathFromLocation(objectInfo.LocationDLL);
			Assembly myAssembly = Assembly.LoadFile(pathToDll);
			
			if (null == myAssembly) { return null; }

			// loop over all types and search for the right one
            foreach (Type myType in myAssembly.GetTypes())
            {
                // The first type in GetTypes order that implements the named interface is
                // instantiated.
                Type ifType = myType.GetInterface(interfaceType);

                if (ifType != null)
                {
					// found, now make a new instance out of the object.
					Object obj = System.Activator.CreateInstance(myType) as Object;

                    // The instance reports the registry type name rather than its assembly type
                    // name.
                    obj.SetObjType(objectType);
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Each ObjectType root node registers or extends one type; this has to run before
        /// ImportObjectCompositionTypes so compositions can find the types they name.
        /// </summary>
        public static void ImportObjectTypes(XmlNodeList xNodes)
        {
            // Get all root nodes of the given doument list
            List<XmlNode> xNodeRoot = XMLImporter.GetXMLRootNodes(xNodes, ObjectXmlNodeTypeType);

            // Loop over all nodes and gather the data
            foreach (XmlNode root in xNodeRoot)
            {
                ImportObjectTypeXmlNode(root);
            }
        }

        /// <summary>
        /// Two passes: all composition types are registered first, then children are linked, so a
        /// composition may name another composition wherever it appears in the XML.
        /// </summary>
        public static void ImportObjectCompositionTypes(XmlNodeList xNodes)
        {
            // Get all root nodes of the given doument list
            List<XmlNode> xNodeRoot = XMLImporter.GetXMLRootNodes(xNodes, ObjectXmlNodeCompositionType);

            // Loop over all nodes and gather the data
            foreach (XmlNode root in xNodeRoot)
            {
                ImportObjectCompositionTypeXmlNode(root);
            }

            // Loop over all nodes and gather the data
            foreach (XmlNode root in xNodeRoot)
            {
                // Handle childs
                ImportObjectCompositionTypeXmlChildNode(root);
            }

        }

        /// <summary>
        /// ObjectConfig nodes attach locations to already imported types; nodes for unknown types
        /// are ignored.
        /// </summary>
        public static void ImportObjectConfig(XmlNodeList xNodes)
        {
            // Get all root nodes of the given doument list
            List<XmlNode> xNodeRoot = XMLImporter.GetXMLRootNodes(xNodes, "ObjectConfig");

            // Loop over all nodes and gather the data
            foreach (XmlNode root in xNodeRoot)
            {
                ImportObjectConfigTypeXmlNode(root);
            }
        }

        /// <summary>
        /// Every ObjectType node yields an assembly-backed entry keyed by AssemblyType under the
        /// type's unnamed child; several nodes with the same Type give alternative implementations
        /// that LoadChildObject picks from by interface.
        /// </summary>
        private static void ImportObjectTypeXmlNode(XmlNode xNode)
        {
            Dictionary<string, List<string>> xNodeData = XMLImporter.GetXMLContent(xNode, torneTec_EIF_ObjectType);

            CreateType createType = CreateType.Multiple;
            LoadType loadType = LoadType.Post;
            // Only the exact texts "Singleton" and "Pre" change the defaults; any other value
            // keeps Multiple and Post.
            if (xNodeData["CreateType"][0] == "Singleton")
            {
                createType = CreateType.Singleton;
            }
            if (xNodeData["LoadType"][0] == "Pre")
            {
                loadType = LoadType.Pre;
            }

            // The virtual root is created by the first node for a type, so its CreateType and
            // LoadType come from that node; later nodes only set them on their own assembly entry.
            if (!ObjectTypeDatabase.ContainsKey(xNodeData["Type"][0]))
            {
                ObjectTypeDatabase.Add(
                    xNodeData["Type"][0],
                    new ObjectTypeInfo(
                        xNodeData["Type"][0],
                        createType,
                        loadType
                ));
            }

            // AddChild ignores the entry once the root has created an instance, and keeps the
            // first entry for a repeated AssemblyType.
            ObjectTypeDatabase[xNodeData["Type"][0]].AddChild("",
                new ObjectTypeInfo(
                    xNodeData["AssemblyType"][0],
                    xNodeData["Interface"],
                    xNodeData["LocationDLL"][0],
                    createType,
                    loadType
            ));
        }

		///-------------------------------------------------------------------------------------------------
		/// <summary>	
		/// Import a new Object Composition Type specified in a Composition Xml Node and add it to
		/// the Object Database.
		/// </summary>
		///
		/// <param name="xNode">	The xNode of the Object Composition. </param>
		///-------------------------------------------------------------------------------------------------
        private static void ImportObjectCompositionTypeXmlNode(XmlNode xNode)
        {
            // Composition types are always virtual, Multiple and Post; a type name already
            // registered, for example by an ObjectType node, is left unchanged.
            Dictionary<string, List<string>> xNodeData = XMLImporter.GetXMLContent(xNode, torneTec_EIF_ObjectComposition);

            if (!ObjectTypeDatabase.ContainsKey(xNodeData["Type"][0]))
            {
                ObjectTypeDatabase.Add(
                    xNodeData["Type"][0],
                    new ObjectTypeInfo(
                        xNodeData["Type"][0],
                        CreateType.Multiple,
                        LoadType.Post
                ));
            }
        }

        /// <summary>
        /// Re-reads the composition's Type and links each direct Child node to the registry entry
        /// that the first pass created; the lookup by Type relies on that pass having run.
        /// </summary>
        private static void ImportObjectCompositionTypeXmlChildNode(XmlNode xNode)
        {
            Dictionary<string, List<string>> xNodeData = XMLImporter.GetXMLContent(xNode, torneTec_EIF_ObjectComposition);

            foreach (XmlNode childNode in xNode.SelectNodes("Child"))
            {
				ImportObjectCompositionTypeXmlChildNode(childNode, ObjectTypeDatabase[xNodeData["Type"][0]]);
            }
        }

		///-------------------------------------------------------------------------------------------------
		/// <summary>	Import the Object Composition Type XML Child tree that is specified in the XmlNode. </summary>
		/// <param name="xNode">	The xNode as identified in ImportObjectCompositionXmlChildNode(). </param>
		/// <param name="parent">	The root node. </param>
		///-------------------------------------------------------------------------------------------------
        private static void ImportObjectCompositionTypeXmlChildNode(XmlNode xNode, ObjectTypeInfo parent)
        {
            // Unregistered child types are reported on the console and skipped. A known one is
            // stored under Child[Name][Type] as the registry entry itself, so its singleton cache,
            // configuration and flags are shared with every other use of that entry; a repeated
            // (Name, Type) pair keeps the first, and no ObjCreated check is made here.
            Dictionary<string, List<string>> xNodeData = XMLImporter.GetXMLContent(xNode, torneTec_EIF_ObjectComposition);
			if (!ObjectTypeDatabase.ContainsKey(xNodeData["Type"][0]))
            {
                Console.WriteLine("[Error:] torneTec.EIF.Object: For Object '{0}' skipped not available child object '{1}'", parent.Type, xNodeData["Type"][0]);
                return;
            }
			else
			{
				if (!parent.Child.ContainsKey(xNodeData["Name"][0]))
				{
					parent.Child.Add(xNodeData["Name"][0], new Dictionary<string, ObjectTypeInfo>());
				}
				if (!parent.Child[xNodeData["Name"][0]].ContainsKey(xNodeData["Type"][0]))
				{
					parent.Child[xNodeData["Name"][0]].Add(xNodeData["Type"][0], ObjectTypeDatabase[xNodeData["Type"][0]]);
				}
			}
        }

        /// <summary>
        /// The Type must already have an unnamed assembly entry; otherwise the node has no effect.
        /// </summary>
        private static void ImportObjectConfigTypeXmlNode(XmlNode xNode)
        {
            Dictionary<string, List<string>> xNodeData = XMLImporter.GetXMLContent(xNode, torneTec_EIF_ObjectConfigType);

            string objectType = xNodeData["Type"][0];
            if (!ObjectTypeDatabase.ContainsKey(objectType) || !ObjectTypeDatabase[objectType].Child.ContainsKey(""))
            {
                return;
            }

            // the Locations stand on the type's assembly entry, which creates its objects
            ObjectTypeInfo oTypeInfo = ObjectTypeDatabase[objectType].Child[""].Values.First();
            // Remembers the old count so only locations added now go to an existing instance.
            // Example: 2 stored, 3 given with 1 duplicate; the count becomes 4 and GetRange(2, 2)
            // sends the 2 new ones.
            int known = oTypeInfo.LocationConfig.Count;

            oTypeInfo.AddConfig(xNodeData["Location"]);

            // already created objects need to be informed seperately
            if ((CreateType.Singleton == oTypeInfo.CreateType) &&
                oTypeInfo.ObjCreated
                )
            {
                // For a created singleton entry CreateInstance returns the cached instance instead
                // of building one, so the null argument is not used.
                object root = oTypeInfo.CreateInstance(null);

                IFConfigurationImporter confImport = Object.GetInterface<IFConfigurationImporter>(root);

                List<Location> locations = oTypeInfo.LocationConfig.GetRange(known, oTypeInfo.LocationConfig.Count - known);
                // ImportConfig still runs when no location was new, receiving an empty list.
                if (null != confImport)
                {
                    confImport.ImportConfig(locations);
                }
            }
        }
        #endregion

        #region Instanciation Backend
        // The name of that funcktion is a missslead, it will populate the internal
        // data base of master objects needed by loadPreloadObject.
        public static void LoadPreloadObjects()
        {
            // Creates an Object for each registered type whose LoadType is Pre and that has no
            // singleton yet; creating it runs GetInterface, whose preload step instantiates the
            // Pre children. Objects of Multiple types are not kept here, while singletons stay in
            // the table.
            foreach (ObjectTypeInfo oInfo in ObjectTypeDatabase.Values)
            {
                if ((LoadType.Post != oInfo.LoadType) && (!SingeltonObjects.ContainsKey(oInfo.Type)))
                {
                    Object.CreateObject<Object>(oInfo.Type);
                }
            }
        }

        /// <summary>
        /// Recursively builds an Object for a Pre entry and its Pre children, setting each child's
        /// baseObject to the new Object; Post entries and entries that already created an instance
        /// give null.
        /// </summary>
        private static Object LoadPreloadObject(ObjectTypeInfo objectInfo)
        {
            if (LoadType.Post == objectInfo.LoadType) { return null; }
            if (objectInfo.ObjCreated) { return null; }

            Object obj = Object.CreateObject<Object>(objectInfo.Type);
            foreach (Dictionary<string, ObjectTypeInfo> cList in objectInfo.Child.Values)
            {
                foreach (ObjectTypeInfo childInfo in cList.Values)
                {
                    if (LoadType.Post != childInfo.LoadType)
                    {
                        Object childObj = LoadPreloadObject(childInfo);
                        // SETS THE PARENT OBJECT
                        if (null != childObj)
                        {
                            childObj.baseObject = obj;
                        }
                    }
                }
            }

            // COPY OF CONFIGURATION
            if (0 < objectInfo.LocationConfig.Count)
            {
                // Configuration for this entry is delivered after its children have been built.
                IFConfigurationImporter cImport = Object.GetInterface<IFConfigurationImporter>(obj);
                cImport.ImportConfig(objectInfo.LocationConfig);
            }

            return obj;
        }

        /// <summary>
        /// Directory of the entry assembly's file including the trailing separator, computed on
        /// first call and then reused. Example: "/opt/app/run.exe" gives "/opt/app/".
        /// </summary>
        protected static string GetExecDir()
        {
			if (ToolHome == null)
			{
				Assembly a = Assembly.GetEntryAssembly();
				int index = a.Location.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
				ToolHome = a.Location.Substring(0, index) + System.IO.Path.DirectorySeparatorChar;
			}
            return ToolHome;
        }

		///-------------------------------------------------------------------------------------------------
		/// <summary>	Gets the real file path from the location string. </summary>
		///
		/// <param name="location">	The location string. </param>
		///
		/// <returns>	The file path from location. </returns>
		///-------------------------------------------------------------------------------------------------
		public static string GetFilePathFromLocation(string location)
		{
			string realFilename=null;
			if( location == null ) { return null; }
			// 1) make sure the directory is set correct if it begins with "file://.\\"
			if (location.StartsWith("file://.\\"))
			{
				realFilename = location.Replace("file://.\\", GetExecDir());
			} 
			else if(location.StartsWith("file://")) // 2) Cut off uri key "file://"
			{
				realFilename = location.Replace("file://", "");
			}
			else if (location.StartsWith(".\\")) // 3) make sure the directory is set correct if it begins with ".\\"
            {
                realFilename = location.Replace(".\\", GetExecDir());
            } 
			else
			{
				realFilename = location;
			}
			return realFilename;
        }

        /// <summary>
        /// Makes obj the answer for child name in GetInterface(name), ahead of the cache and lazy
        /// loading; Dictionary.Add throws ArgumentException when name is already registered.
        /// </summary>
        public bool RegisterSlaveObject(string name, Object obj)
        {
            Child.Add(name, obj);
            return true;
        }

        /// <summary>
        /// Returning baseObject makes the static GetInterface and GetChildNames helpers delegate to
        /// this object's parent whenever one is set.
        /// </summary>
        public object GetParent()
        {
            return baseObject;
        }
        #endregion

        /// <summary>
        /// The message starts with "Object Type: " and obj.ToString(), optionally followed by a
        /// Message line; a null obj throws NullReferenceException while the message is built.
        /// </summary>
        public class ExceptionBase : Exception
        {
            public ExceptionBase(object obj) : base("Object Type: " + obj.ToString() + "\n") { }

            public ExceptionBase(object obj, string message) : base("Object Type: " + obj.ToString() + "\nMessage: " + message) { }
        }

        #region Private Object Classes
        /// <summary>
        /// Registry entry, either assembly-backed (DLL location, interface names from XML or
        /// reflection, instance creation) or virtual (only a name, flags and a child table).
        /// Children are grouped by child name, then by type name.
        /// </summary>
        internal class ObjectTypeInfo
        {
            public  readonly bool VirtualObject;
            public readonly string Type;
            private Type AssemblyType_;
            /// <summary>
            /// Resolved on first use by scanning the DLL's types for one whose ToString name equals
            /// Type; a null result is searched for again on the next access.
            /// </summary>
            public Type AssemblyType
            {
                get
                {
                    if (null == AssemblyType_)
                    {
                        AssemblyType_ = GetAssemblyType();
                    }
                    return AssemblyType_;
                }
            }

            private Assembly AssemblyFile_;
            /// <summary>
            /// Loads the DLL at the resolved LocationDLL path on first access and keeps it for this
            /// entry.
            /// </summary>
            public Assembly AssemblyFile
            {
                get
                {
                    if (null == AssemblyFile_)
                    {
						AssemblyFile_ = Assembly.LoadFile(Object.GetFilePathFromLocation(LocationDLL));
                    }
                    return AssemblyFile_;
                }
            }
            private List<string> Interface_;
            /// <summary>
            /// Taken from the XML list when it holds any non-blank name; otherwise reflected from
            /// the DLL on first access, and empty for virtual entries because they have no
            /// LocationDLL.
            /// </summary>
            public List<string> Interface
            {
                get
                {
                    if (null == Interface_)
                    {
                        Interface_ = GetInterfaces();
                    }
                    return Interface_;
                }
            }
            public readonly string LocationDLL;
            /// <summary>
            /// Configuration locations, added without duplicates by AddConfig and handed to
            /// instances by LoadChildObjectPerform and LoadPreloadObject.
            /// </summary>
            public List<Location> LocationConfig = new List<Location>();
            public readonly Dictionary<string, Dictionary<string, ObjectTypeInfo>> Child = new Dictionary<string,Dictionary<string,ObjectTypeInfo>>();
            public readonly CreateType CreateType = CreateType.Multiple;
            public readonly LoadType LoadType;
            /// <summary>
            /// Instance kept by CreateInstance for Singleton entries only.
            /// </summary>
            private object Obj;
            /// <summary>
            /// Set by every CreateInstance call, cached or not; AddChild refuses new children once
            /// it is true.
            /// </summary>
            public bool ObjCreated;

            /// <summary>
            /// Assembly-backed entry; the Interface list is enumerated by SetInterfaces, so a null
            /// list throws there.
            /// </summary>
            public ObjectTypeInfo(
                string type,
                List<string> Interface,
                string locationDll,
                CreateType CreateType,
                LoadType LoadType
            )
            {
                Type = type;
                LocationDLL = locationDll;
                this.CreateType = CreateType;
                this.LoadType = LoadType;
                Obj = null;
                VirtualObject = false;
                SetInterfaces(Interface);
            }

            /// <summary>
            /// Trims each name and drops blank ones and duplicates; Interface_ is created only when
            /// a real name appears, so an all-blank list leaves it null and Interface reflects from
            /// the DLL later.
            /// </summary>
            private void SetInterfaces(List<string> Interface)
            {
                foreach (string str in Interface)
                {
                    string strTrim = str.Trim();
                    if ("" == strTrim)
                    {
                        continue;
                    }
                    if (null == Interface_)
                    {
                        Interface_ = new List<string>();
                    }
                    if (!Interface_.Contains(strTrim))
                    {
                        Interface_.Add(strTrim);
                    }
                }
            }

            /// <summary>
            /// Reflects the interfaces of the DLL type named Type; prints an error and returns an
            /// empty list when the DLL does not contain that type.
            /// </summary>
            private List<string> GetInterfaces()
            {
                List<string> IFList = new List<string>();

                if (null != LocationDLL)
                {
                    Type assemblyType = AssemblyFile.GetType(Type);
                    if (null == assemblyType)
                    {
                        Console.WriteLine("[Error:] torneTec.EIF.Object: Not able to load object '{0}'", Type);
                        return IFList;
                    }
                    return Object.GetInterfaces(assemblyType);
                }

                return IFList;
            }

            private Type GetAssemblyType()
            {
                foreach (Type t in AssemblyFile.GetTypes())
                {
                    if (t.ToString() == Type)
                    {
                        return t;
                    }
                }
                return null;
            }

            /// <summary>
            /// Virtual entry: without LocationDLL its Interface list is empty, and
            /// LoadChildObjectPerform builds an Object for it instead of calling CreateInstance.
            /// </summary>
            public ObjectTypeInfo(
                string type,
                CreateType CreateType,
                LoadType LoadType
            )
            {
                Type = type;
                this.CreateType = CreateType;
                this.LoadType = LoadType;
                VirtualObject = true;
            }

            /// <summary>
            /// Returns the cached instance if there is one; otherwise calls the AssemblyType
            /// constructor taking one argument, passing baseObject, so implementing classes need
            /// such a constructor.
            /// </summary>
            public object CreateInstance(object baseObject)
            {
                if (null != Obj)
                {
                    return Obj;
                }

                // Here we basically describe the stack guard!
            	object[] args = new object[1];
				args[0] = baseObject;
                
				object retObj = System.Activator.CreateInstance(AssemblyType, args);
                if (CreateType.Singleton == this.CreateType)
                {
                    Obj = retObj;
                }
                ObjCreated = true;
                return retObj;
            }

            public object GetObj() { return Obj; }

            /// <summary>
            /// Wraps each string in a Location and appends those List.Contains does not find;
            /// returns true when at least one was added.
            /// </summary>
            public bool AddConfig(List<string> location)
            {
                bool retVal = false;
                foreach (string str in location)
                {
					Location loc = new Location(str);
					if (!this.LocationConfig.Contains(loc))
                    {
                        retVal = true;
						this.LocationConfig.Add(loc);
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Returns false without change after an instance was created; otherwise adds child
            /// under name, keeping the first entry for a repeated type, and returns true.
            /// </summary>
            public bool AddChild(string name, ObjectTypeInfo child)
            {
                if (ObjCreated)
                {
                    return false;
                }

                if (!Child.ContainsKey(name))
                {
                    Child.Add(name, new Dictionary<string, ObjectTypeInfo>());
                }
                if (!Child[name].ContainsKey(child.Type))
                {
                    Child[name].Add(child.Type, child);
                }
                return true;
            }
        }

        /// <summary>
        /// Parsed from the CreateType attribute; Singleton makes CreateObject share one Object and
        /// CreateInstance keep one instance.
        /// </summary>
        internal enum CreateType
        {
            Singleton,
            Multiple
        };

        /// <summary>
        /// Parsed from LoadType; Pre children are instantiated by the GetInterface preload and
        /// LoadPreloadObjects, Post ones only when an interface is requested.
        /// </summary>
        internal enum LoadType
        {
            Post,
            Pre
        }
        #endregion
    }
}
