using System.Globalization;

// Placeholder for the program's hidden string table, which is not in the sources: Get answers
// the key's own number as text ("141812"). There is no table and nothing is decoded.
namespace BelviVo
{
    public static class StringTable
    {
        public static string Get(int key)
        {
            return key.ToString(CultureInfo.InvariantCulture);
        }
    }
}
