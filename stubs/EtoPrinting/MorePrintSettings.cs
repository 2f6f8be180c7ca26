// Stand-in for the printer details that the Mac platform's print settings carry
// (PrintSettings.MorePrintSettings: the printable area of the chosen paper in millimetres and the
// printer's resolution). No printer is known here: print settings have none until a platform or
// a caller gives them some, so the map print and the list print report that they lack them.
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Eto.Forms
{
    public class MorePrintSettings
    {
        public float PrintableAreaWidth { get; set; }

        public float PrintableAreaHeight { get; set; }

        public int ResolutionX { get; set; }

        public int ResolutionY { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0:0} x {1:0} mm, {2} x {3} dpi", PrintableAreaWidth, PrintableAreaHeight, ResolutionX, ResolutionY);
        }
    }

    public static class PrintSettingsExtensions
    {
        private static readonly ConditionalWeakTable<PrintSettings, MorePrintSettings> _more = new ConditionalWeakTable<PrintSettings, MorePrintSettings>();

        extension(PrintSettings settings)
        {
            public MorePrintSettings MorePrintSettings
            {
                get => _more.TryGetValue(settings, out MorePrintSettings more) ? more : null;
                set => _more.AddOrUpdate(settings, value);
            }
        }
    }
}
