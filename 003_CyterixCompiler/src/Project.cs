using LanraVia;
using LanraVia.Cyterix;
using LanraVia.Db;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CyterixCompiler
{
	/// <summary>
	/// A vector map to build: OSM files (.pbf, .osm) and land polygon shapes (.shp) are read
	/// with the tag mapping into one .cyterix map, which then gets the render themes.
	/// </summary>
	public class Project
	{
		/// <summary>
		/// Styles that first appear above this zoom are left out.
		/// </summary>
		public const int MaxLevel = 20;

		public string Name { get; set; }
		public string Info { get; set; }
		public string[] Files { get; set; }
		public List<string> Renderthemes { get; set; } = new List<string>();
		public string Tagmapping { get; set; }
		/// <summary>
		/// Keys of the labels, in order, e.g. "name", "name:de".
		/// </summary>
		public List<string> LabelLanguages { get; set; }
		public bool CompileCyterix { get; set; } = true;
		/// <summary>
		/// Routing data is built by the program's own routing compiler, not here.
		/// </summary>
		public bool CompileQmr { get; set; }

		/// <summary>
		/// The map file written by Compile.
		/// </summary>
		public string DbFile { get; private set; }

		/// <summary>
		/// The map's info as written into the file.
		/// </summary>
		public MapItem _map;

		/// <summary>
		/// Builds the map into mapsroot; icons of the render themes are read from icondir (and
		/// the theme's own folder). True when a map was written.
		/// </summary>
		public async Task<bool> Compile(ReportProgressDelegate reportprogress, string mapsroot, string icondir)
		{
			if (!CompileCyterix || Files == null || Files.Length == 0) return false;
			return await Task.Run(() => CompileCyterixMap(reportprogress, mapsroot, icondir));
		}

		bool CompileCyterixMap(ReportProgressDelegate reportprogress, string mapsroot, string icondir)
		{
			var tagmappingxml = File.ReadAllText(Tagmapping);
			var tagmapping = new TagMappingEx(tagmappingxml);
			if (LabelLanguages != null && LabelLanguages.Count > 0) tagmapping.LabelKeys = LabelLanguages;

			_map = new MapItem
			{
				Name = Name,
				Info = Info,
				Source = "https://www.openstreetmap.org",
				Datetime = DateTime.UtcNow
			};
			_map.Url = Name + ".cyterix";
			DbFile = Path.Combine(mapsroot, _map.Url);
			// A map of the same name is built anew.
			if (File.Exists(DbFile)) File.Delete(DbFile);

			var styletags = new Dictionary<string, StyleTags>();
			using (var vecmap = new VectorMap(new SQLiteConnectionEx(DbFile)))
			{
				vecmap.CreateNew(_map);

				// OSM data first: the land polygons are clipped to the bounds it gives.
				foreach (var file in Files.Where(f => !IsShape(f)))
				{
					var importer = new ImportPbf(styletags, vecmap, MaxLevel, tagmapping);
					importer.Import(file, reportprogress);
					reportprogress(Path.GetFileName(file) + ": " + importer.Summary, eReportStatus.Done, 0);
				}
				foreach (var file in Files.Where(f => IsShape(f)))
				{
					var importer = new ImportShpLandPolygons(styletags, vecmap, tagmapping, file, vecmap.GetBoundingBox());
					importer.Import(file, reportprogress);
					reportprogress(Path.GetFileName(file) + ": " + importer.Summary, eReportStatus.Done, 0);
				}

				vecmap.FinalizeNewMap(styletags.Values.ToList(), reportprogress);
				vecmap.AddTagmapping(tagmappingxml, Path.GetFileNameWithoutExtension(Tagmapping));

				foreach (var rt in Renderthemes.Where(r => !string.IsNullOrEmpty(r)))
				{
					var themedir = Path.GetDirectoryName(rt);
					Func<string, byte[]> readicon = name => ReadIcon(name, themedir, icondir);
					new RenderThemeEx(rt, File.ReadAllText(rt), readicon).Save(vecmap);
				}
			}
			return true;
		}

		static bool IsShape(string file)
		{
			return Path.GetExtension(file).Equals(".shp", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The icon file of that name under the theme's folder or the icon folder; null when
		/// there is none.
		/// </summary>
		static byte[] ReadIcon(string name, params string[] dirs)
		{
			foreach (var dir in dirs.Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d)).Distinct())
			{
				var found = Directory.EnumerateFiles(dir, name, SearchOption.AllDirectories).FirstOrDefault();
				if (found != null) return File.ReadAllBytes(found);
			}
			return null;
		}
	}
}
