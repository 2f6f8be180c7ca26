/*
 * Holds the two network-drop settings and reports each real change through ValueChangedAction.
 * Assigning a value equal to the current one raises nothing, so saving unchanged settings does not
 * restart the worker.
 */
#region Using directives

using System;
using Newtonsoft.Json;

#endregion

namespace LanraVia.NetDrop
{
    /// <summary>
    /// Einstellungen für den Netdrop Manager
    /// </summary>
    public class DropSettings
    {
        #region Statics
        #endregion

        #region Fields
        bool _listening;
        #endregion

        #region Properties
        /// <summary>
        /// Flag, ob der Hintergrunddienst aktiv ist.
        /// </summary>
        public bool Listening
        {
            get => _listening;
            set
            {
                if (_listening == value) return;
                _listening = value;
                ValueChangedAction?.Invoke();
            }
        }

        /// <summary>
        /// Angeschriebener Port
        /// </summary>
        public int Port
        {
            get => _port;
            set
            {
                if (_port == value) return;
                _port = value;
                ValueChangedAction?.Invoke();
            }
        }

        /// <summary>
        /// Port starts at 4444 until a setting overrides it.
        /// </summary>
        int _port = 4444;

        /// <summary>
        /// Kept out of JSON so the callback is not serialized; the private getter lets only this
        /// class invoke it.
        /// </summary>
        [JsonIgnore]
        public Action ValueChangedAction { private get; set; }
        #endregion
    }
}
