// Placeholder for texts of the program's hidden string table, which is not in the sources: each
// member answers its own name. There is no table and nothing is decoded.
namespace LanraVia
{
    public static class hxK
    {
        public const string gRK = nameof(gRK);
        public const string QvP91b = nameof(QvP91b);
        public const string QvP7DC = nameof(QvP7DC);
        public const string QvPyQe = nameof(QvPyQe);
        public const string QvPyQZ = nameof(QvPyQZ);
        public const string QwF = nameof(QwF);
        public const string QvPqW = nameof(QvPqW);
        public const string JD5 = nameof(JD5);
        public const string JDk = nameof(JDk);
        public const string JDz = nameof(JDz);
    }
}
