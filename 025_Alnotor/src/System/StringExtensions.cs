/*
 * Adds string helpers for hashing and for culture-invariant, case-insensitive comparison.
 * GetHashFromString is a plain static method, not an extension; it returns 64 lowercase hex
 * characters and hashes null the same as an empty string.
 */
using System;
using System.Linq;

namespace System
{
  public static class StringExtensions
  {
    /// <summary>
    /// Hash of the string (SHA-256 of its UTF-8 bytes, hex)
    /// </summary>
    public static string GetHashFromString(string source)
    {
      using (var sha = System.Security.Cryptography.SHA256.Create())
        return string.Concat(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(source ?? "")).Select(b => b.ToString("x2")));
    }

    public static bool Contains(this string source, string toCheck, StringComparison comp)
    {
      // A null search string becomes empty, and an empty string is found at index 0, so it matches
      // any source.
      toCheck = toCheck ?? "";
      return source.IndexOf(toCheck, comp) >= 0;
    }

    public static bool EqualsIgnoreCase(this string source, string other)
    {
      // Two nulls compare equal, while null against an empty string does not.
      if (source == null) return other == null;
      return source.Equals(other, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool EqualsNullOrEmpty(this string source, string other)
    {
      // Here null and empty count as the same, so null equals "".
      if (string.IsNullOrEmpty(source)) return string.IsNullOrEmpty(other);
      return source.Equals(other, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool ContainsIgnoreCase(this string source, string inner)
    {
      // A null source matches only a null inner string.
      if (source == null) return inner == null;
      return source.Contains(inner, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsNullOrEmpty(this string source)
    {
      return string.IsNullOrEmpty(source);
    }

    public static bool IsNotNullOrEmpty(this string source)
    {
      return !string.IsNullOrEmpty(source);
    }
  }
}
