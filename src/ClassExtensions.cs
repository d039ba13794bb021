/*
 * Adds an array Join extension that concatenates each element's ToString output with a separator
 * between elements.
 */
using System.Text;

namespace Sytatix {
    public static class ClassExtensions {
        public static string Join<T>(this T[] source, string between) {
            if(source.Length == 0)
                return "";

            var result = new StringBuilder();
            foreach (var elem in source)
                result.Append(elem.ToString()).Append(between);
            // Removes the separator appended after the last element.
            result.Remove(result.Length - between.Length, between.Length);

            return result.ToString();
        }
    }
}
