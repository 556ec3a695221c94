using System;
using System.Collections.Generic;

namespace ObnoNor
{
    public class VersionComparer : Comparer<string>
    {
        /// <summary>
        /// Strips NULs, splits at dots and dashes and compares part by part as numbers, so
        /// "1.2.10" is older than "1.3.0"; a missing part counts as 0, and so does a part that is
        /// not a number.
        /// </summary>
        public override int Compare(string l, string r)
        {
            var x = l.Replace("\0", "");
                x = x.ToLower();
            var xs = x.Split('.', '-');

            var y = r.Replace("\0", "");
            y = y.ToLower();
            var ys = y.Split('.', '-');

            for (int i = 0; i < Math.Max(xs.Length, ys.Length); i++)
            {
                ulong.TryParse(i < xs.Length ? xs[i] : "0", out ulong nx);
                ulong.TryParse(i < ys.Length ? ys[i] : "0", out ulong ny);
                if (nx != ny)
                {
                    return nx.CompareTo(ny);
                }
            }
            return 0;
        }
}
}
