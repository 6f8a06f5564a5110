/*
 * Helpers that turn an object list into a typed set, translate a key through Lang, shorten text
 * with an ellipsis, and hold two untyped values together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELVIREX
{
    public static class MyExtensions
    {

        /// <summary>
        /// Each element is cast to T, so an element of another type throws InvalidCastException;
        /// duplicates collapse into one entry.
        /// </summary>
        public static HashSet<T> ToHashSet<T>(this List<object> objects)
        {
            HashSet<T> hashSet = new HashSet<T>();
            foreach (var obj in objects)
            {
                hashSet.Add((T)obj);
            }

            return hashSet;
        }

        public static string LangGet(this string str, Lang.CaseType caseType = Lang.CaseType.original)
        {
            return Lang.Get(str, caseType);
        }

        /// <summary>
        /// Only text longer than the limit is cut, and "..." is added after the cut, so "Hello
        /// world".Cut(5) gives "Hello...", eight characters.
        /// </summary>
        public static string Cut(this string str, int maxLenght)
        {
            if (str.Length > maxLenght)
                return str.Substring(0, maxLenght) + "...";
            return str;
        }
    }
    public class Pair
    {
        public object object1;
        public object object2;

        public Pair(object object1, object object2)
        {
            this.object1 = object1;
            this.object2 = object2;
        }
    }
}
