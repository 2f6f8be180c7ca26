/*
 * Types used with the navigation interface: callbacks for changed router databases and for
 * simulated locations, and enums for map centring, orientation and simulator mode, each numbered
 * from 0 by position.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Navi
{
	public delegate void RouterDbsChangedDelegate();
	public delegate void SimulatedLocationDelegate(Coordinate location);

	public enum MapCenter
	{
		MapCenter,
		HeadingForward
	}

	public enum MapOrientation
	{
		NorthUp,
		HeadingUp,
		NextStationUp
	}

	public enum SimulatorMode
	{
		FollowRoute,
		CourseSpeed
	}


	public partial interface INavi : IDisposable
	{
		// The members stand once, in INavi.cs.
	}
}
