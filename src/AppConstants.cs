public static class AppConstants
{
    /// <summary>
    /// The modes of GeneratorModeHUD, as the village generators receive them.
    /// </summary>
    public enum GeneratorDisplayMode
    {
        NORMAL = GeneratorModeHUD.MODE_GENERATOR,
    }
}
