// Version text helpers.
using System;

namespace BelviLix.Plugins.Extensions
{
    public static class VersionExtensions
    {
        /// <summary>The first fieldCount parts of the version joined by separator, e.g. 2.3.1.0 with "." and 2 gives "2.3".</summary>
        public static string ToStringType(this Version version, string separator = ".", int fieldCount = 3)
        {
            int[] parts = { version.Major, version.Minor, version.Build, version.Revision };
            return string.Join(separator, parts, 0, Math.Min(Math.Max(fieldCount, 1), 4));
        }
    }
}
