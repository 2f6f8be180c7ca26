/*
 * Shows a database list picker and a user-entry picker as two tabs and acts as a single picker
 * over both. A change in either child is forwarded as this control's OnNewValue, whichever tab is
 * showing. Value reads from the tab that is currently selected.
 */
using LanraVia.Db;
using Eto.Forms;

namespace BelviVo.UI.Calibration
{
	public class ParamsControl : IProjParamsPicker<ProjParams>
	{
		private readonly IProjParamsPicker<ProjParams> _proj;
		private readonly IProjParamsPicker<ProjParams> _user;
		private readonly TabControl _tab;
		public ParamsControl(ParameterMode mode)
		{
			_proj = new ProjectionsDbPicker(mode);
			_user = new UserProjParamPicker(mode);
			var tab = new TabControl();
			tab.Pages.Add(new TabPage() { Text = LanraVia.Localization.AppResources.TextPredefined, Content = _proj.PickerControl });
			tab.Pages.Add(new TabPage() { Text = LanraVia.Localization.AppResources.TextUservalues, Content = _user.PickerControl });
			_tab = tab;
			_proj.OnNewValue += v => OnNewValue?.Invoke(v);
			_user.OnNewValue += v => OnNewValue?.Invoke(v);
		}
		public Control PickerControl => _tab;

		public ProjParams Value
		{
			get => _tab.SelectedIndex == 0 ? _proj.Value : _user.Value;
			set
			{
				_proj.Value = value;
				_user.Value = value;
				// A non-zero Number selects the predefined tab, so Number 5 shows index 0. Zero
				// shows the user tab, and the getter then returns the user picker's value.
				_tab.SelectedIndex = value.Number != 0 ? 0 : 1;
			}
		}

		public event ProjParamsChangedDelegate<ProjParams> OnNewValue;
	}
}
