/*
 * Sorts scan names in the current culture, ignoring case. "My Scans" comes ahead of any name that
 * differs from it, and "Other" comes next. If either value is not a string, the comparison is
 * passed to Comparer.Default.
 */
using System.Collections;
using System.Globalization;

namespace BelbeNix.ChartsFramework
{
    public class ScanNameComparer : IComparer
    {
        private CompareInfo _compareInfo = CultureInfo.CurrentCulture.CompareInfo;
        public int Compare(object a, object b)
        {
            string s1 = a as string;
            string s2 = b as string;
            if (s1 != null && s2 != null)
            {
                int result = _compareInfo.Compare(s1, s2, CompareOptions.IgnoreCase);
                if (result != 0)
                {
                    // The special names are matched exactly and with case, and only after the
                    // culture comparison has found the names different. For example, "Other"
                    // against "Apple" gets a positive culture result but returns -1, so "Other"
                    // sorts first.
                    if (s1 == "My Scans")
                        return -1;
                    else if (s2 == "My Scans")
                        return 1;
                    else if (s1 == "Other")
                        return -1;
                    else if (s2 == "Other")
                        return 1;
                    return result;
                }
                return result;
            }
            else
            {
                return Comparer.Default.Compare(a, b);
            }
        }
    }
}
