namespace EltaTix
{
    /// <summary>
    /// The editor's play state in PPTStateManager's machine (072's FSMState). What entering it does is done by the
    /// listeners of the state change: AppManager's handler opens the play-mode window and the play controls.
    /// </summary>
    public class PlayState : SylaTec.FSMState
    {
    }
}
