using Eto.Drawing;
using Eto.Forms;

namespace BelviVo.UI
{
    /// <summary>
    /// Toolbar button that shows a state (checked, active, dirty, ...) through its background.
    /// </summary>
    public class StatusButton : Button
    {
        /// <summary>
        /// Normal is 0 and Dirty 1, so a dirty flag casts straight to a status.
        /// </summary>
        public enum eStatus
        {
            Normal = 0,
            Dirty = 1,
            Checked,
            HighlightedGreen,
            Preparing,
            Active,
            NotActive,
            Editing,
            Green,
            Yellow,
            on,
            off,
        }

        private eStatus _status;
        private readonly Color _normalBackground;

        public StatusButton(Image image)
        {
            Image = image;
            _normalBackground = BackgroundColor;
        }

        public eStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                BackgroundColor = StatusColor(value);
            }
        }

        /// <summary>
        /// Checked is the status Checked; unchecking returns to Normal.
        /// </summary>
        public bool Checked
        {
            get { return _status == eStatus.Checked; }
            set { Status = value ? eStatus.Checked : eStatus.Normal; }
        }

        private Color StatusColor(eStatus status)
        {
            switch (status)
            {
                case eStatus.Checked:
                case eStatus.Active:
                case eStatus.Editing:
                case eStatus.on:
                    return SystemColors.Highlight;
                case eStatus.Dirty:
                    return Colors.Orange;
                case eStatus.Green:
                case eStatus.HighlightedGreen:
                    return Colors.LightGreen;
                case eStatus.Yellow:
                case eStatus.Preparing:
                    return Colors.Yellow;
                default:
                    return _normalBackground;
            }
        }
    }
}
