/*
 * Loads objects.xml from the program's folder and imports its type, composition and config
 * sections. It then asks torneTec.EIF.Object for objects by type name and prints what they report,
 * calling them only through the interfaces declared below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Object = torneTec.EIF.Object;

namespace Example
{
    // The interfaces this host asks for; Example.Plugin implements them and is loaded from objects.xml.
    public interface IGreeter
    {
        string Greet(string who);
        List<string> Locations { get; }
    }

    public interface ICounter
    {
        int Next();
    }

    public static class Program
    {
        public static void Main()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppContext.BaseDirectory, "objects.xml"));
            Object.ImportObjectTypes(doc.ChildNodes);
            Object.ImportObjectCompositionTypes(doc.ChildNodes);
            Object.ImportObjectConfig(doc.ChildNodes);

            IGreeter greeter = Object.CreateObject<IGreeter>("Greeter");
            Console.WriteLine(greeter.Greet("world"));
            // Locations is filled only by Greeter.ImportConfig, so this prints an empty list when
            // no ObjectConfig names Greeter.
            Console.WriteLine("Greeter's locations: " + string.Join(", ", greeter.Locations));

            ICounter first = Object.CreateObject<ICounter>("Counter");
            ICounter second = Object.CreateObject<ICounter>("Counter");
            // This extra call separates the two cases: separate Counters print first 2, second 1,
            // while one shared Counter would print 2, 3.
            first.Next();
            Console.WriteLine("Counters (Multiple): first {0}, second {1}", first.Next(), second.Next());

            Object desk = Object.CreateObject<Object>("Desk");
            Console.WriteLine("Desk's children: " + string.Join(", ", desk.GetChildNames()));
            Console.WriteLine("Desk's front is the singleton Greeter: " + (greeter == desk.GetInterface<IGreeter>("front")));
            // The second Next prints 2 only if both GetInterface calls for "tally" return the same
            // Counter.
            desk.GetInterface<ICounter>("tally").Next();
            Console.WriteLine("Desk's tally: " + desk.GetInterface<ICounter>("tally").Next());
        }
    }
}
