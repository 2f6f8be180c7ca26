/*
 * Point of interest: id, label, info, key/value tags, float lat/lon, style id and category id.
 */
using System;
using System.Collections.Generic;

namespace LanraVia.Pois
{
	public interface IPoi
	{
		long Id { get; set; }
		string Label { get; set; }
		string Info { get; set; }
		List<Tuple<string, string>> Tags { get; set; }
		float Lat { get; set; }
		float Lon { get; set; }
		int StyleId { get; set; }
		int CategoryId { get; set; }
	}
}
