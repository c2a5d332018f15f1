/// <summary>
/// ShowWindow's commands that the editor names.
/// </summary>
public static class SHOW_WND_CMD
{
    public const int SW_HIDE = 0;
    public const int SW_SHOW = 5;
}
