using System.Collections.Generic;
using System.Runtime.CompilerServices; 
using LanraVia.Db;

namespace LanraVia.Db
{
	/// <summary>
	/// Holds up to five snapshots for one item, with the newest at index 0.
	/// </summary>
	public class UndoEdit
	{
		IMarkEx _markex;
		//This is mainly for Route ode track, to have an undo function
		List<IMarkEx> _lastStates    = new List<IMarkEx>();
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UndoEdit(IMarkEx markex)
		{
			_lastStates = new List<IMarkEx>();
			_markex = markex;
		}

		public bool CanUndo
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get 
			{
				return _lastStates.Count > 0;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveState(IMarkEx markex)
		{
			if (markex == null) return;

			_markex = markex;
			// A clone is stored, so later edits to the live item do not change the saved snapshot.
			_lastStates.Insert(0,markex.Clone);

			//consume to much memeory onluy keep 5 states
			if (_lastStates.Count>5) _lastStates.RemoveAt(5);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool UndoLast()
		{
			bool succes = false;

			if (this.CanUndo)
			{
				// Only routes, tracks and waypoints can be undone; for any other datatype the
				// snapshot is kept and false is returned.
				if(_markex.Datatype == EnumsConsts.eDatatypes.Route)
				{
					(_markex as RouteEx).RWPs = (_lastStates[0] as RouteEx).RWPs;
					_lastStates.RemoveAt(0);
					succes = true;
				}else if(_markex.Datatype == EnumsConsts.eDatatypes.Track)
				{
					_markex.Track = _lastStates[0].Track;
					_lastStates.RemoveAt(0);
					succes = true;
				}else if(_markex.Datatype == EnumsConsts.eDatatypes.Waypoint)
				{
					_markex.Mark = _lastStates[0].Mark;
					_lastStates.RemoveAt(0);
					succes = true;
				}else{
					succes = false;
				}
			}
			return succes;

		}

		/// <summary>
		/// Save the current state of the track/route/whatever
		/// BEFORE doing any edits. This function is made to forcus on doing undo on tracks/routes and the like
		/// </summary>
		/// <param name="markex"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveUndoState(IMarkEx markex)
		{
			// Items that do not carry points give null here and are silently not saved.
			var markwithposs = markex as IMarkWithPointsEx;
			markwithposs?.Undo.SaveState(markex);
		}
	}
}
