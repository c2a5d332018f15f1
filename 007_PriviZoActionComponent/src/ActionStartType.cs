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
    }
}
