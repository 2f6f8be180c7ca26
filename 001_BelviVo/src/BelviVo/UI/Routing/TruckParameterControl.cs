/*
 * Shows a truck profile's dimensions and weight as a label with an edit button, and lets the user
 * change them in a modal dialog. SetParameters must run before editing: it loads the truck from a
 * profile and shows the panel only for truck profiles. The edit handler reads and writes that same
 * stored truck. After an edit, the label is rebuilt from the truck and OnNewValue passes it to
 * listeners.
 */
using System;
using Eto.Forms;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using BelviVo.UI.Xplorer;

namespace BelviVo.UI.Routing
{
    public class TruckParameterControl : Panel
    {
        public Truck Parameter { get { return _parameter; } }
        /// <summary>
        /// Set only by SetParameters; OnEditClick reads its four values to fill the dialog fields
        /// and writes parsed values back.
        /// </summary>
        private Truck _parameter;
        private Label _label;
        private Button _btnEdit;

        public TruckParameterControl()
        {
            _label = new Label();

            _btnEdit = new Button();
            _btnEdit.Text = AppResources.MenuEdit;
            _btnEdit.Click += OnEditClick;

            Content = StandardLayouts.StdLayoutV(_label, 12, _btnEdit);
        }

        public delegate void ValueChangedDelegate(Truck truckparameter);

        /// <summary>
        /// Raised from the dialog action after the fields have been applied, carrying the value
        /// held in _parameter.
        /// </summary>
        public event ValueChangedDelegate OnNewValue;

        private async void OnEditClick(object sender, EventArgs e)
        {
            LabelTextbox parameterLengthTextbox;
            LabelTextbox parameterWidthTextbox;
            LabelTextbox parameterHeightTextbox;
            LabelTextbox parameterWeightTextbox;

            int labelWidth = 110;
            // Length, width and height share one unit argument and weight uses another. The same
            // unit is used here for display and below for parsing each field.
            parameterLengthTextbox = new LabelTextbox(AppResources.Length, Units.ToStringUnit(_parameter.Length, kG.lyn.QeBC(189766)), labelWidth, 70, false, true);
            parameterWidthTextbox = new LabelTextbox(AppResources.Width, Units.ToStringUnit(_parameter.Width, kG.lyn.QeBC(189766)), labelWidth, 70, false, true);
            parameterHeightTextbox = new LabelTextbox(AppResources.Height, Units.ToStringUnit(_parameter.Height, kG.lyn.QeBC(189766)), labelWidth, 70, false, true);
            parameterWeightTextbox = new LabelTextbox(AppResources.Weight, Units.ToStringUnit(_parameter.Weight, kG.lyn.QeBC(189772)), labelWidth, 70, false, true);

            StackLayout sl = StandardLayouts.StdLayoutVLRStd(parameterLengthTextbox, parameterWidthTextbox, parameterHeightTextbox, parameterWeightTextbox);
            System.Action ok = delegate
            {
                double length;
                // Each field is applied only if ParseUnit succeeds, so text that fails to parse
                // leaves that dimension at its previous value while the other fields still update.
                if (Units.ParseUnit(parameterLengthTextbox.Text, kG.lyn.QeBC(189766), out length)) { _parameter.Length = length; }

                double width;
                if (Units.ParseUnit(parameterWidthTextbox.Text, kG.lyn.QeBC(189766), out width)) { _parameter.Width = width; }

                double height;
                if (Units.ParseUnit(parameterHeightTextbox.Text, kG.lyn.QeBC(189766), out height)) { _parameter.Height = height; }

                double weight;
                if (Units.ParseUnit(parameterWeightTextbox.Text, kG.lyn.QeBC(189772), out weight)) { _parameter.Weight = weight; }

                _label.Text = _parameter.ToString();
                OnNewValue?.Invoke(_parameter);
            };


            DialogEx q = new DialogEx(AppResources.TruckDialog1, string.Empty, sl, kG.lyn.QeBC(184556), ok);
            q.HideKeepOpen();
            await q.ShowModalAsync();
        }

        public void SetParameters(Profile profile)
        {
            // Hidden first, so a non-truck profile leaves the control invisible while _parameter
            // and the label keep their old contents.
            Visible = false;
            if (!profile.IsTruck) { return; }
            _parameter = profile.Truck;
            _label.Text = _parameter.ToString();
            Visible = true;
        }
    }
}
