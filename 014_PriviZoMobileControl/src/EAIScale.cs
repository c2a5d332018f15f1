namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "aiscale" of the PC's ETpye.AIScale message: the AI presenter shown small (minimised) or big.
    /// </summary>
    public enum EAIScale
    {
        Small = 0,
        Big = 1,
    }
}
