/*
 * Wraps a folder path as a mark-like item so a folder can sit in a Selection beside other marks.
 * Create builds a one-item selection from a path, and ParentFolder wraps the containing directory,
 * passing along the same IDbOperations. CopyMoveFiles sends each selected source path to that
 * operations object, with this folder as the target. Save rewrites the stored path from the edited
 * Name. Many map and geometry members only store a value or return a default.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;
using LanraVia.Localization;
using System.Runtime.CompilerServices;

namespace LanraVia.Db
{
    public class FolderEx : IMarkEx, IComparable
    {
        /// <summary>
        /// Underlying mark: its Source holds the folder's full path and its Name the display name,
        /// read by ParentFolder, Save, ToString and CompareTo.
        /// </summary>
        IMark _me;
        /// <summary>
        /// Handed on to each FolderEx that ParentFolder creates, so copies and moves from any of
        /// them use the same database operations.
        /// </summary>
        IDbOperations _dbOperations;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Selection Create(string path, IDbOperations dboperations)
        {
            // The collection initializer adds exactly one FolderEx, whose FolderItem has only
            // Source set to the given path.
            return new Selection()
            {
                new FolderEx(new FolderItem() { Source = path }, dboperations)
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FolderEx(FolderItem folder, IDbOperations dboperations)
        {
            _dbOperations = dboperations;
            Mark = folder;
        }

        /// <summary>
        /// Returns Folder whatever the state; it is virtual, so a subclass can report another type.
        /// </summary>
        public virtual EnumsConsts.eDatatypes Datatype
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EnumsConsts.eDatatypes.Folder; }
        }

        public IMarkEx ParentFolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // GetDirectoryName drops the last segment, so "C:\Data\Trips" gives "C:\Data"; for
                // a root path it returns null, which becomes the new wrapper's Source.
                string path = Path.GetDirectoryName(this.Mark.Source);
                return new FolderEx(new FolderItem() { Source = path },_dbOperations);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task CopyMoveFiles(Selection source_selection, bool movefile, bool duplicate)
        {
            string destinationpath = this.Mark.Source;
            foreach (var more in source_selection)
            {
                string sourcepath = more.Mark.Source;
                if (String.IsNullOrEmpty(sourcepath))
                {
                    // A null or empty Source ends the whole loop, so items after it are skipped,
                    // while earlier items have already been copied or moved.
                    break;
                }
                var name = Path.GetFileNameWithoutExtension(sourcepath);
                var extension = Path.GetExtension(sourcepath);
                if (duplicate) // In this case we really need to duplicate it
                {
                    // For example, "Trip.db" with duplicate set becomes "Trip " plus the localized
                    // duplicate text plus ".db" in the target folder.
                    name += " " + AppResources.TextDuplicate;
                }
                var destinationfile = Path.Combine(destinationpath, name + extension);
                // movefile is passed straight through, so one loop serves both copy and move;
                // without duplicate, the destination keeps the source file name.
                _dbOperations.CopyDb(sourcepath, destinationfile, movefile);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task Save(bool full_save)
        {
            // Handle the renamed file
            string filepath = Path.Combine(Path.GetDirectoryName(Mark.Source), Mark.Name);
            // The comparison ignores case, so a Name that differs only in letter case leaves
            // Source unchanged. For example, Source "C:\Maps\old" with Name "New" gives
            // "C:\Maps\New", which differs, so Source is replaced. full_save is not read.
            if (Extensions.EqualCaseInvariant(filepath, Mark.Source) == false)
            {
                try
                {
                    Mark.Source = filepath;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public bool IsReadOnly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        public IMark Mark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _me; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _me = value; }
        }

        public ViewModel Viewmodel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public Segments Track
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public LocationArea BoundingBox
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _boundingbox;
            }
        }
        readonly LocationArea _boundingbox;

        public VectorMap VectorMap {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public bool Hidden
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public string Name2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

		public bool NeedRecalc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public long ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public LocationVector Vector
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public IMarkEx Clone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        /// <summary>
        /// Startpoint always gives a default Coordinate and SetVectorStart ignores its argument;
        /// MouseHit likewise returns a default and discards writes.
        /// </summary>
        public Coordinate Startpoint { [MethodImpl(MethodImplOptions.NoInlining)]get { return default(Coordinate); } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVectorStart(Coordinate coo)
        {
        }

        public MouseHit MouseHit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return default(MouseHit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // ToString and CompareTo both use Mark.Name, so sorting orders folders by name under
            // string.CompareTo's culture-sensitive rules.
            return Mark.Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(object obj)
        {
            // The argument is cast to IMarkEx; any other object gives null and the
            // next line throws NullReferenceException.
            IMarkEx other = obj as IMarkEx;
            return this.Mark.Name.CompareTo(other.Mark.Name);
        }
    }
}
