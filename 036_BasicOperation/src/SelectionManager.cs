/*
 * A lazily created singleton that gives callers one place to configure and drive object selection.
 * Nearly every member forwards straight to the EditorObjectSelection scene singleton, whose
 * Instance creates it if the scene has none. Hover queries go to PreciseMouseEventManager, and
 * attaching goes to EasyGizmoManager. The only state held here is the flag that makes Init run
 * once. Init seeds precise selection from BasicOperationPlugin's global parameters and then
 * initializes PreciseSelectionManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

namespace BasicOperation
{
    public class SelectionManager
    {
        private static SelectionManager _instance;
        public static SelectionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Double-checked, so only callers that arrive before the instance exists take
                    // the lock.
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new SelectionManager();
                        }
                    }
                }
                return _instance;
            }
        }
        private bool _hasInit = false;

        private SelectionManager() { }
        internal void Init()
        {
            if (!_hasInit)
            {
                // The flag is set before the work, so a second call does nothing, even if the
                // first one threw.
                _hasInit = true;
                MonoSingletonBase<EditorObjectSelection>.Instance.UsePreciseSelection = BasicOperationPlugin.Instance.GlobalParams.bPreciseSelection;
                PreciseSelectionManager.Instance.Init();
            }
        }

        #region Params
        /// <summary>
        /// 对象是否可选择
        /// </summary>
        public bool SelectionEnabled
        {
            get
            {
                return MonoSingletonBase<EditorObjectSelection>.Instance.SelectEnabled;
            }
            set
            {
                MonoSingletonBase<EditorObjectSelection>.Instance.SelectEnabled = value;
            }
        }
        /// <summary>
        /// 是否可以多选
        /// </summary>
        public bool MultiSelectEnabled
        {
            get
            {
                return MonoSingletonBase<EditorObjectSelection>.Instance.CanMultiSelect;
            }
            set
            {
                MonoSingletonBase<EditorObjectSelection>.Instance.CanMultiSelect = value;
            }
        }
        /// <summary>
        /// 是否可以拖拽选择
        /// </summary>
        public bool BCtrlSelectionEnabled
        {
            get
            {
                return MonoSingletonBase<EditorObjectSelection>.Instance.BCtrlSelectEnabled;
            }
            set
            {
                MonoSingletonBase<EditorObjectSelection>.Instance.BCtrlSelectEnabled = value;
            }
        }
        /// <summary>
        /// 是否可以精确选择
        /// </summary>
        public bool BPreciseSelectionEnabled
        {
            get
            {
                // Init writes this same flag from the global parameters, and setting it here
                // afterwards overrides that value.
                return MonoSingletonBase<EditorObjectSelection>.Instance.UsePreciseSelection;
            }
            set
            {
                 MonoSingletonBase<EditorObjectSelection>.Instance.UsePreciseSelection = value;
            }
        }
        
        /// <summary>
        /// 是否显示外轮廓
        /// </summary>
        public bool ShowSelectionOutLine
        {
            get
            {
                return MonoSingletonBase<EditorObjectSelection>.Instance.ShowSelectionOutLine;
            }
            set
            {
                MonoSingletonBase<EditorObjectSelection>.Instance.ShowSelectionOutLine = value;
            }
        }

        public bool ISDrawBoxLineEnabled
        {
            get
            {
                return MonoSingletonBase<EditorObjectSelection>.Instance.IsEnableDrawBoxLine;
            }
            set
            {
                MonoSingletonBase<EditorObjectSelection>.Instance.IsEnableDrawBoxLine = value;
            }
        }



        public ObjectSelectionBoxStyle SelectionBoxStyle
        {
            get
            {
                // Box style and line color live in EditorObjectSelection's selection-box render
                // settings, and each access reaches through those nested objects.
                return MonoSingletonBase<EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle;
            }
            set
            {
                MonoSingletonBase<EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle = value;
            }
        }

        public Color SelectionBoxLineColor
        {
            get
            {
                return MonoSingletonBase<EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor;
            }
            set
            {
                MonoSingletonBase<EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor = value;
            }
        }

        /// <summary>
        /// Picking is done by EditorObjectSelection, and this returns whatever it reports.
        /// </summary>
        public GameObject GetPickedGameObject()
        {
            return MonoSingletonBase<EditorObjectSelection>.Instance.GetPickedObject();
        }

        /// <summary>
        /// Returns a MouseEventHandler tracked by PreciseMouseEventManager rather than a
        /// GameObject.
        /// </summary>
        public MouseEventHandler GetCurrentHoverGameObject()
        {
            return PreciseMouseEventManager.Instance.CurHoveredEventHandler;
        }

        /// <summary>
        /// Listeners added here are removed with RemoveSelectionLister, and each += needs its own
        /// -=.
        /// </summary>
        public void RegisterSelectionListChangeListener(System.EventHandler<SelectionEventArgs> handler)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.onSelectionListChange += handler;
        }

        public void RemoveSelectionLister(System.EventHandler<SelectionEventArgs> handler)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.onSelectionListChange -= handler;
        }

        public List<GameObject> SelectedGameObjectList
        {
            get
            {
                return MonoSingletonBase<EditorObjectSelection>.Instance.SelectedGameObjectList;
            }
        }
        /// <summary>
        /// There are two SelectAll overloads. The second passes a layer name and an optional
        /// visibleObjSet through unchanged.
        /// </summary>
        public void SelectAll()
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.SelectAll();
        }

        public void SelectAll(string layerName, List<GameObject> visibleObjSet = null)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.SelectAll(layerName, visibleObjSet);
        }

        public void RemoveSelectedGameObject(GameObject go)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.RemoveSelectGameObject(go);
        }

        public void ClearSelection()
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.ClearSelection(true);
        }

        /// <summary>
        /// Replaces the current selection rather than adding to it.
        /// </summary>
        public void Select(List<GameObject> selectList)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.ClearAndSelectGameObjectCollection(selectList);
        }

        /// <summary>
        /// Traced: with A and B selected, adding [B, C] filters out B, appends C, and reselects [A,
        /// B, C] through Select, which clears first. Items repeated inside additionList are not
        /// filtered against each other, so both copies are appended.
        /// </summary>
        public void AddToSelectionCollection(List<GameObject> additionList)
        {
            List<GameObject> curSelected = SelectedGameObjectList;
            // Holds the items that are not yet selected.
            List<GameObject> curAlreadySelected = additionList.FindAll(item => !curSelected.Contains(item));
            curSelected.AddRange(curAlreadySelected);
            Select(curSelected);
        }

        /// <summary>
        /// Masked objects are handed to EditorObjectSelection's selection mask; remove them with
        /// RemoveMaskedList.
        /// </summary>
        public void AddMaskedList(List<GameObject> maskedGos)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.AddGameObjectCollectionToSelectionMask(maskedGos);
        }
        public void RemoveMaskedList(List<GameObject> targetList)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.RemoveGameObjectCollectionFromSelectionMask(targetList);
        }

        #endregion


        /// <summary>
        /// Box selection listeners are UnityActions, unlike the System.EventHandler used for
        /// selection list changes.
        /// </summary>
        public void RegisterBoxSelectionListener(UnityAction<List<GameObject>> listener)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.onBoxSelection += listener;
        }

        public void RemoveBoxSelectionListener(UnityAction<List<GameObject>> listener)
        {
            MonoSingletonBase<EditorObjectSelection>.Instance.onBoxSelection -= listener;
        }

        /// <summary>
        /// Adds to a static event on EditorObjectSelection, so it affects every instance. This
        /// class has no matching remove, and each call adds one more picker.
        /// </summary>
        public void SetGlobalPicker(EditorObjectSelection.OnGameObjectHandler<Camera> picker)
        {
            EditorObjectSelection.OnGlobalPickedObject += picker;
        }

        #region 靠接

        /// <summary>
        /// Attaching is done by EasyGizmoManager, not EditorObjectSelection, and addToSelecttion is
        /// passed through unchanged.
        /// </summary>
        public void Attach2Target(List<GameObject> objList, bool addToSelecttion = true)
        {
            MonoSingletonBase<EasyGizmoManager>.Instance.Attach2Target(objList, addToSelecttion);
        }
        #endregion

        private static object locker = new object();
    }
}
