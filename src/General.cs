using System;
using System.Globalization;

public static class General
{
    public static DateTime ConvertUTCTimeToIndianTime()
    {
        return DateTime.UtcNow.AddHours(5).AddMinutes(30);
    }

    // Each word with a capital first letter and the rest lower case.
    public static string ToProperCase(string text)
    {
        return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant());
    }
}
