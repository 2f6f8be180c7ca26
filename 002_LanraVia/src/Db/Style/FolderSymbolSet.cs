/*
 * Builds a symbol set from image files found under a folder and all of its subfolders. The
 * constructor stores the folder and uses its full path as the set's name. Symbols scans the folder
 * on first read and caches the list. Refresh drops that cache and rescans at once. Each file
 * becomes one symbol, numbered by its position in the sorted path list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanraVia.Db.Style;
using LanraVia.Files;

namespace LanraVia.Db.Style
{
    public class FolderSymbolSet : SymbolSet
    {
        readonly string _resourceid;
        string _name;
        string _folder;
        List<Symbol> _symbols;
        /// <summary>
        /// The set is offered for waypoints, route waypoints and drawing entities only.
        /// </summary>
        private readonly EnumsConsts.eDatatypes _suitableForDatatypes = EnumsConsts.eDatatypes.Waypoint |
                                                                        EnumsConsts.eDatatypes.RouteWP |
                                                                        EnumsConsts.eDatatypes.DrawingEntity;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FolderSymbolSet(string folder)
        {
            this._folder = folder;
            // GetFullPath resolves a relative folder against the current directory once, here, so
            // the name stays fixed if the current directory changes later.
            this._name = System.IO.Path.GetFullPath(folder);
        }

        public override bool HasOptions { [MethodImpl(MethodImplOptions.NoInlining)] get { return true; } }
        public override string Name { [MethodImpl(MethodImplOptions.NoInlining)] get { return _name; } }
        public override string ResourceId { [MethodImpl(MethodImplOptions.NoInlining)] get { return _resourceid; } }
        public override EnumsConsts.eDatatypes SuitableForDatatypes { [MethodImpl(MethodImplOptions.NoInlining)] get { return _suitableForDatatypes; } }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Refresh()
        {
            _symbols = null;
            // Reading the property forces the rescan now instead of on the next access.
            var x = Symbols;
        }
        public override List<Symbol> Symbols
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_symbols == null)
                {
                    List<string> result = new List<string>();
                    // One recursive search runs for each symbol extension, and the matches are
                    // collected into one list.
                    foreach (var ext in Filetypes.DialogExtensions(Subtype.Symbol))
                    {
                        // A missing or inaccessible folder makes this throw; it then adds no
                        // files.
                        try
                        {
                            var filenames = System.IO.Directory.GetFiles(_folder, "*" + ext, System.IO.SearchOption.AllDirectories);
                            result.AddRange(filenames);
                        }
                        catch (System.IO.IOException)
                        {
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                    }
                    // Sorting by full path fixes the numbering, so a file added to the folder
                    // shifts the ids of all files that sort after it.
                    result.Sort();
                    // The id is the list index cast to short. The name is the file name without
                    // its extension, and the path is converted with Rootfolder.ToQvmPath.
                    _symbols = result.Select((f, i) => new Symbol((short)i, System.IO.Path.GetFileNameWithoutExtension(f), Rootfolder.ToQvmPath(f), "", "")).ToList();
                }
                return _symbols;
            }
        }
    }
}
