#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace CommonUtilities
{
    /// <summary>
    /// Checks to see if the x value contains the y value.
    /// </summary>
    public class ContainsEqualityComparer : IEqualityComparer<string>
    {
        /// <summary>
        /// Definition of _Equals
        /// </summary>
        /// <param name="x"><paramref name="x"/>Contains the value of <paramref name="y"/></param>
        /// <param name="y"><paramref name="x"/>The value that could be contained in <paramref name="x"/></param>
        /// <returns>Value of x.Contains(y)</returns>
        bool IEqualityComparer<string>.Equals(string x, string y)
        {
            // Both strings are lowered with the current culture; a null x or y throws here. The
            // relation is not symmetric, so which argument is x depends on the caller.
            return x.ToLower().Contains(y.ToLower());
        }

        /// <summary>
        /// Definition of _GetHashCode
        /// </summary>
        /// <param name="obj">Source object</param>
        /// <returns>Zero for a null reference, otherwise one.</returns>
        int IEqualityComparer<string>.GetHashCode(string obj)
        {
            // If the reference of obj is null, return a hash code of zero.
            if (Object.ReferenceEquals(obj, null))
            {
                // Every non-null string hashes to one so that all values land in the same bucket
                // and every pair reaches Equals; a differing hash would skip the containment test.
                return 0;
            }
            return 1;
        }
    }

    /// <summary>
    /// Checks to see if the x value startswith the y value.
    /// </summary>
    public class ContainsStartsWithEqualityComparer : IEqualityComparer<string>
    {
        /// <summary>
        /// Definition of _Equals
        /// </summary>
        /// <param name="x"><paramref name="x"/>StartsWith the value of <paramref name="y"/></param>
        /// <param name="y"><paramref name="x"/>The value at the beginning of <paramref name="x"/></param>
        /// <returns>Value of x.StartsWith(y)</returns>
        bool IEqualityComparer<string>.Equals(string x, string y)
        {
            // Ordinal comparison ignoring case, unlike the culture-based lowering in the contains
            // comparer; an empty y always matches.
            return x.StartsWith(y, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Definition of _GetHashCode
        /// </summary>
        /// <param name="obj">Source object</param>
        /// <returns>Zero for a null reference, otherwise one.</returns>
        int IEqualityComparer<string>.GetHashCode(string obj)
        {
            // If the reference of obj is null, return a hash code of zero.
            if (Object.ReferenceEquals(obj, null))
            {
                // Same constant hash as above, so hashed lookups fall through to the prefix test.
                return 0;
            }
            return 1;
        }
    }

    /// <summary>
    /// Checks to see if the x value string is a subset of the y value string.
    /// </summary>
    public class ContainsSubsetOfComparer : IEqualityComparer<string>
    {
        /// <summary>
        /// Definition of _Equals
        /// </summary>
        /// <param name="x"><paramref name="x"/>The value at the beginning of <paramref name="y"/></param>
        /// <param name="y"><paramref name="y"/>StartsWith the value of <paramref name="x"/></param>
        /// <returns>Value of y.StartsWith(x)</returns>
        bool IEqualityComparer<string>.Equals(string x, string y)
        {
            // Tests whether the second argument starts with the first: Equals("ab", "abc") is
            // true, Equals("abc", "ab") is false.
            return y.StartsWith(x, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Definition of _GetHashCode
        /// </summary>
        /// <param name="obj">Source object</param>
        /// <returns>Zero for a null reference, otherwise one.</returns>
        int IEqualityComparer<string>.GetHashCode(string obj)
        {
            // If the reference of obj is null, return a hash code of zero.
            if (Object.ReferenceEquals(obj, null))
            {
                // Constant hash for all non-null strings keeps every pair comparable through
                // Equals.
                return 0;
            }
            return 1;
        }
    }
}
