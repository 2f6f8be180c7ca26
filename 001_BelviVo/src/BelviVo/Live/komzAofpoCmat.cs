// Hidden strings of the sharing dialogs: the string table is not in the sources, so each member
// answers its own name. Nothing is looked up or decoded.
namespace BelviVo.Live
{
    public static class komzAofpoCmat
    {
        public static string eI6ON9nZGU => nameof(eI6ON9nZGU);
        public static string eXwF4wIcFICZ5 => nameof(eXwF4wIcFICZ5);
        public static string ea2LNLbDsc => nameof(ea2LNLbDsc);
        public static string em0CIAOWLC => nameof(em0CIAOWLC);
    }
}
