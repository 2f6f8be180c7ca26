/*
 * Broadcasts data changes across the whole process through one static delegate. Notify wraps a
 * single mark in a Selection and forwards only selections that hold at least one item.
 */
using System;
using System.Runtime.CompilerServices;

namespace LanraVia.Db
{
    public class DataChangedNotifier
    {
        private static DataChangedNotifyDelegate _dataChanged;

        public static event DataChangedNotifyDelegate OnDataChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { _dataChanged += value; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { _dataChanged -= value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Notify(WhatsChanging whatchanged, IMarkEx markex = null)
        {
            Notify(whatchanged, new Selection(markex));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Notify(WhatsChanging whatchanged, Selection selection)
        {
            try
            {
                if (selection?.Count > 0)
                {
                    // Any exception from a handler is swallowed, so a failing subscriber never
                    // reaches the caller, but handlers after it in the chain are skipped.
                    _dataChanged?.Invoke(whatchanged, selection);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
