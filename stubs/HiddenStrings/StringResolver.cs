// Stand-in for the program's hidden-string runtime (StringResolver.GetString), whose strings are
// kept encoded. It decodes nothing: it returns the id's digits, so a caller shows the id instead
// of the text.
using System;
using System.Globalization;

internal static class StringResolver
{
    public static string GetString(int id)
    {
        return Math.Abs((long)id).ToString(CultureInfo.InvariantCulture);
    }
}
