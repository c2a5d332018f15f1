namespace EltaTix
{
    /// <summary>
    /// The editor's edit state in PPTStateManager's machine (072's FSMState). What entering it does is done by the
    /// listeners of the state change: AppManager's handler opens the main window and the edit controls.
    /// </summary>
    public class EditState : SylaTec.FSMState
    {
    }
}
