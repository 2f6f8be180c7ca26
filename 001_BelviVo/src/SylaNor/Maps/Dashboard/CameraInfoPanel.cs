/*
 * Builds a multi-line camera readout from whichever info flags are set in ElementInfos. A
 * DeviceData message stores the string from parameter[1] in text1, but only when Fps is enabled. A
 * MapResult message rebuilds text4 from positional parameters: view angle [1], scale [2], level
 * [3] and [4], the value at [5], and CamZ [7]. After every message both parts are joined, map info
 * first, so each message reuses the other kind's last result.
 */
using LanraVia;
using LanraVia.Geo;
using kG;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SylaNor.Maps.Dashboard
{
    public class CameraInfoPanel : DashTextPanel
    {
        /// <summary>
        /// Holds the DeviceData part and survives MapResult messages.
        /// </summary>
        private string text1;
        /// <summary>
        /// Holds the MapResult part and survives DeviceData messages.
        /// </summary>
        private string text4;
        public CameraInfoPanel()
        {
            Element = DashElement.Camera;
            AvailableInfos = new List<DashElementInfos>
            {
                DashElementInfos.Level,
                DashElementInfos.Fps,
                DashElementInfos.ViewAngles,
                DashElementInfos.CamZ
            };
            text1 = string.Empty;
            text4 = string.Empty;
            // The element name is the text shown before any data arrives.
            SetText(Element.ToString());
            _foreColor = Colors.TextColor;
            Allign = PanelAllign.Right | PanelAllign.DynamicWidth | PanelAllign.DynamicHeight;
            ElementInfos = DashElementInfos.ViewAngles | DashElementInfos.Level | DashElementInfos.Fps | DashElementInfos.CamZ;
            X = 0;
            Y = 45;
            Width = 250;
            Height = 90;
            FontSize = 11;
        }

        public override DashElement Element { get; }

        public override List<DashElementInfos> AvailableInfos { get; }

        public async override Task RefreshData(params object[] parameter)
        {
            // Any other message type skips the switch and only recombines the stored parts.
            switch ((DashPanelUpdateMessage)parameter[0])
            {
                case DashPanelUpdateMessage.DeviceData:
                    if (((Enum)ElementInfos).HasFlag((Enum)DashElementInfos.Fps))
                    {
                        text1 = (string)parameter[1];
                    }
                    else
                    {
                        text1 = string.Empty;
                    }
                    break;
                case DashPanelUpdateMessage.MapResult:
                    {
                        text4 = string.Empty;
                        if (((Enum)ElementInfos).HasFlag((Enum)DashElementInfos.ViewAngles))
                        {
                            HelperX.AddToString(ref text4, "\r\n", $"View: {Units.ToStringCourse((float)parameter[1])}");
                        }
                        if (((Enum)ElementInfos).HasFlag((Enum)DashElementInfos.CamZ))
                        {
                            // "F0" rounds to a whole number, e.g. 1234.6 becomes "CamZ: 1235".
                            HelperX.AddToString(ref text4, "\r\n", $"CamZ: {((float)parameter[7]).ToString("F0")}");
                        }
                        if (((Enum)ElementInfos).HasFlag((Enum)DashElementInfos.Level))
                        {
                            // parameter[4] must be a boxed int for this cast. With [3]=12 and
                            // [4]=3 this gives "L: 12 (3)". With [4]=0 it gives "L: 12".
                            HelperX.AddToString(ref text4, "\r\n", $"L: {parameter[3]}" + (((int)parameter[4] != 0) ? $" ({parameter[4]})" : ""));
                            HelperX.AddToString(ref text4, "\r\n", $"Scale: {parameter[2]}");
                        }
                        if (((Enum)ElementInfos).HasFlag((Enum)DashElementInfos.Fps))
                        {
                            HelperX.AddToString(ref text4, "\r\n", $"{parameter[5]}");
                        }
                        break;
                    }
            }
            string text = text4;
            // The DeviceData text is appended below the map info.
            HelperX.AddToString(ref text, "\r\n", text1);
            SetText(text);
        }
    }
}
