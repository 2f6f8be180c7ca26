using System.IO;
using System.Threading.Tasks;

namespace LanraVia.Portal.Petrol
{
    /// <summary>
    /// Downloads from the OpenStreetMap API for building the station lists.
    /// </summary>
    public static class Osm
    {
        /// <summary>
        /// Stores the OSM way with this id, with its nodes, as dir/id.json; an existing file is
        /// kept, so a broken run can be repeated. False when the download failed.
        /// </summary>
        public static async Task<bool> PutInDirAsync(string dir, string id)
        {
            var file = Path.Combine(dir, id + ".json");
            if (File.Exists(file)) return true;

            var result = await HelperWeb.DownloadAsyncResult("https://api.openstreetmap.org/api/0.6/way/" + id + "/full.json", HelperWeb.eWhat.text);
            if (!result.IsOk) return false;

            Directory.CreateDirectory(dir);
            File.WriteAllText(file, result.ResultAsString);
            return true;
        }
    }
}
