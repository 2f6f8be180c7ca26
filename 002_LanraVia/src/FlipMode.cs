/*
 * The two axes a flip can mirror along: horizontal or vertical.
 */
namespace LanraVia
{
    public enum FlipMode
    {
        Horizontal,
        Vertical
    }
}
