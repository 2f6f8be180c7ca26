using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

using Eto.Drawing;
using Eto.Forms;

using OpenTK;

using LanraVia;
using LanraVia.Geo;
using LanraVia.Db;
using LanraVia.Maps;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World.Shape;


namespace SylaNor.Maps.World.Draw
{
	/// <summary>
	/// One interactive drawing mode within the draw manager.
	/// </summary>
	public interface IDrawInMap
	{
		/// <summary>
		/// Handles a mouse press at geo; nearby marks, the rubberband and the magnet are passed to
		/// the mode. The returned bool is the mode's result for this press.
		/// </summary>
		Task<bool> Mousedown(CurrentMouseKeysStatus mouse, Coordinate geo,
		                         System.Collections.Generic.List<IMarkEx> peiers_in_mouse_radius, Rubberband rubberband, Magnet magnet);

		/// <summary>
		/// Name of the cursor shown while this mode is active.
		/// </summary>
		string CursorName { get; }

		/// <summary>
		/// The command to execute if the drawing point is completed
		/// </summary>
		string UsePointCommandLabel { get; }

		/// <summary>
		/// Is the drawing point ready to complete or do I have to wait for more mousepresses?
		/// </summary>
		bool CanUsePoint { get; }

		/// <summary>
		/// One of the modes in DrawManager is active
		/// </summary>
		bool IsActive { get; set; }

		/// <summary>
		/// The key to activate this mode
		/// </summary>
		char KeyForActivation { get; }

		/// <summary>
		/// Is the current mouse position already a valid and wanted point?
		/// </summary>
		bool IsPossibleNextPoint(List<IMarkEx> peiers_in_mouse_radius);
		/// <summary>
		/// Updates the mode as the mouse moves; the arguments match those of Mousedown but geo
		/// comes last.
		/// </summary>
		Task Mousemove(List<IMarkEx> peiers_in_mouse_radius, Rubberband rubberband, Magnet magnet, Coordinate geo);
	}
}
