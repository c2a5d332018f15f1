namespace LegacySystem
{
    /// <summary>
    /// The work of a Thread.
    /// </summary>
    public delegate void ThreadStart();
}
