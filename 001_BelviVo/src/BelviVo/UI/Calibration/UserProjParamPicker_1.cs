using Proj4CSharp;
using static Proj4CSharp.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Maps.Projection;
using LanraVia;

namespace BelviVo.UI.Calibration
{
    /// <summary>
    /// Like the variant above, but boxes keep user-typed text across rebuilds and the extra
    /// parameters appear only in ParameterMode.All.
    /// </summary>
    public class UserProjParamPicker_1 : IProjParamsPicker<ProjParams>
    {
        // layout of the different parameters
        StackLayout _paramsStack;
        Scrollable _scrollable;
        // the picker of the proj4 projection
        IProjParamsPicker<Projdef> _projPicker;

        int w1 = 70;//The space taken by the labels of the parameters
        int w2 = 200; //space taken for the dropdown box to select the projection
        int w3 = 150; //space taken by the edit boxes for the parameter values.
        Dictionary<string, LabelTextbox> allfields;

        Label _info; //Because the user canno't see the source, we use this control to show what the source currently looks like.
        Button _check;
        ParameterMode _parametermode;


        public UserProjParamPicker_1(ParameterMode p)
        {
            _parametermode = p;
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
                // Only boxes in the current stack are read, so keys from a previous projection are
                // left out.
                foreach (StackLayoutItem item in _paramsStack.Items)
                {
                    LabelTextbox B = item.Control as LabelTextbox;
                    if (B != null && !string.IsNullOrEmpty(B.Text))
                    {
                        A += " " + B.Label + "=" + B.Text;
                    }
                }

                //will be fine if the parameters are valid Proj4 code.
                return new ProjParams { Source = A.Trim() }; //this should keep the proj parameters together with the checkboxes.
            }
            set
            {
                try
                {
                    //Picker for proj4
                    Dictionary<string, string> splitted = Proj4CSharp.Proj4CSharp.SplitParametersValues(value.Source);
                    foreach (var result in splitted)
                    {
                        //if we find the datum we will set it and let the event set the values.
                        if (result.Key == Parameters.sProj)
                        {
                            _projPicker.Value = new Projdef(result.Value);
                        }
                    }

                    //now we set the individual fields;
                    foreach (var result in splitted)
                    {
                        // The projection key was handled above through the picker, whose event has
                        // already rebuilt the boxes.
                        if (result.Key == Parameters.sProj) continue; // the projection has been set
                        // Keys without a box, such as extra parameters outside All mode, are
                        // skipped.
                        allfields.TryGetValue(result.Key, out LabelTextbox box);
                        if (box != null)
                        {
                            box.Text = result.Value;
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }



        public event ProjParamsChangedDelegate<ProjParams> OnNewValue;

        void Init()
        {
            allfields = new Dictionary<string, LabelTextbox>();

            _paramsStack = StandardLayouts.StdLayoutVLRStd(3, new Padding(0, 0, 0, 0));

            //the extra info only for debug purposes.
            _info = new Label { Width = 350 };

            //internal button #textdev. cant see a case to disable this..
            _check = new ButtonEx { Text = "Check Parameters" };
            _check.Click += _check_Click;

            _projPicker = new ProjectionComboPicker(_parametermode, w1, w2);
            _projPicker.PickerControl.Enabled = _parametermode == ParameterMode.All;

            //this will set update the control to show the parameters of the chosen projection
            _projPicker.OnNewValue += _projPicker_OnNewValue;

            StackLayout st = StandardLayouts.StdLayoutVLRStd(_projPicker.PickerControl, _paramsStack, _info, _check);
            _scrollable = new Scrollable { Content = st };
        }

        void CheckValidity()
        {
            try
            {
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
        /// Is called as the projection is change and there is a new paramater sert.
        /// </summary>
        /// <param name="A"></param>
        void SetValues(string A)
        {
            // Stack order is the split order, and Value reads the stack in that order.
            _paramsStack.Items.Clear();

            //we split the values, but we need to use the original order to keep the picker sorted
            
            foreach (var result in Proj4CSharp.Proj4CSharp.SplitParametersValues(A).ToList())
            {
                var item = GetBox(result);
                _paramsStack.Items.Add(item);
            }

            // we show all other parameters also for the expert user
            if (_parametermode == ParameterMode.All)
            {
                _paramsStack.Items.Add(new Label { Text = "All parameters" });
                // Lets add some info to the panel. First split the standard proj4 syntax into a dictionary of parameters + values.
                var dict = Proj4CSharp.Proj4CSharp.SplitParametersValues(Proj4CSharp.Parameters.AllProjectionsDatum.First().ProjParams);
                foreach (var result in dict)
                {
                    if (result.Key == Parameters.sProj) continue; //we skipp the proj parameter.
                    _paramsStack.Items.Add(GetBox(result));
                }
            }

            //visible for debug
            _info.Text = Value.Source;
        }

        /// <summary>
        /// Generate a box for the given parameter and value
        /// </summary>
        /// <param name="kv"></param>
        /// <returns></returns>
        LabelTextbox GetBox(KeyValuePair<string,string> kv)
        {
            //Generate new stuff if needed.
            if (!allfields.ContainsKey(kv.Key))
            {
               //get parameter description, this is te hint.
                string hint = Parameters.ParameterHint(kv.Key);

                // The value is used only when the box is first made; a box that exists keeps its
                // text, so projection defaults do not replace user edits. The hidden projection
                // box is the exception and always takes the chosen projection.
                LabelTextbox L = new LabelTextbox(kv.Key, kv.Value, w1, w3, false, kv.Key!=Parameters.sProj, hint);
                //Input events
                L.OnNewValue += _textBoxUpdated;
                allfields.Add(kv.Key,L);

                // Kept for Value but hidden, since the projection is chosen in the dropdown.
                L.Visible = kv.Key != Parameters.sProj; //we dont want to see the proj parameters.                              
            }

            if (kv.Key == Parameters.sProj) allfields[kv.Key].Text = kv.Value;

            //return the box
            return allfields[kv.Key];
        }

        private void _check_Click(object sender, EventArgs e)
        {
            CheckValidity();
        }

        private void _projPicker_OnNewValue(Projdef newprojdef)
        {
            //should be the same..
            SetValues(_projPicker.Value?.ProjParams);
            OnNewValue?.Invoke(Value);
        }

        void _textBoxUpdated(Eto.Forms.TextControl a)
        {
            //This prints the value to the box.
            _info.Text = Value.Source;
            OnNewValue?.Invoke(Value);
        }
    }
}
