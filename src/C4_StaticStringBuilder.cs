using System.Text;

/// <summary>
/// Joins asset name parts through one shared StringBuilder, so a name costs only its result string.
/// Main thread only.
/// </summary>
public static class C4_StaticStringBuilder
{
    static StringBuilder stringBuilder = new StringBuilder();

    public static string Append(string s0, char c0, string s1)
    {
        stringBuilder.Length = 0;
        stringBuilder.Append(s0).Append(c0).Append(s1);
        return stringBuilder.ToString();
    }

    public static string Append(string s0, char c0, string s1, char c1, string s2)
    {
        stringBuilder.Length = 0;
        stringBuilder.Append(s0).Append(c0).Append(s1).Append(c1).Append(s2);
        return stringBuilder.ToString();
    }

    public static string Append(string s0, char c0, string s1, char c1, string s2, char c2, string s3)
    {
        stringBuilder.Length = 0;
        stringBuilder.Append(s0).Append(c0).Append(s1).Append(c1).Append(s2).Append(c2).Append(s3);
        return stringBuilder.ToString();
    }
}
