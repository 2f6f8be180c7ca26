using System;
using System.Collections.Generic;
using OpenTK;

namespace SylaNor.Maps.OTK
{
	/// <summary>
	/// Shader list and uniform names used by a render object.
	/// </summary>
	public interface IShaders
	{
		List<Shader> Shaders { get; }

		List<string> Uniforms { get; }
	}

	public interface IUpdate
	{
		/// <summary>
		/// Position and size for objects placed in the world.
		/// </summary>
		void SetPosition(Vector3 position);

		void SetSize(Vector2 size);

		Vector3 Position { get; }
	}

	/// <summary>
	/// Owns GPU vertex buffers: CreateBuffers before Render, UpdateBuffers after data changes,
	/// DeleteBuffers or Dispose to release.
	/// </summary>
	public interface IVertexArray : IDisposable
	{
		void Render();

		/// <summary>
		/// Enable binds the array, Draw draws it (as often as needed, e.g. once per colour pass),
		/// Disable unbinds it; Render does all three.
		/// </summary>
		void Enable();

		void Draw();

		void Disable();

		void Update(ShaderProgram program);

		void CreateBuffers();

		void UpdateBuffers();

		void DeleteBuffers();

		/// <summary>
		/// Type of the shader used to render this array.
		/// </summary>
		Type IShaderType { get; set; }

		VertexesBoundingBox BoundingBox { get; }

		/// <summary>
		/// Number of vertices in the buffers.
		/// </summary>
		int CountVertex { get; }

		/// <summary>
		/// Becomes true after disposal; the array must not be rendered afterwards.
		/// </summary>
		bool IsDisposed { get; }
	}
}
