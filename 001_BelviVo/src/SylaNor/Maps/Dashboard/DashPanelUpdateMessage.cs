namespace SylaNor.Maps.Dashboard
{
    /// <summary>
    /// Kind of data a panel update carries in its first parameter: data of the device (frame rate)
    /// or the result of a map render (view angles, level, scale, camera height).
    /// </summary>
    public enum DashPanelUpdateMessage
    {
        DeviceData,
        MapResult
    }
}
