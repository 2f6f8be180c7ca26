/*
 * Shows the next navigation instruction as text and, when chosen, speaks it. A string argument is
 * shown as it is. Otherwise exactly two arguments are expected, a NaviStatus and a Coordinate, and
 * the chosen parts of the status are joined and set as the panel text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Navi;
using LanraVia.Geo;
using BelviVo;
using BelviVo.UI;

namespace SylaNor.Maps.Dashboard
{
    public class NaviInstructionsPanel : DashTextPanel
    {
        public NaviInstructionsPanel()
        {
            LangResources.Load();

            Element = DashElement.NaviInstructions;
            AvailableInfos = new List<DashElementInfos>() {
                DashElementInfos.InstructionText,
                DashElementInfos.InstructionIcon,
                DashElementInfos.InstructionSpeech,
                DashElementInfos.DistTimeToDest,
                DashElementInfos.Info123,
            };

            SetText(LanraVia.Localization.AppResources.Lab_Title_Instructions);
            _foreColor = Colors.TextColor;
            _backColor = Colors.SettingsPageBgColor;

            Allign = PanelAllign.Top | PanelAllign.DynamicWidth | PanelAllign.DynamicHeight;

            ElementInfos = DashElementInfos.InstructionText
                    | DashElementInfos.InstructionIcon
                    | DashElementInfos.InstructionSpeech
                    | DashElementInfos.DistTimeToDest
                    | DashElementInfos.Info123;

            X = 0;
            Y = 0;
            Width = 300; // Width of dash
            Height = 45; // Height of dash
        }

        public override DashElement Element { get; }

        public override List<DashElementInfos> AvailableInfos { get; }

        public override async Task RefreshData(params object[] parameter)
        {
            if (parameter[0] is string)
            {
                SetText(parameter[0] as string);
                return;
            }

            // Any other argument count leaves the current text unchanged.
            if (parameter.Length != 2)
                return;

            var text = "";
            var status = parameter[0] as LanraVia.Navi.NaviStatus;
            var posi = parameter[1] as Coordinate;

            // NextInfo3 is added before NextInfo2.
            if (ElementInfos.HasFlag(DashElementInfos.Info123))
            {
                HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_Course, status.NextInfo3);
                HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_Favorites, status.NextInfo2);
            }

            if (ElementInfos.HasFlag(DashElementInfos.InstructionText))
                HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_Course, status.NextDirectionText);

            if (ElementInfos.HasFlag(DashElementInfos.DistTimeToDest))
            {
                HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_Course, status.DestDistanceText);
                HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_TimeRemaining, status.DestArrivalText);
            }

            // Speech needs both this panel flag and the navigation setting. SayitNow is cleared
            // after each pass whether or not anything was spoken, so an immediate request is used
            // only once. Without the flag the status is marked DontTalk instead.
            if (ElementInfos.HasFlag(DashElementInfos.InstructionSpeech))
            {
              if (BelviVo.QvxApp.Settings.Navi.SpeechInstructions)
                BelviVo.Native.Speech.Speak(status.Blabla, status.SayitNow);
              status.SayitNow = false;
            }
            else
                status.DontTalk = true;

            // The text is set after speaking, from the parts gathered above; if nothing is chosen
            // the text is empty.
            SetText(text);
        }
    }
}
