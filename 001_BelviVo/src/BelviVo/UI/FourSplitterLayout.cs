/*
 * Arranges the main window as three nested splitters. The outer splitter puts the left panel
 * beside the rest, the next puts the center pair beside the right panel, and the innermost holds
 * the explorer and map containers. Stored relative positions seed the splitters;
 * SaveSplitterPositionsToSettings writes the current positions back along with the side panels'
 * contents, and ResetSplitterSizes restores any position that does not read as real.
 * GetVisibilityFlags and Init exchange panel visibility as a five-entry list in a fixed order, and
 * a size handler turns the center pair vertical on tall windows.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviVo.UI
{
    /// <summary>
    /// FourSplitterLayout is based on HV-splitters (i.e. wrapping content and perfect resizeing but keeping distinct split points) 
    /// </summary>
    public class FourSplitterLayout : Panel
    {
        private MultiControlPanel _left, _right, _bottom;
        private Splitter _leftSplitter, _rightSplitter, _centerSplitter;

        /// <summary>
        /// Index 0 holds the left splitter's position, index 1 the center splitter's and index 2
        /// the right splitter's. When the array is taken from the content, it is the same array
        /// object, so updates made here also change it there.
        /// </summary>
        private double[] _relPositions;

        public FourSplitterLayout(MainWindowLayout content)
        {
            _relPositions = content.SplitterRelativePositions;
            // A missing array or any zero entry replaces all three values with the defaults, so {
            // 0.3, 0, 0.7 } becomes { 0.2, 0.5, 0.8 }.
            if (_relPositions == null || _relPositions.Any(p => p == 0)) { _relPositions = new[] { 0.2, 0.5, 0.8 }; }

            _left = new MultiControlPanel(MultiControlPanelMode.TableVertical);
            _right = new MultiControlPanel(MultiControlPanelMode.TableVertical);

            // The splitters are built innermost first because each outer splitter takes the inner
            // one as a panel. Eto's Horizontal orientation places the two panels side by side.
            _centerSplitter = new Splitter() { Panel1 = QvxApp.XplorerManager.ControlContainer, Panel2 = QvxApp.MapsManager.ControlContainer, Orientation = Orientation.Horizontal, FixedPanel = SplitterFixedPanel.None, RelativePosition = _relPositions[1].DecimalSafe() };
            _rightSplitter = new Splitter() { Panel1 = _centerSplitter, Panel2 = _right, Orientation = Orientation.Horizontal, FixedPanel = SplitterFixedPanel.None, RelativePosition = _relPositions[2].DecimalSafe() };
            _leftSplitter = new Splitter() { Panel1 = _left, Panel2 = _rightSplitter, Orientation = Orientation.Horizontal, FixedPanel = SplitterFixedPanel.None, RelativePosition = _relPositions[0].DecimalSafe() };

            this.SizeChanged += TheView_SizeChanged;
            this.Content = _leftSplitter;
        }

        private void TheView_SizeChanged(object sender, EventArgs e)
        {
            // Adding 1 to the height keeps the ratio defined when the height is 0. For 800 by 1000
            // the ratio is about 0.8, which gives Vertical and puts the explorer above the map.
            // For 1200 by 800 the ratio is about 1.5, which gives Horizontal.
            Orientation hren = this.Width / (this.Height + 1f) < 1 ? Orientation.Vertical : Orientation.Horizontal;
            if (hren != _centerSplitter.Orientation) { _centerSplitter.Orientation = hren; }
        }


        public void SaveSplitterPositionsToSettings(ref MainWindowLayout layout)
        {
            // A position that fails IsReal keeps the previously stored value instead of
            // overwriting it.
            if (_leftSplitter.RelativePosition.IsReal()) { _relPositions[0] = _leftSplitter.RelativePosition; }
            if (_centerSplitter.RelativePosition.IsReal()) { _relPositions[1] = _centerSplitter.RelativePosition; }
            if (_rightSplitter.RelativePosition.IsReal()) { _relPositions[2] = _rightSplitter.RelativePosition; }

            layout.SplitterRelativePositions = _relPositions;

            // The content list is rebuilt from scratch on each save. Left and both center
            // positions are skipped outright. Any other position is recorded only when it maps to
            // a non-null, visible panel, with one entry per control holding its type name.
            layout.ContainerContent = new List<ContainerContent>();
            foreach (MainWindowLayoutPosition mwlp in Enum.GetValues(typeof(MainWindowLayoutPosition)))
            {
                switch (mwlp)
                {
                    case (MainWindowLayoutPosition.Left):
                        break;

                    case (MainWindowLayoutPosition.CenterLeft):
                        break;

                    case (MainWindowLayoutPosition.CenterRight):
                        break;

                    default:
                        var p = GetPanelFromPosition(mwlp);
                        if ((p) == null || !p.Visible) { break; }
                        foreach (var item in p._controls)
                        {
                            layout.ContainerContent.Add(new ContainerContent() { Type = item.GetType().Name, Position = mwlp });
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// The order Left, Right, Bottom, CenterLeft, CenterRight must match Init. A position with
        /// no panel counts as hidden.
        /// </summary>
        public List<bool> GetVisibilityFlags()
        {
            var pos = new List<bool>();
            pos.Add(GetPanelVisibility(MainWindowLayoutPosition.Left));
            pos.Add(GetPanelVisibility(MainWindowLayoutPosition.Right));
            pos.Add(GetPanelVisibility(MainWindowLayoutPosition.Bottom));
            pos.Add(GetPanelVisibility(MainWindowLayoutPosition.CenterLeft));
            pos.Add(GetPanelVisibility(MainWindowLayoutPosition.CenterRight));
            return pos;
        }

        /// <summary>
        /// Expects at least five flags in the order that GetVisibilityFlags produces. A position
        /// without a panel ignores its flag.
        /// </summary>
        public void Init(List<bool> containeroccupations)
        {
            SetPanelVisibility(MainWindowLayoutPosition.Left, containeroccupations[0]);
            SetPanelVisibility(MainWindowLayoutPosition.Right, containeroccupations[1]);
            SetPanelVisibility(MainWindowLayoutPosition.Bottom, containeroccupations[2]);
            SetPanelVisibility(MainWindowLayoutPosition.CenterLeft, containeroccupations[3]);
            SetPanelVisibility(MainWindowLayoutPosition.CenterRight, containeroccupations[4]);
        }

        public MultiControlPanel GetPanelFromPosition(MainWindowLayoutPosition mwlp)
        {
            switch (mwlp)
            {
                case MainWindowLayoutPosition.Left:
                    return _left;
                case MainWindowLayoutPosition.Right:
                    return _right;
                case MainWindowLayoutPosition.Bottom:
                    return _bottom;
                case MainWindowLayoutPosition.CenterLeft:
                    return CenterLeftPanel;
                case MainWindowLayoutPosition.CenterRight:
                    return CenterRightPanel;
                case MainWindowLayoutPosition.ExternalDefault:
                    return null;
                default:
                    return null;
            }
        }

        public void ResetSplitterSizes()
        {
            // Only splitters whose current position fails IsReal receive the stored value; valid
            // positions are left as they are.
            if (!_leftSplitter.RelativePosition.IsReal()) { _leftSplitter.RelativePosition = _relPositions[0]; }
            if (!_centerSplitter.RelativePosition.IsReal()) { _centerSplitter.RelativePosition = _relPositions[1]; }
            if (!_rightSplitter.RelativePosition.IsReal()) { _rightSplitter.RelativePosition = _relPositions[2]; }
        }


        private bool GetPanelVisibility(MainWindowLayoutPosition mwlp)
        {
            var p = GetPanelFromPosition(mwlp);
            return p != null && p.Visible;
        }

        private void SetPanelVisibility(MainWindowLayoutPosition mwlp, bool b)
        {
            var p = GetPanelFromPosition(mwlp);
            if (p != null) { p.Visible = b; }
        }

        private MultiControlPanel CenterLeftPanel
        {
            get
            {
                // The cast yields null if the container placed in the splitter is not a
                // MultiControlPanel.
                return _centerSplitter.Panel1 as MultiControlPanel;
            }
            set
            {
                _centerSplitter.Panel1 = value;
            }
        }

        private MultiControlPanel CenterRightPanel
        {
            get
            {
                return _centerSplitter.Panel2 as MultiControlPanel;
            }
            set
            {
                _centerSplitter.Panel2 = value;
            }
        }


        public bool IsMapVisible { get { return CenterRightPanel.Visible; } }
        /// <summary>
        /// A center-left panel with zero width, such as one squeezed shut by the splitter, counts
        /// as hidden even when Visible is true.
        /// </summary>
        public bool IsXplorerVisible { get { return CenterLeftPanel.Visible && CenterLeftPanel.Width > 0; } }
    }
}
