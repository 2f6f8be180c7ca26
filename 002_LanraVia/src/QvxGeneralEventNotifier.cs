/*
 * Publishes general events to process-wide subscribers through a static event whose add and remove
 * change the handler list without locks.
 */
namespace LanraVia
{
    using System.Runtime.CompilerServices;

    public class QvxGeneralEventNotifier
    {
        private static QvxGeneralEventNotifierDelegate _onQvxGeneralEvent;

        public static event QvxGeneralEventNotifierDelegate OnQvxGeneralEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                QvxGeneralEventNotifierDelegate orginal, compararand;
                orginal = _onQvxGeneralEvent;
                // Compare-and-swap retry: the combined delegate is written only if the field still
                // holds the value read. Otherwise CompareExchange returns the newer value and the
                // loop retries on top of it, so concurrent subscriptions are not lost.
                do
                {
                    compararand = orginal;
                    orginal = System.Threading.Interlocked.CompareExchange<QvxGeneralEventNotifierDelegate>(ref _onQvxGeneralEvent,
                        compararand + value, compararand);
                } while (orginal != compararand);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                QvxGeneralEventNotifierDelegate orginal, compararand;
                orginal = _onQvxGeneralEvent;
                do
                {
                    compararand = orginal;
                    orginal = System.Threading.Interlocked.CompareExchange<QvxGeneralEventNotifierDelegate>(ref _onQvxGeneralEvent,
                        compararand - value, compararand);
                } while (orginal != compararand);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Notify(QvxGeneralEvent generalevent, object data = null)
        {
            // Reads the field once and calls the handlers synchronously on the caller's thread. A
            // handler that throws stops the ones after it.
            _onQvxGeneralEvent?.Invoke(generalevent, data);
        }
    }
}
