using System;

namespace LanraVia.Dems.Gmg
{
    /// <summary>
    /// Throw objects of this class in case of exceptional problems with map file reading
    /// </summary>
    class GMException : Exception
    {
        private string str;
        /// <summary>
        /// Only the format string is kept; the extra arguments are ignored and never formatted.
        /// </summary>
        public GMException(string fmt, params object[] LegacyParamArray)
        {
            str = fmt;
        }
        /// <summary>
        /// Returns the stored format text, not the base Exception message.
        /// </summary>
        public string what()
        {
            return str;
        }
    }
}
