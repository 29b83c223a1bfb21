/*
 * Static helpers read values from a dictionary or from an array of dictionaries used as rows,
 * returning default or an empty array for null input or no match. The row lookup finds the single
 * row whose k text equals v, then reads k1 from it.
 */
using System.Collections.Generic;
using System.Linq;


namespace TelvoVik
{
    public class Dictionary
    {
        public static V GetValue<K, V>(Dictionary<K, V> dic, K k)
        {

            if (dic == null) { return default(V); }

            V value;

            if (dic.TryGetValue(k, out value))
            {
                return value;
            }
            else
            {
                return default(V);
            }
        }

        public static V GetValue<K, V>(Dictionary<K, V>[] dic, K k, V v, K k1)
        {
            if (dic == null)
            {
                return default(V);
            }

            // Matching compares ToString text; a row lacking k throws, and more than one match
            // throws from SingleOrDefault.
            var row = dic.Where(record => record[k].ToString() == v.ToString()).SingleOrDefault();

            if (row != null) { return GetValue(row, k1); }

            return default(V);
        }

        public static Dictionary<K, V>[] GetValues<K, V>(Dictionary<K, V>[] dic, K k, V v)
        {
            if (dic == null)
            {
                return new Dictionary<K, V>[] { };
            }

            // Keeps every row that has an entry whose key and value text equal k and v.
            return dic.Where(e => e.Any(i => i.Key.ToString() == k.ToString() && i.Value.ToString() == v.ToString())).ToArray();
        }
    }
}
