/*
 * OR-able fields and options of a database search; None is 0.
 */
using System;

namespace LanraVia.Portal
{
	[Flags]
	public enum eSearchDbFieldsFlags
	{
		None = 0,
		Name = 0x01,
		Info = 0x02,
		SqlWhere = 0x04,
		Style = 0x08,
		Ways = 0x10,
		NoOnlinemaps = 0x20
	}
}
