/*
 * Turns mark styles into bitmaps of a host-chosen type TBitmap and caches each result under a key
 * made from the style text, requested size, datatype and an optional suffix. Decoding, recoloring,
 * merging, rendering of line styles and access to a render theme are supplied as delegates, so
 * this class only decides where image data comes from. For point symbols, LoadBitmap walks a fixed
 * chain of sources and ends with a fallback icon. Web URLs are never loaded synchronously: a
 * background download swaps the style's Symbol for base64, which a later GetBitmap call then
 * decodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.CompilerServices;
using LanraVia.Files;
using LanraVia.Localization;
using LanraVia.Cyterix;

namespace LanraVia.Db.Style
{
	public class MarkStyleFactory<TBitmap>
	{
		/// <summary>
		/// The key is built in GetBitmap, so the same style asked for at two sizes or with
		/// different keyext values gets two entries.
		/// </summary>
		private ObjectCache<string, TBitmap> _bitmapCache;

		/// <summary>
		/// The arguments are a stream (or null), a type hint ("png", "svg", "" or a file path) and
		/// the pixel size. The stream is disposed as soon as the delegate returns, so it must
		/// finish reading before returning.
		/// </summary>
		private Func<object, string, int, TBitmap> _loadBitmapFunc;
		/// <summary>
		/// The arguments are the bitmap, the inner color (0 when not rendered) and the outer color
		/// (null when not rendered).
		/// </summary>
		private Func<TBitmap, int, int?, TBitmap> _changeColorsFunc;
		private Func<TBitmap, TBitmap, TBitmap> _mergeIconOnImageFunc;
		private Func<RenderThemeEx> _getRenderThemeFunc;
		private Func<IMarkStyle, int, TBitmap> _renderStyleFunc;

		private IFileOperations _fileOperations;
		private string _symbolPath;

		/// <summary>
		/// The three lists are filled once in the constructor. Every lookup is a case-insensitive
		/// substring match, so the first name in list order that contains the search text wins.
		/// </summary>
		private List<string> _resourcesPng;
		private List<string> _resourcesIco;
		private List<string> _resourcesSvg;

		private Assembly _assembly;

		private List<SymbolSet> _symbolSets;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MarkStyleFactory(Func<object, string, int, TBitmap> loadbitmapfunc, Func<TBitmap, int, int?, TBitmap> changecolorsfunc, Func<TBitmap, TBitmap, TBitmap> mergefunc, Func<IMarkStyle, int, TBitmap> renderstylefunc, Func<RenderThemeEx> getrenderthemefunc, IFileOperations fileoperations, string symbolpath)
		{
			_bitmapCache = new ObjectCache<string, TBitmap>();
			_loadBitmapFunc = loadbitmapfunc;
			_changeColorsFunc = changecolorsfunc;
			_mergeIconOnImageFunc = mergefunc;
			_getRenderThemeFunc = getrenderthemefunc;
			_renderStyleFunc = renderstylefunc;
			_fileOperations = fileoperations;
			_symbolPath = symbolpath;

			_assembly = GetType().GetTypeInfo().Assembly;
			_resourcesPng = _assembly.GetManifestResourceNames().Where(n => n.EndsWith(".png")).ToList();
			_resourcesIco = _assembly.GetManifestResourceNames().Where(n => n.EndsWith(".ico")).ToList();
			_resourcesSvg = _assembly.GetManifestResourceNames().Where(n => n.EndsWith(".svg")).ToList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] GetBitmapBytesResource(string symbolname)
		{
			return HelperX.ReadImageFromResource(_resourcesPng.Find(r => r.ContainsCaseInvariant(symbolname)), _assembly);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TBitmap GetBitmap(string symbolname, float override_sizepixel = 0)
		{
			// Wraps a bare symbol name in a new MarkStyle with no key suffix.
			return GetBitmap(new MarkStyle(symbolname), override_sizepixel, "");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TBitmap GetBitmap(IMarkStyle style, float override_sizepixel = 0, string keyext = "")
		{
			if (style == null)
				return default(TBitmap);

			// SetDefaultStyle changes the caller's style object itself, not a copy made here.
			if (string.IsNullOrEmpty(style.Symbol))
			{
				// default icon set
				style.SetDefaultStyle();
			}
			else if (style.Symbol.IsWebUrl())
			{
				// This is fire-and-forget, so the caller gets default(TBitmap) now. Once the
				// download has replaced Symbol with base64, a later call caches a real bitmap.
				Task.Run(async () => await LoadWebIconAsBase64(style));
				// symbol is still an url here, loaded in the background
				return default(TBitmap);
			}

			var datatype = ((object)style as IMark).Datatype();

			// For example, with override 0 the key is style text + "_0_" + datatype + keyext. A
			// call with override 24 gets its own entry even if Size1 also resolves to 24.
			var cachestring = style.GetStyleToString() + "_" + override_sizepixel + "_" + datatype + keyext;
			if (!_bitmapCache.ContainsKey(cachestring))
			{
				TBitmap bitmap;

				// && binds tighter than ||, so the empty-symbol test applies only to
				// DrawingEntity. Routes and tracks are always rendered through the delegate.
				if (datatype == EnumsConsts.eDatatypes.Route ||
					datatype == EnumsConsts.eDatatypes.Track ||
					datatype == EnumsConsts.eDatatypes.DrawingEntity && string.IsNullOrEmpty(style.Symbol))
				{
					var usedsize = override_sizepixel > 0 ? override_sizepixel :
						16;
					bitmap = _renderStyleFunc(style, (int)usedsize);
				}
				else
				{
					// A positive override is used as is, zero means the style's Size1 converted to
					// pixels, and a negative value passes through unchanged.
					var usedsize = override_sizepixel > 0 ? override_sizepixel :
						override_sizepixel == 0 ? style.Size1.StyleSizeToSymbolPixel() :
						override_sizepixel;

					bitmap = LoadBitmap(style, (int)usedsize);

					// Recoloring is skipped only when the style asks to keep the bitmap's own
					// colors.
					if (style.Flagstyle.IsFlagNotSet((int)EnumsConsts.eFlagsStyle.UseBitmapColors))
					{
						var col1 = style.RenderInnerColor() ? style.Color1 : 0;
						int? col2 = !style.RenderOuterColor() ? (int?)null : style.Color2;
						bitmap = _changeColorsFunc(bitmap, col1, col2);
					}
				}

				_bitmapCache.AddItem(cachestring, bitmap);
				return bitmap;
			}
			return _bitmapCache[cachestring];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TBitmap MergeIconOnImage(TBitmap image, TBitmap icon)
		{
			return _mergeIconOnImageFunc(image, icon);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetCursorIconStream(string cursorname)
		{
			string cursorfullname = string.Format("cursor_{0}.ico", cursorname);
			var r = _resourcesIco.Find(i => i.ContainsCaseInvariant(cursorfullname));
			if (r != null)
				return _assembly.GetManifestResourceStream(r);
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TBitmap LoadBitmap(IMarkStyle style, int size)
		{
			TBitmap icon = default(TBitmap);

			string name = style.Symbol ?? "";

			// The order matters. Embedded resources are tried before inline base64, renamed
			// resources, files and symbol sets, and the render theme comes last because it
			// rewrites the style.
			if (TryLoadBitmapResource(name, size, out icon))
				return icon;
			if (TryLoadBitmap64(name, size, out icon))
				return icon;
			if (TryFindReplaceIcon(name, size, out icon))
				return icon;
			if (TryLoadBitmapFile(name, size, out icon))
				return icon;
			if (TryLoadFromSymbolSets(name, size, out icon))
				return icon;
			if (TryLoadFromRendertheme(style, size, out icon))
				return icon;

			// TryNotFound always returns true, so its result is not checked.
			TryNotFound(style, size, out icon);

			return icon;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryNotFound(IMarkStyle style, int size, out TBitmap icon)
		{
			// route waypoints fall back to a circle, all other marks to the "not found" icon
			if (style is IMark it && it is RouteWaypoint)
			{
				// Route waypoints get a circle; every other mark gets the not-found icon.
				TryLoadBitmapResource("g16a_circle", size, out icon);
			}
			else
			{
				TryLoadBitmapResource("iconnotfound", size, out icon);
			}
			// missing art is a blank image of the symbol's size
			if (icon == null)
				icon = _loadBitmapFunc(null, "", size);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryLoadBitmapFile(string name, int size, out TBitmap icon)
		{
			icon = default(TBitmap);
			// When the file is missing, icon stays default and the chain moves on.
			var file = name.ToRealPath();
			if (File.Exists(file))
			{
				using (var fileStream = System.IO.File.OpenRead(file))
					icon = _loadBitmapFunc(fileStream, file, size);
			}
			return icon != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryFindReplaceIcon(string name, int size, out TBitmap icon)
		{
			// in casase is filename.png.png, it is changed here
			if (name.EndsWith(".gif"))
			{
				// Examples: "flag.gif" becomes "flag.png", "a.png.png" becomes "a.png", and
				// "g16_x" becomes "g16a_x" before the resource lookup.
				name = name.Replace(".gif", ".png");
			}
			else if (name.EndsWith(".png.png"))
			{
				name = name.Substring(0, name.Length - 4);
			}

			if (name.Contains(@"g16_"))
			{
				name = name.Replace(@"g16_", @"g16a_");
			}

			if (TryLoadBitmapResource(name, size, out icon))
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryLoadFromSymbolSets(string markstyle_symbol, int size, out TBitmap icon)
		{
			SymbolSet s;
			Symbol t;
			if (TryFindSymbolSet(markstyle_symbol, out s, out t))
			{
				// A set can match while its Resource is missing from the embedded resources. In
				// that case this returns false and LoadBitmap moves on to the render theme.
				return TryLoadBitmapResource(t.Resource, size, out icon);
			}
			icon = default(TBitmap);
			return false;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryLoadFromRendertheme(IMarkStyle style, int size, out TBitmap icon)
		{
			icon = default(TBitmap);
			var name = style.Symbol;
			if (name == null) return false;
			// Only symbols containing "=" are treated as render theme references.
			if (!name.Contains("=")) return false;
			var rt = _getRenderThemeFunc?.Invoke();
			if (rt == null) return false;

			//  get base64 string from renderengine 
			style.Symbol = rt.MapsforgeLoadImageBase64(name);
			style.Flagstyle |= 1;

			return TryLoadBitmap64(style.Symbol, size, out icon);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryLoadBitmapResource(string name, int size, out TBitmap icon)
		{
			icon = default(TBitmap);
			try
			{
				// PNG is preferred over SVG. Any exception in this method is swallowed and
				// reported as false.
				var resname = _resourcesPng.Find(r => r.ContainsCaseInvariant(name));
				if (resname != null)
				{
					using (var s = _assembly.GetManifestResourceStream(resname))
						icon = _loadBitmapFunc(s, "png", size);
					return icon != null;
				}

				resname = _resourcesSvg.Find(r => r.ContainsCaseInvariant(name));
				if (resname != null)
				{
					using (var s = _assembly.GetManifestResourceStream(resname))
						icon = _loadBitmapFunc(s, "svg", size);
					return icon != null;
				}

				// is there a size 22 pixel icon?
				if (name.ContainsCaseInvariant("g16_"))
				{
					return TryLoadBitmapResource(name.Replace("g16_", "g22_"), size, out icon);
				}
				if (name.ContainsCaseInvariant("g16a_"))
				{
					return TryLoadBitmapResource(name.Replace("g16a_", "g22_"), size, out icon);
				}

			}
			catch (Exception)
			{
			}
			return icon != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryLoadBitmap64(string name, int size, out TBitmap icon)
		{
			icon = default(TBitmap);
			try
			{
				if (name.IsBase64())
				{
					byte[] b = name.ArrayFromBase64String();
					// The type hint is "svg" only when the decoded bytes are detected as SVG;
					// otherwise it is empty and left to the loader.
					string type = b.IsSvg() ? "svg" : "";
					using (var s = new MemoryStream(b))
					{
						icon = _loadBitmapFunc(s, type, size);
					}
				}
			}
			catch (Exception)
			{
			}
			return icon != null;

		}


		public List<SymbolSet> SymbolSets
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The sets are built on first access, and their fixed order decides which set wins
				// in TryFindSymbolSet.
				if (_symbolSets == null)
				{
					_symbolSets = new List<SymbolSet>();
					_symbolSets.Add(new StandardSymbolSet());
					_symbolSets.Add(new GarminSymbolSet());
					_symbolSets.Add(new OsmSquareBigSymbolSet());
					_symbolSets.Add(new OsmClassicBigSymbolSet());
					_symbolSets.Add(new FolderSymbolSet(_symbolPath));
				}
				return _symbolSets;
			}
		}

		public SymbolSet GarminSymbolSet
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return SymbolSets.Find(s => s.Name == "Garmin"); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string FindSymbolFullName(string markstyle_symbol)
		{
			if (string.IsNullOrEmpty(markstyle_symbol))
				return "";
			SymbolSet s;
			Symbol t;
			// Produces text such as "SetName, SymbolName". An existing file returns its path, and
			// anything else gets the localized not-found text appended.
			if (TryFindSymbolSet(markstyle_symbol, out s, out t))
				return s.Name + ", " + t.Name;
			if (_fileOperations.FileExists(markstyle_symbol))
				return markstyle_symbol;
			return markstyle_symbol + " " + AppResources.TextNotFound;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryFindSymbolSet(string markstyle_symbol, out SymbolSet symbolset, out Symbol symbol)
		{
			if (!string.IsNullOrEmpty(markstyle_symbol))
			{
				// The first set in SymbolSets order with a matching symbol wins.
				foreach (var s in SymbolSets)
				{
					var r = FindInSet(s, markstyle_symbol);
					if (r != null)
					{
						symbolset = s;
						symbol = r;
						return true;
					}
				}
			}
			symbolset = null;
			symbol = null;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Symbol FindInSet(SymbolSet symbolset, string markstyle_symbol)
		{
			// Each set defines its own rule for what counts as a match.
			return symbolset.Symbols.Find(s => symbolset.MatchWithSymbol(s, markstyle_symbol));
		}


		/// <summary>
		/// Static in a generic class, so there is one cache per TBitmap type, shared by all
		/// factories of that type. It maps a URL to base64 image data.
		/// </summary>
		static ObjectCache<string, string> _webIconCache = new ObjectCache<string, string>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task LoadWebIconAsBase64(IMarkStyle style)
		{
			// symbol is an internet url
			var name = style.Symbol;

			//check cache for known icons before downloading it again
			if (!_webIconCache.ContainsKey(name))
			{
				// A non-URL name skips the download and only checks the cache.
				if (name.IsWebUrl())
				{
					HelperWeb.DownloadResult res = null;
					if (name.EndsWithCaseInvariant(".svg"))
					{
						// download as text
						res = await HelperWeb.DownloadAsyncResult(name, HelperWeb.eWhat.text);
						// SVG text is re-encoded as UTF-8 and then base64. A failed download
						// stores nothing, so a later call tries again.
						if (res.IsOk)
							_webIconCache.AddItem(name, System.Text.Encoding.UTF8.GetBytes(res.ResultAsString).ArrayToBase64String());
					}
					else
					{
						// download as image
						res = await HelperWeb.DownloadAsyncResult(name, HelperWeb.eWhat.image);
						if (res.IsOk)
							_webIconCache.AddItem(name, res.ResultAsBytes.ArrayToBase64String());
					}
				}
			}

			//check cache without checking, if image has been downloaded correctly
			if (_webIconCache.ContainsKey(name))
			{
				// replace web url with base64 encoded image
				style.Symbol = _webIconCache.GetItem(name);
			}
		}
	}
}
