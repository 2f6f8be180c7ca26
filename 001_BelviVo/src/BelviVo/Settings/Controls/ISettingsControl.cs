using Eto.Forms;
using System;

namespace BelviVo.Settings.Controls
{
    /// <summary>
    /// A settings control for different data types
    /// </summary>
    public interface ISettingsControl
    {
		/// <summary>
		/// Set an action or function to process changed values
		/// </summary>
        Action<ISettingsControl, object> ValueChangedAction { set; }
    }
}
