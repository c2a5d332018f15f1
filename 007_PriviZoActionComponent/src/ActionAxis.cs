namespace PriviZo.ActionComponent
{
    /// <summary>
    /// Whether an effect turns about the model's own axes or the camera's.
    /// </summary>
    public enum ActionAxis
    {
        ActionAxis_Model,
        ActionAxis_Camera,
    }
}
