/*
 * Stores and reads render themes in the RenderThemes table, where each row holds a name, an icon
 * blob and the theme XML. Reads go through GetAllRenderThemes, which keeps only rows whose XML
 * RenderThemeEx accepts. The lookup, export, import and insert-or-update paths all work on that
 * list. RenderThemeForPois combines the Styles table with the first such theme into a
 * RenderThemeEx, built once and cached for POI symbols and categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SQLite;
using LanraVia.Localization;
using LanraVia.Cyterix.Xml.MapsForge;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using LanraVia.Portal;
using LanraVia.Geo;
using LanraVia.Pois;

namespace LanraVia.Cyterix
{
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
    {

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddRenderTheme(RenderTheme theme)
        {
            var cmd = "";
            object[] args;
            // Looks the name up without falling back to a default. A miss inserts a new row; a hit
            // updates icons and XML under the same name.
            if (GetRenderTheme(theme.Name, false) == null)
            {
                cmd = "INSERT INTO RenderThemes VALUES (?,?,?)";
                args = new object[] { theme.Name, theme.Icons, theme.Xml };
            }
            else
            {
                cmd = "UPDATE RenderThemes SET Icons=?, Xml=? WHERE Name=?";
                args = new object[] { theme.Icons, theme.Xml, theme.Name };
            }
            _connection.Execute(cmd, args);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddTagmapping(string xml, string name)
        {
            try
            {
                var cmd = "INSERT INTO RenderThemes VALUES (?,?,?)";
                // Stored with null icons. Any failure, such as a name already in use, is ignored.
                var args = new object[] { name, null, xml };
                _connection.Execute(cmd, args);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Puts "__&lt;theme&gt;.xml" in place of the database file's extension. For example,
        /// a.cyterix becomes a__night.xml. Replace changes every occurrence of the extension text
        /// in the path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetFilenameForEditingRenderTheme(string renderthemenmame)
        {
            var ext = System.IO.Path.GetExtension(_connection.DatabasePath);
            return _connection.DatabasePath.Replace(ext, "__" + renderthemenmame + ".xml");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExportRenderTheme(Stream writestream, string renderthemenmame)
        {
            // Writes nothing when the name is unknown.
            var rt = GetRenderTheme(renderthemenmame, false);
            if (rt != null)
            {
                HelperX.CopyStringStream(rt.Xml, writestream);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImportRenderTheme(Stream readstream, string renderthemenmame)
        {
            // Only an existing theme is replaced: its XML is swapped for the stream's text while
            // its icons stay, and AddRenderTheme then takes the update branch.
            var rt = GetRenderTheme(renderthemenmame, false);
            if (rt != null)
            {
                rt.Xml = HelperX.CopyStringStream(readstream);
                AddRenderTheme(rt);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<RenderTheme> GetAllRenderThemes()
        {
            // Each call re-reads the whole table and drops rows whose XML fails the validity
            // check.
            var themes = _connection.QueryVec<RenderTheme>("SELECT * FROM  RenderThemes").Where(rt=>RenderThemeEx.IsValidRendertheme(rt.Xml)).ToList();

            //workaround for bug in v3.0.2 tro remove redundant copies of icons
            if (themes.Count>1)
            {
                // When there are several themes and exactly one has an icon blob longer than 10
                // bytes, that blob is given to every theme in the returned list. The table itself
                // is not changed.
                var themeswith = themes.Where(r => r.Icons.Length > 10).ToList();
                if (themeswith.Count == 1)
                {
                    foreach (var theme in themes)
                    {
                        theme.Icons = themeswith.FirstOrDefault().Icons;
                    }
                }
               
            }
            return themes;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> GetAllRenderThemeNames()
        {
            return GetAllRenderThemes().Select(rt=>rt.Name).ToList();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RenderTheme GetRenderTheme(string renderthemenmame, bool default_if_null)
        {
            var themes = GetAllRenderThemes();
            // With no name, the first theme is returned, or null if there is none.
            if (string.IsNullOrEmpty(renderthemenmame))
            {
                return themes.FirstOrDefault();
            }

            foreach (var theme in themes)
            {
                // Names must match exactly, including case.
                if (theme.Name == renderthemenmame)
                {
                    return theme;
                }
            }

            // For an unknown name the result is null when default_if_null is false, otherwise the
            // first theme.
            if (!default_if_null)
            {
                return null;
            }
            return themes.FirstOrDefault();

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        RenderThemeEx GetRenderThemeEx()
        {
            var styles = GetAllStyles();
            return new RenderThemeEx(styles);
        }

        public RenderThemeEx RenderThemeForPois
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Built on first access and then reused, so styles or themes changed later are not
                // picked up by this instance.
                if (_rt == null)
                {
                    _rt = GetRenderThemeEx();
                    var theme = GetAllRenderThemes().FirstOrDefault();
                    _rt.SetRenderTheme(theme);
                }
                return _rt;
            }
        }
    }
}
