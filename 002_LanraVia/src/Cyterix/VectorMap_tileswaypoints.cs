/*
 * Manages a Keys table that records which keys a POI cache file already holds, and clears that
 * cache. Keys are stored as single text rows with a case-insensitive index. When the connection is
 * null, PoiCacheHasKey returns false and PoiCacheAddKey does nothing. PoiCacheCreateRulePoi
 * registers an icon as a POI style through CreateRulePoi, so the builder lists set up by
 * CreateNewWithMarkex must exist first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using LanraVia.Localization;
using LanraVia.Cyterix.Xml.MapsForge;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using LanraVia.Db;
namespace LanraVia.Cyterix
{
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
    {
        public class Keys
        {
            public string Key { get; set; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PoiCacheCreateKeyTable()
        {
            string tablename = "Keys";
            string fieldname = "Key";
            string collate = "COLLATE NOCASE";

            // This is a plain CREATE TABLE, so it fails on a file that already has Keys; only the
            // index uses IF NOT EXISTS.
            var cmd = "CREATE TABLE " + tablename + "(Key     TEXT )";
            _connection.Execute(cmd);

            cmd = "CREATE INDEX IF NOT EXISTS " + tablename + "_" + fieldname + " ON " + tablename + "(" + fieldname + " " + collate + ") ";
            _connection.Execute(cmd);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool PoiCacheHasKey(string key)
        {
            string cmd = "SELECT * FROM [Keys] WHERE key=?";
            var args = new object[] { key };
            // Any row equal to the key counts as present.
            var cached_key = _connection?.Query<Keys>(cmd, false, args).FirstOrDefault();
            return cached_key != null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PoiCacheAddKey(string key)
        {
            string cmd = "INSERT INTO Keys VALUES (?)";
            _connection?.Execute(cmd, key);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PoiCacheCreateRulePoi(string iconname, byte[] icon)
        {
            // Builds a waypoint that carries only the icon name as Symbol and a Flagstyle of 2,
            // which is all CreateRulePoi reads to make or reuse a style.
            var wp = new Db.Waypoint() { Symbol = iconname, Flagstyle = 2 };
            CreateRulePoi(wp, icon);
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearCache()
        {
            try
            {
                // Empties keys and POIs together with their R-tree boxes, then VACUUM shrinks the
                // file. A failure ends the sequence silently and leaves the earlier deletes in
                // place.
                var cmds = new List<string>();
                cmds.Add("DELETE FROM Keys");
                cmds.Add("DELETE FROM Pois");
                cmds.Add("DELETE FROM Pois_bb");
                cmds.Add("VACUUM");
                foreach (var cmd in cmds)
                {
                    _connection.Execute(cmd);
                }
            }
            catch (Exception ex)
            {

            }
        }

    }
}
