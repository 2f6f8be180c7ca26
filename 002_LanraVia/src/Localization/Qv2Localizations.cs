namespace LanraVia.Localization
{
    /// <summary>
    /// Display texts of the program's enums, by group.
    /// </summary>
    public static class Qv2Localizations
    {
        /// <summary>
        /// Names of the mark attributes.
        /// </summary>
        public static class Attributes
        {
            public static string GetAttribute(Qv2AttributeFlags attribute)
            {
                return LocalizedStrings.LocalizeEnum(attribute);
            }
        }
    }
}
