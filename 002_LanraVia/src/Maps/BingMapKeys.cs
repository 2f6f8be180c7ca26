/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.Runtime.CompilerServices;

namespace LanraVia.Maps
{
    public class BingMapKeys
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BingMapKeys()
        {
        }
    }
}
