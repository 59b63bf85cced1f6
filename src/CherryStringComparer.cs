/*
 * String comparer for ObjectsComparer that ignores leading and trailing whitespace and treats null
 * as empty, so null, "" and "  " all compare equal.
 */
using ObjectsComparer;
using System;

namespace Cherry.Extension
{
    public class CherryStringComparer : AbstractValueComparer<string>
    {
        public override bool Compare(string obj1, string obj2, ComparisonSettings settings)
        {

            string v1 = obj1 == null ? String.Empty : obj1.Trim();
            string v2 = obj2 == null ? String.Empty : obj2.Trim();

            return v1 == v2;

        }
    }
}
