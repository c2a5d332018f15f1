using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Holds the scene's gizmo (the CustomGizmo the plug-in builds) and keeps it on the current
    /// selection: its controlled objects follow every selection change.
    /// </summary>
    public class EditorGizmoSystem : MonoSingletonBase<EditorGizmoSystem>
    {
        private CustomGizmo _customGizmo;

        public CustomGizmo CustomGizmo
        {
            get { return _customGizmo; }
            set
            {
                _customGizmo = value;
                if (_customGizmo != null)
                {
                    _customGizmo.ControlledObjects = EditorObjectSelection.Instance.SelectedGameObjectList;
                }
            }
        }

        /// <summary>
        /// The gizmo in use; the custom gizmo is the only one.
        /// </summary>
        public Gizmo ActiveGizmo
        {
            get { return _customGizmo; }
        }

        private void OnEnable()
        {
            EditorObjectSelection.Instance.onSelectionListChange += OnSelectionListChange;
        }

        private void OnDisable()
        {
            EditorObjectSelection selection = EditorObjectSelection.Instance;
            if (selection != null)
            {
                selection.onSelectionListChange -= OnSelectionListChange;
            }
        }

        private void OnSelectionListChange(object sender, SelectionEventArgs args)
        {
            if (_customGizmo != null)
            {
                _customGizmo.ControlledObjects = EditorObjectSelection.Instance.SelectedGameObjectList;
            }
        }
    }
}
