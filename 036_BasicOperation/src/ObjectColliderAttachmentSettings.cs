namespace BasicOperation
{
    /// <summary>
    /// How colliders are attached to scene objects at start-up (RunTimeEditorApplicationStartupSettings).
    /// </summary>
    [System.Serializable]
    public class ObjectColliderAttachmentSettings
    {
    }
}
