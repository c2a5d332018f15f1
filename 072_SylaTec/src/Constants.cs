namespace SylaTec
{
    /// <summary>
    /// Action template ids the managers test for.
    /// </summary>
    public static class Constants
    {
        /// <summary>The disappear (exit) action, as the import and the action helpers name its template.</summary>
        public const string ACTION_EFFECT_DISAPPEAR = "ActionDisappear";
    }
}
