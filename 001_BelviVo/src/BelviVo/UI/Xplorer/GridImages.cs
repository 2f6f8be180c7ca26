/*
 * Chooses the small bitmap shown next to each item in the explorer grids, based on the item's
 * runtime type, a data type enum, a file extension, a connection type or a load state. Type checks
 * run in a fixed order, so the first match wins. Most branches resolve to a named icon through
 * IconFactory.GetXplorerBitmap; waypoints, routes, tracks and route waypoints use the style
 * factory instead, and photos load a thumbnail. File-item icons are composed from a base name plus
 * read-only and state suffixes, optionally merged with an overlay, and kept in a static cache
 * keyed by that composed name.
 */
using System.IO;
using Eto.Drawing;
using Eto;
using LanraVia;
using LanraVia.Files;
using LanraVia.Db;
using static LanraVia.Db.EnumsConsts;
using LanraVia.Gps;
using static BelviVo.QvxApp;
using BelviVo.UI.Icons;
using LanraVia.Dems;
using LanraVia.Pois;
using LanraVia.Maps;
using System;
using QvxPhotos;

namespace BelviVo.UI.Xplorer
{
    public class GridImages
    {

        private static ObjectCache<string, Image> _mergeImagesCache = new ObjectCache<string, Image>();

        /// <summary>
        /// Takes the item's default image and merges the bitmap named by overlayicon on top of it;
        /// the default is cast to Bitmap for the merge.
        /// </summary>
        public static Image GetImageFromState(IMark listDataItem, string overlayicon)
        {
            Image icon = GetDefaultImageIfNoIconOrExt(listDataItem);
            Bitmap statusimage = IconFactory.GetXplorerBitmap(overlayicon);
            return StyleFactory.MergeIconOnImage(icon as Bitmap, statusimage);
        }

        private static ObjectCache<string, Image> _cache = new ObjectCache<string, Image>();

        /// <summary>
        /// Looks up an icon named "fi:" followed by the file extension with Consts.DOT removed, and
        /// falls back to the bare "fi:" icon when GetXplorerBitmap returns null for that extension.
        /// </summary>
        public static Image GetImageFromExt(FileProperties file)
        {
            string ext = Path.GetExtension(file.Name).Replace(Consts.DOT, "");

            var image = IconFactory.GetXplorerBitmap("fi:" + ext);
            if (image == null)
                image = IconFactory.GetXplorerBitmap("fi:");
            return image;

        }

        /// <summary>
        /// The checks are ordered: a route with flag bit 4096 set gets the API icon before the
        /// general route case, and anything unmatched falls through to the type-based default.
        /// </summary>
        public static Image GetDefaultImageIfNoIconOrExt(IMark item)
        {
            if (item is Categorie)
                return GridImages.GetDefaultImageForDataType(DbItemState.Normal, (item as Categorie).Datatype);

            if (item is FileItem)
                return GetImageForFileItem(DbItemState.Normal, item, null);

            if (item is Route && HelperX.IsFlagSet(item.Flags, 4096))
                return IconFactory.GetXplorerBitmap("md:ic_api_24px.png");

            if (item is Waypoint || item is Route || item is Track)
            {
                // Styled items take their bitmap from their own mark style with size argument 16
                // rather than from a fixed icon name.
                return QvxApp.StyleFactory.GetBitmap(item as IMarkStyle, 16);
            }

            if (item is Photo)
                return HelperPhotos.LoadThumb(item as Photo, QvxApp.Settings.PhotoSettings.ListThumbnailSize);

            if (item is RouteWaypoint)
            {
                return QvxApp.StyleFactory.GetBitmap(item as IMarkStyle, 16);
            }

            if (item is IGpsDataProvider)
            {
                return IconFactory.GetXplorerBitmap("md:ic_gps_24px.png");
            }

            return GridImages.GetDefaultImageForDataType(DbItemState.Normal, item);
        }

        /// <summary>
        /// The itemstate argument does not affect the result; only the item's runtime type chooses
        /// the icon.
        /// </summary>
        public static Image GetDefaultImageForDataType(DbItemState itemstate, IMark item)
        {
            // Within map items, the order of checks decides the icon when more than one applies:
            // cyterix first, then DEM, then POI, then the plain map icon.
            if (item is MapItem)
            {

                if ((item as MapItem).IsCyterix)
                {
                    return IconFactory.GetXplorerBitmap("md:map_small.png");
                }
                if (DemTools.IsDem(item))
                {
                    return IconFactory.GetXplorerBitmap("md:ic_grid_on_24px.png");
                }
                if (PoiManager.IsPoi(item))
                {
                    return IconFactory.GetXplorerBitmap("md:ic_place_white.png");
                }
                

                return IconFactory.GetXplorerBitmap("md:md_map.png");
            }
            else if (item is Waypoint)
                return IconFactory.GetXplorerBitmap("md:md_place.png");
            else if (item is Route)
                return IconFactory.GetXplorerBitmap("md:md_linear.png");
            else if (item is Track)
                return IconFactory.GetXplorerBitmap("md:md_tracks.png");
            else if (item is Drawing)
                return IconFactory.GetXplorerBitmap("md:md_image.png");
            else if (item is Project)
                return IconFactory.GetXplorerBitmap("md:md_project.png");
            return IconFactory.GetXplorerBitmap("md:md_marker.png");

        }

