using System.Collections.Generic;

using LanraVia.Db;
using QvX.Directories;
using LanraVia.Geo;
using LanraVia.Navi.Geo2Tree;
using QvX.Properties;
using QvX.Snippets;
using QvX.Snippets.Funcs;
using QvX.UDBC;
using SQLite;

using Example;
using QvXMapProvidersCore;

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
		/// Releases resources held by the handler.
		/// </summary>
		void Release();

		/// <summary>
		/// Map description of the database.
		/// </summary>
		LanraVia.Db.MapItem MapInfo { get; }
	}
}
