using Eto.Forms;
using LanraVia.Maps.Projection;

namespace BelviVo.UI.Calibration
{
	/// <summary>
	/// The calibration has been changed
	/// </summary>
	public delegate void CalibrationChangedDelegate(CalibrationInfo calibration);

	/// <summary>
	/// A new projection parameter value has been picked
	/// </summary>
	public delegate void ProjParamsChangedDelegate<T>(T value);

	/// <summary>
	/// A control to pick a projection parameter
	/// </summary>
	public interface IProjParamsPicker<T>
	{
		/// <summary>
		/// The control shown to the user for picking this parameter.
		/// </summary>
		Control PickerControl { get; }

		T Value { get; set; }

		/// <summary>
		/// Raised with the newly picked value of type T.
		/// </summary>
		event ProjParamsChangedDelegate<T> OnNewValue;
	}

	/// <summary>
	/// Whether the picker offers all projection parameters or datums only.
	/// </summary>
	public enum ParameterMode
	{
		All,
		Datums,
	}
}
