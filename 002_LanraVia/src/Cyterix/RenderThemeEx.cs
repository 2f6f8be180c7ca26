/*
 * Turns a Mapsforge-style XML render theme into Style objects for map items. SetRenderTheme parses
 * the theme XML and its icon dictionary, numbers the line and area instructions, resets the
 * non-built-in styles and clears the tag-string cache. GetStyleRender and MapsforgeGetStyle then
 * fill Style objects lazily through GetStyleFromRules, which collects the matching rule
 * instructions recursively and turns each one into a SingleStyle. Images are resolved through the
 * theme's icons, an optional read function or embedded resources, cached in _imageCache, with
 * _defaultImage as the last fallback. The file constructor together with Save imports a theme: it
 * parses the XML, pulls icons through the read function, serialises them and hands the result to a
 * VectorMap.
 */
using ICSharpCode.SharpZipLib.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

#nullable enable annotations

namespace LanraVia.Cyterix
{
    /// <summary>
    /// Style lookups read _renderThemeMapsforge, so SetRenderTheme (or Save) has to run before
    /// GetStyleRender reaches GetStyleFromRules for a line or POI.
    /// </summary>
    public class RenderThemeEx
    {
        /// <summary>
        /// Used only on the import path: the file constructor fills it and Save reads it.
        /// </summary>
        private RenderTheme? _renderThemeDb;
        /// <summary>
        /// The parsed theme tree. Its rule objects are mutated in place later, by draworder
        /// numbering, by copied k/v values and by style tweaks, so those changes last for the life
        /// of the instance.
        /// </summary>
        private Xml.MapsForge.rendertheme _renderThemeMapsforge;

