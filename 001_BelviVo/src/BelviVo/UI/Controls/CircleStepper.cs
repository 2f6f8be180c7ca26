using Eto.Drawing;
using Eto.Forms;
using LanraVia;

namespace BelviVo.UI.Controls
{
    /// <summary>
    /// Compass-style direction picker that is drawn on a Drawable.
    /// </summary>
    public class CircleStepper : StackLayout
    {
        public delegate void ValueChangedDelegate(Control sender);
        public event ValueChangedDelegate OnNewValue;

        Label label;

        Color _textColor;

        Drawable drawable;
        Panel panel;

        public double Value { get; set; }
        public bool PrintCOurse { get; set; }

        public override bool Enabled 
        { 
            get => base.Enabled; 
            // The drawing depends on the enabled state, so it is repainted when that changes.
            set 
            { 
                base.Enabled = value;
                drawable.Update(panel.Bounds);
            } 
        }

        
    }

}
