/*
 * Wraps a FileItem that describes a database file and ties it to a ViewModel and an IDbOperations
 * service, which does the copying, opening and read-only changes on disk. The static Create
 * helpers each build a one-item Selection. One starts from a path and opens the database, the
 * other starts from an already open view model. Save renames the file by copying it to a path
 * built from Mark.Name. ReadFileAsBytes fills Data and Filename and WriteBytesToFile writes them
 * out, so a write needs a prior read. Display and sorting use Mark.Name.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanraVia.Files;
using System.IO;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Cyterix;

namespace LanraVia.Db
{
    public class FileEx:IMarkEx,IComparable
    {
        private IDbOperations _dbOperations;
        public IMark Mark { get; set; }
        public byte[] Data { get; set; }
        public string Filename { get; set; }

        public static Selection Create(string file, IDbOperations dboperations)
        {
            // Only Source is set on the item, and the view model comes from opening the database
            // at that path.
            var dfe = new FileEx(new FileItem { Source = file }, dboperations.OpenDatabase(file), dboperations);
            return new Selection {dfe as IMarkEx};
        }

        public static Selection Create(ViewModel viewmodel, IDbOperations dboperations)
        {
            // Name and path come from the view model, and file properties are read from that path.
            var dfe = new FileEx(new FileItem {Source = viewmodel.Path, Name = viewmodel.Name, Properties = new FileProperties(viewmodel.Path)}, viewmodel, dboperations);
            return new Selection {dfe as IMarkEx};
        }

        public FileEx(FileItem file, ViewModel viewmodel, IDbOperations dboperations = null)
        {
            Mark = file;
            Viewmodel = viewmodel;
            _dbOperations = dboperations;
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get
            {
                // A file with an external data provider counts as a cloud file, and any other file
                // counts as a local database.
                if ((Mark as FileItem).ExternalDataProvider != null)
                    return EnumsConsts.eDatatypes.CloudFile;
                else
                    return EnumsConsts.eDatatypes.Database;
            }
        }

        public IMarkEx ParentFolder
        {
            // A new FolderEx for the directory of Source is built on every read and shares this
            // object's database operations.
            get { return new FolderEx(new FolderItem {Source = Path.GetDirectoryName(Mark.Source)}, _dbOperations) ; }
        }

        public void CopyMoveFile(string newpathname, bool movefile)
        {
            _dbOperations.CopyDb(Mark.Source, newpathname, movefile);
        }

        public async Task Save(bool full_save)
        {
            try
            {
                // The new path keeps the folder and extension of Source but takes Mark.Name. For
                // example, "/data/a.db" with Name "b" gives "/data/b.db". Source is updated only
                // when CopyDb reports success, so after a failed copy it still names the old file.
                var folder = Path.GetDirectoryName(Mark.Source);
                var ext = Path.GetExtension(Mark.Source);
                var newpath = Path.Combine(folder, Mark.Name + ext);
                if (Mark.Source != newpath)
                {
                    if (_dbOperations.CopyDb(Mark.Source, newpath))
                        Mark.Source = newpath;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The flag is set on the in-memory properties first, then on the file through the database
        /// operations.
        /// </summary>
        public void SetReadonly(bool read_only)
        {
            ((Mark as FileItem)).Properties.ReadOnly = read_only;
            _dbOperations.SetReadonly(Mark.Source, read_only);
        }

        public bool IsReadOnly
        {
            // A file whose properties are missing is treated as read-only.
            get => ((Mark as FileItem)).Properties == null || ((Mark as FileItem)).Properties.ReadOnly;
        }

        public void ReadFileAsBytes()
        {
            try
            {
                var path = ((Mark as FileItem)).Properties?.LocalPathFile;
                if (File.Exists(path))
                {
                    // Runs only when the local file exists: the view model's connection is
                    // disposed, then the name and raw bytes are taken from that path.
                    Viewmodel.GetConenction().Dispose();
                    Filename = Path.GetFileName(path);

                    Data = File.ReadAllBytes(path);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public string WriteBytesToFile(string infolder)
        {
            try
            {
                // Any directory part of Filename is dropped, so the file always lands directly in
                // infolder. An existing file raises an error instead of being overwritten, and the
                // full written path is returned.
                var filename = Path.GetFileName(Filename);
                var file = Path.Combine(infolder, filename);
                if (File.Exists(file))
                {
                    throw new Exception(AppResources.MessageFileExists + "\n" + filename);
                }

                File.WriteAllBytes(file, Data);
                return file;
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        [JsonIgnore]
        public ViewModel Viewmodel { get; set; }
        [JsonIgnore]
        public Segments Track { get; set; }
        [JsonIgnore]
        public LocationArea BoundingBox { get; }
        [JsonIgnore]
        public VectorMap VectorMap
        {
            get; set;
        }

        [JsonIgnore]
        public bool Hidden { get; set; }
        [JsonIgnore]
        public string Name2 { get; set; }
        [JsonIgnore]
        public bool NeedRecalc { get; set; }
        [JsonIgnore]
        public long ID { get; set; }

        [JsonIgnore]
        public LocationVector Vector { get; set; }
        [JsonIgnore]
        public MouseHit MouseHit { get; set; }

        public IMarkEx Clone
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public Coordinate Startpoint
        {
            // A file has no location, so there is no start point and SetVectorStart does nothing.
            get { return null; }
        }

        public void SetVectorStart(Coordinate coo)
        {
            
        }

        public override string ToString()
        {
            return Mark.Name;
        }

        /// <summary>
        /// The other object is cast to IMarkEx, so comparing against any other type fails with a null
        /// reference.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }
    }
}
