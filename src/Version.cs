/// <summary>
/// Holds fixed version strings and the build number. BundleVersion always returns the Android
/// string, and BuildNumber parses a constant and falls back to int.MaxValue if parsing fails.
/// </summary>
public static class Version {
    static readonly string bundleVersionandroid = "1.1.2";
    static readonly string bundleVersionios = "1.1.2";
    public static readonly string ShortBundleVersion = "1.1.2";
    public static readonly string PlatformVersion = "4.6";

    public static int BuildNumber {
        get {
            int result;
            if(!int.TryParse("1892", out result)) {
                result = int.MaxValue;
            }
            return result;
        }
    }

    public static string BundleVersion {
        get {
            return bundleVersionandroid;
        }
    }
}
