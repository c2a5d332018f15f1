namespace BasicOperation
{
    /// <summary>
    /// Settings of EditorObjectSelection; callers change the box render settings on the instance.
    /// </summary>
    public class ObjectSelectionSettings
    {
        private ObjectSelectionBoxRenderSettings _objectSelectionBoxRenderSettings = new ObjectSelectionBoxRenderSettings();

        public ObjectSelectionBoxRenderSettings ObjectSelectionBoxRenderSettings
        {
            get { return _objectSelectionBoxRenderSettings; }
        }
    }
}
