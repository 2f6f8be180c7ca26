/*
 * Callback shape for receiving a QvxGeneralEvent together with an accompanying data object.
 */
namespace LanraVia
{
    public delegate void QvxGeneralEventNotifierDelegate(QvxGeneralEvent generalevent, object data);
}
