// The example's plugin: torneTec.EIF.Object loads it from the LocationDLL in example/Host/objects.xml.
using System.Collections.Generic;
using torneTec.EIF;

namespace Example.Plugin
{
    /// <summary>
    /// ImportConfig appends each received location after passing it through
    /// GetFilePathFromLocation, so Locations keeps them in the order received.
    /// </summary>
    public class Greeter : IGreeter, IFConfigurationImporter
    {
        private readonly List<string> locations = new List<string>();

        public Greeter(object baseObject) { }

        public List<string> Locations { get { return locations; } }

        public string Greet(string who)
        {
            return "Hello, " + who + "!";
        }

        public void ImportConfig(List<Location> received)
        {
            foreach (Location location in received)
            {
                locations.Add(torneTec.EIF.Object.GetFilePathFromLocation(location.ToString()));
            }
        }
    }

    public class Counter : ICounter
    {
        /// <summary>
        /// Starts at 0 and Next pre-increments it, so the first call returns 1.
        /// </summary>
        private int count;

        public Counter(object baseObject) { }

        public int Next()
        {
            return ++count;
        }
    }
}
