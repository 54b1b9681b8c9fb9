using System.Collections.Generic;
using System.Linq;

namespace MideRel.Extensions
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        public static T GetLast<T>(this IList<T> list)
        {
            return list[list.Count - 1];
        }

        public static int GetIndexOf<T>(this IList<T> list, T item)
        {
            return list.IndexOf(item);
        }

        public static T GetElementAt<T>(this IEnumerable<T> collection, int index)
        {
            return collection.ElementAt(index);
        }
    }
}
