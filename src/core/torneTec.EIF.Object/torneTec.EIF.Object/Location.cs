/*
 * Location wraps one configuration location string and compares by that string, so two Locations
 * with the same text are equal. GetHashCode agrees with Equals and returns 0 for a null string.
 */
namespace torneTec.EIF
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>	A configuration location, as given in an ObjectConfig node. </summary>
    ///-------------------------------------------------------------------------------------------------
    public class Location
    {
        private readonly string location;

        public Location(string location)
        {
            this.location = location;
        }

        public override string ToString()
        {
            return location;
        }

        public override bool Equals(object obj)
        {
            Location other = obj as Location;
            // Two Locations that both hold null count as equal.
            return (null != other) && (location == other.location);
        }

        public override int GetHashCode()
        {
            return (null == location) ? 0 : location.GetHashCode();
        }
    }
}
