/*
 * Turns Mapsforge tag data into rendered POIs and list icons. Tag text is parsed into Tag objects,
 * filtered through a render theme to choose one node (icon) style and one label style. That choice
 * is then either added to a world POI renderer or turned into a cached small bitmap. Import reads
 * a .map file's header into a new MapItem, and MfImageTile pairs a tile with a vector image and
 * its POIs.
 */
using MapsforgeSharp.Core.Datastore;
using LanraVia;
using LanraVia.Db;
using LanraVia.Cyterix;
using LanraVia.Geo;
using SylaNor.Maps.World;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.Concurrent;
using Eto.Drawing;
using Eto.Forms;
using OpenTK;
using MapsforgeSharp.Core.Model;
using MapsforgeSharp.Reader;

namespace SylaNor.Maps.Source
{
    class MfImageTile : Tile
    {
        public LanraviaSystem.VectorImage Image { get; set; }
        public IList<PointOfInterest> Pois { get; set; }
    }


    public class MapsforgeHelpers
    {
        /// <summary>
        /// Static cache shared by all callers, keyed by tag text, theme name and size.
        /// </summary>
        static ObjectCache<string, Image> _listIconCache = new ObjectCache<string, Image>();

        /// <summary>
        /// This overload always returns null and sets the name to an empty string.
        /// </summary>
        [Obsolete("use InitRenderTheme(MapItem)")]
        public static RenderThemeEx InitRenderTheme(MapItem renderthememapitem, out string renderthemename)
        {
            renderthemename = "";
            return null;
        }

        public static RenderThemeEx InitRenderTheme(MapItem renderthememapitem)
        {
            return BelviVo.Renderthemes.RenderThemeFactory.GetRenderTheme(renderthememapitem);
        }

        public static LanraVia.Db.MapItem Import(string mapfile)
        {
            using (var fs = System.IO.File.OpenRead(mapfile))
            {
                var mf = new MapFile(fs);

                var boundingbox = mf.BoundingBox;
                var mapItem = new MapItem()
                {
                    AreaNorth = boundingbox.MaxLatitude,
                    AreaEast = boundingbox.MaxLongitude,
                    AreaSouth = boundingbox.MinLatitude,
                    AreaWest = boundingbox.MinLongitude,
                    MaxZoomLevel = mf.MapFileInfo.ZoomLevelMax,
                    MinZoomLevel = mf.MapFileInfo.ZoomLevelMin <= 2 ? 3 : mf.MapFileInfo.ZoomLevelMin,
                    Name = Path.GetFileNameWithoutExtension(mapfile).ToProperCase(true),
                    Info = mf.MapFileInfo.Comment,
                    Url = mapfile,
                    Vecmapsettings = new VecmapSettings()
                };
                // The stream itself is disposed by the enclosing using block.
                mf.Close();
                return mapItem;
            }
        }

        public static void GetTagRenderItem(IList<Tag> tags, RenderThemeEx renderthem, out SingleStyle node, out SingleStyle line, out string name, float minzoom = 0.0f)
        {
            // Limit tags by renderthem 
            var linetags = string.Join(",", tags.Where(t => renderthem.MapsforgeAllKeys.Contains(t.Key)).Select(t => t.KeyValue));

            var style = renderthem.MapsforgeGetStyle(linetags, LanraVia.Layer.Maps.Vector.XmlRenderThemeStyleRule.RelationType.Any);

            node = null;
            line = null;
            name = string.Empty;
            // Without a style or node styles, all three outputs stay null or empty.
            if (style == null || !style.HasNodeStyles)
            {
                return;
            }

            foreach (var item in style.Styles)
            {
                // The zero defaults are written back into the theme's style objects, so later
                // calls see 16 and 32.
                if (item.MinZoom == 0.0f)
                {
                    item.MinZoom = 16f;
                }
                if (item.MaxZoom == 0.0f)
                {
                    item.MaxZoom = 32f;
                }

                // A minzoom of 0 disables zoom filtering; otherwise, with the defaults 16..32,
                // zoom 17 passes and zoom 15 does not.
                if ((minzoom == 0.0f || ((double)minzoom).IsBetween(item.MinZoom, item.MaxZoom)))
                {

                    // Later matching items overwrite earlier ones, so the last matching POI style
                    // and the last label with a value win.
                    if (item.IsPoi)
                    {
                        node = item;
                    }
                    else if (item.IsLabel)  // name
                    {
                        // The label text is the value of the tag whose key equals the style's K;
                        // an empty or missing value leaves the label unset.
                        var labelValue = tags.FirstOrDefault(t => t.Key == item.K)?.Value;
                        if (!string.IsNullOrEmpty(labelValue))
                        {
                            line = item;
                            name = labelValue;
                        }
                    }
                }
            }
        }

