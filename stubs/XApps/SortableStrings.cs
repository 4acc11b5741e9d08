// A stand-in for the app maker's framework (dalvetec.shared), written from its callers in
// src/ZenbeFen: dates as text that sorts in time order (SQL MAX/ORDER BY on the text) and parses back
// with DateTime(Offset).Parse and the invariant culture.
using System.Globalization;

namespace dalvetec.shared
{
    public static class SortableStringExtensions
    {
        /// <summary>UTC round-trip text, e.g. 2024-05-01T08:30:00.0000000+00:00; null stays null.</summary>
        public static string ToSortableString(this DateTimeOffset? value)
            => value?.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture);

        /// <summary>The clock time as written (no kind suffix, so parsing gives the same value back); null stays null.</summary>
        public static string ToSortableString(this DateTime? value)
            => value?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
    }
}
