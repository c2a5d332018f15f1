/// <summary>
/// The editor's WM_COPYDATA message ids (COPYDATASTRUCT.dwData), as WndProcController's handlers are
/// registered: a second start hands its command line to the running editor as a launch command.
/// </summary>
public enum WindowsEvent
{
    WE_POST_LAUNCH_CMD = 2004
}
