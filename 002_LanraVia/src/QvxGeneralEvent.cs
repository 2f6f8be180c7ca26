namespace LanraVia
{
    /// <summary>
    /// Events that QvxGeneralEventNotifier hands to every subscriber.
    /// </summary>
    public enum QvxGeneralEvent
    {
        IosMemoryWarningReceived
    }
}
