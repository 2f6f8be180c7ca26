/*
 * Holds the live location-sharing options. Copy returns a shallow memberwise copy, and ClearIfNoID
 * blanks the message and keys when no sharing ID is set.
 */
using Eto.Forms;
using Eto.Drawing;
using SimpleAuth;
using LanraVia.Localization;
using BelviVo.UI;
using static LanraVia.Geo.Units;

namespace BelviVo.Settings
{
	public class LiveSettings
    {
		public string ShareMyID { get; set; }
		public string ShareMyUID { get; set; }
		public string ShareMessage { get; set; }
		public string SharedKeys { get; set; }
		public bool ShareMyLocation { get; set; }
		public int ShareIntervallSeconds { get; set; }
		public int SharedPollingIntervallSeconds { get; set; }

		public LiveSettings Copy()
		{
			// MemberwiseClone copies every field shallowly; all fields here are strings, bools or
			// ints, so the copy can be changed without affecting the original.
			return this.MemberwiseClone() as LiveSettings;
		}

		public void ClearIfNoID()
		{
			// A null ID is also replaced by an empty string, so after this branch all three
			// strings are non-null.
			if (string.IsNullOrEmpty(ShareMyID))
			{
				ShareMyID = "";
				SharedKeys = "";
				ShareMessage = "";
			}
		}
	}
}
