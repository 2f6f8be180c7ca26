/*
 * None is last with value 4, so the default value is Today_at_my_location.
 */
namespace LanraVia.Portal.Weather
{
	public enum eMode
	{
		Today_at_my_location,
		Five_days_at_my_location,
		Today_at_mapcursor,
		Five_days_at_mapcorsor,
		None
	}
}
