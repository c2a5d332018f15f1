namespace LegacySystem
{
    /// <summary>
    /// The work of a Thread started with a parameter.
    /// </summary>
    public delegate void ParameterizedThreadStart(object obj);
}
