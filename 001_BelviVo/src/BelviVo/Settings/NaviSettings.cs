/*
 * Keeps the navigation options and the parts of the selected routing profile: flags, extra
 * options, router database and truck data. Reading ProfileFlags can replace the stored flags when
 * the current user is a free user, which limits them to the profiles allowed without a
 * subscription. A builder method returns the layout of the recalculation, zoom and speech
 * switches.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using BelviVo.Settings.Controls;
using BelviVo.UI;
namespace BelviVo.Settings
{
    public class NaviSettings
    {
        public const string AUTO_RECALC_PARAM = "AutoRecalc";
        public const string AUTO_ZOOM_PARAM = "AutoZoom";
        public const string SPEECH_INSTRUCTIONS_PARAM = "SpeechInstructions";
        public string ActiveRouteUid { get; set; }

        public bool AutoRecalc { get; set; }
        public bool AutoZoom { get; set; }
        public bool SpeechInstructions { get; set; }
        public string SpeechVoice { get; set; }

        //profile info
        public Truck Truck { get; set; }
        public string RouterDb { get; set; }
        public MoreOptionFlags ProfileMoreOptions { get; set; }

        public int RoundtripProfileFlags { get; set; }
        /// <summary>
        /// Backing value for ProfileFlags; the getter may overwrite it.
        /// </summary>
        int _flags;
        public int ProfileFlags
        { 
            get
            {
                // For a free user, if no profile in the no-subscription list has its flags set in
                // _flags according to HelperX.IsFlagSet, _flags is replaced by the first allowed
                // profile's flags. That list must hold at least one profile, because First()
                // throws on an empty sequence. The replacement is stored, so later reads return it
                // too.
                if (QvxApp.ActualVersion != null && QvxApp.ActualVersion.DBxr() != null && QvxApp.ActualVersion.DBxr().IsFreeUser())
                {
                    var allowed = QvxApp.OemConfig.RoutingProfilesNoSubscription;
                    if(!allowed.Any(a => HelperX.IsFlagSet(_flags, (int)a.Flags)))
                    {
                        _flags = (int)allowed.First().Flags;
                    }
                }
                return _flags;
            }
            set
            {
                _flags = value;
            }
        }


        /// <summary>
        /// Copies the four profile parts. The flags go through the setter, so the free-user limit
        /// is applied only on the next read.
        /// </summary>
        public void SetRoutingParameter(Profile p)
        {
            ProfileFlags = (int)p.Flags;
            ProfileMoreOptions = p.MoreOptions;
            RouterDb = p.RouterDb;
            Truck = p.Truck;
        }

        public StackLayout GetSpeechInstructionSection()
        {
            // A Label stands in for the voice picker; only its Enabled state is driven here.
            var voicepicker = new Label();
            // Uses the SpeechInstructions property rather than the callback arguments to decide
            // whether the voice label is enabled.
            var speechinstructionsparameter = new BoolSettingControl(QvLoc.Resources.Resources7.r0862, this, SPEECH_INSTRUCTIONS_PARAM) { ValueChangedAction = (o1, o2) => { voicepicker.Enabled = SpeechInstructions; } };
            var autorecalcparameter = new BoolSettingControl(AppResources.SettingsNaviAutoRecalc, this, AUTO_RECALC_PARAM);
            var autozoomparameter = new BoolSettingControl(QvLoc.Resources.Resources7.r0857, this, AUTO_ZOOM_PARAM);

            return StandardLayouts.StdLayoutVLRStd(autorecalcparameter, autozoomparameter, speechinstructionsparameter, voicepicker);
        }
    }
}
