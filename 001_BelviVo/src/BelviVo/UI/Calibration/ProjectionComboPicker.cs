/*
 * Wraps a combo box of projection definitions with a label and a link button, and reports each
 * selection change through OnNewValue. The list source depends on the mode given at construction.
 * The selection starts empty, so Value is null until the user picks an entry or a value is
 * assigned.
 */
using static Proj4CSharp.Parameters;
using System;
using System.Linq;
using Eto.Forms;
using LanraVia.Db;

namespace BelviVo.UI.Calibration
{
    /// <summary>
    /// Chooses a projection definition from the Proj4CSharp tables; in All mode only projections
    /// with an inverse are offered, sorted by name.
    /// </summary>
    public class ProjectionComboPicker : IProjParamsPicker<Projdef>
	{
		readonly ComboBox _combo;
		private readonly StackLayout _stack;

		public ProjectionComboPicker(ParameterMode mode,int lableWidth,int pickerWidth)
		{
			_combo = new ComboBox() { AutoComplete = true,Width= pickerWidth};
			_combo.SelectedIndexChanged += _combo_SelectionChanged;
			var btn = new LinkButton() { Text = LanraVia.Localization.AppResources.TextHyperLink };
			btn.Click += btn_Click;
			_stack = StandardLayouts.StdLayoutV(new Label() { Text = LanraVia.Localization.AppResources.ColumnProj4,Width=lableWidth},_combo, btn);

			_combo.DataStore = mode == ParameterMode.All ? Proj4CSharp.Parameters.AllProjections.Where(p => !p.NoInverse).OrderBy(p => p.Name).ToList() : Proj4CSharp.Parameters.AllProjectionsDatum;
			_combo.SelectedValue = null;

		}

		public Control PickerControl => _stack;

		public Projdef Value
		{
			get { return _combo.SelectedValue as Projdef; }
			set
			{
				try
				{
					// Matches on the Proj string, and an unknown one falls back to the first
					// entry. A null value, or an empty list, throws inside the try and leaves the
					// selection unchanged.
					var def = _combo.DataStore.FirstOrDefault(i => (i as Projdef).Proj == value.Proj);
					if (def == null)
						def = _combo.DataStore.First();
					_combo.SelectedValue = def;
				}
				catch (Exception)
				{ }
			}
		}
		public event ProjParamsChangedDelegate<Projdef> OnNewValue;

		void _combo_SelectionChanged(object sender, EventArgs e)
		{
			var v =_combo.SelectedValue;
			// Raises with Value, which is null when SelectedValue is not a Projdef.
			OnNewValue?.Invoke(Value);
		}

		void btn_Click(object sender, EventArgs e)
		{
			var v = _combo.SelectedValue as Projdef;
			// Does nothing when nothing is selected; otherwise it hands Helper.OpenApp an address
			// built from the Proj string.
			if (v!=null)
			Helper.OpenApp($"https://spatialreference.org/ref/sr-org/{v.Proj}");
		}
    }
}
