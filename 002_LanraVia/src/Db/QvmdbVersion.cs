using System.Linq;
using System.Runtime.CompilerServices;
using SQLite;

namespace LanraVia.Db
{
	internal class QvmdbVersion
	{
		/// <summary>
		/// Write The QvMap version to the sqlite file for future use, 
		/// be aware that it is also using the PRAGMA user_version of the sqlite file
		/// </summary>
		/// <param name="conn"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteVersion(global::SQLite.SQLiteConnectionEx conn)
		{
			// This number must match the one CheckVersion accepts as current; the two literals
			// have to change together.
			int version = 20012;
			conn.Execute("PRAGMA user_version=" + version);
		}

		/// <summary>
		/// Check the internally saved version in case somebody uses it in a later version.
		/// Version checks are important for sqlite compat. issues.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool CheckVersion(global::SQLite.SQLiteConnectionEx conn, out bool isnewdb, out string cantusereason )
		{
			isnewdb = false;
			cantusereason = "";
			try
			{
				// A file with no tables counts as new and skips every version check.
				if (conn.GetTableCounts() == 0)
				{
					isnewdb = true;
					return true;
				}
				
				

				// The version is read from SQLite's user_version header field, which is 0 when it
				// has never been set.
				int dbversion = conn.ExecuteScalar<int>("PRAGMA user_version");

				//The current running version
				if( dbversion == 20012)  return true;
				//This has always the latest version form the Tasklist. Mappack does not need a version.
				if (conn.DatabasePath.ContainsCaseInvariant("projections.qvmdb")) return true;
				// These file types are accepted whatever their stored version, before the
				// read-only and too-new checks run.
				if (conn.DatabasePath.EndsWithCaseInvariant(".poi")) return true;
				if (conn.DatabasePath.EndsWithCaseInvariant(".cyterix")) return true;

				// A read-only file that is not at the current version is rejected even when it is
				// older, because the upgrade below has to write to it.
				if (conn.IsReadOnly)
				{
					cantusereason = $"CheckVersion: The db needs upgrade, but is write-protected: {System.IO.Path.GetFileName(conn.DatabasePath)}, version is {dbversion}.";
					return false;
				}

				// A newer file version is rejected rather than opened by this app.
				if (dbversion > 20012)
				{
					cantusereason = $"CheckVersion: The internal version of {System.IO.Path.GetFileName(conn.DatabasePath)} is {dbversion} and incompatible with this app-version.\nPlease update your app to the latest version.";
					return false;
				}
				//This will add missing tables :
				var tables = conn.GetTables().ToList();
				// Only tables that already exist are passed to CreateTable, so sqlite-net adds
				// their missing columns; absent tables are not created.
				foreach(var t in tables)
				{
                    
					string tablename = t.name;
					switch(tablename)
					{
						case nameof(Db.Waypoint): conn.CreateTable< Db.Waypoint>(); break;
						case nameof(Db.Track)   : conn.CreateTable< Db.Track>();    break;
						case nameof(Db.Trackpoint): conn.CreateTable< Db.Trackpoint>();    break;
						case nameof(Db.Route)   : conn.CreateTable< Db.Route>();    break;
						case nameof(Db.RouteWaypoint): conn.CreateTable<Db.RouteWaypoint>();    break;
							
						case nameof(Db.MapItem) : conn.CreateTable<Db.MapItem>(); break;
							
						case nameof(Db.Project)    : conn.CreateTable<Db.Project>(); break;
						case nameof(Db.ProjectItem): conn.CreateTable<Db.ProjectItem>(); break;
							
						case nameof(Db.Categorie)  : conn.CreateTable<Db.Categorie>(); break;
						case nameof(Db.Photo)      : conn.CreateTable<Db.Photo>(); break;
                            
					}
				}
				// The current version is stamped only after the table upgrades have run without
				// throwing.
				WriteVersion(conn);
                
				return true;
			}
			catch (System.Exception ) 
			{
				throw;
			}
		}
	}
}
