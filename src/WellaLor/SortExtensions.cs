using System.Collections.Generic;
using System.Linq;

namespace WellaLor
{
    public static class SortExtensions
    {
        /// <summary>
        /// The items in the order their keys would take when sorted, key i belonging to item i
        /// (parallel lists). Items without a key keep their order after the others.
        /// </summary>
        public static IEnumerable<T> SortLike<T, TKey>(this IEnumerable<T> items, IEnumerable<TKey> keys)
        {
            List<TKey> keyList = keys.ToList();
            return items
                .Select((item, index) => new { item, index })
                .OrderBy(x => x.index < keyList.Count ? 0 : 1)
                .ThenBy(x => x.index < keyList.Count ? keyList[x.index] : default(TKey), Comparer<TKey>.Default)
                .ThenBy(x => x.index)
                .Select(x => x.item);
        }
    }
}
