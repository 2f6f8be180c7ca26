using System.Runtime.InteropServices;
using OpenTK;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// Position only, 12 bytes; colour and width come from uniforms.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UniVertex
    {
        public const int Size = 12;

        public Vector3 Position;

        public UniVertex(Vector3 position)
        {
            Position = position;
        }
    }
}
