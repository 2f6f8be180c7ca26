/*
 * Maps each status of a toolbar command to a background colour. Setting Status stores the value
 * and repaints the background at once, and Checked is a boolean view over that same stored status.
 */
using Eto.Drawing;
using Eto.Forms;

namespace BelviVo.UI
{
    /// <summary>
    /// Toolbar button that shows the state of its command by its background: checked or active,
    /// a traffic-light state, or an edit in progress. Checked is the Checked state.
    /// </summary>
    public class StatusButton : Button
    {
        public enum eStatus
        {
            Normal,
            Checked,
            Active,
            NotActive,
            on,
            off,
            Green,
            HighlightedGreen,
            Yellow,
            Preparing,
            Editing,
            Dirty,
        }

        private eStatus _status;

        public StatusButton()
        {
        }

        public StatusButton(Image image)
        {
            Image = image;
        }

        public eStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                BackgroundColor = GetColor(value);
            }
        }

        public bool Checked
        {
            // True only for eStatus.Checked, not for Active or on, although those share its
            // colour.
            get => _status == eStatus.Checked;
            // Clearing Checked sets Normal, so it also wipes any other status such as Editing or
            // Dirty.
            set => Status = value ? eStatus.Checked : eStatus.Normal;
        }

        static Color GetColor(eStatus status)
        {
            switch (status)
            {
                // Checked, Active and on map to the same system highlight, so they cannot be told
                // apart on screen.
                case eStatus.Checked:
                case eStatus.Active:
                case eStatus.on:
                    return SystemColors.Highlight;
                case eStatus.Green:
                    return Colors.LightGreen;
                case eStatus.HighlightedGreen:
                    return Colors.LimeGreen;
                case eStatus.Yellow:
                case eStatus.Preparing:
                    return Colors.Yellow;
                case eStatus.Editing:
                    return Colors.Orange;
                case eStatus.Dirty:
                    return Colors.LightSalmon;
                // Normal, NotActive and off land here and get a transparent background.
                default:
                    return Colors.Transparent;
            }
        }
    }
}
