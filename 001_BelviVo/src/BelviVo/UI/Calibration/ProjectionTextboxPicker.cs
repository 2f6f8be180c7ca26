/*
 * Lets the user type projection source text and check it by parsing. Each edit is reported as a
 * new ProjParams that carries only that text.
 */
using Eto.Forms;
using Eto.Drawing;
using LanraVia.Db;
using System;

namespace BelviVo.UI.Calibration
{
	public class ProjectionTextboxPicker : IProjParamsPicker<ProjParams>
	{
		private readonly TextBox _textBox;

		public ProjectionTextboxPicker()
		{
			_textBox = new TextBox() { Width = 500};
			var info = new Eto.Forms.Label() { Width = 50};
			var check = new ButtonEx() { Text=LanraVia.Localization.AppResources.TextCheck};
			check.Click += (s, e) =>
			{
				try
				{
					info.Text = "";
					// The Proj4 object is built only to see whether parsing throws, and is then
					// dropped. A throw shows the invalid mark together with the exception message.
					new LanraVia.Maps.Projection.Proj4(_textBox.Text);
					info.Text = LanraVia.Localization.AppResources.TextSuccess;
				}
				catch (Exception ex)
				{
					info.Text = LanraVia.Localization.AppResources.TextInvalid;
					Helper.ShowMessageBox(LanraVia.Localization.AppResources.TextException + ex.Message, MessageBoxType.Error);
				}
			};
			_textBox.TextChanged += (s, e) =>
			{
				// Clears the last check result because it no longer matches the edited text, then
				// raises on every keystroke.
				info.Text = "";
				OnNewValue?.Invoke(Value);
			};
			var check_panel = StandardLayouts.StdLayoutV(check, info, VerticalAlignment.Center, Padding.Empty);

			PickerControl = StandardLayouts.StdLayoutVLRStd(_textBox, check_panel,HorizontalAlignment.Left,new Padding(0,20,0,0));
		}

		public Control PickerControl { get; private set; }

		public ProjParams Value
		{
			// Each get builds a fresh instance with only Source set.
			get { return new ProjParams { Source = _textBox.Text }; }
			set { _textBox.Text = value.Source; }
		}
		public event ProjParamsChangedDelegate<ProjParams> OnNewValue;
	}
}
