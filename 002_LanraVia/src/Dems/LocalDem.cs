using Newtonsoft.Json;

namespace LanraVia.Dems
{
	/// <summary>
	/// An elevation file found in the databases; at most one is active for elevation lookups.
	/// </summary>
	public class LocalDem
	{
		IDemReader _reader;

		public string Name { get; set; }
		public string Uid { get; set; }
		public string LocalPath { get; set; }
		public bool Active { get; set; }

		/// <summary>
		/// Opened on first use from LocalPath; null when the file cannot be read.
		/// </summary>
		[JsonIgnore]
		public IDemReader Reader
		{
			get
			{
				if (_reader == null) _reader = DemTools.CreateDemReader(LocalPath);
				return _reader;
			}
		}
	}
}
