/*
 * Declares point-of-interest group constructors that accept their arguments and store nothing.
 */
namespace LanraVia.Portal.OSM
{
    public class poigroup
    {
        public poigroup(string group)
        {
        }

        public poigroup(string name, string description, string kv)
        {
        }
    }
}
