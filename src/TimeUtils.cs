/*
 * Gives whole seconds since the Unix epoch and appends that number to a URL that has no query
 * string.
 */
using System;

/// <summary>
/// Time extension class.
/// </summary>
public static class TimeUtils {
    /// <summary>
    /// Gets current time stamp with utc.
    /// </summary>
    /// <returns>Time stamp in the utc format.</returns>
    public static int GetTimeStamp() {
        // The int cast drops the fractional seconds.
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// Appends the current time as a parameter if there is none in the current url.
    /// </summary>
    /// <param name="url">Url where current timestamp should be added.</param>
    public static string AppenTimestampToUrl(this string url) {
        // A URL that already has a ? is returned unchanged; otherwise the bare number is added
        // with no parameter name.
        if (!url.Contains("?")) {
            int timestamp = TimeUtils.GetTimeStamp();
            return url + "?" + timestamp;
        }
        return url;
    }
}
