/*
 * OR-able price kinds; None is 0 and E5 | Diesel is 0x05.
 */
using System;

namespace LanraVia.Portal.Petrol
{
	[Flags]
	public enum PricesFlags
	{
		None = 0,
		E5 = 0x01,
		E10 = 0x02,
		Diesel = 0x04,
		Status = 0x08
	}
}
