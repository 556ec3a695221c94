using System;
using System.Collections.Generic;

namespace ObnoNor
{
    public class VersionComparer : Comparer<string>
    {
        /// <summary>
        /// Strips dots, dashes and NULs and compares the rest as one ushort; "1.2.3" becomes 123.
        /// Failed or over-65535 parses count as 0.
        /// </summary>
        public override int Compare(string l, string r)
        {
            var x = l.Replace(".", "").Replace("-","");
                x = x.Replace("\0", "");
                x = x.ToLower();
            ushort.TryParse(x, out ushort nx);

            var y = r.Replace(".", "").Replace("-", "");
            y = y.Replace("\0", "");
            y = y.ToLower();
            ushort.TryParse(y, out ushort ny);

            return nx.CompareTo(ny);
        }
}
}
