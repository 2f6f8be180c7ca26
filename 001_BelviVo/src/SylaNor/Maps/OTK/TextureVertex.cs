/*
 * A vertex layout with the position first, as VertexBuffer reads positions from offset 0, followed
 * by texture coordinates.
 */
using System.Runtime.InteropServices;
using OpenTK;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// Position and texture coordinates, 20 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TextureVertex
    {
        public Vector3 Position;
        /// <summary>
        /// Starts at byte 12, after the three position floats.
        /// </summary>
        public Vector2 TexCoord;

        public TextureVertex(Vector3 position, Vector2 texCoord)
        {
            Position = position;
            TexCoord = texCoord;
        }
    }
}
