// Replacement for SharpKml: the <IconStyle> colour and icon link.
using System;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public class IconStyle
    {
        public Color32? Color { get; set; }
        public IconLink Icon { get; set; }

        public class IconLink
        {
            public Uri Href { get; set; }

            public IconLink(Uri href)
            {
                Href = href;
            }
        }
    }
}
