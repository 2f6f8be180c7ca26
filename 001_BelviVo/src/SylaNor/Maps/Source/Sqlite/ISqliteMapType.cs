using System.Collections.Generic;

using LanraVia.Db;
using LanraVia.Geo;
using SQLite;


namespace SylaNor.Maps.Source.Sqlite
{
	/// <summary>
	/// Handler for one SQLite map schema; the connection is set before ParseTablenames is called.
	/// </summary>
	public interface ISqliteMapType
	{
		SQLiteConnectionEx Connection { set; }

		/// <summary>
		/// Checks the table names of the database; returns whether the schema is recognised.
		/// </summary>
		bool ParseTablenames(List<TableItem> tables);

		/// <summary>
		/// Reads the map description (MapInfo) from the database.
		/// </summary>
		void LoadMapInfo();

		/// <summary>
		/// Map description of the database.
		/// </summary>
		LanraVia.Db.MapItem MapInfo { get; }
	}
}
