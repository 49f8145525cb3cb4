/// <summary>
/// A static flag that outlives scene reloads; when true, the home panel is skipped.
/// </summary>
public static class GlobalVariables
{
    public static bool IsGamePlaying { get; set; }
}
