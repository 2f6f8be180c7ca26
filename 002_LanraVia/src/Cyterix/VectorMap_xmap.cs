/*
 * Builds a map file from app waypoints and tracks. CreateNewWithMarkex either creates the tables
 * with empty builder state or continues after the highest ids in an existing file. AddWaypoint and
 * AddMarkex then insert POIs and lines, creating one render rule and style per distinct POI icon
 * and one per track. FinalizeNewMapWithMarkex serialises the collected rules and icons into a
 * render theme and runs FinalizeNewMap. POIs and lines share the _id counter, and all rules share
 * _styleId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using LanraVia.Localization;
using LanraVia.Cyterix.Xml.MapsForge;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using LanraVia.Db;
using LanraVia.Db.Style;


namespace LanraVia.Cyterix
{  
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
	{
		public void CreateNewWithMarkex(Db.MapItem map, bool createnew = true)
		{
			if (createnew)
			{
				CreateNew(map);
				_styleTags = new List<StyleTags>();
				_rules = new List<renderthemeRule>();
				_renderTheme = new RenderTheme() { Name = map.Name };
				_icons = new Dictionary<string, byte[]>();

				// The first item gets id 101 and the first style id 101, because both counters are
				// pre-incremented.
				_id = 100;
				_styleId = 100;
			}
			else
			{
				CheckVersion(null);
				_styleTags = GetAllStyles().ToList();
				 // Continues from the largest poi or line id, as pois and lines share one numbering.
				 _id = _connection.ExecuteScalar<int>("SELECT MAX(Id) FROM Pois");
				_id = Math.Max(_id, _connection.ExecuteScalar<int>("SELECT MAX(Id) FROM Lines"));
				_styleId = _connection.ExecuteScalar<int>("SELECT MAX(Id) FROM Styles");
			}
		}

		public void FinalizeNewMapWithMarkex(ReportProgressDelegate reportprogress, bool add_boundingbox=true) 
		{
			// All rules gathered by the CreateRule methods go into one theme named after the map,
			// with a white background.
			var themexml = new rendertheme()
			{
				rule = _rules.ToArray(),
				version = 1,
				mapbackground = "#FFFFFF"
			};

    		Exception ee;
			_renderTheme.Xml = HelperX.SerialiseXmlString<rendertheme>(themexml, out ee);
			// Icons are stored as a JSON-serialised dictionary from icon name to image bytes.
			_renderTheme.Icons = HelperX.SerialiseJsonBinary<Dictionary<string, byte[]>>(_icons);
			AddRenderTheme(_renderTheme);

			// Writes the bounding box, MapInfo, indexes and _styleTags, so it must run after every
			// item has been added.
			this.FinalizeNewMap(_styleTags, reportprogress, add_boundingbox);

		}

		public void AddMarkex(LanraVia.Db.IMarkEx markex, float minlevel=0)
		{
			// Only tracks are handled; other mark types are ignored.
			if (markex is Db.TrackEx)
			{

				// One style serves the whole track; each non-empty segment becomes a separate
				// line.
				var stylerule = CreateRuleLine(markex.Mark);
				foreach (var trackseg in ((Db.TrackEx)markex).Track)
				{
					ListLatLon latlons = new ListLatLon();
				   	foreach (var point in trackseg)
				   	{
						latlons.Add(new LatLon() { Lat = (float)point.Lat, Lon = (float)point.Lon, Alt = (float)point.Alt });
				   	}
                    if (latlons.Count>0)
                    {
						var line = new Line() { Id = ++_id, Label = markex.Mark.Name, StyleId = stylerule.Id, Flags = 0, LatLons = latlons };
						stylerule.Count++;
						
						// Visible from minlevel up to level 32.
						line.LatLons.Boundingbox.Z0 = minlevel;
						line.LatLons.Boundingbox.Z1 = 32;

						AddLine(line);
                    }
				}
			}
		}

		public void AddWaypoint(Db.Waypoint mark, byte[] icon, float minlevel = 0)
		{
			var stylerule = CreateRulePoi(mark, icon);

			// The POI's Z is minlevel, which becomes its R-tree z0 in AddPoi.
			var coord = mark.Coordinate();
			var poi = new Poi { Id = ++_id, Label = mark.Name, Info = mark.Info, StyleId = stylerule.Id, Flags = 0, Lat = (float)coord.Latitude, Lon = (float)coord.Longitude,Z=minlevel };
			stylerule.Count++;
		
			AddPoi(poi);



		}

		string ColorToXml(int col)
        {
			// Formats as uppercase hex with at least six digits, e.g. 255 gives "#0000FF" and
			// 0xFF8000 gives "#FF8000".
			return "#" + col.ToString("X6");
        }
		StyleTags CreateRulePoi(Db.IMark mark, byte[] icon)
		{
			
			var m = mark as Db.IMarkStyle;
			var iconname = m.GetStyleToString();
			var rule = new renderthemeRule()
			{
				e ="node",
				k = "qvwp",
				v = iconname,
                symbol=new renderthemeRuleSymbol() { src= iconname }
			};
			// A caption is added only when the name is shown and the label style has a non-zero
			// fill or stroke colour.
			if (m.Flagstyle.IsFlagNotSet((int)EnumsConsts.eFlagsStyle.HideName))
            {
				var color = mark.ToLabelStyleExtra(0).Color;
				if (color != 0 || mark.ToLabelStyleExtra(0).Color2 != 0)
				{
					rule.caption = new renderthemeRuleCaption[]
					{
						new renderthemeRuleCaption()
						{
							k="name",
							fontsize=10,
							  fill=ColorToXml(mark.ToLabelStyleExtra(0).Color),
							strokewidth=1,
							stroke= ColorToXml(mark.ToLabelStyleExtra(0).Color2.Value),
							dy=20,
							src= iconname
						}
					};


				}

			}


			// Reuses the style whose tag string is "qvwp=" plus the icon name. In that case no
			// rule or icon is added, so the first icon bytes stored for a name are kept.
			foreach (var test2 in _styleTags)
			{
				if (test2.Tags == rule.k + "=" + rule.v)
				{
					return test2;
				}
			}
			
			_rules.Add(rule);
			_icons.Add(iconname, icon);

			var styletag = new StyleTags() { Id = ++_styleId, Tags = rule.k + "=" + rule.v };
			_styleTags.Add(styletag);

			return styletag;

			
		}

		StyleTags CreateRuleLine(Db.IMark mark)
		{
			var m = mark as Db.IMarkStyle;
			var lines = new List<renderthemeRuleLine>();
			renderthemeRulePathText pathtext = null;
			// Up to two strokes are drawn, the second style first; a size of 0 or a colour of -1
			// leaves that stroke out. Sizes are in hundredths, e.g. Size2 250 gives width 2.5.
			if (m.Size2 > 0 && m.Color2!=-1)
			{
				var l = new renderthemeRuleLine() { stroke = ColorToXml(m.Color2), strokewidth = (decimal)(m.Size2/100f) };
				lines.Add(l);
			}
			if (m.Size1 > 0 && m.Color1 != -1)
			{
				var l = new renderthemeRuleLine() { stroke = ColorToXml(m.Color1), strokewidth = (decimal)(m.Size1/100f) };
				lines.Add(l);
			}
			if (m.Flagstyle.IsFlagNotSet((int)EnumsConsts.eFlagsStyle.HideName))
			{
				var color = mark.ToLabelStyleExtra(0).Color;
				if (color != 0 || mark.ToLabelStyleExtra(0).Color2 != 0)
				{
					pathtext = new renderthemeRulePathText()
					{
						k = "name",
						fontsize = 10,
						fill = ColorToXml(mark.ToLabelStyleExtra(0).Color),
						stroke = ColorToXml(mark.ToLabelStyleExtra(0).Color2.Value),
						strokewidth =1
					};


				}

			}
		
				// Unlike POI styles, track rules are not reused: two tracks with the same name get
				// separate styles with the same tag string.
				var rule = new renderthemeRule()
				{
					e = "way",
					k = "qvtrack",
					v = mark.Name,
					line = lines.Count > 0 ? lines.ToArray() : null,
					pathText = pathtext
				};
				_rules.Add(rule);
                

				var styletag = new StyleTags() { Id = ++_styleId, Tags = rule.k + "=" + rule.v };
				_styleTags.Add(styletag);

				return styletag;

			
		}

		/// <summary>
		/// Same as CreateRuleLine, but it does not skip colour -1 and always uses fixed caption
		/// colours and size.
		/// </summary>
		StyleTags CreateRuleLine_old(Db.IMark mark)
		{
			var m = mark as Db.IMarkStyle;
			var lines = new List<renderthemeRuleLine>();
			renderthemeRulePathText pathtext = null;
			if (m.Size2 > 0)
			{
				var l = new renderthemeRuleLine() { stroke = ColorToXml(m.Color2), strokewidth = (decimal)(m.Size2 / 100f) };
				lines.Add(l);
			}
			if (m.Size1 > 0)
			{
				var l = new renderthemeRuleLine() { stroke = ColorToXml(m.Color1), strokewidth = (decimal)(m.Size1 / 100f) };
				lines.Add(l);
			}
			if (m.Flagstyle.IsFlagNotSet((int)EnumsConsts.eFlagsStyle.HideName))
			{
				pathtext = new renderthemeRulePathText()
				{
					k = "name",
					fontsize = 14,
					fill = "#070707",
					stroke = "#FFFFFF",
					strokewidth = 2
				};


			}


			var rule = new renderthemeRule() { e = "way", k = "qvtrack", v = mark.Name,
                line= lines.Count>0 ? lines.ToArray():null,
                pathText = pathtext
            };
				_rules.Add(rule);

				var styletag = new StyleTags() { Id = ++_styleId, Tags = rule.k + "=" + rule.v };
				_styleTags.Add(styletag);

				return styletag;
		}

	}
    
}
