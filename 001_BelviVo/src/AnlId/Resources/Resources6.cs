// Numbered resources: the resource table is not in the sources, so each member answers its own
// name ("a120124"). Nothing is looked up or decoded.
namespace AnlId.Resources
{
    public static class Resources6
    {
        public static string a120124 => nameof(a120124);
        public static string csv110509 => nameof(csv110509);
        public static string it920922 => nameof(it920922);
        public static string l100322 => nameof(l100322);
        public static string l1312600 => nameof(l1312600);
        public static string l140220 => nameof(l140220);
        public static string mdm201308 => nameof(mdm201308);
    }
}
