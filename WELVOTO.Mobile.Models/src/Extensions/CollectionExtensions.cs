/*
 * Puts an item into a list or overwrites the first element that matches it. Matching uses either a
 * caller-supplied predicate or, for IStatefulItem types, an equal Id. The Id overload only builds
 * that predicate and hands it to the general overload.
 */
using System;
using System.Collections.Generic;
using WELVOTO.Mobile.Models.Transport;

namespace WELVOTO.Mobile.Models.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddOrReplace<T>(this IList<T> collection, T newItem)
            where T : IStatefulItem
        {
            collection.AddOrReplace(newItem, i => i.Id == newItem.Id);
        }

        public static void AddOrReplace<T>(this IList<T> collection, T newItem, Func<T, bool> match)
        {
            // A null item is ignored and the list is left unchanged.
            if (newItem != null)
            {
                var item = false;
                for (int i = 0; i <= collection.Count - 1; i++)
                {
                    if (match(collection[i]))
                    {
                        collection[i] = newItem;

                        item = true;
                        break;
                    }
                }

                // Only when no element matched is the item appended at the end.
                if (!item)
                {
                    collection.Add(newItem);
                }
            }
        }
    }
}
