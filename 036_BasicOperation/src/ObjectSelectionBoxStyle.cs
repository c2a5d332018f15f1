namespace BasicOperation
{
    /// <summary>
    /// How the box around selected objects is drawn.
    /// </summary>
    public enum ObjectSelectionBoxStyle
    {
        Solid,
        DashLine,
        Curve,
        MaterialRenderer,
    }
}
