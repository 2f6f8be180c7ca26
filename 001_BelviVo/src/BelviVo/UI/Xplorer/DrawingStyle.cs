/*
 * Edits the style used for new drawing entities: two sizes, two colours and a symbol. SetStyle
 * loads an IMarkStyle and shows only the inputs that apply to the entity type. GetStyle writes the
 * inputs back into that same style object and returns it. Any input change raises OnNewValue so
 * the owner can read the style.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using static LanraVia.Db.EnumsConsts;
using static LanraVia.Maps.MapHelpers;

namespace BelviVo.UI.Xplorer
{
    class DrawingStyle
    {
        LabelColorpicker _color1, _color2;
        LabelNumericStepper _size1, _size2;

        SymbolPicker _symbolPicker;

        public Control Control { get; private set; }

        public DrawingStyle()
        {
            int width = 100;

            var labelsize = AppResources.ParameterLineWidth;
            // Both steppers start at 100 and run from 0 to 2000 in steps of 10.
            _size1 = new LabelNumericStepper($"{labelsize}:", 100, 0, 2000, 10, width);
            _size1.OnNewValue += (e) => SymRaiseValueChanged(e);
            _size2 = new LabelNumericStepper($"2.{labelsize}:", 100, 0, 2000, 10, width);
            _size2.OnNewValue += (e) => SymRaiseValueChanged(e);

            _color1 = new LabelColorpicker(AppResources.ParameterColor, width);
            _color1.OnNewValue += (e) => SymRaiseValueChanged(e);
            _color2 = new LabelColorpicker("");
            _color2.OnNewValue += (e) => SymRaiseValueChanged(e);

            _symbolPicker = new SymbolPicker(width, 24);
            _symbolPicker.OnNewValue += (e) => SymRaiseValueChanged(e);
            {
                Control = StandardLayouts.StdLayoutVLRStd(
                    _symbolPicker, _size1, _size2,
                    StandardLayouts.StdLayoutV(_color1, _color2));
            }
        }


        public delegate void ValueChangedDelegate(Control sender);
        public event ValueChangedDelegate OnNewValue;


        IMarkStyle _style;
        DrawingEntityType _drawingType;
        
        /// <summary>
        /// Must run before GetStyle, which writes into the style object stored here.
        /// </summary>
        public void SetStyle(IMarkStyle style, DrawingEntityType type)
        {
            _drawingType = type;
            _style = style;
            _size1.SetState(style.Size1);
            _size2.SetState(style.Size2);
            _color1.Value = style.Color1;
            _color2.Value = style.Color2;

            _symbolPicker.Value = style.Symbol;

            // A Circle shows Size2 instead of Size1, a Line hides the second colour, and only a
            // Symbol shows the symbol picker. For example, a Line gets Size1 and Color1 only,
            // while a Circle gets Size2 and both colours.
            _size1.Visible = type != DrawingEntityType.Circle;
            _size2.Visible = type == DrawingEntityType.Circle;
            _color1.Visible = true;
            _color2.Visible = type != DrawingEntityType.Line;
            _symbolPicker.Visible = type == DrawingEntityType.Symbol;

        }

        public IMarkStyle GetStyle()
        {
            // Stepper values are cast to int. Hidden inputs are copied too, so they keep the
            // values SetStyle loaded unless they were edited.
            _style.Size1 = (int)_size1.Value;
            _style.Size2 = (int)_size2.Value;
            _style.Color1 = _color1.Value;
            _style.Color2 = _color2.Value;
            _style.Symbol = _symbolPicker.Value;
            return _style;
        }

        void SymRaiseValueChanged(Control sender) => OnNewValue?.Invoke(sender);


    }


}
