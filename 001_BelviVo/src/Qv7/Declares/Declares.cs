using System;
#if NETFX_CORE
using System.Runtime.InteropServices.WindowsRuntime;
#endif

namespace Qv7.Declares
{
    [Serializable]

    public enum DashStyle
    {
        any = 0,
    }

    [Serializable]
    public struct sMarkHeader
    {
#region Public Fields

        public string key;
        public string info;
        public int flags;

#endregion Public Fields
    }
}
