namespace EltaTix
{
    /// <summary>
    /// Gives the name of the process the editor runs as (a handler the launcher side may register).
    /// </summary>
    public delegate string RegisterGetProcessNameDelegate();
}
