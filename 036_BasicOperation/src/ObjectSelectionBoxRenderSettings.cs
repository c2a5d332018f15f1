using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// The look of the box drawn around selected objects: its style and line colour.
    /// </summary>
    public class ObjectSelectionBoxRenderSettings
    {
        public ObjectSelectionBoxStyle SelectionBoxStyle = ObjectSelectionBoxStyle.Solid;

        public Color SelectionBoxLineColor = Color.white;
    }
}