        /// <summary>
        /// Unlike the overload that takes a DbItemState, this one maps FileItem to the place icon
        /// instead of the sd-card icon; every other case matches.
        /// </summary>
        public static Image GetDefaultImageForDataType(eDatatypes datatype)
        {
            switch (datatype)
            {
                case eDatatypes.Mapitem:
                    return IconFactory.GetXplorerBitmap("md:md_map.png");
                case eDatatypes.Waypoint:
                    return IconFactory.GetXplorerBitmap("md:md_place.png");
                case eDatatypes.Route:
                    return IconFactory.GetXplorerBitmap("md:md_linear.png");
                case eDatatypes.Track:
                    return IconFactory.GetXplorerBitmap("md:md_tracks.png");
                case eDatatypes.Project:
                    return IconFactory.GetXplorerBitmap("md:md_project.png");
                case eDatatypes.Drawing:
                    return IconFactory.GetXplorerBitmap("md:md_image.png");
                case eDatatypes.Photo:
                    return IconFactory.GetXplorerBitmap("md:md_photo.png");
                case eDatatypes.FileItem:
                    return IconFactory.GetXplorerBitmap("md:md_place.png");
                default:
                    return IconFactory.GetXplorerBitmap("md:md_marker.png");
            }
        }

        public static Image GetDefaultImageForDataType(DbItemState itemstate, eDatatypes datatype)
        {
            switch (datatype)
            {
                case eDatatypes.Mapitem:
                    return IconFactory.GetXplorerBitmap("md:md_map.png");
                case eDatatypes.Waypoint:
                    return IconFactory.GetXplorerBitmap("md:md_place.png");
                case eDatatypes.Route:
                    return IconFactory.GetXplorerBitmap("md:md_linear.png");
                case eDatatypes.Track:
                    return IconFactory.GetXplorerBitmap("md:md_tracks.png");
                case eDatatypes.Project:
                    return IconFactory.GetXplorerBitmap("md:md_project.png");
                case eDatatypes.Drawing:
                    return IconFactory.GetXplorerBitmap("md:md_image.png");
                case eDatatypes.Photo:
                    return IconFactory.GetXplorerBitmap("md:md_photo.png");
                case eDatatypes.FileItem:
                    return IconFactory.GetXplorerBitmap("md:md_sdcard.png");
                default:
                    return IconFactory.GetXplorerBitmap("md:md_marker.png");
            }
        }

        /// <summary>
        /// Example: a read-only file in the Open state gives SPECIALICON_FILE + "_ro_opn"; in the
        /// Error state the read-only part is dropped, giving SPECIALICON_FILE + "_err".
        /// </summary>
        public static Image GetImageForFileItem(DbItemState itemstate, IMark item, string iconname)
        {
            // item is cast to FileItem and then read for Properties, so callers pass a FileItem or
            // a subtype.
            FileItem fileitem = item as FileItem;

            // The first matching test wins: GPS device, then folder, otherwise plain file.
            string icon = item is GpsDevice ? Consts.SPECIALICON_GPS : (item is FolderItem ? Consts.SPECIALICON_FOLDER : Consts.SPECIALICON_FILE);

            string isro = (fileitem.Properties != null && fileitem.Properties.ReadOnly) ? "_ro" : "";
            string isopen = string.Empty;

            if (itemstate == DbItemState.Error)
            {
                isopen = "_err";
                isro = "";
            }
            else if (itemstate == DbItemState.Open)
                isopen = "_opn";

            string drawicon = icon + isro + isopen;

            // The overlay name is part of the key, so the same base icon with different overlays
            // is cached as separate images; a null iconname adds nothing to the key.
            string drawiconkey = drawicon + iconname;

            // Each composed image is built once and reused from the static cache on later calls
            // with the same key.
            if (!_cache.ContainsKey(drawiconkey))
            {
                Bitmap icondraw = IconFactory.GetXplorerBitmap(drawicon);

                if (!string.IsNullOrEmpty(iconname))
                {
                    Bitmap overlayimage = IconFactory.GetXplorerBitmap(iconname);
                    Bitmap mergedimage = QvxApp.StyleFactory.MergeIconOnImage(icondraw, overlayimage);

                    _cache.AddItem(drawiconkey, mergedimage);
                }
                else
                {
                    _cache.AddItem(drawiconkey, icondraw);
                }
            }

            return _cache[drawiconkey];
        }

        /// <summary>
        /// The name is built from a connection-type prefix plus "_err" or "_opn", except that a prefix
        /// which is already a full icon file name is used as it is; a type matched by
        /// none of the branches leaves only the state suffix.
        /// </summary>
        public static Image GetImageForLacation(DbItemState itemstate, IMark item)
        {
            Connection conn = item as Connection;

            string pre_iconstart = string.Empty;
            if (conn.Connectiontype == ConnectionType.Mbtiles)
            {
                pre_iconstart = "ic_sqlite_24px.png";
            }
            else if (conn.Connectiontype == ConnectionType.Local)
            {
                pre_iconstart = "md:md_sdcard.png";
            }
            else if (conn.IsCloudOrFtp)
                pre_iconstart = "cl:";



            string pre_isro = string.Empty;

            string pre_isopen = string.Empty;

            if (itemstate == DbItemState.Error)
                pre_isopen = "_err";
            else if (itemstate == DbItemState.Open)
                pre_isopen = "_opn";

            // Example: a local connection keeps "md:md_sdcard.png" whatever the state, while a
            // cloud or FTP connection in the Open state gives "cl:_opn".
            string iconfilename = Path.HasExtension(pre_iconstart) ? pre_iconstart : pre_iconstart + pre_isro + pre_isopen;

            return IconFactory.GetXplorerBitmap(iconfilename);
        }
    }
}
