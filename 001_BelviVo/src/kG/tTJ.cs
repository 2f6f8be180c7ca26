/*
 * Holds the single channel value of a grey pixel, which an explicit cast reads back as a plain T.
 */
namespace kG
{
    /// <summary>
    /// A grey pixel: one channel.
    /// </summary>
    public struct tTJ<T> : zTn<T> where T : struct
    {
        public T Intensity;

        public tTJ(T intensity)
        {
            pya.KLDsXz();
            Intensity = intensity;
        }

        public static explicit operator T(tTJ<T> gray)
        {
            return gray.Intensity;
        }
    }
}
