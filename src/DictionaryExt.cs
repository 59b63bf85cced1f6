/*
 * Merge helpers that copy entries from a second dictionary into the first under three policies:
 * overwrite existing keys, keep existing keys, or throw on duplicates. A key-membership check
 * built on ForEachOrBreak sits alongside them.
 */
using System.Collections.Generic;

namespace Cherry.Extension
{
    public static class DictionaryExt
    {
        public static void AddRangeOverride<TKey, TValue>(this Dictionary<TKey, TValue> dic, Dictionary<TKey, TValue> dicToAdd)
        {
            dicToAdd.ForEach(x => dic[x.Key] = x.Value);
        }

        public static void AddRangeNewOnly<TKey, TValue>(this Dictionary<TKey, TValue> dic, Dictionary<TKey, TValue> dicToAdd)
        {
            dicToAdd.ForEach(x =>
            {

                if (!dic.ContainsKey(x.Key))
                    dic.Add(x.Key, x.Value);

            });

        }

        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dic, Dictionary<TKey, TValue> dicToAdd)
        {
            // Dictionary.Add throws ArgumentException on a key already present, and any entries
            // added before that one stay in dic.
            dicToAdd.ForEach(x => dic.Add(x.Key, x.Value));
        }

        public static bool ContainsKeys<TKey, TValue>(this Dictionary<TKey, TValue> dic, IEnumerable<TKey> keys)
        {
            bool result = false;
            // ForEachOrBreak stops at the first key found, so the result is true when any key is
            // present, not all of them; an empty key list gives false.
            keys.ForEachOrBreak(x =>
            {
                result = dic.ContainsKey(x);
                return result;
            });
            return result;
        }

    }
}
