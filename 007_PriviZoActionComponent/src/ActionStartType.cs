namespace PriviZo.ActionComponent
{
    /// <summary>
    /// When an action starts during a show: on a click, together with the previous action, or after it.
    /// </summary>
    public enum ActionStartType
    {
        SingleClick,
        WithPrevious,
        AfterPrevious,
        Auto, // none chosen yet: the editor's start value while it compares the selected actions
    }
}
