// Numbered resources: the resource table is not in the sources, so each member answers its own
// name ("r4000111"). Nothing is looked up or decoded.
namespace QvLoc.Resources
{
    public static class Resources6
    {
        public static string r4000111 => nameof(r4000111);
        public static string r4200 => nameof(r4200);
    }
}
