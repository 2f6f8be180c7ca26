using OpenTK.Graphics.OpenGL;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// One interleaved attribute of a vertex: the shader input it feeds, its component count and
    /// type, and where it sits inside a vertex of stride bytes.
    /// </summary>
    public sealed class VertexAttribute
    {
        private readonly string _name;
        private readonly int _size;
        private readonly VertexAttribPointerType _type;
        private readonly bool _normalize;
        private readonly int _stride;
        private readonly int _offset;

        public VertexAttribute(string name, int size, VertexAttribPointerType type, int stride, int offset, bool normalize = false)
        {
            _name = name;
            _size = size;
            _type = type;
            _stride = stride;
            _offset = offset;
            _normalize = normalize;
        }

        /// <summary>
        /// Points the program's input of this name at the bound array buffer. An input the program
        /// does not have (location -1) is skipped.
        /// </summary>
        internal void Set(ShaderProgram program)
        {
            int index = program.GetAttribLocation(_name);
            if (index < 0)
                return;

            GL.EnableVertexAttribArray(index);
            GL.VertexAttribPointer(index, _size, _type, _normalize, _stride, _offset);
        }
    }
}
