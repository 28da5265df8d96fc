using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WELVOTO.Mobile.Core.Utils
{
    public static class LinqUtils
    {
        /// <summary>
        /// The index starts at 0 and follows the dictionary's enumeration order.
        /// </summary>
        public static void ForEach<K, V>(this Dictionary<K, V> dict, Action<K, V, int> action)
        {
            int i = 0;
            foreach (var kvp in dict)
            {
                action.Invoke(kvp.Key, kvp.Value, i++);
            }
        }

        public static void ForEach<K, V>(this Dictionary<K, V> dict, Action<K, V> action)
        {
            dict.ForEach((k, v, i) => action.Invoke(k, v));
        }

        public static void ForEach<K>(this IEnumerable<K> enumeration, Action<K, int> action)
        {
            int i = 0;
            foreach (var item in enumeration)
            {
                action.Invoke(item, i++);
            }
        }

        /// <summary>
        /// All actions start together and run concurrently, not one after another. Each index is
        /// taken before the action's first await, so items get 0, 1, 2 in order. The returned task
        /// faults if any action faults.
        /// </summary>
        public static Task ForEach<K>(this IEnumerable<K> enumeration, Func<K, int, Task> action)
        {
            int i = 0;
            return Task.WhenAll(enumeration.Select(async item =>
            {
                await action(item, i++);
            }));
        }

        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            enumeration.ForEach((s,i) => action.Invoke(s));
        }

        /// <summary>
        /// Actions run concurrently, as in the indexed overload.
        /// </summary>
        public static async Task ForEach<T>(this IEnumerable<T> enumeration, Func<T, Task> action)
        {
            await enumeration.ForEach(async (s,i)=> await action(s));
        }
        /// <summary>
        /// Returns null for a missing key instead of throwing. The class constraint makes null a
        /// valid result.
        /// </summary>
        public static TResult Find<TKey, TResult>(this IDictionary<TKey, TResult> dictionary, TKey key) where TResult: class
        {
            TResult value;
            return dictionary.TryGetValue(key, out value)
                ? value
                : null;
        }

        /// <summary>
        /// Inserts before the first element that item is less than, so a list sorted by less stays
        /// sorted. Equal items go after existing ones, e.g. inserting 3 into [1,3,5] with &lt;
        /// gives [1,3,3,5].
        /// </summary>
        public static void Insert<T>(this IList<T> coll, T item, Func<T, T, bool> less)
        {
            for (var i = 0; i < coll.Count; i++)
            {
                if (less(item, coll[i]))
                {
                    coll.Insert(i, item);
                    return;
                }
            }
            coll.Add(item);
        }

        /// <summary>
        /// Add or replace item in collection specified by search predicate
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coll"></param>
        /// <param name="item"></param>
        /// <param name="match"></param>
        public static void AddOrReplace<T>(this IList<T> coll, T item, Predicate<T> match)
        {
            // Only the first matching item is replaced.
            int index = coll.FirstIndexOf(match);
            if (index == -1)
            {
                coll.Add(item);
            }
            else
            {
                coll[index] = item;
            }
        }

        /// <summary>
        /// Returns the first index where match matches items, or returns -1 if not found
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coll"></param>
        /// <param name="match"></param>
        public static int FirstIndexOf<T>(this IList<T> coll, Predicate<T> match)
        {
            // Null entries are skipped, so match never receives null.
            for (int i = 0; i < coll.Count; i++)
                if (coll[i]!=null && match.Invoke(coll[i]))
                    return i;
            return -1;
        }

        /// <summary>
        /// Moves the item in list specified by the search predicate
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coll"></param>
        /// <param name="match"></param>
        /// <param name="newIndex"></param>
        public static void Move<T>(this IList<T> coll, Predicate<T> match, int newIndex)
        {
            // The index is checked before searching, so an empty list always throws, even when
            // nothing would match.
            if (newIndex < 0 || newIndex > coll.Count - 1)
                throw new ArgumentOutOfRangeException("newIndex");

            int i = coll.FirstIndexOf(match);

            if (i != -1)
                coll.Move(i, newIndex);
        }

        /// <summary>
        /// Moves the item in the list specified by the currentIndex to the newIndex
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coll"></param>
        /// <param name="currentIndex"></param>
        /// <param name="newIndex"></param>
        public static void Move<T>(this IList<T> coll, int currentIndex, int newIndex)
        {
            if (currentIndex < 0 || currentIndex > coll.Count - 1)
                throw new ArgumentOutOfRangeException("currentIndex");

            if (newIndex < 0 || newIndex > coll.Count - 1)
                throw new ArgumentOutOfRangeException("newIndex");

            // Removing first makes newIndex the final position: moving index 0 to 2 in [a,b,c]
            // gives [b,c,a].
            if (currentIndex != newIndex)
            {
                T item = coll[currentIndex];
                coll.RemoveAt(currentIndex);

                coll.Insert(newIndex, item);
            }
        }

        /// <summary>
        /// Move an item in a list to the specified index
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="itemPredicate"></param>
        /// <param name="newIndex"></param>
        public static void MoveItemInList<T>(this List<T> collection, Predicate<T> itemPredicate, int newIndex)
        {
            int currentIndex = collection.FindIndex(itemPredicate);
            // Unlike Move, a missing item or an out-of-range index is ignored without throwing.
            if (currentIndex != -1 && currentIndex != newIndex && newIndex >= 0 && newIndex < collection.Count)
            {
                var itemToMove = collection[currentIndex];
                collection.RemoveAt(currentIndex);
                collection.Insert(newIndex, itemToMove);
            }
        }
    }
}
