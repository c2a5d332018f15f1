// Stands in for the AndroidStatusBar script: shows, hides and dims Android's status bar through the activity's window.
// The Linux player has no status bar; the state set is kept and read back.
public static class AndroidStatusBar
{
    public enum States
    {
        Visible,
        Hidden
    }

    public static States statusBarState { get; set; }

    public static bool dimmed { get; set; }
}
