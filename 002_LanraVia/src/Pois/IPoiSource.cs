/*
 * POI provider: a key for each PoiGroup, categories, a mark-to-waypoint conversion, icons, a
 * render theme, a view model and SQL parts built from a filter or a category list.
 */
using LanraVia.Db;
using LanraVia.Portal;
using LanraVia.Cyterix;
using System.Collections.Generic;

namespace LanraVia.Pois
{
	public interface IPoiSource
	{
		Dictionary<PoiGroup, string> PoiGroupKeys { get; }
		List<Category> PoiCategories { get; }
		bool DefaultPoiCategories { get; }
		IMark ToWp(IMark poimark);
		ViewModel Viewmodel { get; }
		byte[] GetCatImage(string iconname);
		object GetListIcon(string iconname);
		RenderThemeEx RenderthemeEx { get; set; }
		/// <summary>
		/// Returns three strings through out parameters: the table name, the where clause and the
		/// full SQL.
		/// </summary>
		void GetQueryParams(string filter, out string tablename, out string where, out string sql);
		string GetMapQuery(string categorielistcomma, object[] args);
	}
}