        public static IList<Tag> GetTaglist(string data)
        {
            // Splits on newline, carriage return and comma, then drops pieces without '=';
            // "amenity=cafe,name=Foo\nx" yields two tags.
            var tas = data.Split(new char[] { '\n', '\r', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var taggable = tas.Where(t => t.Contains("="));

            var tagsp = taggable.Select(t => new Tag(t));
            return tagsp.ToList();
        }

        /// <summary>
        /// Always returns an empty string, whatever the arguments.
        /// </summary>
        public static string GetInfoFromValue(string value, string property = "name")
        {
            return "";
        }

        public static Image GetImageForList(string tagsstring, RenderThemeEx renderthem, int size = 16)
        {
            // For example, "amenity=cafe;ThemeName;16" with the default size.
            var key = tagsstring + ";" + renderthem.Name + ";" + size;
            if (_listIconCache.TryGetValue(key, out var image))
            {
                return image;
            }

            Bitmap img = null;
            // Text without '=' skips the theme lookup and goes straight to the fallback icon.
            if (tagsstring.Contains("="))
            {
                GetTagRenderItem(GetTaglist(tagsstring), renderthem, out var node, out var line, out var name);
                if (node?.Image != null)
                {
                    img = BelviVo.UI.EtoHelper.ImageSmallFromImageBytes(node.Image, node.ImageSrc, size);
                }
            }
            if (img == null)
            {
                var markStyle = new MarkStyle() { Symbol = "placemarkgrey2" };
                img = BelviVo.QvxApp.StyleFactory.GetBitmap(markStyle, size, "");
            }

            // Only non-null images are cached, so a null result is retried on the next call.
            if (img != null)
            {
                _listIconCache.AddItem(key, img);
                return img;
            }

            return null;
        }


        public static bool RenderFeature(PointOfInterest feature, float zoom, float iconfactor, float fontfactor, ObjectCache<int, bool> cache, RenderThemeEx renderThemeEx, IMapControlQvx1 mapcontrol, MapmarksRendererWorld poisrenderer, string tagsstring)
        {
            // Key stays 0 without a cache; with one, features are keyed by GetHashCode, and a hit
            // returns true without adding the feature again.
            var key = 0;
            if (cache != null)
            {
                key = feature.GetHashCode();
                if (cache.ContainsKey(key))
                {
                    return true;
                }
            }

            // Zoom is passed as minzoom, so a zoom of exactly 0 renders every style regardless of
            // its zoom range.
            GetTagRenderItem(feature.Tags, renderThemeEx, out var node, out var line, out var name, zoom);

            if (node != null || line != null)
            {
                var coord = new LanraVia.Geo.Coordinate(feature.Position.Latitude, feature.Position.Longitude);
                // Both the geographic coordinate and its world position from WorldShape are handed
                // to the renderer.
                var pos = mapcontrol.WorldShape.GeoToWorld(coord);

                poisrenderer.AddPoiWithLabel(node, line, name, coord, pos, iconfactor, fontfactor, tagsstring);

                // MapsforgePoisVectorMapSource passes a null cache here and records the POI id
                // itself whenever this returns true.
                cache?.AddItem(key, true);
                return true;
            }
            return false;
        }
    }
}
