/*
 * A thread-safe dictionary with a soft size limit. Adding to a cache that holds more than its
 * limit first evicts about half the limit's worth of entries and disposes each evicted value that
 * is disposable. Dispose also disposes every value and then empties the cache, while RemoveItem
 * removes an entry without disposing it.
 */
namespace LanraVia
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class ObjectCache<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        private string _name;

        // max number of items in dictionary
        private int _maxItems;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectCache() : this(int.MaxValue, "new cache") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectCache(int maxitems, string name)
        {
            this._name = name;

            this._maxItems = maxitems;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            foreach (var v in Values)
            {
                (v as IDisposable)?.Dispose();
            }

            Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MakeSpace()
        {
            int i = 0;
            foreach (var kv in this)
            {
                if (this.TryRemove(kv.Key, out TValue rv))
                {
                    (rv as IDisposable)?.Dispose();
                }

                i++;
                // Stops after maxItems/2 removals, in whatever order the dictionary enumerates.
                // For example, a limit of 100 removes 50 entries. With a limit of 1 the half is 0,
                // so the check never matches and every entry is removed.
                if (i == this._maxItems / 2)
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddItem(TKey key, TValue value)
        {
            // The check is strictly greater, so the count can reach maxItems + 1 before the next
            // add triggers eviction.
            if (Count > _maxItems)
                MakeSpace();

            if (value != null)
            {
                return this.TryAdd(key, value);
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveItem(TKey key)
        {
            return this.TryRemove(key, out TValue value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TValue GetItem(TKey key)
        {
            if (this.TryGetValue(key, out TValue value))
            {
                return value;
            }

            return default(TValue);
        }
    }
}
