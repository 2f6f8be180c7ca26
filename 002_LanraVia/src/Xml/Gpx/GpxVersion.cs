namespace LanraVia.Xml.Gpx
{
    /// <summary>
    /// The GPX schema version of a document, read from the namespace of its root element.
    /// </summary>
    public enum GpxVersion
    {
        Unknown,
        Gpxv1_0,
        Gpxv1_1
    }
}
