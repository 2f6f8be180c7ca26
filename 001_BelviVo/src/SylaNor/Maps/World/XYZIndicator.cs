/*
 * Draws a debug indicator as one line list. Three axis lines of the given length start at the
 * origin in red, green and blue, and a magenta line runs from the origin to the cursor point. The
 * shader and buffers are built lazily on the first visible Render. Placement, updates and
 * interaction are no-ops, so the indicator never reacts to picking.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;
using LanraVia.Db;
using LanraVia.Geo;
using SylaNor.Maps.OTK;
using System;
using System.Collections.Generic;
using static OpenTK.Graphics.OpenGL.GL;
using ScreenVector = kG.IntRectangle;
using Color4 = OpenTK.Graphics.Color4;

namespace SylaNor.Maps.World
{
	public class XYZIndicator : IRenderObject
	{
		private VertexBuffer<ColouredVertex> _vertexBuffer;
		private VertexArray<ColouredVertex> _vertexArray;
		private ShaderProgram _shader;
		private float _length;

		public XYZIndicator(float length)
		{
			this._length = length;
		}

		/// <summary>
		/// Moves vertex 7, the free end of the magenta line, and re-uploads the array. It
		/// dereferences the buffer, so it must not be set before the first visible Render has built
		/// it.
		/// </summary>
		public Vector3 Cursor
		{
			set
			{
				_vertexBuffer.SetPosition(7, value);
				_vertexArray.Update(_shader);
			}
		}

		private void EnsureBuffers()
		{
			if (_shader == null)
			{
				_shader = new ShaderProgram(new ShaderColor());
			}

			if (_vertexBuffer == null)
			{
				// 28 bytes per vertex is 3 position floats plus 4 colour floats, and 8 vertices
				// are stored.
				_vertexBuffer = new VertexBuffer<ColouredVertex>(28, 8, 2);
				_vertexBuffer.AddVertex(new ColouredVertex(new Vector3(0, 0, 0), Color4.Red));
				_vertexBuffer.AddVertex(new ColouredVertex(new Vector3(_length, 0, 0), Color4.Red));
				_vertexBuffer.AddVertex(new ColouredVertex(new Vector3(0, 0, 0), Color4.Green));
				_vertexBuffer.AddVertex(new ColouredVertex(new Vector3(0, _length, 0), Color4.Green));
				_vertexBuffer.AddVertex(new ColouredVertex(new Vector3(0, 0, 0), Color4.Blue));
				_vertexBuffer.AddVertex(new ColouredVertex(new Vector3(0, 0, _length), Color4.Blue));
				_vertexBuffer.AddVertex(new ColouredVertex(new Vector3(0, 0, 0), Color4.Magenta));
				_vertexBuffer.AddVertex(new ColouredVertex(new Vector3(0, 0, 0), Color4.Magenta));

				// Consecutive index pairs (0,1), (2,3), (4,5) and (6,7) form the four lines. The
				// magenta pair has zero length until Cursor moves vertex 7.
				var indices = new ushort[] { 0, 1, 2, 3, 4, 5, 6, 7 };
				_vertexBuffer.SetIndices(indices, BeginMode.Lines);

				_vertexArray = new VertexArray<ColouredVertex>(_vertexBuffer, new[]
				{
					new VertexAttribute("vertexPosition", 3, VertexAttribPointerType.Float, 28, 0),
					new VertexAttribute("vertexColour", 4, VertexAttribPointerType.Float, 28, 12)
				});

				_vertexArray.Update(_shader);
			}
		}

		public void Place(IRenderObject r, ScreenVector m, bool b = true)
		{ }
		public void Render(Matrix4 projection_matrix, Matrix4 view_matrix) { }

		/// <summary>
		/// A hidden indicator returns before EnsureBuffers, so no GL objects exist until it is
		/// first shown.
		/// </summary>
		public void Render(List<Tuple<string, object>> shader_params)
		{
			if (Hidden)
				return;

			EnsureBuffers();
			_shader.SetUniformVariables(shader_params);
			_vertexArray.Render();
		}

		/// <summary>
		/// Only the vertex array is disposed. A never-rendered indicator has nothing to dispose.
		/// </summary>
		public void Dispose()
		{
			if (_vertexArray != null)
				_vertexArray.Dispose();
		}

		public int GetRenderOrder()
		{
			return 0;
		}

		public bool CanInteract(Vector3 ray, Coordinate coord, ref List<object> list) { return false; }

		public bool IsMouseOver { get; set; }

		public void RenderTrigger(eRenderLoopFlags e)
		{
		}

		public void Update(object o, WhatsChanging w)
		{
		}

		public Vector3 Location { get; set; }

		public Vector4 Rotation { get; set; }

		public Vector3 Size { get; set; }

		public bool IsChanging
		{
			get; set;
		}

		public bool Selected { get; set; }
		public bool Hidden { get; set; }

		public bool RenderLast { get; set; }

		public string Key { get; set; }

		public string Name { get; set; }
	}
}
