/*
 * Declares the contracts the object framework checks by interface name: naming an object, asking
 * it for interfaces or child names, reaching its parent, an init hook and configuration import.
 */
using System.Collections.Generic;


namespace torneTec.EIF
{
    public interface IFObject
    {
        string GetObjName();
        string GetObjType();

        bool Equals(object obj);
    }

    public interface IFInterfaceGetter
    {
        IFType GetInterface<IFType>();
        IFType GetInterface<IFType>(string name);
        IEnumerable<string> GetChildNames();
    }

    public interface IFObjInitHook
    {
        void InitHook();
    }

    public interface IFParentGetter
    {
        object GetParent();
    }

    public interface IFConfigurationImporter
    {
        void ImportConfig(List<Location> locations);
    }
}
