/// <summary>
/// Market selector
/// </summary>
public enum Market {
    /// <summary>
    /// Can/should be used with PC standalone platforms
    /// </summary>
    None,
    /// <summary>
    /// Upload of APK to Amazon only
    /// </summary>
    Amazon,
    /// <summary>
    /// Upload of APK from either Amazon or Google Play
    /// </summary>
    GooglePlay,
    /// <summary>
    /// Upload of build to Apple Store only
    /// </summary>
    AppStore
}
