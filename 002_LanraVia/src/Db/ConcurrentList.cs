using System;
using System.Collections;
using System.Collections.Generic;

namespace LanraVia
{
    /// <summary>
    /// A list that several threads use at once (render loop and UI): every call takes the lock,
    /// and enumerating walks a copy, so the list may change meanwhile.
    /// </summary>
    public class ConcurrentList<T> : IEnumerable<T>
    {
        private readonly List<T> _list = new List<T>();
        private readonly object _lock = new object();

        public int Count
        {
            get { lock (_lock) return _list.Count; }
        }

        public void Add(T item)
        {
            lock (_lock) _list.Add(item);
        }

        /// <summary>
        /// An index past the end adds the item at the end.
        /// </summary>
        public void Insert(T item, int index)
        {
            lock (_lock)
            {
                if (index > _list.Count) index = _list.Count;
                _list.Insert(index, item);
            }
        }

        public bool Remove(T item)
        {
            lock (_lock) return _list.Remove(item);
        }

        public void Clear()
        {
            lock (_lock) _list.Clear();
        }

        /// <summary>
        /// Takes the last item out of the list; false when it is empty.
        /// </summary>
        public bool TryTake(out T item)
        {
            lock (_lock)
            {
                if (_list.Count == 0)
                {
                    item = default(T);
                    return false;
                }
                item = _list[_list.Count - 1];
                _list.RemoveAt(_list.Count - 1);
                return true;
            }
        }

        /// <summary>
        /// The first item that matches, or the default value.
        /// </summary>
        public T Find(Predicate<T> match)
        {
            lock (_lock) return _list.Find(match);
        }

        public void Sort(Comparison<T> comparison)
        {
            lock (_lock) _list.Sort(comparison);
        }

        /// <summary>
        /// A copy of the items as they are now.
        /// </summary>
        public List<T> SaveList()
        {
            lock (_lock) return new List<T>(_list);
        }

        /// <summary>
        /// Replaces all items at once.
        /// </summary>
        public void Recreate(IEnumerable<T> items)
        {
            var newitems = new List<T>(items);
            lock (_lock)
            {
                _list.Clear();
                _list.AddRange(newitems);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return SaveList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
