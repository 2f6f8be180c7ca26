/*
 * Builds the main window area from five regions: left and right vertical panels, a bottom
 * horizontal panel, and a central splitter holding the explorer and map containers. Sizes come
 * from a saved MainWindowLayout and go back into it through GetPositions, with the splitter
 * position stored as an int scaled by 100000. GetPanel maps each position to its panel and is
 * shared by the visibility methods and GetPositions. The splitter switches between side by side
 * and stacked as the area's aspect ratio crosses 1.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using BelviVo.UI.Xplorer;
using BelviVo.UI.Maps;
using BelviVo.UI.Controls;
using LanraVia;

namespace BelviVo.UI
{
    public class MainLayoutFive: Panel
    {
        int[] _positions;
        MultiControlPanel _left;
        MultiControlPanel _right;
        MultiControlPanel _bottom;
        Splitter _center;

        double _relPos;


        public MainLayoutFive(MainWindowLayout layout)
        {
            _positions = layout.ContainerSizes;
            // The entries are left width, right width, bottom height and splitter position times
            // 100000. A missing array, any zero entry, or equal left and right widths fall back to
            // the defaults, whose fourth entry gives a relative position of 0.
            if (_positions == null || _positions.Any(p => p == 0) || _positions[0] == _positions[1])
            {
                _positions = new int[] { 300, 250, 250, 0 };
            }

            // A stored 50000 becomes 0.5, the splitter midpoint.
            _relPos = ((float)_positions[3] / 100000d).DecimalSafe();

            _left = new MultiControlPanel() { Mode = MultiControlPanelMode.TableVertical };
            _left.Width = _positions[0];

            _right = new MultiControlPanel() { Mode = MultiControlPanelMode.TableVertical };
            _right.Width = _positions[1];

            _bottom = new MultiControlPanel() { Mode = MultiControlPanelMode.TableHorizontal };
            _bottom.Height = _positions[2];

            _center = new Splitter
            {
                Panel1 = (Control)QvxApp.XplorerManager.ControlContainer,
                Panel2 = (Control)QvxApp.MapsManager.ControlContainer,
                Orientation = Orientation.Horizontal,
                RelativePosition = _relPos,
                FixedPanel = SplitterFixedPanel.None,
            };
            _center.PositionChanged += (s, e) =>
            {
                // Positions that IsNonZero rejects are not kept, so _relPos holds the last
                // accepted one for AdjustPosition to restore.
                if (!EtoHelper.IsNonZero(_center.RelativePosition)) return;
                _relPos = _center.RelativePosition;
            };

            var centerLayout = new TableLayout(1, 2);
            centerLayout.Spacing = new Eto.Drawing.Size(2, 2);
            centerLayout.Add(_center, 0, 0, true, true);
            centerLayout.Add(_bottom, 0, 1, true, false);

            var mainLayout = new TableLayout(3, 1);
            mainLayout.Spacing = new Eto.Drawing.Size(2, 2);
            mainLayout.Add(_left, 0, 0, false, true);
            mainLayout.Add(centerLayout, 1, 0, true, true);
            mainLayout.Add(_right, 2, 0, false, true);

            SizeChanged += (s, e) =>
            {
                // adjust orientation of center splitter
                float aspect = (float)Width / (float)(Height + 1);
                // Adding 1 to Height avoids a division by zero. An 800 by 600 area gives about
                // 1.33 and stays Horizontal; 600 by 800 gives 0.75 and switches to Vertical.
                Orientation orientation = aspect < 1 ? Orientation.Vertical : Orientation.Horizontal;
                if (orientation != _center.Orientation)
                {
                    _center.Orientation = orientation;
                }
            };

            Content = mainLayout;
        }

        public void KnownControl()
        {
            var l = new List<MultiControlPanel>();
            l.Add(_left);
            l.Add(_right);
            l.Add(_bottom);
            l.Add(CenterLeftPanel);
            l.Add(CenterRightPanel);
            foreach (var p in l)
            {
            }
        }

        public void GetPositions(ref MainWindowLayout layout)
        {
            // Only entry 3 is refreshed here, so 0.43217 becomes 43217, with any further digits
            // cut off. The same array is then handed to layout.ContainerSizes.
            _positions[3] = (int)(_center.RelativePosition * 100000);
            layout.ContainerSizes = _positions;

            layout.ContainerContent = new List<ContainerContent>();

            foreach (var p in Enum.GetValues(typeof(MainWindowLayoutPosition)).Cast<MainWindowLayoutPosition>())
            {
                // Left is skipped, so this method does not record the controls in the left panel.
                if (p == MainWindowLayoutPosition.Left) continue;
                var mcp = GetPanel(p);
                if (mcp == null) continue;
                // The else belongs to the Visible check. Visible panels record their controls, and
                // of the hidden panels only the two centre ones still do, each entry holding the
                // control's type name and position.
                if (mcp.Visible)
                    foreach (var c in mcp._controls)
                    {
                        layout.ContainerContent.Add(new ContainerContent() { Type = c.GetType().Name, Position = p });
                    }
                else if (p == MainWindowLayoutPosition.CenterLeft || p == MainWindowLayoutPosition.CenterRight)
                {
                    foreach (var c in mcp._controls)
                    {
                        layout.ContainerContent.Add(new ContainerContent() { Type = c.GetType().Name, Position = p });
                    }
                }
            }
        }

        public List<bool> GetPanelVisibility()
        {
            // The order Left, Right, Bottom, CenterLeft, CenterRight matches the indices
            // SetVisibleityOfControls reads, so this list can be passed straight back; that method
            // needs at least five entries.
            var lst = new List<bool>();
            lst.Add(GetVisibility(MainWindowLayoutPosition.Left));
            lst.Add(GetVisibility(MainWindowLayoutPosition.Right));
            lst.Add(GetVisibility(MainWindowLayoutPosition.Bottom));
            lst.Add(GetVisibility(MainWindowLayoutPosition.CenterLeft));
            lst.Add(GetVisibility(MainWindowLayoutPosition.CenterRight));
            return lst;
        }

        public void SetVisibleityOfControls(List<bool> visibilities)
        {
            SetVisibility(MainWindowLayoutPosition.Left, visibilities[0]);
            SetVisibility(MainWindowLayoutPosition.Right, visibilities[1]);
            SetVisibility(MainWindowLayoutPosition.Bottom, visibilities[2]);
            SetVisibility(MainWindowLayoutPosition.CenterLeft, visibilities[3]);
            SetVisibility(MainWindowLayoutPosition.CenterRight, visibilities[4]);
        }
        public bool GetVisibility(MainWindowLayoutPosition p)
        {
            var mcp = GetPanel(p);
            if (mcp == null)
                return false;
            return mcp.Visible;
        }

        public void SetVisibility(MainWindowLayoutPosition p, bool visible)
        {
            var mcp = GetPanel(p);
            if (mcp == null)
                return;

            mcp.Visible = visible;
        }

        public MultiControlPanel GetPanel(MainWindowLayoutPosition p)
        {
            switch (p)
            {
                case MainWindowLayoutPosition.Left:
                    return _left;
                case MainWindowLayoutPosition.Right:
                    return _right;
                case MainWindowLayoutPosition.Bottom:
                    return _bottom;
                case MainWindowLayoutPosition.CenterLeft:
                    // The centre panels come from the splitter through an as-cast. A panel that is
                    // not a MultiControlPanel yields null, as does an unlisted position;
                    // GetVisibility then reports false and SetVisibility does nothing.
                    return _center.Panel1 as MultiControlPanel;
                case MainWindowLayoutPosition.CenterRight:
                    return _center.Panel2 as MultiControlPanel;
            }

            return null;
        }

        private MultiControlPanel CenterLeftPanel { get => _center.Panel1 as MultiControlPanel; set => _center.Panel1 = value; }
        private MultiControlPanel CenterRightPanel { get => _center.Panel2 as MultiControlPanel; set => _center.Panel2 = value; }

        public void AdjustPosition()
        {
            // The remembered position is put back only when the splitter currently reads as zero.
            if (!EtoHelper.IsNonZero(_center.RelativePosition))
            {
                _center.RelativePosition = _relPos.DecimalSafe();
            }
        }

        public bool IsMapVisible
        {
            get
            {
                // The map counts as shown if either centre panel is visible and holds the map
                // control. The explorer check below looks only at the left centre panel and also
                // needs a positive width.
                return (CenterLeftPanel.Visible && CenterLeftPanel.Content is MapControlWithToolbar) ||
                    (CenterRightPanel.Visible && CenterRightPanel.Content is MapControlWithToolbar);
            }
        }

        public bool IsXplorerVisible
        {
            get
            {
                return CenterLeftPanel.Visible && CenterLeftPanel.Width > 0 && CenterLeftPanel.Content is XplorerControlWithToolbar;
            }
        }
    }
}