        /// <summary>
        /// Icons keyed by their full src string from the theme, as stored with the theme or as
        /// collected by AddIcon.
        /// </summary>
        private Dictionary<string, byte[]> _icons;
        /// <summary>
        /// Styles keyed by style id; each Style is shared and gets filled lazily the first time an
        /// item of a given kind asks for it.
        /// </summary>
        private Dictionary<int, Style> _renderStyles { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Caches results keyed by the src or file name, including null and default-image results,
        /// so a failed lookup is not repeated.
        /// </summary>
        private ObjectCache<string, byte[]> _imageCache = new ObjectCache<string, byte[]>(); // on-demand image store, for MapsForge
        private byte[] _defaultImage;

        private int black = HelperX.Rgb2Color(0, 0, 0);
        private int white = HelperX.Rgb2Color(255, 255, 255);

        /// <summary>
        /// Optional reader that takes an icon name and returns its bytes; used on demand by ToImage
        /// and by AddIcon when importing.
        /// </summary>
        private Func<string, byte[]>? _readIconFunc;

        /// <summary>
        /// Built once on first access of MapsforgeAllKeys.
        /// </summary>
        private List<string>? _mapsforgeAllKeys;
        /// <summary>
        /// Keyed by "way:" or "node:" plus the tag string; it is created on first use and guarded
        /// by locking on the dictionary itself.
        /// </summary>
        private Dictionary<string, Style>? _mapsforgeStyleCache;

        [MethodImpl(MethodImplOptions.NoInlining)] public RenderThemeEx(IEnumerable<StyleTags> styletags)
        {
            // Two built-in line styles are added before the incoming tags, so an incoming
            // StyleTags entry with id 100001 or 100002 is skipped by the duplicate check below.
            _renderStyles = new Dictionary<int, Style>();
            AddLineStyle(new StyleTags() { Id = 100001, Tags = "map_boundingbox" }, HelperX.Rgb2Color(0, 255, 0), 1, 0);
            // The selection highlight: semi-transparent blue, width 15, with draworder 1000000 so
            // it sorts above any theme-derived order.
            AddLineStyle(new StyleTags() { Id = 100002, Tags = "selected" }, HelperX.Argb2Color(128, 0, 0, 255), 15, 1000000);
            // Loaded from the embedded Icons resources; it becomes null if that resource is
            // absent.
            TryLoadImage("default_undefined.png", out _defaultImage);
            foreach (var t in styletags)
            {
                // With duplicate ids, only the first entry is kept.
                if (!_renderStyles.ContainsKey(t.Id)) _renderStyles.Add(t.Id, new Style() { Tags = t });
            }
        }

        public string? Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// True once a theme has been parsed by SetRenderTheme or Save.
        /// </summary>
        public bool IsValid { [MethodImpl(MethodImplOptions.NoInlining)] get => _renderThemeMapsforge != null; }

        /// <summary>
        /// A null theme is ignored and the previous state stays as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void SetRenderTheme(RenderTheme? rendertheme, Func<string, byte[]>? readiconfunc = null)
        {
            if (rendertheme == null) return;

            Name = rendertheme.Name;
            // The deserialisation exception is discarded here.
            _renderThemeMapsforge = HelperX.DeserialiseXmlString<Xml.MapsForge.rendertheme>(rendertheme.Xml!, out var _);
            _icons = HelperX.DeserialiseJsonBinary<Dictionary<string, byte[]>>(rendertheme.Icons!)!;
            _readIconFunc = readiconfunc;

            // The counter runs depth-first through every rule, so every line and area in the theme
            // gets a distinct order.
            var draworder = 0;
            ComputeDraworders(_renderThemeMapsforge.rule!, ref draworder);

            foreach (var t in _renderStyles)
            {
                // Only ids from 100000 to 9999999 keep their filled styles; for example id 5 is
                // reset so it is rebuilt from the new theme, while the built-in 100001 and 100002
                // keep theirs.
                if (t.Key < 1000 * 100 || t.Key >= 10000 * 1000) t.Value.Reset();
            }

            if (!string.IsNullOrEmpty(_renderThemeMapsforge.mapbackground))
                BackColor = ToIntARGB(_renderThemeMapsforge.mapbackground);        

            // Cleared under the same lock that MapsforgeGetStyle uses, so cached results from the
            // old theme are dropped.
            if (_mapsforgeStyleCache != null) lock (_mapsforgeStyleCache) _mapsforgeStyleCache.Clear();

            // Reads the theme's qvrendermode attribute.
            OverlayRenderAreas = _renderThemeMapsforge.qvrendermode.ContainsCaseInvariant("overlayrenderall");
        }

        public int? BackColor { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }       

        public bool OverlayRenderAreas { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }


        /// <summary>
        /// Returns the image of the first POI-capable SingleStyle, which may make GetStyleRender
        /// fill the node styles first; non-Poi items give null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public byte[]? GetStyleIconPoi(IVectorMapItem item)
        {
            return item is Poi ? this.GetStyleRender(item).Styles.Where(s => s.IsPoi)?.FirstOrDefault()?.Image : null;            
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public byte[]? GetStyleIconPoi(string iconname)
        {
            // When the name is absent, FirstOrDefault yields a default pair whose Value is null; a
            // null dictionary also gives null.
            return _icons?.Where(i => i.Key == iconname)?.FirstOrDefault().Value;
        }

#region Mapsforge        

        /// <summary>
        /// The argument is not used: each call returns a fresh red style of size 5 with draworder
        /// 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public SingleStyle GetStyleMapsforge(string keyvalue)
        {
            var single_style = new SingleStyle() { Color = HelperX.Rgb2Color(255, 0, 0), Size = 5, Flagstyle = 0, Draworder = 100 };                       
            return single_style;
        }

        /// <summary>
        /// Returns an empty list when no theme is parsed, but null when a theme is parsed yet
        /// yields no categories.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public List<Portal.Category>? GetPoiCategories()
        {
            var cats = new List<Portal.Category>();
            if (_renderThemeMapsforge == null) return cats;

            // Only a top-level rule whose k is exactly "poicategories" is looked at; each of its
            // child rules becomes one category.
            var lists = _renderThemeMapsforge?.rule.Where(r=>r.k == "poicategories").FirstOrDefault();
            if (lists != null)
            {
                foreach (var l in lists.rule)
                {
                    // An empty or "*" value stands for every group, so the category is named after
                    // PoiGroup.All.
                    if (string.IsNullOrEmpty(l.v) || l.v == "*")
                        cats.Add(new Portal.Category(PoiGroup.All.ToString(), l.k, l.symbol.src, true));
                    else
                        cats.Add(new Portal.Category(l.v, l.k, l.symbol.src, true));
                }
            }

            return cats.Count > 0 ? cats : null;            
        }

        /// <summary>
        /// Fills the item's shared Style on the first request for its kind (way, node or tile), and
        /// later calls return the stored result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public Style GetStyleRender(IVectorMapItem item)
        {
            // An unknown StyleId falls back to the style stored under id 100000.
            if (!_renderStyles.ContainsKey(item.StyleId)) return _renderStyles[100000];

            var styles = _renderStyles[item.StyleId];
            if (item is Line)
            {
                // Lines and POIs are matched against theme rules using the Style's tag string;
                // when nothing matches, a visible placeholder is added and Unknown is set.
                if (!styles.HasWayStyles)
                {
                    GetStyleFromRules(styles, "way");
                    if (!styles.HasWayStyles)
                    {
                        // The placeholder for unmatched ways is a thin black 1,1 dashed line with
                        // draworder 100000.
                        styles.AddStyle(new SingleStyle() { Flagstyle = 0, Color = black, Size = 1, Draworder = 100000, Dashes = new int[] { 1, 1 } }, "way");
                        styles.Unknown = true;
                    }
                }
            }
            else if (item is Poi)
            {
                if (!styles.HasNodeStyles)
                {
                    GetStyleFromRules(styles, "node");
                    if (!styles.HasNodeStyles)
                    {
                        // Before falling back to the default image, a few known tag values are
                        // tried as bundled icons.
                        if (!TryAddMissingPoiIcon(styles))
                        {
                            styles.AddStyle(new SingleStyle() { Flagstyle = 3, Draworder = 20000, Image = _defaultImage, ImageSrc = "defaultimage" }, "node");
                            // Alongside the default image a black size-10 entry with Flagstyle 2,
                            // the value captions use in GetStyleFromRules, is added.
                            styles.AddStyle(new SingleStyle() { Flagstyle = 2, Draworder = 29990, Size = 10, Color = black }, "node");
                            styles.Unknown = true;
                        }                        
                    }                    
                }

            }
            else if (item.GetType() == typeof(Tile))
            {
                // This branch compares the exact type, so subclasses of Tile do not reach it,
                // unlike the `is` checks used for Line and Poi.
                if (!styles.HasTileStyles)
                {
                    styles.AddStyle(new SingleStyle() { Flagstyle = 20, Draworder = 0 }, "tile");
                }
            }

            return styles;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private bool TryAddMissingPoiIcon(Style styles)
        {
            // Each listed value maps to an embedded resource named value plus ".png"; the first
            // value that is found in the tag string and loads wins.
            var styles_with_icon = new string[] { "caravan_site", "chalet", "guest_house", "laundry", "dry_cleaning", "fast_food" };
            foreach (var sv in styles_with_icon)
            {
                // A plain substring test: a tag string containing "fast_food" anywhere loads
                // fast_food.png.
                if (styles.Tags.Tags.Contains(sv) && TryLoadImage(sv + ".png", out var image_bytes))
                {
                    styles.AddStyle(new SingleStyle() { Flagstyle = 3, Draworder = 20000, Image = image_bytes, ImageSrc = sv }, "node");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every distinct rule key in the theme, with keys joined by '|' split apart and "*" left
        /// out.
        /// </summary>
        public List<string> MapsforgeAllKeys
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get
            {
                // The list is built once and kept on later calls.
                if (_mapsforgeAllKeys == null)
                {
                    _mapsforgeAllKeys = new List<string>();
                    CollectAllKeys(_mapsforgeAllKeys, _renderThemeMapsforge.rule);
                }
                return _mapsforgeAllKeys;
            }
        }

        /// <summary>
        /// Builds a Style for an arbitrary tag string outside _renderStyles; an empty string
        /// returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public Style? MapsforgeGetStyle(string keyvalues, string way_or_node)
        {
            if (string.IsNullOrEmpty(keyvalues)) return null;

            // The dictionary is created outside the lock.
            if (_mapsforgeStyleCache == null) _mapsforgeStyleCache = new Dictionary<string, Style>();
            // For example way_or_node "node" and keyvalues "amenity=cafe" give the key
            // "node:amenity=cafe".
            var cachekey = way_or_node + ":" + keyvalues;
            // Matching and caching run inside the lock, so two threads asking for the same key
            // build the Style once.
            lock(_mapsforgeStyleCache)
            {
                // Results are cached per tag string and way_or_node value.
                if (!_mapsforgeStyleCache.ContainsKey(cachekey))
                {
                    var styles = new Style() { Tags = new StyleTags() { Tags = keyvalues } };
                    GetStyleFromRules(styles, way_or_node);
                    _mapsforgeStyleCache.Add(cachekey, styles);
                }
                return _mapsforgeStyleCache[cachekey];
            }
        }

        /// <summary>
        /// Any exception is swallowed and null is returned, the same as when there is no image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string? MapsforgeLoadImageBase64(string keyvalues)
        {
            try
            {
                var bytes = MapsforgeLoadImage(keyvalues);
                if (bytes != null) return bytes.ArrayToBase64String();
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Uses the node rules and returns the image of the first POI-capable style; exceptions
        /// give null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public byte[]? MapsforgeLoadImage(string keyvalues)
        {
            try
            {
                return this.MapsforgeGetStyle(keyvalues, "node")?.Styles?.Where(s => s.IsPoi)?.FirstOrDefault()?.Image;
            }
            catch (Exception) {}
            return null;
        }

        /// <summary>
        /// Collects every matching instruction with its zoom range, then turns each one into a
        /// SingleStyle by instruction type; the draworders set here decide the stacking: areas near
        /// 1000+n, lines near 10000+n, symbols 20000, line symbols 29999, text near 30000 and
        /// captions with an image 35000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void GetStyleFromRules(Style styles, string way_or_node)
        {
            var stop = false;
            var ris = new List<Tuple<object, byte, byte>>();
            var tagslist = new TagsList(styles.Tags.Tags);
            CollectAllRenderInstructions(ris, way_or_node, tagslist, _renderThemeMapsforge.rule);
            
            // The layer tag lifts lines by 100 per level, so layer=1 adds 100 and layer=-1
            // subtracts 100; only line strokes and line images use it.
            var layer = tagslist.GetValueInt("layer") * 100;
            foreach (var ri in ris)
            {
                float minzoom = ri.Item2;
                // A zoommax of 0 means no upper bound and is mapped to 32.
                float maxzoom = ri.Item3; if (maxzoom == 0) maxzoom = 32;
                
                var thisri = ri.Item1;
                if (thisri.GetType() == typeof(Xml.MapsForge.renderthemeRuleLine) && !stop)
                {
                    var r = thisri as Xml.MapsForge.renderthemeRuleLine;
                    if (!string.IsNullOrEmpty(r.src))
                    {
                        styles.AddStyle(new SingleStyle() { ImageSrc = r.src, Image = ToImage(r.src), Size = ToSize(r.strokewidth), Flagstyle = 0, Draworder = r.Draworder + layer, MinZoom = minzoom, MaxZoom = maxzoom }, way_or_node);
                    }
                    else if (!string.IsNullOrEmpty(r.stroke))
                    {
                        // This rewrite changes the shared rule object, so a surface rule dashed
                        // "1,10" is drawn as round dots spaced "0,16" at width 2 from then on, and
                        // the check no longer matches later.
                        if (r.k == "surface")
                        {
                            if (r.strokedasharray == "1,10")
                            {
                                r.strokedasharray = "0,16";
                                r.strokewidth = 2;
                                r.strokelinecap = "round";
                            }
                        }
                        var dashes = ToDashes(r.strokedasharray);
                        // For an easyroutes theme, a grade1 track drawn from this exact tag string
                        // loses its dashes and becomes solid.
                        if (Name.ContainsCaseInvariant("easyroutes") && styles.Tags.Tags.ContainsCaseInvariant("highway=track, tracktype=grade1")) dashes = null;
                        styles.AddStyle(new SingleStyle() { Color = ToIntARGB(r.stroke), Size = ToSize(r.strokewidth), Dashes = dashes, Linecap = ToLinecap(r.strokelinecap), Flagstyle = 0, Draworder = r.Draworder + layer, MinZoom = minzoom, MaxZoom = maxzoom, Cubic = r.curve.ContainsCaseInvariant("cubic"), K = r.k }, way_or_node);
                    }
                }
                else if (thisri.GetType() == typeof(Xml.MapsForge.renderthemeRuleLineSymbol))
                {
                    var r = thisri as Xml.MapsForge.renderthemeRuleLineSymbol;
                    if (!string.IsNullOrEmpty(r.src))
                    {
                        // Line symbols carry no size and get a fixed draworder of 29999, just
                        // below text.
                        styles.AddStyle(new SingleStyle() { ImageSrc = r.src, Image = ToImage(r.src), Flagstyle = 0, Draworder = 29999, MinZoom = minzoom, MaxZoom = maxzoom }, way_or_node);
                    }
                }
                else if (thisri.GetType() == typeof(Xml.MapsForge.renderthemeRuleArea))
                {
                    var r = thisri as Xml.MapsForge.renderthemeRuleArea;
                    // An area can add an outline (Flagstyle 11) and a fill (Flagstyle 1), both on
                    // the area's own draworder; the layer offset is not added.
                    if (r.stroke != null && !stop)
                    {
                        styles.AddStyle(new SingleStyle() { Color = ToIntARGB(r.stroke), Size = ToSize(r.strokewidth), Flagstyle = 11, Draworder = r.Draworder, MinZoom = minzoom, MaxZoom = maxzoom }, way_or_node);
                    }

                    // An image pattern is used only when the area has no fill colour.
                    if (r.fill != null)
                    {
                        styles.AddStyle(new SingleStyle() { Color = ToIntARGB(r.fill), Size = 1, Flagstyle = 1, Draworder = r.Draworder, MinZoom = minzoom, MaxZoom = maxzoom }, way_or_node);
                    }
                    else if (!string.IsNullOrEmpty(r.src))
                    {
                        styles.AddStyle(new SingleStyle() { ImageSrc = r.src, Image = ToImage(r.src), Size = 1, Flagstyle = 1, Draworder = r.Draworder, MinZoom = minzoom, MaxZoom = maxzoom }, way_or_node);
                    }
                }
                else if (thisri.GetType() == typeof(Xml.MapsForge.renderthemeRuleSymbol))
                {
                    var r = thisri as Xml.MapsForge.renderthemeRuleSymbol;
                    if (!string.IsNullOrEmpty(r.src))
                    {
                        var src = r.src;
                        // The placeholder src "icon_tag_value" takes the image name from the
                        // item's own icon tag.
                        if (src == "icon_tag_value") src = tagslist.GetValueString("icon");
                        // The size is the larger of the symbol's height and width.
                        styles.AddStyle(new SingleStyle() { ImageSrc = src, Image = ToImage(src), Size = (float)Math.Max(r.symbolheight, r.symbolwidth), Flagstyle = 3, Draworder = 20000, MinZoom = minzoom, MaxZoom = maxzoom }, way_or_node);
                        if (!(r.symbolheight > 0)) continue;
                    }
                } 
                else if (thisri.GetType() == typeof(Xml.MapsForge.renderthemeRulePathText))
                {
                    var r = thisri as Xml.MapsForge.renderthemeRulePathText;

                    // Dark text with a 0.9 stroke and no fill is rewritten to a dark fill with a
                    // white halo; the change stays on the rule.
                    if (r.fill == null && r.stroke == "#3a3836" && (float)r.strokewidth == 0.9f)
                    {
                        r.fill = "#3a3836";
                        r.stroke = "#ffffff";
                    }
                    var path = new SingleStyle() { Size = (float)r.fontsize, Color = ToIntARGB(r.fill), Bold = r.fontstyle == "bold", Size2 = (float)r.strokewidth, Color2 = ToIntARGB(r.stroke), Flagstyle = 4, Draworder = 30000, MinZoom = minzoom, MaxZoom = maxzoom, K = r.k };
                    styles.AddStyle(path, way_or_node);
                }
                else if (thisri is Xml.MapsForge.renderthemeRuleCaption[])
                {
                    // Captions arrive as the whole array, and only the first one had kv set during
                    // collection.
                    foreach (var r in thisri as Xml.MapsForge.renderthemeRuleCaption[])
                    {
                        // Small ref shields are enlarged from size 7 to 9 with a white 2-wide
                        // halo, and place captions smaller than 15 are raised to 15.
                        if (r.k == "ref" && r.src != null && r.src.StartsWith("shield") && r.fontsize == 7)
                        {
                            r.stroke = "#ffffff";
                            r.strokewidth = 2;
                            r.fontsize = 9;
                        }
                        else if (!string.IsNullOrEmpty(r.kv) && r.kv.StartsWith("place=") && r.fontsize < 15)
                        {
                            r.fontsize = 15;
                        }

                        var s = new SingleStyle() { ImageSrc = r.src, Image = ToImage(r.src), Dy = (int)r.dy, Size = (float)r.fontsize, Color = ToIntARGB(r.fill), Bold = r.fontstyle == "bold", Size2 = (float)r.strokewidth, Color2 = ToIntARGB(r.stroke), Flagstyle = 2, MinZoom = minzoom, MaxZoom = maxzoom, K = r.k };
                        // For example, a text caption of size 15 gets 29985 and one of size 9 gets
                        // 29991, while any caption with an image gets 35000.
                        s.Draworder = s.Image != null ? 35000 : 30000 - (int)r.fontsize;
                        styles.AddStyle(s, way_or_node);                        
                    }
                }
            }
            styles.FixQvWp();
        }

        /// <summary>
        /// Walks the rule tree depth-first and keeps each key once in the order found; a k of
        /// "highway|railway" adds both keys.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void CollectAllKeys(List<string> keys, Xml.MapsForge.renderthemeRule[] rules)
        {
            foreach (var rule in rules)
            {
                if (!string.IsNullOrEmpty(rule.k) && rule.k != "*")
                {
                    foreach (var k in rule.k.Split( new[] { '|' } ))
                    {
                        if (!keys.Contains(k)) keys.Add(k);
                    }
                }
                if (rule.rule != null) CollectAllKeys(keys, rule.rule);
            }
        }

        /// <summary>
        /// Adds every render instruction of each matching rule in document order, paired with that
        /// rule's zoommin and zoommax, then descends into the child rules of the match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void CollectAllRenderInstructions(List<Tuple<object, byte, byte>> ris, string e, TagsList tagslist, Xml.MapsForge.renderthemeRule[] rules)
        {
            try
            {
                foreach (var rule in rules)
                {
                    if (MatchAll(rule, e, tagslist))
                    {
                        // A rule with closed="yes" is skipped together with all of its children.
                        if (string.IsNullOrEmpty(rule.closed) || !(rule.closed == "yes"))
                        {
                            if (rule.line != null) foreach (var l in rule.line) 
                            { 
                                // Each line instruction is given its rule's k and v, which
                                // GetStyleFromRules reads later through r.k.
                                l.k = rule.k; 
                                l.v = rule.v; 
                                ris.Add(Tuple.Create<object, byte, byte>(l, rule.zoommin, rule.zoommax));
                            }
                            if (rule.area != null) foreach (var a in rule.area) ris.Add(Tuple.Create<object, byte, byte>(a, rule.zoommin, rule.zoommax));
                            if (rule.pathText != null) ris.Add(Tuple.Create<object, byte, byte>(rule.pathText, rule.zoommin, rule.zoommax));
                            // The caption's kv becomes "key=value", for example "place=town",
                            // which GetStyleFromRules uses for the place font-size check.
                            if (rule.caption != null) { rule.caption.First().kv = rule.k + "=" + rule.v; ris.Add(Tuple.Create<object, byte, byte>(rule.caption, rule.zoommin, rule.zoommax)); }
                            if (rule.symbol != null) ris.Add(Tuple.Create<object, byte, byte>(rule.symbol, rule.zoommin, rule.zoommax));
                            if (rule.lineSymbol != null) ris.Add(Tuple.Create<object, byte, byte>(rule.lineSymbol, rule.zoommin, rule.zoommax));
                            // A matched rule whose key starts with "qv" stops the scan of its
                            // sibling rules and is not descended into.
                            if (rule.k.StartsWith("qv")) break;
                            if (rule.rule != null) CollectAllRenderInstructions(ris, e, tagslist, rule.rule);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The element must be "any" or equal to e ("way" or "node"); after that, at least one tag
        /// pair must match both the rule key and the rule value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private bool MatchAll(Xml.MapsForge.renderthemeRule rule, string e, TagsList tagslist)
        {
            if (rule.e != "any" && rule.e != e) return false;

            // A value containing "~" also matches whenever the rule key is absent from the item's
            // tags, as the trailing comment shows with outdoor~nwn.
            if (rule.v.Contains("~"))
            {
                if (!tagslist.AllKeyValues.Contains(rule.k)) return true; //outdoor~nwn keyvalue => if not outdoor, match
            }

            // For example, tags "highway=track" match a rule with k "highway" and v "track|path".
            for (int kk = 0; kk < tagslist.Count; kk++)
            {
                if (MatchContains(rule.k, tagslist.K[kk]) && MatchContains(rule.v, tagslist.V[kk])) return true;
            }
            return false;
        }

        /// <summary>
        /// Checks one tag key or value against a rule pattern: "*", a negated list, a prefix,
        /// numeric comparisons, navlog rules, or else an exact '|' list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private bool MatchContains(string? values, string v)
        {
            if (values == "*") return true;

            // A value starting with "!" matches when v is not in the list. The "!" is removed
            // before the list is split.
            if (values.StartsWith("!")) return !values.Substring(1).Split('|').Contains(v);
            // Every '*' is removed and the rest is used as a prefix, so "motorway*" matches
            // "motorway_link".
            if (values.EndsWith("*")) return v.StartsWith(values.Replace("*", ""));
            // The item value is parsed into v1 and the rule's number into v2, so
            // "smallerthenorequal5" matches a value of 3; with "notnull" a value of 0 is rejected.
            if (values.StartsWith("smallerthenorequal"))
            {
                if (ToNumeric(v, values, out var v1, out var v2))
                {
                    if (values.Contains("notnull")) return v1 <= v2 && v1 != 0;
                    return v1 <= v2;
                }
                return false;
            }
            if (values.StartsWith("greaterthen"))
            {
                // For example, "greaterthen10" matches 12 but not 10; a value that does not parse
                // as a number never matches.
                if (ToNumeric(v, values, out var v1, out var v2)) return v1 > v2;
                return false;
            }
            if (values.StartsWith("navlog"))
            {
                return Navlog.NavlogTools.RenderThemeRuleMatch(values, v);
            }
            return values.Split('|').Contains(v);
        }

        /// <summary>
        /// Both strings are passed through HelperX.Filter_digit before parsing, and both must parse
        /// for a true result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private bool ToNumeric(string? values, string v, out double v1, out double v2)
        {
            v1 = 0; v2 = 0; 
            if (string.IsNullOrEmpty(values) || string.IsNullOrEmpty(v))
                return false;

            return double.TryParse(HelperX.Filter_digit(values), out v1) && double.TryParse(HelperX.Filter_digit(v), out v2);
        }
        
        /// <summary>
        /// An empty or null colour gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private int ToIntARGB(string? hex)
        {
            if (string.IsNullOrEmpty(hex)) return 0;
            var intvalue = Convert.ToInt32(hex.Replace("#", ""), 16);
            // The length includes any '#', so "#ff0000" (7 chars) gets opaque alpha 0xff, giving
            // 0xffff0000, while "#80ff0000" keeps its given alpha 0x80.
            if (hex.Length >= 8) return intvalue;
            return intvalue | unchecked((int)0xff000000); //First cast us unchecked to circumvent compiler error
        }

        /// <summary>
        /// A missing or unknown cap gives 1, the same as "round".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private int ToLinecap(string? linecap)
        {
            switch (linecap)
            {
                case "square": return 2;
                case "round": return 1;
                case "butt": return 0;
                default: return 1;
            }
        }

        /// <summary>
        /// "5,3" gives {5,3}; entries that do not parse become 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private int[]? ToDashes(string? dashes)
        {
            if (!string.IsNullOrEmpty(dashes))
            {
                var ds = dashes.Split(',');
                var idashes = new int[ds.Length];
                for (var i = 0; i < ds.Length; i++)
                {
                    int.TryParse(ds[i], out idashes[i]);
                }
                // An odd count such as "5,3,2" cannot pair on and off lengths, so no dashes are
                // used.
                if (idashes.Length % 2 == 1) return null; //not good dash definition                
                return idashes;
            }
            return null;
        }
        //inexact, guestimate
        [MethodImpl(MethodImplOptions.NoInlining)] private float ToSize(decimal size)
        {
            // A stroke width of 0.5 gives 1.4; anything under 0.1 after scaling is raised to 0.1.
            var ftr = (float)size * 2.8f;
            if (ftr < 0.1f) ftr = 0.1f;
            return ftr;
        }

        /// <summary>
        /// The cache is keyed by the name as given, but the resource is looked up by file name
        /// only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private bool TryLoadImage(string? fullname, out byte[]? imagebytes)
        {
            if (!_imageCache.ContainsKey(fullname))
            {
                var name = Path.GetFileName(fullname);                
                // For this class the resource is the Cyterix namespace plus ".Icons." and the file
                // name, for example "...Icons.default_undefined.png".
                imagebytes = HelperX.ReadImageFromResource($"{GetType().Namespace}.Icons.{name}");                
                _imageCache.AddItem(fullname, imagebytes);
            }
            else imagebytes = _imageCache.GetItem(fullname);
            return imagebytes != null;
        }

        /// <summary>
        /// The lookup order is: shield names give null, then the theme's icon dictionary, then the
        /// read function when there is no dictionary, then an embedded resource, and last the
        /// default image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private byte[]? ToImage(string? src)
        {
            byte[]? imagebytes = null;
            if (!string.IsNullOrEmpty(src))
            {
                if (src.Contains("shield"))
                {
                    return null; //Don't return a default image - QvMaps handles the loading of shields.
                }
                if (_icons != null && _icons.ContainsKey(src))
                {
                    imagebytes = _icons[src];
                }
                else if (_icons == null && _readIconFunc != null) //on-demand LoadIcon from plugin (ie: Map_Manager)
                {
                    // Results from the read function are cached per src, including null, so the
                    // function runs once per name.
                    if (!_imageCache.ContainsKey(src))
                    {
                        imagebytes = _readIconFunc(src);
                        _imageCache.AddItem(src, imagebytes);
                    }
                    imagebytes = _imageCache.GetItem(src);
                }
                // When a dictionary exists but lacks src, the lookup goes straight to embedded
                // resources.
                if (imagebytes == null)
                {
                    if (!TryLoadImage(src, out imagebytes))
                    {
                        imagebytes = _defaultImage;
                    }
                    _imageCache.AddItem(src, imagebytes);
                }
            }
            return imagebytes;
        }

        /// <summary>
        /// Each line gets 10000 plus the running count (11000 for qvtrack lines) and each area 1000
        /// plus the count, so areas sort below lines and qvtrack lines sort above other lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void ComputeDraworders(Xml.MapsForge.renderthemeRule[] rules, ref int draworder)
        {
            if (rules == null) return;
            foreach (var rule in rules)
            {
                if (rule.line != null)
                {
                    foreach (var l in rule.line)
                    {
                        draworder++;
                        l.Draworder = (rule.k == "qvtrack" ? 11000 : 10000) + draworder;
                    }
                }
                if (rule.area != null)
                {
                    foreach (var l in rule.area)
                    {
                        draworder++;
                        l.Draworder = 1000 + draworder;
                    }
                }
                if (rule.rule != null) ComputeDraworders(rule.rule, ref draworder);
            }
        }

        /// <summary>
        /// Builds a one-entry way style for the built-in ids used by the first constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void AddLineStyle(StyleTags styletag, int color, int size, int draworder)
        {
			var style = new Style() { Tags = styletag };
			style.AddStyle(new SingleStyle() { Color = color, Size = size, Flagstyle = 0, Draworder = draworder }, "way");
			_renderStyles.Add(styletag.Id, style);
        }

        //for import
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool IsValidRendertheme(string file_content_xml) => file_content_xml.ContainsCaseInvariant("<rendertheme");
        /// <summary>
        /// Simple substring tests on the file content, used for import.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool IsValidTagmapping(string file_content_xml) => file_content_xml.ContainsCaseInvariant("<tag-mapping");
        /// <summary>
        /// Sets up the import path: a RenderTheme record is created only when the content looks
        /// like a rendertheme, and Save must run afterwards to parse it and collect icons.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public RenderThemeEx(string file, string file_content_xml, Func<string, byte[]>? readiconfunc)
        {
            _icons = new Dictionary<string, byte[]>();
            _readIconFunc = readiconfunc;           
            if (IsValidRendertheme(file_content_xml))
            {
                _renderThemeDb = new RenderTheme()
                {
                    Name = Path.GetFileNameWithoutExtension(file),
                    Xml = file_content_xml,
                    Icons = null
                };
            } 
        }

        /// <summary>
        /// Save depends on _renderThemeDb having been set by the file constructor and on a
        /// VectorMap to add it to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void Save(VectorMap? vecmap)
        {
            try
            {
                // Unlike SetRenderTheme, a deserialisation error is thrown here, so nothing is
                // added to the map.
                _renderThemeMapsforge = HelperX.DeserialiseXmlString<Xml.MapsForge.rendertheme>(_renderThemeDb.Xml, out var exception);
                if (exception != null) throw exception;
                CollectAllIcons(_renderThemeMapsforge.rule);
                
                // The collected icons are stored as JSON bytes, which SetRenderTheme reads back
                // into _icons.
                _renderThemeDb.Icons = HelperX.SerialiseJsonBinary<Dictionary<string, byte[]>>(_icons);
                vecmap.AddRenderTheme(_renderThemeDb);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Visits lines, areas, symbol, captions and line symbol of every rule, recursing into
        /// child rules.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void CollectAllIcons(Xml.MapsForge.renderthemeRule[] rules)
        {
            foreach (var rule in rules)
            {
                if (rule.line != null) foreach (var l in rule.line) AddIcon(l.src);
                if (rule.area != null) foreach (var l in rule.area) AddIcon(l.src);
                if (rule.symbol != null) AddIcon(rule.symbol.src);
                if (rule.caption != null) foreach (var l in rule.caption) AddIcon(l.src);
                if (rule.lineSymbol != null) AddIcon(rule.lineSymbol.src);

                if (rule.rule != null) CollectAllIcons(rule.rule);
            }
        }
        /// <summary>
        /// Icons are keyed by the full src but read by file name only; a src already present, or
        /// one whose bytes come back null, adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void AddIcon(string? src)
        {
            if (!string.IsNullOrEmpty(src) && !_icons.ContainsKey(src))
            {
                // The name is cut after the last '/' or ':', whichever comes later, so
                // "assets:symbols/cafe.png" reads "cafe.png".
                var p = src.LastIndexOf('/') + 1;
                var p2 = src.LastIndexOf(':') + 1;
                var filename = src.Substring(Math.Max(p, p2));
                var iconbytes = _readIconFunc?.Invoke(filename);
                if (iconbytes != null)                                        
                    _icons.Add(src, iconbytes);
            }
        }
#endregion        
    }
}
