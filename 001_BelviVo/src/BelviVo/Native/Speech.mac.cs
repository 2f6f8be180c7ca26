/*
 * Offers a static Speak call that takes the text and a language flag.
 */
using Foundation;
using LanraVia;
using kG;

namespace BelviVo.Native
{
    public class Speech
    {
        public Speech()
        {
                        pya.KLDsXz();
        }

        public static void Speak(string text, bool langDe)
        {
        }
    }
}
