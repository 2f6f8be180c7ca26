/*
 * Search scopes as bits; All is 7, and no member has the value 0.
 */
using System;

namespace LanraVia.Portal
{
	[Flags]
	public enum eSearchInWhichDbsMappage
	{
		CurrentMap = 0x01,
		LocalDbs = 0x02,
		OnlinePortal = 0x04,
		All = CurrentMap | LocalDbs | OnlinePortal
	}
}
