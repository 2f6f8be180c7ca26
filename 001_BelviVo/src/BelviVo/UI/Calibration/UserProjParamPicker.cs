using Eto.Drawing;
using Eto.Forms;
using MetadataExtractor.Formats.Exif;
using Proj4CSharp;
using static Proj4CSharp.Parameters;
using LanraVia;
using LanraVia.Db;
using LanraVia.Maps.Projection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviVo.UI.Calibration
{
    /// <summary>
    /// Panel for one projection's parameters: a projection dropdown on top, a stack of
    /// per-parameter fields below, and a text box mirroring the combined parameter string.
    /// </summary>
    public class UserProjParamPicker : IProjParamsPicker<ProjParams>
    {
        // layout of the different parameters
        StackLayout _paramsStack;
        Scrollable _scrollable;

        // the picker of the proj4 projection
        IProjParamsPicker<Projdef> _projPicker;

        int w1 = 70;//The space taken by the labels of the parameters
        int w2 = 200; //space taken for the dropdown box to select the projection
        int w3 = 150; //space taken by the edit boxes for the parameter values.
        /// <summary>
        /// Keyed by parameter name. Fields are created once and reused, so a value typed for a key
        /// survives switching projections; Active decides whether it counts.
        /// </summary>
        Dictionary<string, PPP> allfields;

        ParameterMode _parameterMode;


        //Because the user canno't see the source, we use this control to show what the source currently looks like.
        ProjectionTextboxPicker _textParams;


        public UserProjParamPicker(ParameterMode p)
        {
            _parameterMode = p;
            Init();
        }

        public Control PickerControl => _scrollable;

        /// <summary>
        /// Sourc of the prok4 paraneters.
        /// </summary>
        public ProjParams Value {
            get
            {
                //create a string of all parameters with value. Separate them with spaces.
                string A = "";
                foreach(var pair in allfields)
                {
                    // Inactive or empty fields give "", so only shown parameters with a value
                    // reach the result. Dictionary order decides the order of the output string.
                    HelperX.AddToString(ref A, " ", pair.Value.Value);
                }

                _ = _textParams.Value.Source;

                //will be fine if the parameters are valid Proj4 code.
                return new ProjParams { Source = A }; //this should keep the proj parameters together with the checkboxes.
            }
            set
            {
                // Any exception during parsing or assignment is swallowed, so a bad source leaves
                // the fields as they were without telling the caller.
                try
                {
                    //Picker for proj4
                    Dictionary<string, string> splitted = Proj4CSharp.Proj4CSharp.SplitParametersValues(value.Source);
                    foreach (var result in splitted)
                    {
                        //if we find the datum we will set it and let the event set the values.
                        if (result.Key == Parameters.sProj)
                        {
                            // Setting the projection first raises its event, which rebuilds the
                            // field list and marks keys active; the loop below then fills those
                            // fields.
                            _projPicker.Value = new Projdef(result.Value);
                        }
                    }

                    //now we set the individual fields;
                    foreach (var result in splitted)
                    {
                        // Keys never shown before have no field and are dropped here, so they are
                        // lost from the value.
                        if (allfields.ContainsKey(result.Key))
                        {
                            allfields[result.Key].Value = result.Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // probably fine..
                }
            }
        }


        
        public event ProjParamsChangedDelegate<ProjParams> OnNewValue;


       void Init()
        {
            allfields = new Dictionary<string, PPP>();

            _paramsStack = StandardLayouts.StdLayoutVLRStd(3, new Padding(0, 0, 0, 0));

            _textParams = new ProjectionTextboxPicker();

            _projPicker = new ProjectionComboPicker(_parameterMode, w1, w2);

            // Only in ParameterMode.All can the user change the projection; other modes keep it
            // fixed.
            _projPicker.PickerControl.Enabled = _parameterMode == ParameterMode.All;

            //this will set update the control to show the parameters of the chosen projection
            _projPicker.OnNewValue += _projPicker_OnNewValue;

            StackLayout st = StandardLayouts.StdLayoutVLRStd(_projPicker.PickerControl, _paramsStack, _textParams.PickerControl);
            _scrollable = new Scrollable { Content = st, Border = BorderType.None };
        }

        void CheckValidity()
        {
            try
            {
                // Only the Proj4 constructor's exception is used as the check; the created object
                // is discarded.
                Proj4 P = new Proj4(Value.Source);
                Helper.ShowMessageBox("The projection parameters are valid", MessageBoxType.Information);
            }
            catch (Exception ex)
            {
                Helper.ShowMessageBox("Proj.4 error message: " + ex.Message, MessageBoxType.Warning);
            }
        }

        /// <summary>
        /// Loads the value to the parameter controls.
        /// called whenever a projection is selected and if the box is loaded with a new value.
        /// </summary>
        /// <param name="proj4params"></param>
        void PopulateBoxes(string proj4params)
        {
            _paramsStack.Items.Clear();

            //set all items to inactive.
            foreach (var item in allfields.Values)
            {
                // Deactivate first so that fields of the previous projection stop contributing to
                // Value; GetParameterControl turns back on those still listed.
                item.Active = false;
            }

            //we split the values, but we need to use the original order to keep the picker sorted
            Dictionary<string, string> splitted = Proj4CSharp.Proj4CSharp.SplitParametersValues(proj4params);
            foreach (var result in splitted)
            {
                var item = GetParameterControl(result);
                _paramsStack.Items.Add(item.Control);
            }

            // we show all other parameters also for the expert user
            if (_parameterMode == ParameterMode.All)
            {
                // In All mode every parameter of the first entry in AllProjectionsDatum is
                // appended, so an expert can set keys the chosen projection does not list.
                _paramsStack.Items.Add(new Label { Text = "All parameters" });
                // Lets add some info to the panel. First split the standard proj4 syntax into a dictionary of parameters + values.
                splitted = Proj4CSharp.Proj4CSharp.SplitParametersValues(Proj4CSharp.Parameters.AllProjectionsDatum.First().ProjParams);
                foreach (var result in splitted)
                {
                    // The projection key is already in the first part of the list; adding it again
                    // would put its control in the stack twice.
                    if (result.Key == Parameters.sProj) continue; //we skipp the proj parameter.
                    var item = GetParameterControl(result);
                    _paramsStack.Items.Add(item.Control);
                }
            }
        }

        /// <summary>
        /// Finds the parameter control given the key and value and adds it to the list in case its the first time.
        /// sets active to true.
        /// </summary>
        /// <param name="kv"></param>
        /// <returns></returns>
        PPP GetParameterControl(KeyValuePair<string, string> kv)
        {
            // First sight of a key creates its field with this value as the start; later calls
            // reuse the field and keep what the user entered.
            if (!allfields.ContainsKey(kv.Key))
            {
                PPP L = new PPP(kv, w1, w3);
                L.OnNotifyNewValue += _paramUpdated;
                allfields.Add(kv.Key, L);
            }

            //in all cases
            PPP field = allfields[kv.Key];

            //we only know what valuse a given parameter should have by popullation
            if (kv.Key == Parameters.sProj)
                field.Value = kv.Value;

            //we show this parameter again
            field.Active = true;

            return field;
        }




        /// <summary>
        /// The fields are rebuilt from the picker's current value, while the text box shows the
        /// event argument's parameters.
        /// </summary>
        private void _projPicker_OnNewValue(Projdef newprojdef)
        {
            //should be the same..
            PopulateBoxes(_projPicker.Value?.ProjParams);

            //To be fair default values are setup later.. make a bette soluitoon. like an action queue for development.
            _textParams.Value = new ProjParams { Source = newprojdef.ProjParams };
            OnNewValue?.Invoke(Value);
        }


        void _paramUpdated()
        {
            _textParams.Value = Value;
            OnNewValue?.Invoke(Value);
        }



        /// <summary>
        /// One field per parameter: a choice list for ellipsoid, datum and grids, a checkbox for
        /// no_defs, and a text box otherwise. Exactly one of the three controls is set.
        /// </summary>
        class PPP
        {
            public delegate void NotifyValueChangedDelegate();
            public event NotifyValueChangedDelegate OnNotifyNewValue;


            public bool Active { get; set; }
            public Control Control { get; private set; }

            //one of these depending on type
            LabelTextbox _textBox; //numbers
            OptionPicker<string> _stringPicker; //str
            LabelCheckbox _boolPicker; //bool

            KeyValuePair<string, string> _kv;

            public PPP(KeyValuePair<string, string> kv, int w1, int w3)
            {
                _kv = kv;

                string hint = Parameters.ParameterHint(kv.Key);

                // the listed ones
                if (_kv.Key == Parameters.sEllips ||
                    _kv.Key == Parameters.sDatum ||
                    _kv.Key == Parameters.sNadgrids)
                {
                    var li = Parameters.ParameterValuesList(kv.Key);
                    // A leading empty entry lets the user clear the choice; an empty selection
                    // yields no parameter.
                    li.Insert(0, "");
                    _stringPicker = new OptionPicker<string>(kv.Key, w1, w3, 0);
                    _stringPicker.Values = li;
                    _stringPicker.OnNewValue += _textBoxUpdated1;
                    Control = _stringPicker;
                }
                else if (_kv.Key == Parameters.sNo_defs)
                {
                    _boolPicker = new LabelCheckbox(kv.Key, w1, false);
                    _boolPicker.OnNewValue += _boolBoxUpdated;
                    Control = _boolPicker;
                }
                else
                {
                    // numericals etc
                    _textBox = new LabelTextbox(kv.Key, kv.Value, w1, w3, false, true, hint);
                    _textBox.OnNewValue += _textBoxUpdated;
                    Control = _textBox;
                    // The projection key keeps a field so that it appears in Value, but its box
                    // stays hidden because the dropdown sets it.
                    Control.Visible = kv.Key != Parameters.sProj; //we dont want to see the proj parameters.                              
                }
            }

            public string Value
            {
                get
                {
                    // Fields of a parameter not in the current list contribute nothing, whatever
                    // they hold.
                    if (!Active) return "";

                    if (_textBox != null)
                    {
                        return string.IsNullOrWhiteSpace(_textBox.Text) ? "" : _kv.Key + "=" + _textBox.Text;
                    }
                    else if (_stringPicker != null)
                    {
                        return string.IsNullOrEmpty(_stringPicker.SelectedItem) ? "" : _kv.Key + "=" + _stringPicker.SelectedItem;
                    }
                    else if (_boolPicker != null)
                    {
                        // A flag without "=value": checked gives just the key, e.g. "+no_defs".
                        return _boolPicker.Value.Value ? _kv.Key : "";
                    }
                    return "";
                }
                set
                {
                    if (_textBox != null)
                    {
                        _textBox.Text = value;
                    }
                    else if (_stringPicker != null)
                    {
                        _stringPicker.SelectedItem = value;
                    }
                    else
                    if (_boolPicker != null)
                    {
                        // Any assignment ticks the box whatever the text, since the flag's
                        // presence in the source is what is being loaded.
                        _boolPicker.SetState(true);
                    }
                }
            }

            void _textBoxUpdated1(string a)
            {
                OnNotifyNewValue?.Invoke();
            }
            void _boolBoxUpdated(Control a)
            {
                OnNotifyNewValue?.Invoke();
            }
            void _textBoxUpdated(TextControl a)
            {
                OnNotifyNewValue?.Invoke();
            }


        }
    }
}
