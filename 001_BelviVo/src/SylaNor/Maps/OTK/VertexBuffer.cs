using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// Interleaved vertices of type T with their index list and primitive mode, kept in memory
    /// and uploaded to a GL array and element buffer. Every vertex type starts with its position
    /// (three floats at offset 0).
    /// </summary>
    public class VertexBuffer<T> where T : struct
    {
        private readonly int _vertexSize;
        private readonly List<T> _vertices;
        private ushort[] _indices16;
        private uint[] _indices32;
        private PrimitiveType _mode = PrimitiveType.Triangles;
        private int _vbo;
        private int _ebo;
        private bool _dirty = true;

        /// <param name="vertexSize">Bytes per vertex, the stride the attributes are given.</param>
        /// <param name="capacity">Expected number of vertices.</param>
        /// <param name="indicesPerVertex">Expected indices per vertex; the index list itself comes whole through SetIndices.</param>
        public VertexBuffer(int vertexSize, int capacity, int indicesPerVertex)
        {
            if (vertexSize != Marshal.SizeOf<T>())
                throw new ArgumentException($"{typeof(T).Name} has {Marshal.SizeOf<T>()} bytes, not {vertexSize}");

            _vertexSize = vertexSize;
            _vertices = new List<T>(capacity);
        }

        /// <summary>
        /// Number of vertices held.
        /// </summary>
        internal int Count => _vertices.Count;

        /// <summary>
        /// Changes since the last upload.
        /// </summary>
        internal bool IsDirty => _dirty;

        public void AddVertex(T vertex)
        {
            _vertices.Add(vertex);
            _dirty = true;
        }

        /// <summary>
        /// Moves vertex index to position; its other attributes stay.
        /// </summary>
        public void SetPosition(int index, Vector3 position)
        {
            var span = CollectionsMarshal.AsSpan(_vertices).Slice(index, 1);
            MemoryMarshal.Write(MemoryMarshal.AsBytes(span), in position);
            _dirty = true;
        }

        internal Vector3 GetPosition(int index)
        {
            var span = CollectionsMarshal.AsSpan(_vertices).Slice(index, 1);
            return MemoryMarshal.Read<Vector3>(MemoryMarshal.AsBytes(span));
        }

        /// <summary>
        /// Sets the texture coordinates of a TextureVertex buffer: vertex i gets (uv[0, i], uv[1, i]).
        /// </summary>
        public void SetUV(float[,] uv)
        {
            if (!((object)_vertices is List<TextureVertex> vertices))
                throw new InvalidOperationException(typeof(T).Name + " has no texture coordinates to set");

            for (int i = 0; i < vertices.Count; i++)
            {
                var v = vertices[i];
                v.TexCoord = new Vector2(uv[0, i], uv[1, i]);
                vertices[i] = v;
            }
            _dirty = true;
        }

        public void SetIndices(ushort[] indices, BeginMode mode)
        {
            _indices16 = indices;
            _indices32 = null;
            _mode = (PrimitiveType)mode;
            _dirty = true;
        }

        public void SetIndices(uint[] indices, BeginMode mode)
        {
            _indices32 = indices;
            _indices16 = null;
            _mode = (PrimitiveType)mode;
            _dirty = true;
        }

        /// <summary>
        /// Creates the GL buffers on first use and uploads vertices and indices when they changed.
        /// Both buffers stay bound, so a vertex array bound before records them.
        /// </summary>
        internal void Bind()
        {
            if (_vbo == 0)
            {
                _vbo = GL.GenBuffer();
                _ebo = GL.GenBuffer();
                _dirty = true;
            }

            GL.BindBuffer(BufferTarget.ArrayBuffer, _vbo);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, _ebo);

            if (!_dirty)
                return;

            var vertices = _vertices.ToArray();
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(vertices.Length * _vertexSize), vertices, BufferUsageHint.DynamicDraw);
            if (_indices16 != null)
                GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(_indices16.Length * sizeof(ushort)), _indices16, BufferUsageHint.DynamicDraw);
            else if (_indices32 != null)
                GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(_indices32.Length * sizeof(uint)), _indices32, BufferUsageHint.DynamicDraw);
            _dirty = false;
        }

        /// <summary>
        /// Draws the indexed primitives, or all vertices in order when no index list was set. The
        /// vertex array holding this buffer must be bound.
        /// </summary>
        public void Render()
        {
            if (_indices16 != null)
                GL.DrawElements(_mode, _indices16.Length, DrawElementsType.UnsignedShort, 0);
            else if (_indices32 != null)
                GL.DrawElements(_mode, _indices32.Length, DrawElementsType.UnsignedInt, 0);
            else
                GL.DrawArrays(_mode, 0, _vertices.Count);
        }

        internal void Delete()
        {
            if (_vbo != 0)
            {
                GL.DeleteBuffer(_vbo);
                GL.DeleteBuffer(_ebo);
                _vbo = 0;
                _ebo = 0;
            }
            _dirty = true;
        }

        /// <summary>
        /// Nearest point where the ray from origin along direction meets a triangle of the mesh
        /// (mode Triangles or TriangleStrip).
        /// </summary>
        public bool FindIntersection(Vector3 origin, Vector3 direction, out Vector3 intersection)
        {
            intersection = Vector3.Zero;
            int count = _indices16?.Length ?? _indices32?.Length ?? _vertices.Count;
            bool strip = _mode == PrimitiveType.TriangleStrip;
            if (!strip && _mode != PrimitiveType.Triangles)
                return false;

            float nearest = float.MaxValue;
            for (int i = 0; i + 2 < count; i += strip ? 1 : 3)
            {
                var a = GetPosition(Index(i));
                var b = GetPosition(Index(i + 1));
                var c = GetPosition(Index(i + 2));
                if (RayTriangle(origin, direction, a, b, c, out float t) && t < nearest)
                    nearest = t;
            }

            if (nearest == float.MaxValue)
                return false;
            intersection = origin + direction * nearest;
            return true;
        }

        private int Index(int i)
        {
            if (_indices16 != null)
                return _indices16[i];
            if (_indices32 != null)
                return (int)_indices32[i];
            return i;
        }

        /// <summary>
        /// Möller–Trumbore: distance t along the ray to the triangle a, b, c, either face.
        /// </summary>
        private static bool RayTriangle(Vector3 origin, Vector3 direction, Vector3 a, Vector3 b, Vector3 c, out float t)
        {
            const float epsilon = 1e-7f;
            t = 0;
            var e1 = b - a;
            var e2 = c - a;
            var p = Vector3.Cross(direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < epsilon)
                return false;

            float inv = 1f / det;
            var s = origin - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0 || u > 1)
                return false;

            var q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(direction, q) * inv;
            if (v < 0 || u + v > 1)
                return false;

            t = Vector3.Dot(e2, q) * inv;
            return t > epsilon;
        }
    }
}
