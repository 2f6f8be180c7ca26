using System;

using OpenTK;

using LanraVia.Geo;

using SylaNor.Maps.OTK;

using Qv7;
using Internals;
using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.World.Shape
{
	/// <summary>
	/// Camera properties passed to IWorldShape Set and Get.
	/// </summary>
	public enum CameraProperty
	{
		MoveNorth,
		MoveSouth,
		MoveWest,
		MoveEast,
		Closer,
		DragMove,
		DragRotate,
		Zoom,
		Center,
		AltWorld,
		ResetNorth,
		ShowArea,
		TileLevel,
		Sichtweite,
		UpdateFactors,
		InfoNearFar,
		AltMax,
	}

	/// <summary>
	/// Camera position and to observer angle for different world shapes
	/// </summary>
	public interface IWorldShape
	{
		/// <summary>
		/// Returns a new camera position changed by property; the meaning and count of deltas
		/// depend on the property.
		/// </summary>
		CameraPosition Set(CameraProperty property, CameraPosition position, params object[] deltas);

		/// <summary>
		/// Get a camera property
		/// </summary>
		object Get(CameraProperty property, CameraPosition position);

		/// <summary>
		/// Transform geo coordinates in world coordinates
		/// </summary>
		Vector3 GeoToWorld(Coordinate geo);

		/// <summary>
		/// Transform world coordinates in geo coordinates
		/// </summary>
		Coordinate WorldToGeo(Vector3 world);

		/// <summary>
		/// Transform world coordinates in longitude and latitude
		/// </summary>
		Tuple<double, double> WorldToLonLat(Vector3 world);

		/// <summary>
		/// Transform world coordinates in the pixel position on a map image
		/// </summary>
		LanraVia.Maps.Projection.CalibrationInfo.Point WorldToXY(Vector3 world);

		/// <summary>
		/// Update matrix for given transition
		/// </summary>
		Matrix4 UpdateModelMatrix(ScreenVector transit);

		/// <summary>
		/// World radius for render objects
		/// </summary>
		float Radius { get; }

		/// <summary>
		/// Normalize vector to length of 1
		/// </summary>
		Vector3 Normalize(Vector3 a);

		/// <summary>
		/// Calculate a normal for a position
		/// </summary>
		Vector3 Normal(Vector3 world);

		/// <summary>
		/// Tangent and Bitangent together with Normal give a local frame at a world position.
		/// </summary>
		Vector3 Tangent(Vector3 world);

		Vector3 Bitangent(Vector3 world);

		/// <summary>
		/// Simple offset for moving the whole world
		/// </summary>
		Vector3 Offset { get; }
	}
}
