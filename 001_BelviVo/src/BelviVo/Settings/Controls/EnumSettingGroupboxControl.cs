using System;
using Eto.Forms;

namespace BelviVo.Settings.Controls
{
    /// <summary>
    /// Has no content or binding of its own; it only satisfies ISettingsControl.
    /// </summary>
    class EnumSettingGroupboxControl<T> : GroupBox, ISettingsControl
    {
        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }
    }
}
