/*
 * Carries a render theme as a name, its XML text and its icons as a raw byte array, all stored as
 * given with no parsing or checks.
 */
using LanraVia.Geo;

namespace LanraVia.Cyterix
{
    public class RenderTheme
    {
        private string name;

        private byte[] icons;

        private string xml;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The array reference itself is handed in and out, so the holder and the caller share one
        /// buffer.
        /// </summary>
        public byte[] Icons
        {
            get
            {
                return icons;
            }
            set
            {
                icons = value;
            }
        }

        public string Xml
        {
            get
            {
                return xml;
            }
            set
            {
                xml = value;
            }
        }

    }
}
