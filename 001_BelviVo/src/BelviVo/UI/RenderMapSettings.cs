/*
 * Builds the map rendering settings panel and keeps each control tied to one field of
 * QvxApp.Settings.Maps. CreateUI creates the steppers, check boxes and picker, arranges some of
 * them into group boxes, then calls UpdateFromSettings to load the current settings and attach
 * change handlers. Each handler writes the new value back to the settings and usually calls
 * MapsManager.NotifyUpdate with a render loop flag suited to that setting. Two settings take
 * effect only after a restart, so their handlers show a one-time message instead.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using LanraVia.Localization;

namespace BelviVo.UI
{
    public class RenderMapSettings
    {
        /// <summary>
        /// Created in CreateUI and read by the handlers, so CreateUI must run before any handler
        /// fires. Checking chkDebugNoTileupdate turns tile creation off, which is the reverse of
        /// the setting it stores.
        /// </summary>
        CheckBox chkDebugNoTileupdate, chkDebugRects, chkDebugLightshader, chkDebugNoLevelChange, chkNoRtreeCheck, chkQuality, chkDebugShader150;

        NumericStepper numTextureSize;
        NumericStepper numScaleFactor, numTileSegments, numMaxJobs;
        NumericStepper numMultipassSamples;
        /// <summary>
        /// Holds the level offset; each label maps by position to the integer in Values.
        /// </summary>
        OptionPicker<int> tileresolutionpicker;

        /// <summary>
        /// Once set, the restart reminder for the shader option is not shown again by this
        /// instance; restartmessage2 does the same for multipass samples.
        /// </summary>
        private bool restartmessage1 = false;
        private bool restartmessage2 = false;

        public RenderMapSettings()
        {
        }

        public Control CreateUI()
        {
            const int w = 150;

            // The value is stored as a float between 0.1 and 3 in steps of 0.1, for example 1.5.
            numScaleFactor = new NumericStepper() { Increment = 0.1, MinValue = 0.1, MaxValue = 3, DecimalPlaces = 1 };
            var scalefactorrow = StandardLayouts.StdLayoutV(new Label() { Text = LanraVia.Localization.AppResources.MapSettingGlobalScalefactor, Width = w }, numScaleFactor);

            numMultipassSamples = new NumericStepper() { Increment = 1, MinValue = 0, MaxValue = 8 };
            var multipasssamplesrow = StandardLayouts.StdLayoutV(new Label() { Text = StringTable.Get(13213), Width = w }, numMultipassSamples);

            // Picking the first label stores -2 in LevelOffset and the last stores 1, so 0 is the
            // normal level.
            tileresolutionpicker = new OptionPicker<int>(AppResources.TextTileResolutionLevel, w, 0)
            {
                ValueLabels = new List<string>() { AppResources.TextLow, AppResources.TracklogResolutionMed, AppResources.TextNormal, AppResources.TextHigh + StringTable.Get(13221) },
                Values = new List<int>() { -2, -1, 0, 1 }
            };

            GroupBox mapgroup = new GroupBox() {
                Text = StringTable.Get(13233),
                Content = StandardLayouts.StdLayoutVLRStd(new object[]{
                tileresolutionpicker, scalefactorrow, multipasssamplesrow,3
            })
            };

            // Steps of 128 from 128 keep the value a multiple of 128, so 128, 256, … 1024.
            numTextureSize = new NumericStepper() { Increment = 128, MinValue = 128, MaxValue = 1024 };
            var texturesizerow = StandardLayouts.StdLayoutV(new Label() { Text = StringTable.Get(13251), Width = w }, numTextureSize);

            numTileSegments = new NumericStepper() { Increment = 1, MinValue = 4, MaxValue = 32 };
            var tilesegmentsrow = StandardLayouts.StdLayoutV(new Label() { Text = StringTable.Get(13277), Width = w }, numTileSegments);

            var qualitygroup = new GroupBox() {
                Text = StringTable.Get(13317),
                Content = StandardLayouts.StdLayoutVLRStd(new object[]{
                chkQuality, texturesizerow,
                3
            })
            };

            chkDebugRects = new CheckBox() { Text = StringTable.Get(13329) };
            chkDebugShader150 = new CheckBox() { Text = StringTable.Get(13381) };
            chkDebugNoTileupdate = new CheckBox() { Text = StringTable.Get(13443) };
            chkDebugNoLevelChange = new CheckBox() { Text = StringTable.Get(13491) };
            chkDebugLightshader = new CheckBox() { Text = StringTable.Get(13529) };
            chkQuality = new CheckBox() { Text = StringTable.Get(13573) };
            chkNoRtreeCheck = new CheckBox() { Text = StringTable.Get(13621) };


            numMaxJobs = new NumericStepper() { Increment = 1, MinValue = 1, MaxValue = 16 };
            var maxjobsrow = StandardLayouts.StdLayoutV(new Label() { Text = StringTable.Get(13679), Width = w }, numMaxJobs);

            var debuggroup = new GroupBox() {
                Text = StringTable.Get(13715),
                Visible = true,
                Content = StandardLayouts.StdLayoutVLRStd(new object[]{
                chkDebugNoTileupdate, chkDebugRects, chkDebugNoLevelChange,chkNoRtreeCheck,
                maxjobsrow,

                3
            })
            };

            // Both parameters are ignored; any change in the DEM group only marks the mesh dirty
            // so the terrain is rebuilt.
            Action<object, object> DemSettingsChanged = (s, v) =>
            {
                QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.MeshDirty);
            };

            var demsettings = QvxApp.Settings.Maps.Dem.CreateGroupBox(DemSettingsChanged);

            // This runs after all controls exist, because UpdateFromSettings dereferences every
            // field.
            UpdateFromSettings();

            return StandardLayouts.StdLayoutVLRStd(new object[]{
                StandardLayouts.GArea(StringTable.Get(13789),0),
                mapgroup, 
                debuggroup,
                demsettings
        });
        }

        private void UpdateFromSettings()
        {
            // The values are set before the handlers are attached below, so loading them does not
            // write them back to the settings or start any redraws.
            chkDebugNoTileupdate.Checked = !QvxApp.Settings.Maps.TestDebug.AutoCreateTiles;
            chkDebugNoLevelChange.Checked = QvxApp.Settings.Maps.TestDebug.NoLevelChange;
            chkDebugRects.Checked = QvxApp.Settings.Maps.TestDebug.DebugRects;
            chkDebugShader150.Checked = QvxApp.Settings.Maps.UseShader150;
            chkNoRtreeCheck.Checked = QvxApp.Settings.Maps.TestDebug.NoRtreeChecks;
            chkQuality.Checked = QvxApp.Settings.Maps.TextureQualityLinear;
            // If the stored value is outside a stepper's Min/Max range, the stepper may clamp it
            // and show something different from the saved value.
            numTextureSize.Value = QvxApp.Settings.Maps.TextureSizeOld;
            numScaleFactor.Value = QvxApp.Settings.Maps.UserScaleFactor;
            tileresolutionpicker.SelectedItem = QvxApp.Settings.Maps.LevelOffset;
            numMaxJobs.Value = QvxApp.Settings.Maps.MaxConcurrentTileJobs;
            numMultipassSamples.Value = QvxApp.Settings.Maps.MultipassSamples;
            chkDebugLightshader.Checked = QvxApp.Settings.Maps.TextureLightShader;

            chkDebugNoTileupdate.CheckedChanged += ChkDebugNoTileupdate_CheckedChanged;
            chkDebugNoLevelChange.CheckedChanged += ChkDebugNoLevelChange_CheckedChanged;
            chkDebugRects.CheckedChanged += ChkDebug_CheckedChanged;
            chkDebugLightshader.CheckedChanged += ChkDebugLightshader_CheckedChanged;
            chkNoRtreeCheck.CheckedChanged += ChkNoRtreeCheck_CheckedChanged;
            chkQuality.CheckedChanged += ChkQuality_CheckedChanged;
            chkDebugShader150.CheckedChanged += ChkDebugShader150_CheckedChanged;
            
            numTextureSize.ValueChanged += NumTextureSize_ValueChanged;
            numScaleFactor.ValueChanged += NumScaleFactor_ValueChanged;
            tileresolutionpicker.OnNewValue += Tileresolutionpicker_OnNewValue;
            numMaxJobs.ValueChanged += NumMaxJobs_ValueChanged;
            numMultipassSamples.ValueChanged += NumMultipassSamples_ValueChanged;
        }

        /// <summary>
        /// Receives the integer already mapped from the chosen label, for example -1 for the medium
        /// entry, and only asks for the visible tiles to be updated.
        /// </summary>
        private void Tileresolutionpicker_OnNewValue(int v)
        {
            QvxApp.Settings.Maps.LevelOffset = v;
            QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.UpdateVisibleTiles);
        }

        private void ChkDebugLightshader_CheckedChanged(object sender, EventArgs e)
        {
            // Checked is a nullable bool; .Value works while the box stays two-state, which every
            // check box here does because none sets ThreeState.
            QvxApp.Settings.Maps.TextureLightShader = chkDebugLightshader.Checked.Value;
            QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.LayerDirty);
        }

        private void NumTextureSize_ValueChanged(object sender, EventArgs e)
        {
            // The cast truncates the stepper's double, but because the stepper moves in whole
            // steps the value stays an integer.
            QvxApp.Settings.Maps.TextureSizeOld = (int)numTextureSize.Value;
            QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.RedrawAllTiles);
        }

        private void NumMaxJobs_ValueChanged(object sender, EventArgs e)
        {
            // The job limit also triggers a full tile redraw, so new jobs run under the new limit.
            QvxApp.Settings.Maps.MaxConcurrentTileJobs = (int)numMaxJobs.Value;
            QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.RedrawAllTiles);
        }

        private void NumScaleFactor_ValueChanged(object sender, EventArgs e)
        {
            QvxApp.Settings.Maps.UserScaleFactor = (float)numScaleFactor.Value;
            // Both flags are combined with a bitwise OR so one notification covers the scale
            // change and the dash settings that depend on it.
            QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.ScaleFactorChanged|SylaNor.Maps.World.eRenderLoopFlags.DashSettingsChanged);
        }

        private void ChkDebugNoTileupdate_CheckedChanged(object sender, EventArgs e)
        {
            // The stored flag is the inverse of the box, so a checked box turns AutoCreateTiles
            // off.
            QvxApp.Settings.Maps.TestDebug.AutoCreateTiles = !chkDebugNoTileupdate.Checked.Value;
            if (QvxApp.Settings.Maps.TestDebug.AutoCreateTiles) // if we just switched on again, update visible tiles
            {
                QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.UpdateVisibleTiles);
            }
        }

        private void ChkDebugNoLevelChange_CheckedChanged(object sender, EventArgs e)
        {
            QvxApp.Settings.Maps.TestDebug.NoLevelChange = chkDebugNoLevelChange.Checked.Value;
            // Only a switch back to allowing level changes needs visible tiles recomputed; turning
            // it on just freezes the current level.
            if (!QvxApp.Settings.Maps.TestDebug.NoLevelChange)
            {
                QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.UpdateVisibleTiles);
            }
        }

        private void ChkNoRtreeCheck_CheckedChanged(object sender, EventArgs e)
        {
            QvxApp.Settings.Maps.TestDebug.NoRtreeChecks = chkNoRtreeCheck.Checked.Value;
            // The ScaleFactorChanged flag is reused here to make the map re-run its tile checks
            // after the option changes.
            QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.ScaleFactorChanged);
        }

        private void ChkQuality_CheckedChanged(object sender, EventArgs e)
        {
            QvxApp.Settings.Maps.TextureQualityLinear = chkQuality.Checked.Value;
            QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.RedrawAllTiles);
        }

        private void ChkDebug_CheckedChanged(object sender, EventArgs e)
        {
            QvxApp.Settings.Maps.TestDebug.DebugRects = chkDebugRects.Checked.Value;
            // The null-conditional call skips the display update when no map is active, while the
            // setting is still saved.
            QvxApp.MapsManager.Active?.ShowDebugTileInfo(chkDebugRects.Checked.Value);
        }

        private void ChkDebugShader150_CheckedChanged(object sender, EventArgs e)
        {
            QvxApp.Settings.Maps.UseShader150 = chkDebugShader150.Checked.Value;
            // The setting is saved on every change, but the restart message appears only on the
            // first change while this panel instance exists.
            if (!restartmessage1) Helper.ShowMessageBox(string.Format(AppResources.PleaseRestartAppSetting, StringTable.Get(13843)));
            restartmessage1 = true;
        }

        private void NumMultipassSamples_ValueChanged(object sender, EventArgs e)
        {
            // No NotifyUpdate is sent because the sample count is used only after a restart.
            QvxApp.Settings.Maps.MultipassSamples = (int)numMultipassSamples.Value;
            
            if (!restartmessage2) Helper.ShowMessageBox(string.Format(AppResources.PleaseRestartAppSetting,StringTable.Get(13913)));
            restartmessage2 = true;
        }
    }
}
