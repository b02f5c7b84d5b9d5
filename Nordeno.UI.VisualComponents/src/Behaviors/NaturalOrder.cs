/*
 * Compares strings so that runs of digits order by numeric value, including a fractional part
 * after the culture's decimal separator, while other characters compare by character code.
 * StringComparer wraps the invariant-culture comparison, whose separator is '.', for sorting APIs
 * that take an IComparer<string>.
 */
namespace Nordeno.UI.VisualComponents.Behaviors
{
    using System.Collections.Generic;
    using System.Globalization;

    public static class NaturalOrder
    {
        public static IComparer<string> StringComparer { get; } = new StringComparer_(CultureInfo.InvariantCulture);

        private class StringComparer_ : IComparer<string>
        {
            private readonly CultureInfo _culture;

            public StringComparer_(CultureInfo culture)
            {
                this._culture = culture;
            }

            public int Compare(string x, string y) => NaturalOrder.Compare(x, y, _culture);
        }

        public static int Compare(string a, string b) => Compare(a, b, CultureInfo.InvariantCulture);

        /// <summary>
        /// Example: 'file2' vs 'file10' matches 'file', then 2 &lt; 10 gives -1. With separator '.',
        /// '1.5' vs '1.25' has equal integer parts, so the fractions 0.5 and 0.25 decide and the
        /// result is 1. 'v1' vs 'v1.2' returns -1 because only the second has a separator.
        /// </summary>
        public static int Compare(string a, string b, CultureInfo culture)
        {
            var separator = culture.NumberFormat.NumberDecimalSeparator;

            int la = a.Length;
            int lb = b.Length;
            int ia = 0, ib = 0;

            while (ia < la && ib < lb)
            {
                char ca = a[ia];
                char cb = b[ib];

                if (char.IsDigit(ca) && char.IsDigit(cb))
                {
                    long na = ParseNaturalInt(ref ia, a, la);
                    long nb = ParseNaturalInt(ref ib, b, lb);

                    // Leading zeros make no difference: '01' and '1' both parse to 1.
                    if (na != nb)
                        return na.CompareTo(nb);

                    var ha = IsSeparatorAt(ia, a, la, ref separator);
                    var hb = IsSeparatorAt(ib, b, lb, ref separator);

                    if (!ha && !hb)
                        continue;

                    if (!ha) return -1;
                    if (!hb) return 1;

                    ia += separator.Length;
                    ib += separator.Length;
                    var da = ParseNaturalDouble(ref ia, a, la);
                    var db = ParseNaturalDouble(ref ib, b, lb);

                    if (da == db)
                        continue;

                    if (da < db) return -1;

                    return 1;
                }

                if (ca == cb)
                {
                    ia++;
                    ib++;
                    continue;
                }

                // A non-digit mismatch returns the difference of the UTF-16 code units, so 'B'
                // sorts before 'a'.
                return ca - cb;
            }

            // When one string is a prefix of the other, the shorter sorts first; the result is 0
            // only when both are used up.
            var reachedEndOfSrcA = ia == la;
            var reachedEndOfSrcB = ib == lb;

            if (reachedEndOfSrcA && reachedEndOfSrcB) return 0;

            if (reachedEndOfSrcA) return -1;

            return 1;
        }

        private static long ParseNaturalInt(ref int index, string source, int n)
        {
            long result = 0;

            for (; index < n; index++)
            {
                char c = source[index];

                if (!char.IsDigit(c))
                    break;

                result = result * 10 + (c - '0');
            }

            return result;
        }

        private static bool IsSeparatorAt(int index, string source, int n, ref string separator)
        {
            if (index == n)
                return false;

            return source.Substring(index).StartsWith(separator);
        }

        /// <summary>
        /// Weights each digit by 0.1, 0.01 and so on: '25' gives 0.2 + 0.05 = 0.25, and '10' gives
        /// 0.1, so '1.10' and '1.1' compare equal.
        /// </summary>
        private static double ParseNaturalDouble(ref int index, string source, int n)
        {
            double result = 0d;
            var weight = 0.1;
            
            for (; index < n; index++)
            {
                char c = source[index];

                if (!char.IsDigit(c))
                    break;

                result += weight * (c - '0');
                weight *= 0.1;
            }

            return result;
        }
    }
}
