/*
 * Names the build's platform for asset-bundle addresses ("{PLATFORM}" in a bundle url): bundles
 * are built per target, so the name follows the build target, as Version.BundleVersion does.
 */
public static class Platform
{
    public static string GetName()
    {
#if UNITY_IPHONE
        return "iOS";
#else
        return "Android";
#endif
    }
}
