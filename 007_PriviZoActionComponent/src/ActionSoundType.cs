namespace PriviZo.ActionComponent
{
    /// <summary>
    /// The sound an action plays when it starts: none, a built-in clip named after the value ("EXPLODE.WAV"), or the action's own file (soundPath).
    /// </summary>
    public enum ActionSoundType
    {
        None,
        Explode,
        Suction,
        Hammer,
        Custom,
    }
}
