/*
 * Parses an enum member by exact, case-sensitive name and reports success.
 */
using System;

public static class CEnumHelper
{
    public static bool TryParse<T>(string value, out T result)
    {
        result = default(T);
        // Numeric strings such as "1" are not names, so they return false.
        if (Enum.IsDefined(typeof(T), value))
        {
            result = (T)Enum.Parse(typeof(T), value);
            return true;
        }
        return false;
    }
}
