// Hidden strings of the sharing dialogs: the string table is not in the sources, so each member
// answers its own name. Nothing is looked up or decoded.
namespace BelviVo.Live
{
    public static class komzZiliziloz
    {
        public static string eOKZHkNQFHDE => nameof(eOKZHkNQFHDE);
        public static string eVg3njbNXLPNy => nameof(eVg3njbNXLPNy);
        public static string eZZtQDRegm => nameof(eZZtQDRegm);
        public static string eaasdXEyJ4Usfza => nameof(eaasdXEyJ4Usfza);
        public static string ecJKMqeV5Y => nameof(ecJKMqeV5Y);
        public static string ejA6Eno0ln => nameof(ejA6Eno0ln);
        public static string eligAE85dc => nameof(eligAE85dc);
        public static string ewiKJekFLPeic => nameof(ewiKJekFLPeic);
        public static string ewirClxicfLOuU => nameof(ewirClxicfLOuU);
    }
}
