using System.Threading;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using LanraVia.Geo;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World.Shape;

namespace SylaNor.Maps.World
{
	/// <summary>
	/// The triangle mesh a tile's texture is laid on: (segments+1) x (segments+1) vertices, row by
	/// row from north to south and west to east within each row (the order the reprojection
	/// UVs take), each placed by the world shape; the texture runs 0..1 from west to east and
	/// from north to south.
	/// </summary>
	public static class TileMesh
	{
		/// <summary>
		/// Positions and texture coordinates, e.g. the unit mesh the reprojection renders through.
		/// </summary>
		public static VertexBuffer<TextureVertex> Create(LocationArea area, int segments, IWorldShape shape)
		{
			var buffer = new VertexBuffer<TextureVertex>(20, (segments + 1) * (segments + 1), 6);
			for (int row = 0; row <= segments; row++)
			{
				for (int col = 0; col <= segments; col++)
				{
					var world = shape.GeoToWorld(GridCoordinate(area, segments, row, col));
					buffer.AddVertex(new TextureVertex(world, new Vector2((float)col / segments, (float)row / segments)));
				}
			}
			buffer.SetIndices(Triangles(segments), BeginMode.Triangles);
			return buffer;
		}

		/// <summary>
		/// The globe tile's mesh on the map control's world shape, with the shape's normals for the
		/// light; null when cancelled.
		/// </summary>
		public static VertexBuffer<TextureVertexNormal> GetMesh(LocationArea area, int segments, IMapControlQvx1 mapControl, CancellationToken token)
		{
			var shape = mapControl.WorldShape;
			var buffer = new VertexBuffer<TextureVertexNormal>(32, (segments + 1) * (segments + 1), 6);
			for (int row = 0; row <= segments; row++)
			{
				if (token.IsCancellationRequested)
					return null;
				for (int col = 0; col <= segments; col++)
				{
					// Tiles in map pixels (tile and raster maps) are placed where their map projects them.
					var coordinate = GridCoordinate(area, segments, row, col);
					if (area.Unit == Units.eUnits.PixelMercator)
						coordinate = mapControl.Layer.Basemap.ProjectCoordinate(coordinate);
					var world = shape.GeoToWorld(coordinate);
					buffer.AddVertex(new TextureVertexNormal
					{
						Position = world,
						Normal = shape.Normal(world),
						TexCoord = new Vector2((float)col / segments, (float)row / segments)
					});
				}
			}
			buffer.SetIndices(Triangles(segments), BeginMode.Triangles);
			return buffer;
		}

		private static Coordinate GridCoordinate(LocationArea area, int segments, int row, int col)
		{
			double lat = area.North - row * area.Height / segments;
			double lon = area.West + col * area.Width / segments;
			return new Coordinate(lat, lon) { Unit = area.Unit };
		}

		/// <summary>
		/// Two triangles per grid cell, both turning the same way.
		/// </summary>
		private static uint[] Triangles(int segments)
		{
			var indices = new uint[segments * segments * 6];
			int n = 0;
			uint rowLength = (uint)segments + 1;
			for (uint row = 0; row < segments; row++)
			{
				for (uint col = 0; col < segments; col++)
				{
					uint nw = row * rowLength + col;
					uint ne = nw + 1;
					uint sw = nw + rowLength;
					uint se = sw + 1;
					indices[n++] = nw;
					indices[n++] = sw;
					indices[n++] = ne;
					indices[n++] = ne;
					indices[n++] = sw;
					indices[n++] = se;
				}
			}
			return indices;
		}
	}
}
