/*
 * Holds a culture value for callers to set and 68 read-only string properties whose texts are
 * fixed when the code is compiled, so reading any of them never consults Culture or any other
 * state.
 */
using System.Globalization;

// Numbered resources: the resource table is not in the sources, so each member answers its own
// name ("r0079"). Nothing is looked up or decoded.
namespace QvLoc.Resources
{
    /// <summary>
    /// Static only: no instance exists, and its one piece of state is the Culture value, shared by
    /// every caller in the process.
    /// </summary>
    public static class Resources7
    {
        /// <summary>
        /// Set with the program's language; the numbered members answer their names in any culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Leading zeros are part of the returned text: this gives "r0079", never "r79", so code
        /// comparing against it must use all four digits.
        /// </summary>
        public static string r0079 => nameof(r0079);
        /// <summary>
        /// Each getter runs on every read but yields the same constant string, as constant strings
        /// are interned.
        /// </summary>
        public static string r0113 => nameof(r0113);
        public static string r0122 => nameof(r0122);
        public static string r0143 => nameof(r0143);
        public static string r0177 => nameof(r0177);
        public static string r0189 => nameof(r0189);
        /// <summary>
        /// Numbers jump, e.g. from r0189 to r0306; no member fills the gaps, so a reference to an
        /// absent number fails to compile rather than giving an empty text.
        /// </summary>
        public static string r0306 => nameof(r0306);
        public static string r0400 => nameof(r0400);
        public static string r0457 => nameof(r0457);
        public static string r0459 => nameof(r0459);
        public static string r0460 => nameof(r0460);
        public static string r0468 => nameof(r0468);
        public static string r0471 => nameof(r0471);
        public static string r0472 => nameof(r0472);
        public static string r0474 => nameof(r0474);
        public static string r0542 => nameof(r0542);
        public static string r0751 => nameof(r0751);
        public static string r0752 => nameof(r0752);
        public static string r0753 => nameof(r0753);
        public static string r0755 => nameof(r0755);
        public static string r0756 => nameof(r0756);
        public static string r0758 => nameof(r0758);
        public static string r0776 => nameof(r0776);
        public static string r0857 => nameof(r0857);
        public static string r0862 => nameof(r0862);
        public static string r0897 => nameof(r0897);
        public static string r0931 => nameof(r0931);
        public static string r0932 => nameof(r0932);
        public static string r0972 => nameof(r0972);
        public static string r0973 => nameof(r0973);
        public static string r1044 => nameof(r1044);
        public static string r1045 => nameof(r1045);
        public static string r1047 => nameof(r1047);
        public static string r1048 => nameof(r1048);
        public static string r1049 => nameof(r1049);
        public static string r1335 => nameof(r1335);
        public static string r1413 => nameof(r1413);
        public static string r1549 => nameof(r1549);
        public static string r1591 => nameof(r1591);
        public static string r1619 => nameof(r1619);
        public static string r1827 => nameof(r1827);
        public static string r2202 => nameof(r2202);
        public static string r2229 => nameof(r2229);
        public static string r3012 => nameof(r3012);
        public static string r3200 => nameof(r3200);
        public static string r3400 => nameof(r3400);
        public static string r3402 => nameof(r3402);
        public static string r3403 => nameof(r3403);
        public static string r3405 => nameof(r3405);
        public static string r3426 => nameof(r3426);
        public static string r3829 => nameof(r3829);
        public static string r3859 => nameof(r3859);
        public static string r3960 => nameof(r3960);
        public static string r3961 => nameof(r3961);
        public static string r3962 => nameof(r3962);
        public static string r4043 => nameof(r4043);
        public static string r4044 => nameof(r4044);
        public static string r4045 => nameof(r4045);
        public static string r4046 => nameof(r4046);
        public static string r4150 => nameof(r4150);
        public static string r5531 => nameof(r5531);
        public static string r5534 => nameof(r5534);
        public static string r5535 => nameof(r5535);
        public static string r6130 => nameof(r6130);
        public static string r6135 => nameof(r6135);
        public static string r6157 => nameof(r6157);
        public static string r6164 => nameof(r6164);
        /// <summary>
        /// Member order has no effect on any result, so a new member can go anywhere; nameof ties
        /// text to name, and renaming a member changes what it returns.
        /// </summary>
        public static string r6180 => nameof(r6180);
    }
}
