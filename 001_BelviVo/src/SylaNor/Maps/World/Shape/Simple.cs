using System;

using OpenTK;

using LanraVia.Geo;

using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.World.Shape
{
	/// <summary>
	/// The plain world: longitude is x, latitude is y, and the world is the plane z = 0 without
	/// any model transformation. A mesh built over the unit area through it lies on that plane
	/// (the reprojection mesh).
	/// </summary>
	public class Simple : IWorldShape
	{
		public float Radius => 1f;

		public Vector3 Offset => Vector3.Zero;

		public Vector3 GeoToWorld(Coordinate geo)
		{
			return new Vector3((float)geo.Longitude, (float)geo.Latitude, 0f);
		}

		public Coordinate WorldToGeo(Vector3 world)
		{
			return new Coordinate(world.Y, world.X);
		}

		public Tuple<double, double> WorldToLonLat(Vector3 world)
		{
			return Tuple.Create((double)world.X, (double)world.Y);
		}

		/// <summary>
		/// On a map image longitude and latitude are its pixel column and row.
		/// </summary>
		public LanraVia.Maps.Projection.CalibrationInfo.Point WorldToXY(Vector3 world)
		{
			return new LanraVia.Maps.Projection.CalibrationInfo.Point { X = world.X, Y = world.Y };
		}

		public Matrix4 UpdateModelMatrix(ScreenVector transit)
		{
			return Matrix4.Identity;
		}

		public Vector3 Normalize(Vector3 a)
		{
			return Vector3.Normalize(a);
		}

		public Vector3 Normal(Vector3 world)
		{
			return Vector3.UnitZ;
		}

		public Vector3 Tangent(Vector3 world)
		{
			return Vector3.UnitX;
		}

		public Vector3 Bitangent(Vector3 world)
		{
			return Vector3.UnitY;
		}

		/// <summary>
		/// Moves take a distance in degrees, Zoom and AltWorld the new value, Closer a factor for
		/// the height, Center a Coordinate, ShowArea a LocationArea, DragMove the world points
		/// where the drag started and where it is now, DragRotate degrees to turn.
		/// </summary>
		public CameraPosition Set(CameraProperty property, CameraPosition position, params object[] deltas)
		{
			var p = position.Clone();
			switch (property)
			{
				case CameraProperty.MoveNorth:
					p.Center = new Coordinate(p.Center.Latitude + Convert.ToDouble(deltas[0]), p.Center.Longitude);
					break;
				case CameraProperty.MoveSouth:
					p.Center = new Coordinate(p.Center.Latitude - Convert.ToDouble(deltas[0]), p.Center.Longitude);
					break;
				case CameraProperty.MoveEast:
					p.Center = new Coordinate(p.Center.Latitude, p.Center.Longitude + Convert.ToDouble(deltas[0]));
					break;
				case CameraProperty.MoveWest:
					p.Center = new Coordinate(p.Center.Latitude, p.Center.Longitude - Convert.ToDouble(deltas[0]));
					break;
				case CameraProperty.Closer:
					p.AltWorld *= Convert.ToSingle(deltas[0]);
					break;
				case CameraProperty.Zoom:
					p.Zoom = Convert.ToSingle(deltas[0]);
					break;
				case CameraProperty.AltWorld:
					p.AltWorld = Convert.ToSingle(deltas[0]);
					break;
				case CameraProperty.Center:
					p.Center = ((Coordinate)deltas[0]).Clone();
					break;
				case CameraProperty.ResetNorth:
					p.ViewDirection = 0f;
					break;
				case CameraProperty.DragMove:
					{
						// The point grabbed stays under the mouse, so the centre moves against the drag.
						var shift = (Vector3)deltas[0] - (Vector3)deltas[1];
						p.Center = new Coordinate(p.Center.Latitude + shift.Y, p.Center.Longitude + shift.X);
						break;
					}
				case CameraProperty.DragRotate:
					p.ViewDirection = (p.ViewDirection + Convert.ToSingle(deltas[0])) % 360f;
					break;
				case CameraProperty.ShowArea:
					{
						// A tenth more than the area, so that the marks on its edges are drawn whole.
						var area = ((LocationArea)deltas[0]).Scale(1.1);
						p.Center = area.Center;
						p.AltWorld = (float)Math.Max(area.Width, area.Height);
						break;
					}
				default:
					throw new ArgumentOutOfRangeException(nameof(property), property, "not a camera change of the plain world");
			}
			return p;
		}

		public object Get(CameraProperty property, CameraPosition position)
		{
			switch (property)
			{
				case CameraProperty.Center:
					return position.Center;
				case CameraProperty.Zoom:
					return position.Zoom;
				case CameraProperty.AltWorld:
					return position.AltWorld;
				default:
					throw new ArgumentOutOfRangeException(nameof(property), property, "not a value of the plain world");
			}
		}
	}
}
