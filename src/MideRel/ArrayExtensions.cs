using System;

namespace MideRel
{
    public static class ArrayExtensions
    {
        public static T[] RemoveObjectAtIndex<T>(this T[] array, int index)
        {
            if (index < 0 || index >= array.Length)
            {
                return array;
            }

            var result = new T[array.Length - 1];
            Array.Copy(array, 0, result, 0, index);
            Array.Copy(array, index + 1, result, index, array.Length - index - 1);
            return result;
        }
    }
}
