/*
 * Collection helpers used across the plugin layer. They live in namespace Drarevex, so inside it
 * they are found before System.Linq: the one-argument Select filters, and Append grows an array
 * into a new array.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Drarevex
{
    public static class DrarevexExtensions
    {
        public static TValue GetDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static List<T> Select<T>(this IEnumerable<T> source, Func<T, bool> filter)
        {
            return source.Select(filter, e => e);
        }

        public static List<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, bool> filter, Func<T, TResult> map)
        {
            List<TResult> result = new List<TResult>();
            foreach (T item in source)
            {
                if (filter(item))
                    result.Add(map(item));
            }
            return result;
        }

        public static T[] ToArrayEx<T>(this IEnumerable<T> source)
        {
            return new List<T>(source).ToArray();
        }

        public static List<T> ToListEx<T>(this IEnumerable<T> source)
        {
            return new List<T>(source);
        }

        public static int IndexOfEx<T>(this IEnumerable<T> source, T value)
        {
            int index = 0;
            foreach (T item in source)
            {
                if (EqualityComparer<T>.Default.Equals(item, value))
                    return index;
                ++index;
            }
            return -1;
        }

        public static bool CheckContains<T>(this IEnumerable<T> source, T value)
        {
            // A missing list, such as a plugin's allService before any service is added, holds nothing.
            return null != source && source.IndexOfEx(value) >= 0;
        }

        public static T[] Append<T>(this T[] array, T value)
        {
            int length = null == array ? 0 : array.Length;
            T[] result = new T[length + 1];
            if (length > 0)
                Array.Copy(array, result, length);
            result[length] = value;
            return result;
        }

        public static string ToStringEx<T>(this IEnumerable<T> source, string name)
        {
            // Gives, for example, "places:[Island, Energy_reward]".
            StringBuilder builder = new StringBuilder(name).Append(":[");
            bool first = true;
            foreach (T item in source)
            {
                if (!first)
                    builder.Append(", ");
                builder.Append(null == item ? "null" : item.ToString());
                first = false;
            }
            return builder.Append("]").ToString();
        }
    }
}
