using System;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// A GL vertex array object over one VertexBuffer: Update binds the buffer's attributes to a
    /// shader program (uploading changed vertices first), Render draws it.
    /// </summary>
    public class VertexArray<T> : IVertexArray where T : struct
    {
        private readonly VertexBuffer<T> _buffer;
        private readonly VertexAttribute[] _attributes;
        private uint _vao;
        private VertexesBoundingBox _boundingBox;

        public VertexArray(VertexBuffer<T> buffer, params VertexAttribute[] attributes)
        {
            _buffer = buffer;
            _attributes = attributes;
        }

        public Type IShaderType { get; set; }

        public int CountVertex => _buffer.Count;

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Box of the vertex positions, measured again after the vertices changed.
        /// </summary>
        public VertexesBoundingBox BoundingBox
        {
            get
            {
                if (_boundingBox == null || _buffer.IsDirty)
                {
                    var box = new VertexesBoundingBox();
                    for (int i = 0; i < _buffer.Count; i++)
                        box.Add(_buffer.GetPosition(i));
                    _boundingBox = box;
                }
                return _boundingBox;
            }
        }

        public void CreateBuffers()
        {
            if (_vao == 0)
                _vao = GLX.GenVertexArray();
            GLX.BindVertexArray(_vao);
            _buffer.Bind();
            GLX.BindVertexArray(0);
        }

        public void UpdateBuffers()
        {
            CreateBuffers();
        }

        public void DeleteBuffers()
        {
            if (_vao != 0)
            {
                GLX.DeleteVertexArrays(_vao);
                _vao = 0;
            }
            _buffer.Delete();
        }

        /// <summary>
        /// Uploads changed vertices and points the program's inputs at them.
        /// </summary>
        public void Update(ShaderProgram program)
        {
            if (_vao == 0)
                _vao = GLX.GenVertexArray();
            GLX.BindVertexArray(_vao);
            _buffer.Bind();
            foreach (var attribute in _attributes)
                attribute.Set(program);
            GLX.BindVertexArray(0);
        }

        public void Enable()
        {
            GLX.BindVertexArray(_vao);
        }

        public void Draw()
        {
            _buffer.Render();
        }

        public void Disable()
        {
            GLX.BindVertexArray(0);
        }

        /// <summary>
        /// Draws once; nothing before the first Update.
        /// </summary>
        public void Render()
        {
            if (_vao == 0 || IsDisposed)
                return;
            Enable();
            Draw();
            Disable();
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            DeleteBuffers();
            IsDisposed = true;
        }
    }
}
