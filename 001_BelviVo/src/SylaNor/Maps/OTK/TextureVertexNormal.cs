using System.Runtime.InteropServices;
using OpenTK;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// Position, normal and texture coordinates, 32 bytes, for lit textured meshes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TextureVertexNormal
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TexCoord;
    }
}
