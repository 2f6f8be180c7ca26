/*
 * A FolderItem subtype that adds only a parameterless constructor.
 */
namespace LanraVia.Db
{
    public class GpsDeviceListItem : FolderItem
    {
        /// <summary>
        /// c-tor
        /// </summary>
        public GpsDeviceListItem()
        {
        }
    }
}
