/*
 * Plain data classes that Newtonsoft.Json fills from OneDrive (Microsoft Graph) JSON replies.
 * Rootobject is one page of a folder listing, and its value array holds one Value per drive item.
 * The nested types carry the creator, modifier, parent, folder, sharing and file-hash details of
 * each item. createuploadsession_answer holds the reply to an upload-session request. The classes
 * define only shapes, with no behaviour of their own.
 */
using System;
using Newtonsoft.Json;
namespace ZensaLix.Cloud.OneDriveJson
{
    public class Rootobject
    {
        public string odatacontext { get; set; }
        public Value[] value { get; set; }
    }
    /// <summary>
    /// Holds one drive item. GetFiles keeps the whole object as the foreign source of a
    /// FileProperties, and Download and Delete later cast it back and use its id (and name) to
    /// build item URLs. Upload also parses the finished-upload reply into this type, only to read
    /// name.
    /// </summary>
    public class Value
    {
        public DateTime createdDateTime { get; set; }
        public string cTag { get; set; }
        public string eTag { get; set; }
        public string id { get; set; }
        public DateTime lastModifiedDateTime { get; set; }
        public string name { get; set; }
        public long size { get; set; }
        public string webUrl { get; set; }
        public Createdby createdBy { get; set; }
        public Lastmodifiedby lastModifiedBy { get; set; }
        /// <summary>
        /// Holds the containing drive and folder of the item, as returned by the listing's
        /// parentReference selection in GetFiles.
        /// </summary>
        public Parentreference parentReference { get; set; }
        public Filesysteminfo fileSystemInfo { get; set; }
        public Folder folder { get; set; }
        public Specialfolder specialFolder { get; set; }
        public Shared shared { get; set; }
        public string description { get; set; }
        public string microsoftgraphdownloadUrl { get; set; }
        public File file { get; set; }
    }

    public class Createdby
    {
        public User user { get; set; }
        public Application application { get; set; }
    }

    public class User
    {
        public string displayName { get; set; }
        public string id { get; set; }
    }

    public class Application
    {
        public string displayName { get; set; }
        public string id { get; set; }
    }

    public class Lastmodifiedby
    {
        public User1 user { get; set; }
        public Application1 application { get; set; }
        public Device device { get; set; }
    }

    public class User1
    {
        public string displayName { get; set; }
        public string id { get; set; }
    }

    public class Application1
    {
        public string displayName { get; set; }
        public string id { get; set; }
    }

    public class Device
    {
        public string id { get; set; }
    }

    public class Parentreference
    {
        public string driveId { get; set; }
        public string driveType { get; set; }
        public string id { get; set; }
        public string path { get; set; }
    }

    public class Filesysteminfo
    {
        public DateTime createdDateTime { get; set; }
        public DateTime lastModifiedDateTime { get; set; }
    }

    public class Folder
    {
        public int childCount { get; set; }
        public View view { get; set; }
    }

    public class View
    {
        public string viewType { get; set; }
        public string sortBy { get; set; }
        public string sortOrder { get; set; }
    }

    public class Specialfolder
    {
        public string name { get; set; }
    }

    public class Shared
    {
        public string scope { get; set; }
        public Owner owner { get; set; }
    }

    public class Owner
    {
        public User2 user { get; set; }
    }

    public class User2
    {
        public string displayName { get; set; }
        public string id { get; set; }
    }

    public class File
    {
        public string mimeType { get; set; }
        public Hashes hashes { get; set; }
    }

    public class Hashes
    {
        public string sha1Hash { get; set; }
    }

    /// <summary>
    /// Reply to the createUploadSession call in Upload. Upload sends the whole file to uploadUrl in
    /// a single PUT, so one session covers the entire upload.
    /// </summary>
    public class createuploadsession_answer
    {
        public string odatacontext { get; set; }
        public string uploadUrl { get; set; }
        public DateTime expirationDateTime { get; set; }
        public string[] nextExpectedRanges { get; set; }
    }

}
