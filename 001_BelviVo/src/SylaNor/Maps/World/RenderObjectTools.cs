/*
 * Static helpers that apply one operation to each render object in a list. Most of them return
 * early for a null or empty list.
 */
using LanraVia.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.World
{
	public class RenderObjectTools
	{
		/// <summary>
		/// Clearing after disposal keeps the list from handing out disposed objects.
		/// </summary>
		public static void DisposeList(List<IRenderObject> a)
		{
			if (a == null || a.Count == 0)
				return;

			foreach (var r in a)
			{
				r.Dispose();
			}

			a.Clear();
		}

		/// <summary>
		/// Contains compares by Equals, so an equal object already in the list blocks the add.
		/// </summary>
		public static void AddUnique(List<IRenderObject> a, IRenderObject r)
		{
			if (!a.Contains(r))
				a.Add(r);
		}

		/// <summary>
		/// Disposes the object only if it was actually found and removed.
		/// </summary>
		public static void Remove(List<IRenderObject> a, IRenderObject r)
		{
			if (a.Remove(r))
			{
				r.Dispose();
			}
		}

		public static void SetListVisibility(List<IRenderObject> a, bool b)
		{
			if (a == null || a.Count == 0)
				return;

			foreach (var r in a)
			{
				r.Hidden = b;
			}
		}

		/// <summary>
		/// Reports only the first element's Hidden flag, and false for a null or empty list.
		/// </summary>
		public static bool GetListVisibility(List<IRenderObject> a)
		{
			if (a == null || a.Count == 0)
				return false;

			return a.FirstOrDefault().Hidden;
		}

		public static void SetListMouseOver(List<IRenderObject> a, bool b)
		{
			if (a == null || a.Count == 0)
				return;

			foreach (var r in a)
			{
				r.IsMouseOver = b;
			}
		}

		public static void ApplyMapTransformation(List<IRenderObject> a, IRenderObject r, ScreenVector m, bool b = true)
		{
			if (a == null || a.Count == 0)
				return;

			foreach (var x in a)
			{
				x.Place(r, m, b);
			}
		}

		public static void ApplyPatches(List<IRenderObject> a, object o, WhatsChanging w)
		{
			if (a == null || a.Count == 0)
				return;

			foreach (var x in a)
			{
				x.Update(o, w);
			}
		}

		public static void UpdateMapMarkers(List<IRenderObject> a)
		{
			if (a == null || a.Count == 0)
				return;

			// Only MapmarksRendererWorld entries are reset, and other objects are skipped.
			foreach (var mv in a.Where(r => r is MapmarksRendererWorld))
			{
				((MapmarksRendererWorld)mv).ResetMarks();
			}
		}

		public static List<IMarkEx> GetMarkEx(List<IRenderObject> a)
		{
			List<IMarkEx> l = new List<IMarkEx>();

			if (a != null)
				foreach (var mv in a.Where(r => r is MapmarksRendererWorld))
				{
					l.AddRange(((MapmarksRendererWorld)mv).GetUserMarks());
				}

			return l;
		}

		/// <summary>
		/// Draws only the objects whose RenderLast matches, so callers make one pass for each
		/// value. An exception ends the rest of that pass silently.
		/// </summary>
		public static void Render(List<IRenderObject> list, List<Tuple<string, object>> shader_params, bool renderlast)
		{
			if (list == null || list.Count == 0)
				return;

			try
			{
				foreach (var e in list.Where(r => r.RenderLast == renderlast))
				{
					e.Render(shader_params);
				}
			}
			catch (Exception exception)
			{

			}
		}
	}
}
