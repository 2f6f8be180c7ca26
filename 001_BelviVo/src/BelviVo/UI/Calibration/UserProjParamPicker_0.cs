using Eto.Forms;
using Eto.Drawing;
using Proj4CSharp;
using static Proj4CSharp.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

using LanraVia.Db;
using LanraVia;
using LanraVia.Maps.Projection;

namespace BelviVo.UI.Calibration
{
    /// <summary>
    /// Panel variant with a text box for every parameter, a debug label and a button that checks
    /// the combined parameters.
    /// </summary>
    public class UserProjParamPicker_0 : IProjParamsPicker<ProjParams>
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


        public UserProjParamPicker_0(ParameterMode pm)
        {
            _parametermode = pm;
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
                // Reads back only from the boxes now in the stack, so parameters of earlier
                // projections drop out by themselves. Output looks like "+proj=tmerc +k=1".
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

                    // Rebuilds the stack from the full source, so every key in it gets a box,
                    // including ones the projection event did not show.
                    SetValues(value.Source);
                }
                catch (Exception ex)
                {
                    // lots of errors will appear here.. be carfre not to break it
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

            //internal button to check if parameters are valid. cant see a case to disable this..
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
               Proj4 P =  new Proj4(Value.Source);
                Helper.ShowMessageBox("The projection parameters are valid", MessageBoxType.Information);
            }
            catch (Exception ex)
            {
                Helper.ShowMessageBox("Proj.4 error message: " + ex.Message, MessageBoxType.Warning);
            }
        }


        void SetValues(string proj4params)
        {
            _paramsStack.Items.Clear();

            //use the original order to keep the picker sorted
            var own = Proj4CSharp.Proj4CSharp.SplitParametersValues(proj4params);
            foreach (var result in own.ToList())
            {
                // Rebuilding calls the projection's own values in, replacing any text the user
                // typed for the same key.
                _paramsStack.Items.Add(GetBox(result));
            }

            // we show all other parameters as well
            _paramsStack.Items.Add(new Label { Text = "All parameters" });
            // Lets add some info to the panel. First split the standard proj4 syntax into a dictionary of parameters + values.
            foreach (var result in Proj4CSharp.Proj4CSharp.SplitParametersValues(Proj4CSharp.Parameters.AllProjectionsDatum.First().ProjParams))
            {
                if (result.Key == Parameters.sProj) continue; //we skipp the proj parameter.
                if (own.ContainsKey(result.Key)) continue; //already shown with its own value above.
                _paramsStack.Items.Add(GetBox(result));
            }

            //visible for debug
            _info.Text = Value.Source;
        }

        LabelTextbox GetBox(KeyValuePair<string,string> kv)
        {
            if(!allfields.ContainsKey(kv.Key))
            {
                string hint = Parameters.ParameterHint(kv.Key);

                LabelTextbox L = new LabelTextbox(kv.Key, "", w1, w3, false, kv.Key!=Parameters.sProj, hint);
                L.OnNewValue += _textBoxUpdated;
                allfields.Add(kv.Key,L);

                // The projection key keeps a box so Value includes it, but it stays hidden because
                // the dropdown owns it.
                L.Visible = kv.Key != Parameters.sProj; //we dont want to see the proj parameters.                              
            }

            LabelTextbox box = allfields[kv.Key];
            // Every call overwrites the text, so later parameters of the same name win over
            // earlier ones in a rebuild.
            box.Text = kv.Value;
            return box;
        }

        private void _check_Click(object sender, EventArgs e)
        {
            CheckValidity();
        }

        private void _projPicker_OnNewValue(Projdef newprojdef)
        {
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
