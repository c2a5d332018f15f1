/*
 * Holds the editor's selected objects, plus a set of objects masked out of selection, and turns
 * left clicks and drags into selection changes each frame. Picking goes through GetPickedObject.
 * Box and select-all candidates come from the MouseEventHandler instances listed by
 * OperationManager. Every change ends in RaiseSelectionListChange, which copies the selection into
 * MouseEventHandler.ControledObjects and then notifies onSelectionListChange. Update does nothing
 * while selection is switched off or while GizmoEventHandler.IsUnderControl is true, so pressing a
 * gizmo handle never changes the selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace BasicOperation
{
    /// <summary>
    /// The editor's selection: the selected objects, the objects masked from selection, and the
    /// selection switches. A left click picks the selectable object under the mouse (through the
    /// global picker when one is set, else PreciseSelectionManager): it replaces the selection, or
    /// with Ctrl toggles it in a multiple selection; a click on nothing clears it. A drag from
    /// nothing selects the objects inside the dragged box and tells the box listeners.
    /// </summary>
    public class EditorObjectSelection : MonoSingletonBase<EditorObjectSelection>
    {
        /// <summary>
        /// The handler takes one value and returns the picked object, or null.
        /// </summary>
        public delegate GameObject OnGameObjectHandler<T>(T param);

        /// <summary>
        /// When set, picks the object under the mouse for the given camera instead of the
        /// precise selection.
        /// </summary>
        public static event OnGameObjectHandler<Camera> OnGlobalPickedObject;

        /// <summary>
        /// Raised after every change with a new SelectionEventArgs, built without any selection
        /// data. Handlers read the new selection through SelectedGameObjectList.
        /// </summary>
        public event EventHandler<SelectionEventArgs> onSelectionListChange;

        /// <summary>
        /// Called after every box drag with the objects found in the box, even when that list is
        /// empty.
        /// </summary>
        public UnityAction<List<GameObject>> onBoxSelection;

        private readonly List<GameObject> _selectedObjects = new List<GameObject>();
        /// <summary>
        /// Masked objects are refused by every select path here, and masking an object removes it
        /// from the selection.
        /// </summary>
        private readonly HashSet<GameObject> _maskedObjects = new HashSet<GameObject>();
        private ObjectSelectionSettings _objectSelectionSettings = new ObjectSelectionSettings();
        /// <summary>
        /// Set through SetEnabled. It is separate from the public SelectEnabled, and Update acts
        /// only when both are true.
        /// </summary>
        private bool _isEnabled = true;
        /// <summary>
        /// Press state that lasts across frames: written on button down and read on button up.
        /// </summary>
        private bool _isMouseDown;
        private bool _isBoxSelecting;
        private Vector2 _mouseDownPosition;

        public bool SelectEnabled = true;
        /// <summary>
        /// Gates both Ctrl toggling and box selection.
        /// </summary>
        public bool CanMultiSelect = true;
        /// <summary>
        /// Gates only Ctrl toggling. With this off, a Ctrl click acts like a plain click.
        /// </summary>
        public bool BCtrlSelectEnabled = true;
        public bool UsePreciseSelection = true;
        public bool ShowSelectionOutLine = true;
        public bool IsEnableDrawBoxLine = true;

        public ObjectSelectionSettings ObjectSelectionSettings
        {
            get { return _objectSelectionSettings; }
        }

        /// <summary>
        /// A copy of the selected objects, in selection order.
        /// </summary>
        public List<GameObject> SelectedGameObjectList
        {
            get
            {
                // Destroyed Unity objects compare equal to null, so they are purged from the
                // selection before the copy is made.
                _selectedObjects.RemoveAll(go => go == null);
                return new List<GameObject>(_selectedObjects);
            }
        }

        public void SetEnabled(bool isEnabled)
        {
            _isEnabled = isEnabled;
            if (!isEnabled)
            {
                // Dropping the press state stops a release after re-enabling from finishing a box
                // started before.
                _isMouseDown = false;
                _isBoxSelecting = false;
            }
        }

        public bool IsGameObjectSelected(GameObject go)
        {
            return go != null && _selectedObjects.Contains(go);
        }

        public void SelectGameObject(GameObject go)
        {
            // Nothing changes in these cases, so no event is raised.
            if (go == null || _maskedObjects.Contains(go) || _selectedObjects.Contains(go))
            {
                return;
            }
            _selectedObjects.Add(go);
            RaiseSelectionListChange();
        }

        public void RemoveSelectGameObject(GameObject go)
        {
            if (_selectedObjects.Remove(go))
            {
                RaiseSelectionListChange();
            }
        }

        /// <summary>
        /// Empties the selection; listeners hear of it only when something was selected.
        /// </summary>
        public void ClearSelection(bool allowUndoRedo)
        {
            if (_selectedObjects.Count == 0)
            {
                return;
            }
            _selectedObjects.Clear();
            RaiseSelectionListChange();
        }

        public void ClearAndSelectGameObjectCollection(List<GameObject> gameObjects)
        {
            // The event is raised even when the new list matches the old one. A null list just
            // empties the selection.
            _selectedObjects.Clear();
            if (gameObjects != null)
            {
                foreach (GameObject go in gameObjects)
                {
                    if (go != null && !_maskedObjects.Contains(go) && !_selectedObjects.Contains(go))
                    {
                        _selectedObjects.Add(go);
                    }
                }
            }
            RaiseSelectionListChange();
        }

        /// <summary>
        /// Selects every active selectable object (one with a MouseEventHandler) that is not masked.
        /// </summary>
        public void SelectAll()
        {
            // A layer of -1 means any layer.
            ClearAndSelectGameObjectCollection(CollectSelectable(-1, null));
        }

        /// <summary>
        /// Selects every active selectable object in the named layer; with visibleObjSet, only those in it.
        /// </summary>
        public void SelectAll(string layerName, List<GameObject> visibleObjSet)
        {
            // An unknown layer name makes NameToLayer return -1, which CollectSelectable treats as
            // any layer.
            ClearAndSelectGameObjectCollection(CollectSelectable(LayerMask.NameToLayer(layerName), visibleObjSet));
        }

        public void AddGameObjectCollectionToSelectionMask(List<GameObject> gameObjects)
        {
            if (gameObjects == null) return;
            bool removed = false;
            foreach (GameObject go in gameObjects)
            {
                if (go == null) continue;
                _maskedObjects.Add(go);
                // With |=, every object is still masked after the first removal, and the event is
                // raised at most once.
                removed |= _selectedObjects.Remove(go);
            }
            if (removed)
            {
                RaiseSelectionListChange();
            }
        }

        public void RemoveGameObjectCollectionFromSelectionMask(List<GameObject> gameObjects)
        {
            if (gameObjects == null) return;
            foreach (GameObject go in gameObjects)
            {
                // Unmasking does not select anything again.
                _maskedObjects.Remove(go);
            }
        }

        /// <summary>
        /// The selectable object under the mouse, or null.
        /// </summary>
        public GameObject GetPickedObject()
        {
            Camera camera = CameraManager.Instance.MainCam;
            if (OnGlobalPickedObject != null)
            {
                // The global picker's result is returned as it is, without the mask check below.
                return OnGlobalPickedObject(camera);
            }
            GameObject picked = PreciseSelectionManager.Instance.GetPickedGameObject(TagLayerManager.Instance.SelectableLayerBinary, Input.mousePosition);
            if (picked == null || _maskedObjects.Contains(picked))
            {
                return null;
            }
            return picked;
        }

        private void Update()
        {
            // Clearing the press state here leaves no half-finished click or box for a later
            // frame.
            if (!_isEnabled || !SelectEnabled || GizmoEventHandler.IsUnderControl)
            {
                _isMouseDown = false;
                _isBoxSelecting = false;
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                _isMouseDown = true;
                _mouseDownPosition = Input.mousePosition;
                GameObject picked = GetPickedObject();
                bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                if (picked == null)
                {
                    // A press on nothing starts a box only when multi-select is allowed. Without
                    // Ctrl the selection is also cleared right away.
                    _isBoxSelecting = CanMultiSelect;
                    if (!ctrl)
                    {
                        ClearSelection(true);
                    }
                }
                else if (ctrl && BCtrlSelectEnabled && CanMultiSelect)
                {
                    if (IsGameObjectSelected(picked))
                    {
                        RemoveSelectGameObject(picked);
                    }
                    else
                    {
                        SelectGameObject(picked);
                    }
                }
                else if (!IsGameObjectSelected(picked))
                {
                    // A click on an object that is already selected leaves the whole selection
                    // unchanged.
                    ClearAndSelectGameObjectCollection(new List<GameObject>() { picked });
                }
            }
            else if (_isMouseDown && Input.GetMouseButtonUp(0))
            {
                _isMouseDown = false;
                if (_isBoxSelecting)
                {
                    _isBoxSelecting = false;
                    Vector2 mouseUpPosition = Input.mousePosition;
                    // The positions must differ exactly, so a click without movement makes no box,
                    // while a one-pixel drag does.
                    if (mouseUpPosition != _mouseDownPosition)
                    {
                        SelectInBox(_mouseDownPosition, mouseUpPosition);
                    }
                }
            }
        }

        private void SelectInBox(Vector2 rectStart, Vector2 rectEnd)
        {
            Camera camera = CameraManager.Instance.MainCam;
            List<GameObject> inBox = new List<GameObject>();
            // Iterates a snapshot of the handler list.
            foreach (MouseEventHandler handler in OperationManager.Instance.EventHandlers.ToArray())
            {
                // The box skips handlers that are disabled or inactive, a stricter test than the
                // activeInHierarchy check in CollectSelectable.
                if (handler == null || !handler.isActiveAndEnabled || _maskedObjects.Contains(handler.gameObject))
                {
                    continue;
                }
                if (handler.IsGameObjectSelectedInBox(rectStart, rectEnd, camera))
                {
                    inBox.Add(handler.gameObject);
                }
            }
            // An empty box leaves the selection as it was after the press, but the box listeners
            // are still told.
            if (inBox.Count > 0)
            {
                ClearAndSelectGameObjectCollection(inBox);
            }
            if (onBoxSelection != null)
            {
                onBoxSelection(inBox);
            }
        }

        private List<GameObject> CollectSelectable(int layer, List<GameObject> visibleObjSet)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (MouseEventHandler handler in OperationManager.Instance.EventHandlers.ToArray())
            {
                if (handler == null || !handler.gameObject.activeInHierarchy)
                {
                    continue;
                }
                GameObject go = handler.gameObject;
                if ((layer >= 0 && go.layer != layer) || (visibleObjSet != null && !visibleObjSet.Contains(go)) || _maskedObjects.Contains(go))
                {
                    continue;
                }
                result.Add(go);
            }
            return result;
        }

        private void RaiseSelectionListChange()
        {
            // The shared set is replaced with a new one rather than changed in place.
            MouseEventHandler.ControledObjects = new HashSet<GameObject>(_selectedObjects);
            if (onSelectionListChange != null)
            {
                onSelectionListChange(this, new SelectionEventArgs());
            }
        }
    }
}
