/*
 * Draws a scale-bar label whose pixel width matches a rounded ground distance, driven by a
 * RefreshData call whose first parameter selects a mode. Mode 0 only marks the panel stale. Mode 1
 * rebuilds text and width from a distance-per-pixel value and an optional map scale, but only
 * while the panel is stale. Mode 2 shows caller-supplied text and leaves the panel stale, so the
 * next mode 1 call replaces that text.
 */
using LanraVia.Geo;
using System.Threading.Tasks;

namespace SylaNor.Maps.Dashboard
{
    public class MapScalePanel : DashTextPanel
    {
        private bool _needUpdate = false;
        public MapScalePanel()
        {
            Element = DashElement.Scale;

            _backColor = new kG.Pixel<byte>(150, 255, 255, 255);
            Allign = PanelAllign.Right | PanelAllign.DynamicHeight | PanelAllign.CenterTextHorizontally | PanelAllign.CenterTextVertically;
            X = 0;
            Y = 0;
            Height = 16;
            Width = 100;
            FontSize = 15;
        }

        public override DashElement Element { get; }

        public override async Task RefreshData(params object[] parameter)
        {
            if ((int)parameter[0] == 0)
            {
                _needUpdate = true;
                return;
            }
            else if ((int)parameter[0] == 1)
            {
                if (_needUpdate)
                {
                    // Aims the bar at a seventh of the viewport; for example, a 700-pixel viewport
                    // gives a 100-pixel target.
                    double desiredWidthPx = ViewportSize.Width / 7; // width of scale bar 
                    string text = "";
                    double zoomW = (double)parameter[1];
                    int mapscale = (int)parameter[2];
                    if (zoomW > 0)
                    {
                        var distd = Units.RoundScaleValue(zoomW * desiredWidthPx);
                        text = Units.ToStringDist(distd, false, true, false, true);
                        // Converts the rounded distance back to pixels so the bar length matches
                        // its label; with zoomW 3 and a rounded distance of 250, Width becomes 83.
                        Width = (int)(distd / zoomW);
                        if (mapscale > 0)
                        {
                            text = text + LanraVia.Localization.AppResources.Seperator + Units.ToStringMapscale(mapscale);
                        }
                    }
                    else if (mapscale > 0)
                    {
                        text = mapscale.ToString() + LanraVia.Localization.AppResources.ScaleFactorTo;
                        Width = 80;
                    }

                    // A width under 10 pixels or over half the viewport, or an empty text, falls
                    // back to a fixed 80-pixel panel with the generic label.
                    if (Width < 10 || Width > ViewportSize.Width / 2 || text == "")
                    {
                        Width = 80;
                        text = LanraVia.Localization.AppResources.MapScale1.Replace("(", "");
                    }

                    SetText(text);
                    _needUpdate = false;
                }

            }
            else if ((int)parameter[0] == 2)
            {
                SetText((string)parameter[1]);
                _needUpdate = true;
            }

        }
    }
}
