/*
 * Builds the collapsible section that turns direction arrows on or off for the selected marks.
 * When the selection holds tracks, it also turns trackpoint dots and break marks on or off, and
 * each checkbox is paired with an extra-style panel. The constructor lays out the controls.
 * SetDetails loads the selection's flag states into the checkboxes and panels. PropertiesChanged
 * writes the checkbox states back into each mark's Flagstyle, then asks each panel to save its own
 * changes. All three test _details._selection.IsTracks, so the dots and breaks fields are used
 * only where they were created.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using Eto.Forms;
using Eto.Drawing;
using System;
using System.Linq;
using BelviVo.Planning;
using QvLoc.Resources;
using SylaNor.Maps;
using LanraVia.Maps;
using BelviVo.UI.Controls;

namespace BelviVo.UI.Xplorer
{
    public class DotsArrowsStyleControl
    {
        DetailsControl _details;
        LabelCheckbox _chkDirectionArrows, _chkTrpDots, _chkTrpBreaks;
        ExtraStyleControl _extraArrows, _extraDots, _extraBreaks;
        public Control Control { get; private set; }

        public DotsArrowsStyleControl(DetailsControl details, System.Action onnewvalueaction)
        {
            _details = details;
            _extraArrows = new ExtraStyleControl(details, onnewvalueaction, MarkStyleEx.WhichExtra.Arrows, 20);
            _chkDirectionArrows = new LabelCheckbox(AppResources.DirectionArrows);
            // A checkbox change first reports the edit through onnewvalueaction, then shows its
            // extra panel only while the box is checked.
            _chkDirectionArrows.OnNewValue += (e) => { onnewvalueaction(); _extraArrows.IsEnabledOrVisible = _chkDirectionArrows.Value.Value; };

            StackLayout trkcontent;

            if (_details._selection.IsTracks)
            {
                _extraDots = new ExtraStyleControl(details, onnewvalueaction, MarkStyleEx.WhichExtra.Dots, 20);

                _chkTrpDots = new LabelCheckbox(AppResources.TrackpointDots);
                _chkTrpDots.OnNewValue += (e) => { onnewvalueaction(); _extraDots.IsEnabledOrVisible = _chkTrpDots.Value.Value; };
                _chkTrpBreaks = new LabelCheckbox(AppResources.MarkBreaks);
                // The lambda reads _extraBreaks when it fires, not when it is subscribed, so
                // creating that panel on the next line is enough.
                _chkTrpBreaks.OnNewValue += (e) => { onnewvalueaction(); _extraBreaks.IsEnabledOrVisible = _chkTrpBreaks.Value.Value; };
                _extraBreaks = new ExtraStyleControl(details, onnewvalueaction, MarkStyleEx.WhichExtra.Breaks, 20);

                trkcontent = StandardLayouts.StdLayoutVLRStd(_chkTrpDots, _extraDots.Control, _chkDirectionArrows, _extraArrows.Control, _chkTrpBreaks, _extraBreaks.Control);
            }
            else
                trkcontent = StandardLayouts.StdLayoutVLRStd(_chkDirectionArrows, _extraArrows.Control);

            var content = new ExpanderEx(kG.lyn.QeBC(162672), false)
            {
                Header = new Label { Text = AppResources.TextDotsArrows },
                Content = trkcontent,

            };

            Control = content;
        }

        public void SetDetails(Selection selection)
        {
            // Distinct reduces the selection to the flag states it contains: [true] when every
            // mark shows arrows, [false] when none do, and [true, false] when they differ.
            var dotsarrows = selection.Select(s => (s.Mark as IMarkStyle).Flagstyle.IsFlagSet(MarkStyleEx.MarkStyleFlags.ShowArrows)).Distinct().ToList();
            _chkDirectionArrows.SetState(dotsarrows);
            _extraArrows.LoadSelection(selection);
            // The panel is active only for a definite checked state; an empty or mixed checkbox
            // keeps it off.
            _extraArrows.IsEnabledOrVisible = _chkDirectionArrows.HasValue && _chkDirectionArrows.Value.Value;


            if (_details._selection.IsTracks)
            {
                // dots
                var dots = selection.Select(s => (s.Mark as IMarkStyle).Flagstyle.IsFlagSet(MarkStyleEx.MarkStyleFlags.ShowDots)).Distinct().ToList();
                _chkTrpDots.SetState(dots);
                _extraDots.LoadSelection(selection);
                _extraDots.IsEnabledOrVisible = _chkTrpDots.HasValue && _chkTrpDots.Value.Value;

                var breaks = selection.Select(s => (s.Mark as IMarkStyle).Flagstyle.IsFlagSet(MarkStyleEx.MarkStyleFlags.ShowBreaks)).Distinct().ToList();
                _chkTrpBreaks.SetState(breaks);
                _extraBreaks.LoadSelection(selection);
                _extraBreaks.IsEnabledOrVisible = _chkTrpBreaks.HasValue && _chkTrpBreaks.Value.Value;

            }
        }

        public void PropertiesChanged(ref WhatsChanging details)
        {

            // Where the checkbox has no value, each mark's own ShowArrows bit is written back as
            // it was, so a mixed selection keeps its per-mark settings. For example, with one
            // arrowed and one plain mark, both stay as they were.
            for (int i = 0; i < _details._selection.Count; i++)
            {
                var mark = _details._selection[i].Mark as IMarkStyle;
                var flags = mark.Flagstyle;
                flags.FlagSet(MarkStyleEx.MarkStyleFlags.ShowArrows, _chkDirectionArrows.HasValue ? _chkDirectionArrows.Value.Value : mark.Flagstyle.IsFlagSet(MarkStyleEx.MarkStyleFlags.ShowArrows));
                // Flagstyle is read into a local, changed, and assigned back through the property.
                mark.Flagstyle = flags;
            }

            // The arrows panel saves for every selection; the dots and breaks panels exist and
            // save only for tracks.
            _extraArrows.SaveChanges(ref details);

            if (_details._selection.IsTracks)
            {
                for (int i = 0; i < _details._selection.Count; i++)
                {
                    var mark = _details._selection[i].Mark as IMarkStyle;
                    var flags = mark.Flagstyle;
                    // Dots and breaks follow the same rule as arrows: a checkbox with a value
                    // overrides the mark's bit, and one without a value keeps it.
                    flags.FlagSet(MarkStyleEx.MarkStyleFlags.ShowDots, _chkTrpDots.HasValue ? _chkTrpDots.Value.Value : mark.Flagstyle.IsFlagSet(MarkStyleEx.MarkStyleFlags.ShowDots));
                    flags.FlagSet(MarkStyleEx.MarkStyleFlags.ShowBreaks, _chkTrpBreaks.HasValue ? _chkTrpBreaks.Value.Value : mark.Flagstyle.IsFlagSet(MarkStyleEx.MarkStyleFlags.ShowBreaks));
                    mark.Flagstyle = flags;
                }

                _extraDots.SaveChanges(ref details);
                _extraBreaks.SaveChanges(ref details);
            }
        }
    }
}
