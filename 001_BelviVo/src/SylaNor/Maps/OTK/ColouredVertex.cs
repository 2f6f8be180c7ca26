/*
 * A vertex layout of a position followed by an RGBA colour, kept sequential so the field offsets
 * match the attribute pointers.
 */
using System.Runtime.InteropServices;
using OpenTK;
using OpenTK.Graphics;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// Position and RGBA colour, 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ColouredVertex
    {
        /// <summary>
        /// Twelve bytes of Vector3 plus sixteen bytes of Color4's four floats.
        /// </summary>
        public const int Size = 28;

        public Vector3 Position;
        public Color4 Color;

        public ColouredVertex(Vector3 position, Color4 color)
        {
            Position = position;
            Color = color;
        }
    }
}
