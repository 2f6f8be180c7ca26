/*
 * Wrap a function so repeat calls skip the work: the zero-argument one through Lazy, those of one
 * to four arguments through a ConcurrentDictionary keyed by the argument or a Tuple of them. Each
 * wrapper owns its own cache, which grows with every new argument set and is never emptied.
 */
using System;
using System.Collections.Concurrent;

namespace kG
{
    /// <summary>
    /// Remembering wrappers: each answers a call whose arguments it has seen with the result worked out the first time.
    /// </summary>
    public static class GGO
    {
        public static Func<TResult> hx3<TResult>(Func<TResult> function)
        {
            // Lazy runs the function on the first call only, and by default lets one thread do it
            // while the others wait.
            Lazy<TResult> value = new Lazy<TResult>(function);
            return () => value.Value;
        }

        public static Func<T, TResult> axz<T, TResult>(Func<T, TResult> function)
        {
            ConcurrentDictionary<T, TResult> results = new ConcurrentDictionary<T, TResult>();
            // When threads race, GetOrAdd may run function more than once for the same argument,
            // but it stores and returns one result.
            return arg => results.GetOrAdd(arg, function);
        }

        public static Func<T1, T2, TResult> W0h<T1, T2, TResult>(Func<T1, T2, TResult> function)
        {
            ConcurrentDictionary<Tuple<T1, T2>, TResult> results = new ConcurrentDictionary<Tuple<T1, T2>, TResult>();
            // Tuples compare item by item, so two calls with (1, 2) hit the same entry.
            return (arg1, arg2) => results.GetOrAdd(Tuple.Create(arg1, arg2), key => function(key.Item1, key.Item2));
        }

        public static Func<T1, T2, T3, TResult> T0e<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> function)
        {
            ConcurrentDictionary<Tuple<T1, T2, T3>, TResult> results = new ConcurrentDictionary<Tuple<T1, T2, T3>, TResult>();
            return (arg1, arg2, arg3) => results.GetOrAdd(Tuple.Create(arg1, arg2, arg3), key => function(key.Item1, key.Item2, key.Item3));
        }

        public static Func<T1, T2, T3, T4, TResult> s0x<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> function)
        {
            ConcurrentDictionary<Tuple<T1, T2, T3, T4>, TResult> results = new ConcurrentDictionary<Tuple<T1, T2, T3, T4>, TResult>();
            return (arg1, arg2, arg3, arg4) => results.GetOrAdd(Tuple.Create(arg1, arg2, arg3, arg4), key => function(key.Item1, key.Item2, key.Item3, key.Item4));
        }
    }
}
