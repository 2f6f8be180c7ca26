/*
 * Reads an attribute of an XML element as a string, double or int, and gives a fallback instead of
 * an exception when the element, the attribute or a number is missing. The numeric readers build
 * on the string reader, so a missing attribute reaches TryParse as an empty string and yields 0.
 */
namespace LanraVia
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;

    public class HelperXml
    {
        /// <summary>
        /// A fixed culture makes parsing the same on every device locale: "1,234.5" reads as 1234.5
        /// because the dot is the decimal separator and the comma groups thousands.
        /// </summary>
        static CultureInfo ci = new CultureInfo("en-US");

        #region attributes

        internal static string XeAttribute(XElement xe, string attribute_name)
        {
            string s = ""; ;
            try
            {
                if (xe != null && !string.IsNullOrEmpty(attribute_name))
                {
                    XAttribute xa_name = xe.Attribute(attribute_name);
                    if (xa_name != null)
                    {
                        s = xa_name.Value;
                    }
                }
            }
            catch (Exception) { }

            return s;
        }

        internal static double XeAttributeDouble(XElement xe, string attribute_name)
        {
            double d = 0;
            try
            {
                double.TryParse(HelperXml.XeAttribute(xe, attribute_name), NumberStyles.Any, ci, out d);
            }
            catch (Exception) { }

            return d;
        }

        internal static int XeAttributeInt(XElement xe, string attribute_name)
        {
            int i = 0;
            try
            {
                int.TryParse(HelperXml.XeAttribute(xe, attribute_name), NumberStyles.Any, ci, out i);
            }
            catch (Exception) { }

            return i;
        }

        #endregion attributes
    }
}
