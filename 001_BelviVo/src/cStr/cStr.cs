// Hidden strings of the elevation tools: the string table is not in the sources, so each member
// answers its own name ("cWikiHelpButton96"). Nothing is looked up or decoded.
namespace cStr
{
    public static class cStr
    {
        public static string cWikiHelpButton96 => nameof(cWikiHelpButton96);
    }
}
