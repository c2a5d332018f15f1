/*
 * Drives selection highlighting and handle-based resizing of form items in an editor.
 * Selection-change events from FormEventManager are subscribed in the constructor. They update the
 * selection state shared through FormDisplayManager (CurrentSelect and CurrentSelectedList), show
 * or hide item outlines, and switch each item's GraphicRaycaster blocking and
 * FormMouseEventHandler between single- and multi-selection modes. The last non-null list passed
 * to either list-change handler becomes _ctrlObjects. A resize must then call BeginDrag, any
 * number of OnDrag calls and OnEndDrag in that order: BeginDrag snapshots the controlled items and
 * shows a mask over the dragged item, OnDrag moves the mask's edges and live-scales the other
 * plain items, and OnEndDrag commits the mask size through RefreshSize and scales form and text
 * items through OnEndFormDrag. Rotation events separately track whether the selected item faces
 * the camera so its outline can be flipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using PriviZo.Form.Events;
using PriviZo.Form.Drag;

namespace PriviZo.Form.Drag
{
    /// <summary>
    /// Holds the state of one selection-and-resize session: the mask, the start and end sizes, and
    /// the per-item snapshots that the drag methods share between calls.
    /// </summary>
    public class FormDragBase
    {
        /// <summary>
        /// Facing of the selected item relative to the camera, as last recorded by OnItemsRotate;
        /// eBacked means FormUtility.IsFacedWithCamera returned false for the item's forward
        /// vector.
        /// </summary>
        public enum eFormDirction
        {
            eFaced,
            eBacked
        }

        private Vector2 _startScreenPos = new Vector2(0f,0f);
        private Vector2 _endScreenPos = new Vector2(0f,0f);
        private Vector2[] _formVertices = null;

        private Color _borderLineColor = new Color(1f, 0, 0, 0.3f);
        /// <summary>
        /// Name of the mask child under the dragged item; BeginDrag looks for a child with this
        /// name and creates one only when none is found, so one mask object per item is reused
        /// across drags.
        /// </summary>
        private string _maskImgName = "DragMirrorImg";

        /// <summary>
        /// Starts as eFaced, so the first rotation that finds the item turned away triggers
        /// InvertY(180), while a first rotation that finds it still faced does nothing.
        /// </summary>
        private eFormDirction _lastDirction = eFormDirction.eFaced;


        /// <summary>
        /// The item whose handle is being dragged; it is overwritten by OnItemsRotate with the
        /// module's current selection and by BeginDrag with the member of _ctrlObjects whose model
        /// matches the dragged transform.
        /// </summary>
        private ItemFormComp _selectInstance;
        /// <summary>
        /// RectTransform of the mask child; OnDrag edits its offsets instead of the item's own, so
        /// the dragged item keeps its size until OnEndDrag.
        /// </summary>
        private RectTransform _maskRectTrans;

        /// <summary>
        /// Mask offsets captured in BeginDrag; OnDrag always adds the total drag vector to these,
        /// so edges are recomputed from the start each frame rather than accumulated.
        /// </summary>
        Vector2 _originOffsetMin;
        Vector2 _originOffsetMax;

        /// <summary>
        /// Mask sizeDelta at drag start; it is the denominator of every scale ratio in OnDrag and
        /// OnEndDrag, so each ratio is relative to the size before the drag.
        /// </summary>
        Vector2 _startRectSize = new Vector2();
        /// <summary>
        /// Holds the mask size after the latest OnDrag and, inside OnEndDrag, the item's real size
        /// after RefreshSize.
        /// </summary>
        Vector2 _endRectSize = new Vector2();
        Vector2 _endLastRectSize = new Vector2();

        Vector2 _startDragPosition = new Vector2();
        Vector2 _endDragPosition = new Vector2();
        Vector2 _endLastDragPosition = new Vector2();
        
        /// <summary>
        /// Mouse position at drag start in the dragged item's local rect coordinates; OnDrag
        /// subtracts it from the current local mouse point to get the drag vector.
        /// </summary>
        Vector2 _dragBeginPos;
        
        /// <summary>
        /// Set by BeginDrag and cleared by OnEndDrag; IsFormDragging reads it.
        /// </summary>
        bool _isDragging = false;
        
        /// <summary>
        /// Items from the latest non-null selection-change event; BeginDrag and OnDrag iterate it,
        /// so a list-change handler must have received a non-null list before the first drag.
        /// </summary>
        List<ItemFormComp> _ctrlObjects;
        /// <summary>
        /// Snapshots taken in BeginDrag and keyed by each controlled item's GameObject:
        /// anchoredPosition3D, localScale and sizeDelta. Items tagged TAG_TEXT3D or TAG_TEXT are
        /// not recorded, which matches OnDrag skipping them before it reads these dictionaries.
        /// </summary>
        Dictionary<GameObject,Vector3> _scalePosition = new Dictionary<GameObject,Vector3>();
        Dictionary<GameObject,Vector3> _scaleLocalScale = new Dictionary<GameObject,Vector3>();
        Dictionary<GameObject,Vector2> _scaleSizeDelta = new Dictionary<GameObject,Vector2>();

        public eFormDirction LastDirction
        {
            get { return _lastDirction; }
            set { _lastDirction = value; }
        }

        void OnItemSelected(List<GameObject> objList)
        {
            
            if (null == objList || objList.Count <= 1)
                return;


            for (int i = 0; i < objList.Count; i++)
            {
                GameObject obj = objList[i];
                
                
            }
        }

        /// <summary>
        /// True only when the given form is the same object as _selectInstance and a drag is in
        /// progress; a null form or a null _selectInstance yields false.
        /// </summary>
        public bool IsFormDragging(ItemFormComp form)
        {
            if (form != null && _selectInstance != null)
            {
                if (form == _selectInstance)
                {
                    if (_isDragging)
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Subscribes four handlers on the FormEventManager singleton, so FormEventManager.Instance
        /// must be available before an instance is built.
        /// </summary>
        public FormDragBase()
        {
            FormEventManager.Instance.OnItemsRotateEvent += OnItemsRotate;


            FormEventManager.Instance.OnEditSelectListChangeEvent += OnEditSelectListChange;
            FormEventManager.Instance.OnEditSelectItemEvent += OnEditSelectItem;
            FormEventManager.Instance.OnPlaySelectListChangeEvent += OnPlaySelectListChange;
        }

        /// <summary>
        /// Handles a single-item pick in edit mode: it makes the item
        /// FormDisplayManager.CurrentSelect and appends it to the selected list without clearing
        /// the earlier selection. A null item changes nothing.
        /// </summary>
        public void OnEditSelectItem(ItemFormComp itemForm)
        {
            if (itemForm != null)
            {
                // Items whose row and column counts are both zero get no outline here.
                if (itemForm.FormRowCount > 0 || itemForm.FormColumnCount > 0)
                {
                    itemForm.FormOutBorder.ShowOutBoder(true);
                }
                FormDisplayManager.Instance.CurrentSelect = itemForm;

                //鼠标选中物体，补丁防手势没清理
                FormDisplayManager.Instance.AddCurrentSelectedList(itemForm);
            }
        }

        /// <summary>
        /// Reacts to a rotation only when the rotated object is the model of the module's current
        /// selection, and flips the outline only when the facing changes. Example: with
        /// LastDirction eFaced, turning the item away calls InvertY(180) and records eBacked; later
        /// rotations while still backed do nothing until it faces the camera again, which calls
        /// InvertY(0).
        /// </summary>
        public void OnItemsRotate(GameObject obj)
        {
            // The shared _selectInstance is overwritten on every rotation event, before the check
            // that the rotated object is this item's model.
            _selectInstance = FormModule.Instance.CurrentSelectedItemForm;

            if (_selectInstance != null)
            {
                if (_selectInstance.TransModel == obj.transform)
                {
                    bool isFaced = FormUtility.IsFacedWithCamera(FormDisplayManager.Instance.MainCamera, obj.transform.forward);
                    if (isFaced && LastDirction == eFormDirction.eBacked)
                    {
                        _selectInstance.FormOutBorder.InvertY(0);
                    }

                    if (!isFaced && LastDirction == eFormDirction.eFaced)
                    {
                        _selectInstance.FormOutBorder.InvertY(180);
                    }

                    // The stored facing is updated only after both flip checks, so each check
                    // compares against the facing seen at the previous event.
                    if (!isFaced)
                    {
                        LastDirction = eFormDirction.eBacked;
                    }
                    else
                    {
                        LastDirction = eFormDirction.eFaced;
                    }
                   
                }
            }
        }

        /// <summary>
        /// One-shot handler: it removes itself from ReListennerEvent and subscribes
        /// OnEditSelectListChange to OnEditSelectListChangeEvent.
        /// </summary>
        private void ReListenner(IEnumerable<GameObject> target)
        {
            FormEventManager.Instance.ReListennerEvent -= this.ReListenner;
            FormEventManager.Instance.OnEditSelectListChangeEvent += this.OnEditSelectListChange;

        }

        /// <summary>
        /// Play-mode counterpart of OnEditSelectListChange with the same three outcomes: one item,
        /// several or none, and null. It skips the purge of destroyed entries and has no deselect
        /// option, so a single item is always appended to the current list rather than replacing
        /// it.
        /// </summary>
        void OnPlaySelectListChange(List<ItemFormComp> temlist)
        {
            // First hides every outline in the current selection; the branches below re-show
            // outlines only for the incoming items.
            for (int i = 0; i < FormDisplayManager.Instance.CurrentSelectedList.Count; i++)
            {
                FormOutBorder _outborder = FormDisplayManager.Instance.CurrentSelectedList[i].FormOutBorder;
                if (_outborder != null)
                {
                    _outborder.ShowOutBoder(false);
                }
            }

            if (temlist != null)
            {
                _ctrlObjects = temlist;

                if (temlist.Count == 1)
                {
                    var itemform = temlist[0];
                    // Example: CurrentSelect is item A and temlist is [B]; because A's model
                    // differs from B's, A's masks, pending text input, outline and selected cells
                    // are cleared before B takes over. If temlist is [A], nothing is cleared.
                    if (FormDisplayManager.Instance.CurrentSelect != null && itemform != null)
                    {
                        if (FormDisplayManager.Instance.CurrentSelect.TransModel != itemform.TransModel)
                        {
                            FormDisplayManager.Instance.ShowAllFormItemMask(false);

                            //清空当前选中的点击检测处理对象
                            if (FormDisplayManager.Instance.CurrentSelect != null)
                            {
                                var curInputHandler = FormDisplayManager.Instance.CurrentSelect.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                                if (curInputHandler != null)
                                {
                                    curInputHandler.curInputedTextItem = null;
                                }
                            }

                            FormDisplayManager.Instance.CurrentSelect.FormOutBorder.ShowOutBoder(false);
                            FormDisplayManager.Instance.CurrentSelect.FormItemDrag.ResetSelectedCellData();
                        }
                    }



                    var itemFormObj = itemform;
                    if (itemFormObj != null)
                    {
                        // With a single item selected, its raycaster blocks nothing and its
                        // FormMouseEventHandler is re-enabled, undoing the multi-selection setup
                        // below.
                        itemFormObj.TransModel.GetComponent<GraphicRaycaster>().blockingObjects = GraphicRaycaster.BlockingObjects.None;
                        FormMouseEventHandler _singleHandle = itemFormObj.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                        if (_singleHandle != null)
                        {
                            _singleHandle.enabled = true;
                        }
                        if (itemFormObj.FormRowCount > 0 || itemFormObj.FormColumnCount > 0)
                        {
                            itemFormObj.FormOutBorder.ShowOutBoder(true);
                        }
                        FormDisplayManager.Instance.CurrentSelect = itemFormObj;

                        //鼠标选中物体，补丁防手势没清理
                        FormDisplayManager.Instance.AddCurrentSelectedList(itemFormObj);
                    }
                    else
                    {
                        Debug.Log("FormDragBase OnEditSelectListChange Error!");
                    }
                }
                else
                {
                    // Multi-item path, also taken for an empty list. Every item shows its outline
                    // and CurrentSelect ends as the last non-null item. With more than one item,
                    // each raycaster blocks 2D and 3D objects and each mouse handler is disabled.
                    // An empty list leaves CurrentSelect unchanged and empties the selected list.
                    foreach (var item in temlist)
                    {
                        var _item = item;
                        if (_item != null)
                        {
                            _item.FormOutBorder.ShowOutBoder(true);
                            FormDisplayManager.Instance.CurrentSelect = _item;

                            if (temlist.Count > 1)
                            {
                                _item.TransModel.GetComponent<GraphicRaycaster>().blockingObjects = GraphicRaycaster.BlockingObjects.TwoD | GraphicRaycaster.BlockingObjects.ThreeD;
                                FormMouseEventHandler _handle = _item.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                                
                                if (_handle != null)
                                {
                                    _handle.enabled = false;
                                }
                            }
                        }
                    }
                    // Old entries are matched to the new list by GameObject name, not by
                    // reference, so two items with the same name count as the same; unmatched
                    // entries have their outline hidden.
                    foreach (var item in FormDisplayManager.Instance.CurrentSelectedList)
                    {
                        bool isSelect = false;
                        foreach (var item1 in temlist)
                        {
                            if (item.TransModel.gameObject.name == item1.TransModel.gameObject.name)
                            {
                                isSelect = true;
                                break;
                            }
                        }
                        if(!isSelect)
                        {
                            if (item != null)
                            {
                                item.FormOutBorder.ShowOutBoder(false);
                            }
                        }
                    }
                    // The selected list is then rebuilt from the new list in its order, with null
                    // entries left out.
                    FormDisplayManager.Instance.CurrentSelectedList.Clear();

                    foreach (var item in temlist)
                    {
                        var _item = item;
                        if (_item != null)
                        {
                            FormDisplayManager.Instance.AddCurrentSelectedList(_item);
                        }
                    }
                }
            }
            else
            {
                
                // A null list clears the whole selection, but only outside preview; in preview
                // mode nothing changes.
                if (!FormDisplayManager.Instance.IsPreView)
                {
                    if (null != FormDisplayManager.Instance.CurrentSelectedList)
                    {
                        foreach(var item in FormDisplayManager.Instance.CurrentSelectedList)
                        {
                            if (item != null)
                            {
                                item.FormOutBorder.ShowOutBoder(false);

                                // Reverses the multi-selection setup, but only items that have a
                                // FormMouseEventHandler get it re-enabled and their raycaster
                                // blocking reset to None.
                                FormMouseEventHandler _handle = item.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                                if (_handle != null)
                                {
                                    _handle.enabled = true;
                                    item.TransModel.GetComponent<GraphicRaycaster>().blockingObjects = GraphicRaycaster.BlockingObjects.None;
                                }

                            }
                        }
                        FormDisplayManager.Instance.CurrentSelectedList.Clear();
                    }

                    FormDisplayManager.Instance.ShowAllFormItemMask(false);
                    // CurrentSelect is reset apart from the list: its handler's curInputedTextItem
                    // is cleared, its outline hidden, its selected cell data reset, and then it is
                    // set to null.
                    var itemFormObj =  FormDisplayManager.Instance.CurrentSelect;
                    if (itemFormObj != null)
                    {
                        //清空当前选中的点击检测处理对象
                        var curInputHandler = FormDisplayManager.Instance.CurrentSelect.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                        if (curInputHandler != null)
                        {
                            curInputHandler.curInputedTextItem = null;
                        }

                        itemFormObj.FormOutBorder.ShowOutBoder(false);
                       itemFormObj.FormItemDrag.ResetSelectedCellData();
                        FormDisplayManager.Instance.CurrentSelect = null;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Edit-mode handler for a new selection list. For a one-item list, isDeSelect true
        /// replaces the existing selection; otherwise the item is appended to it.
        /// </summary>
        void OnEditSelectListChange(List<ItemFormComp> temlist,bool isCtrlA = false,bool isDeSelect = false)
        {
            //防止中间出现删除，先清理无内容的选中对象
            for (var i = 0; i < FormDisplayManager.Instance.CurrentSelectedList.Count;)
            {
                // The index advances only when an entry is kept, because RemoveAt shifts the next
                // entry into slot i. Example: [A, null, B] keeps A at i=0, removes null at i=1
                // leaving [A, B], then keeps B still at i=1. Every kept entry has its outline
                // hidden.
                if(FormDisplayManager.Instance.CurrentSelectedList[i] == null || FormDisplayManager.Instance.CurrentSelectedList[i].Root == null)
                {
                    FormDisplayManager.Instance.CurrentSelectedList.RemoveAt(i);
                }
                else
                {
                    FormOutBorder _outborder = FormDisplayManager.Instance.CurrentSelectedList[i].FormOutBorder;
                    if (_outborder != null)
                    {
                        _outborder.ShowOutBoder(false);
                    }
                    i++;
                }
            }

            // If the purge emptied the list, CurrentSelect is dropped too, so the single-item path
            // below finds no previous item to deselect.
            if (FormDisplayManager.Instance.CurrentSelectedList.Count == 0)
            {
                FormDisplayManager.Instance.CurrentSelect = null;
            }


            if (temlist != null)
            {
                _ctrlObjects = temlist;

                if (temlist.Count == 1)
                {
                    //在针对不是当前选中的物体，进行隐藏控制点和点击区域处理
                    var itemform0 = temlist[0];
                    if (FormDisplayManager.Instance.CurrentSelect != null && itemform0 != null)
                    {
                        if (FormDisplayManager.Instance.CurrentSelect.TransModel != itemform0.TransModel)
                        {
                            FormDisplayManager.Instance.ShowAllFormItemMask(false);

                            //清空当前选中的点击检测处理对象
                            if (FormDisplayManager.Instance.CurrentSelect != null)
                            {
                                // Clears the outgoing item's curInputedTextItem before its outline
                                // and selected cell data are reset.
                                var curInputHandler = FormDisplayManager.Instance.CurrentSelect.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                                if(curInputHandler != null)
                                {
                                    curInputHandler.curInputedTextItem = null;
                                }
                            }

                            FormDisplayManager.Instance.CurrentSelect.FormOutBorder.ShowOutBoder(false);
                            FormDisplayManager.Instance.CurrentSelect.FormItemDrag.ResetSelectedCellData();
                        }
                    }

                    var itemform = temlist[0];
                    if (itemform != null)
                    {
                        // A lone selection gets raycasts unblocked and its own mouse handler
                        // enabled.
                        itemform.TransModel.GetComponent<GraphicRaycaster>().blockingObjects = GraphicRaycaster.BlockingObjects.None;
                        FormMouseEventHandler _singleHandle = itemform.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                        if (_singleHandle != null)
                        {
                            _singleHandle.enabled = true;
                        }
                        if (itemform.FormRowCount > 0 || itemform.FormColumnCount > 0)
                        {
                            itemform.FormOutBorder.ShowOutBoder(true);
                        }
                        FormDisplayManager.Instance.CurrentSelect = itemform;

                        // With isDeSelect, outlines of old entries not matched by name to the new
                        // list are hidden and the list is cleared, so the item appended below
                        // becomes the only entry.
                        if(isDeSelect)
                        {
                            foreach (var item in FormDisplayManager.Instance.CurrentSelectedList)
                            {
                                bool isSelect = false;
                                foreach (var item1 in temlist)
                                {
                                    if (item.TransModel.gameObject.name == item1.TransModel.gameObject.name)
                                    {
                                        isSelect = true;
                                        break;
                                    }
                                }
                                if (!isSelect)
                                {
                                    if (item != null)
                                    {
                                        item.FormOutBorder.ShowOutBoder(false);
                                    }
                                }
                            }
                            FormDisplayManager.Instance.CurrentSelectedList.Clear();
                        }

                        // Without isDeSelect this appends to whatever survived the purge at the
                        // top, which adds one item to an existing selection.
                        FormDisplayManager.Instance.AddCurrentSelectedList(itemform);
                    }
                    else
                    {
                        Debug.Log("FormDragBase OnEditSelectListChange Error!");
                    }
                }
                else
                {
                    // Same multi-item handling as the play-mode handler: outlines shown,
                    // raycasters blocking, handlers disabled, and the selected list rebuilt from
                    // temlist.
                    foreach(var item in temlist)
                    {
                        var _item = item;
                        if (_item != null)
                        {
                            _item.FormOutBorder.ShowOutBoder(true);
                            FormDisplayManager.Instance.CurrentSelect = _item;

                            if(temlist.Count > 1)
                            {
                                _item.TransModel.GetComponent<GraphicRaycaster>().blockingObjects = GraphicRaycaster.BlockingObjects.TwoD | GraphicRaycaster.BlockingObjects.ThreeD;
                                FormMouseEventHandler _handle = _item.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                                if (_handle != null)
                                {
                                    _handle.enabled = false;
                                }
                            }
                        }
                    }
                    foreach(var item in FormDisplayManager.Instance.CurrentSelectedList)
                    {
                        bool isSelect = false;
                        foreach(var item1 in temlist)
                        {
                            if (item.TransModel.gameObject.name == item1.TransModel.gameObject.name)
                            {
                                isSelect = true;
                                break;
                            }
                        }
                        if(!isSelect)
                        {
                            if (item != null)
                            {
                                item.FormOutBorder.ShowOutBoder(false);
                            }
                        }
                    }
                    FormDisplayManager.Instance.CurrentSelectedList.Clear();
                    foreach(var item in temlist)
                    {
                        var _item = item;
                        if (_item != null)
                        {
                            FormDisplayManager.Instance.AddCurrentSelectedList(_item);
                        }
                    }
                }
            }
            else
            {
                if (!FormDisplayManager.Instance.IsPreView)
                {
                    if (null != FormDisplayManager.Instance.CurrentSelectedList)
                    {
                        
                        foreach (var item in FormDisplayManager.Instance.CurrentSelectedList)
                        {
                            if (item != null)
                            {
                                // Entries whose TransModel is null are skipped here, yet the list
                                // is still cleared afterwards.
                                if(item.TransModel != null)
                                {
                                    item.FormOutBorder.ShowOutBoder(false);

                                    FormMouseEventHandler _handle = item.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                                    if (_handle != null)
                                    {
                                        _handle.enabled = true;
                                        item.TransModel.GetComponent<GraphicRaycaster>().blockingObjects = GraphicRaycaster.BlockingObjects.None;
                                    }
                                }
                            }
                        }
                        FormDisplayManager.Instance.CurrentSelectedList.Clear();
                    }


                    // After the list is emptied, the current item's input target, outline and cell
                    // data are reset and CurrentSelect is set to null.
                    FormDisplayManager.Instance.ShowAllFormItemMask(false);
                    var itemFormObj = FormDisplayManager.Instance.CurrentSelect;
                    if (itemFormObj != null)
                    {
                        //清空当前选中的点击检测处理对象
                        var curInputHandler = FormDisplayManager.Instance.CurrentSelect.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                        if (curInputHandler != null)
                        {
                            curInputHandler.curInputedTextItem = null;
                        }

                        itemFormObj.FormOutBorder.ShowOutBoder(false);
                        itemFormObj.FormItemDrag.ResetSelectedCellData();
                        FormDisplayManager.Instance.CurrentSelect = null;
                    }
                    
                }
            }
        }


        /// <summary>
        /// Starts a resize drag of trans, which must be the TransModel of an item in _ctrlObjects.
        /// It prepares the mask overlay, records the start sizes and the drag's local start point,
        /// and snapshots the controlled items so OnDrag can scale from fixed originals.
        /// </summary>
        public virtual void BeginDrag(Transform trans, Vector3 mousePosition ,GizmoOperateDirection curScaleBallIndex)
        {
            _isDragging = true;
            _selectInstance = null;
            // Scans the whole list. If several items share the transform, the last match wins;
            // with no match, _selectInstance stays null.
            for (int i = 0; i < _ctrlObjects.Count; i++)
            {
                if (_ctrlObjects[i].TransModel == trans)
                _selectInstance = _ctrlObjects[i];
            }

            // Looks for an existing mask child under the item before creating one.
            Transform mask = FormUtility.FindDeepChild(_selectInstance.TransModel.gameObject, _maskImgName,true);
            if(mask == null)
            {
                // A new mask is a child Image whose material uses the Custom/TableMaskShader
                // shader, with a white _MainColor and Opacity 0.5. SetParent with false keeps its
                // local values rather than its world placement.
                GameObject _maskObj = new GameObject();
                _maskObj.name = _maskImgName;
                Image _image = _maskObj.AddComponent<Image>();
                _maskObj.transform.SetParent(_selectInstance.TransModel,false);
                Shader _shader = Shader.Find("Custom/TableMaskShader");
                Material _material = new Material(_shader);

                _image.material = _material;
                _material.SetColor("_MainColor", new Color(1, 1, 1));
                _material.SetFloat("Opacity", 0.5f);

                mask = _maskObj.transform;
            }
            // Adding an Image gives a new GameObject a RectTransform, so this lookup works for a
            // freshly created mask.
            _maskRectTrans = mask.GetComponent<RectTransform>();

            // Copying both offsets gives the mask the item's sizeDelta, since sizeDelta equals
            // offsetMax minus offsetMin. Zeroing anchoredPosition afterwards moves it onto its
            // anchor without changing that size, and the rotation reset aligns it with the item.
            _maskRectTrans.offsetMin = (_selectInstance.TransModel as RectTransform).offsetMin;
            _maskRectTrans.offsetMax = (_selectInstance.TransModel as RectTransform).offsetMax;
            _maskRectTrans.anchoredPosition = Vector2.zero;
            _maskRectTrans.localRotation = Quaternion.identity;
            _originOffsetMin = _maskRectTrans.offsetMin;
            _originOffsetMax = _maskRectTrans.offsetMax;

            // All end values start equal to the start values, so the ratios stay 1 until OnDrag
            // runs.
            _startRectSize = _maskRectTrans.sizeDelta;
            _endRectSize = _startRectSize;
            _endLastRectSize = _endRectSize;

            _startDragPosition = mousePosition;
            _endDragPosition = _startDragPosition;
            _endLastDragPosition = _endDragPosition;

            _scaleSizeDelta.Clear();
            _scalePosition.Clear();
            _scaleLocalScale.Clear();
            // The snapshots are cleared first so entries from an earlier drag are not reused.
            // Form-tagged items are recorded too, though OnDrag skips them.
            for (int i = 0; i < _ctrlObjects.Count; i++)
            {
                ItemFormComp _item =  _ctrlObjects[i];
                if (_item.TransModel.gameObject.tag != FormStrDef.TAG_TEXT3D && _item.TransModel.gameObject.tag != FormStrDef.TAG_TEXT)  
                {
                    _scaleSizeDelta[_item.TransModel.gameObject] = (_item.TransModel as RectTransform).sizeDelta;
                    _scalePosition[_item.TransModel.gameObject] = (_item.TransModel as RectTransform).anchoredPosition3D;
                    _scaleLocalScale[_item.TransModel.gameObject] = _item.TransModel.localScale;
               }
                

            }

            // The mask is shown only after it has been sized and placed over the item.
            _maskRectTrans.gameObject.SetActive(true);

            // Uses the item's rect and the main camera, the same conversion OnDrag uses, so the
            // difference of the two points is a drag vector in the item's local units.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_selectInstance.TransModel as RectTransform, mousePosition, FormDisplayManager.Instance.MainCamera, out _dragBeginPos);

        }

        /// <summary>
        /// Called repeatedly during a drag. It moves the mask's edges for the grabbed handle by the
        /// total drag vector, then resizes and repositions each other plain item from its BeginDrag
        /// snapshot, so repeated calls don't compound.
        /// </summary>
        public void OnDrag(Vector3 mousePosition ,GizmoOperateDirection curScaleBallIndex,Vector3 panelCrossPoint,Vector3 scaleTargetPosition,
            GizmoOperateDirection dir, Vector3 upDireciton , Vector3 dragDirection, GizmoOperateDirection reverseGizmoOperateDirection,
            Vector3 upDireciton2, Vector3 dragDirection2, GizmoOperateDirection reverseGizmoOperateDirection2)
        {
            Vector2 _offset;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_selectInstance.TransModel as RectTransform, mousePosition, FormDisplayManager.Instance.MainCamera, out _offset);

            Vector2 _draggedPosition = _offset - _dragBeginPos;
            
            // offsetMin is the lower-left corner and offsetMax the upper-right, so each handle
            // moves only the edges it touches. Example: an origin offsetMax of (100, 50) and a
            // drag vector of (20, -10) on UpperRight give offsetMax (120, 40), making the mask 20
            // wider and 10 shorter.
            switch (curScaleBallIndex)
            {
                case GizmoOperateDirection.UpperLeft:
                    _maskRectTrans.offsetMin = _originOffsetMin + new Vector2(_draggedPosition.x, 0f);
                    _maskRectTrans.offsetMax = _originOffsetMax + new Vector2(0f, _draggedPosition.y);
                    break;
                
                case GizmoOperateDirection.UpperCenter:
                    _maskRectTrans.offsetMax = _originOffsetMax + new Vector2(0f, _draggedPosition.y);
                    break;

                case GizmoOperateDirection.UpperRight:
                    _maskRectTrans.offsetMax = _originOffsetMax + _draggedPosition;
                    break;

                case GizmoOperateDirection.LowerCenter:
                    _maskRectTrans.offsetMin = _originOffsetMin + new Vector2(0f, _draggedPosition.y);
                    break;
                
                case GizmoOperateDirection.LowerLeft:
                    _maskRectTrans.offsetMin = _originOffsetMin + new Vector2(_draggedPosition.x, _draggedPosition.y);
                    break;
                
                case GizmoOperateDirection.MiddleLeft:
                    _maskRectTrans.offsetMin = _originOffsetMin + new Vector2(_draggedPosition.x,0f);
                    break;
                
                case GizmoOperateDirection.LowerRight:
                    _maskRectTrans.offsetMin = _originOffsetMin + new Vector2(0f, _draggedPosition.y);
                    _maskRectTrans.offsetMax = _originOffsetMax + new Vector2(_draggedPosition.x,0f);
                    break;
                
                case GizmoOperateDirection.MiddleRight:
                    _maskRectTrans.offsetMax = _originOffsetMax + new Vector2(_draggedPosition.x,0f);
                    break;
                // Any other handle value leaves the mask as it is.
                default:
                    break;
            }

            // Store current delta and mouse position
            _endLastRectSize = _endRectSize;
            _endDragPosition = mousePosition;
            _endRectSize = _maskRectTrans.sizeDelta;

            // Per-axis ratio of the current to the starting mask size; a start of (200, 100) and a
            // current size of (300, 50) give (1.5, 0.5). A negative ratio means the dragged edge
            // has crossed the opposite one.
            var ratio = new Vector2(_endRectSize.x /_startRectSize.x , _endRectSize.y /_startRectSize.y );

            for (  int i = 0 ; i < _ctrlObjects.Count ; i++)
            {
                //等比例缩放中，控制比例可能为负，相关处理。
                bool bFlagH = false;
                bool bFlagV = false;

                ItemFormComp item = _ctrlObjects[i];
                // The dragged item itself follows the mask and is resized only in OnEndDrag.
                if (item.TransModel == _selectInstance.TransModel)
                    continue;

                //批量缩放，忽略二级界面或者可缩放对象

                if(item.TransModel.gameObject.tag == FormStrDef.TAG_FORM ||item.TransModel.gameObject.tag == FormStrDef.TAG_TEXT3D || 
                    item.TransModel.gameObject.tag == FormStrDef.TAG_TEXT)
                    continue;

                var rt = item.TransModel as RectTransform;
                // Every resize below starts from the snapshot, so the result depends only on the
                // current ratio.
                Vector2 _orginSizeDelta = _scaleSizeDelta[item.TransModel.gameObject];

                // Each branch restores the snapshot scale, negating x and/or y where the mask's
                // width or height has gone negative, and multiplies by the absolute ratio so
                // sizeDelta stays positive. The flags record which axes were mirrored. If a mask
                // dimension is exactly zero, no branch matches and the item keeps what the
                // previous call set.
                if (_endRectSize.x > 0f && _endRectSize.y > 0f)
                {
                    rt.localScale = new Vector3(_scaleLocalScale[item.TransModel.gameObject].x, _scaleLocalScale[item.TransModel.gameObject].y, _scaleLocalScale[item.TransModel.gameObject].z);
                    rt.sizeDelta = new Vector2(_orginSizeDelta.x * ratio.x, _orginSizeDelta.y * ratio.y);
                }
                else if (_endRectSize.x < 0f && _endRectSize.y > 0f)
                {
                    rt.localScale = new Vector3(-_scaleLocalScale[item.TransModel.gameObject].x, _scaleLocalScale[item.TransModel.gameObject].y, _scaleLocalScale[item.TransModel.gameObject].z);
                    rt.sizeDelta = new Vector2(_orginSizeDelta.x * Math.Abs(ratio.x), _orginSizeDelta.y * ratio.y);
                    bFlagH = true;
                }
                else if (_endRectSize.x > 0f && _endRectSize.y < 0f)
                {
                    rt.localScale = new Vector3(_scaleLocalScale[item.TransModel.gameObject].x, -_scaleLocalScale[item.TransModel.gameObject].y, _scaleLocalScale[item.TransModel.gameObject].z);
                    rt.sizeDelta = new Vector2(_orginSizeDelta.x * ratio.x, _orginSizeDelta.y * Math.Abs(ratio.y));
                    bFlagV = true;
                }
                else if (_endRectSize.x < 0f && _endRectSize.y < 0f)
                {
                    rt.localScale = new Vector3(-_scaleLocalScale[item.TransModel.gameObject].x, -_scaleLocalScale[item.TransModel.gameObject].y, _scaleLocalScale[item.TransModel.gameObject].z);
                    rt.sizeDelta = new Vector2(_orginSizeDelta.x * Math.Abs(ratio.x), _orginSizeDelta.y * Math.Abs(ratio.y));
                    bFlagH = true;
                    bFlagV = true;
                }

                // Half the size change becomes the position shift, with negative x for left
                // handles and negative y for lower handles. Example: a snapshot width of 100 and
                // ratio.x 1.5 give width 150 and offsetX 25, so MiddleRight moves the item's x by
                // +25 and MiddleLeft by -25.
                Vector2 _sizeDelta = rt.sizeDelta;
                float offsetX = (_sizeDelta.x - _orginSizeDelta.x)/2;
                float offsetY = (_sizeDelta.y - _orginSizeDelta.y) / 2;

                switch (curScaleBallIndex)
                {
                    case GizmoOperateDirection.LowerCenter:
                    case GizmoOperateDirection.LowerRight:
                    case GizmoOperateDirection.MiddleRight:
                        offsetX = offsetX ;
                        offsetY = -offsetY ;
                        break;
                    case GizmoOperateDirection.LowerLeft:
                    case GizmoOperateDirection.MiddleLeft:
                        offsetX = -offsetX ;
                        offsetY = -offsetY ;
                        break;
                    case GizmoOperateDirection.UpperLeft:
                    case GizmoOperateDirection.UpperCenter:
                        offsetX = -offsetX ;
                        offsetY = offsetY ;
                        break;
                    case GizmoOperateDirection.UpperRight:
                        offsetX = offsetX ;
                        offsetY = offsetY ;
                        break;
                    default:
                        break;
                }

                Vector2 _formOrginSizeDelta = _scaleSizeDelta[item.TransModel.gameObject];

                //新编辑器坐标处理
                if (bFlagH)
                {
                    // A mirrored axis is placed a full original width away from the snapshot
                    // position. Example: snapshot x 0, width 100, MiddleRight with ratio.x -0.5
                    // gives width 50 and offsetX -25, so x = 0 - 100 - (-25) = -75; left handles
                    // add the width instead.
                    switch (curScaleBallIndex)
                    {
                        case GizmoOperateDirection.MiddleLeft:
                        case GizmoOperateDirection.LowerLeft:
                        case GizmoOperateDirection.UpperLeft:
                            offsetX = _scalePosition[item.TransModel.gameObject].x + _formOrginSizeDelta.x - offsetX;
                            break;

                        default:
                            offsetX = _scalePosition[item.TransModel.gameObject].x - _formOrginSizeDelta.x - offsetX;
                            break;
                    }
                }
                else
                {
                    // An unmirrored axis adds the signed half-change to the snapshot position.
                    offsetX = _scalePosition[item.TransModel.gameObject].x + offsetX;
                }

                if (bFlagV)
                {
                    // Vertical mirroring works the same way, subtracting the original height for
                    // upper handles and adding it otherwise.
                    switch (curScaleBallIndex)
                    {
                        case GizmoOperateDirection.UpperLeft:
                        case GizmoOperateDirection.UpperCenter:
                        case GizmoOperateDirection.UpperRight:
                            offsetY = _scalePosition[item.TransModel.gameObject].y - _formOrginSizeDelta.y - offsetY;
                            break;

                        default:
                            offsetY = _scalePosition[item.TransModel.gameObject].y + _formOrginSizeDelta.y - offsetY;
                            break;
                    }
                }
                else
                {
                    offsetY = _scalePosition[item.TransModel.gameObject].y + offsetY;
                }
                
                (rt.transform as RectTransform).anchoredPosition3D = new Vector3(offsetX, offsetY, _scalePosition[item.TransModel.gameObject].z);
            }
        }

        /// <summary>
        /// Commits a ratio resize to one item: its current sizeDelta is multiplied by scales and
        /// passed to RefreshSize, then the size read back shifts it by half the change toward the
        /// handle's side. Example: size (100, 50), scales (2, 1) and a resulting size of (200, 50)
        /// give a width change of 100, so UpperRight moves anchoredPosition by (50, 0).
        /// </summary>
        public void OnEndFormDrag(GizmoOperateDirection curScaleBallIndex, Vector2 scales, ItemFormComp form)
        {
            Vector2 _sizedeta = (form.TransModel as RectTransform).sizeDelta;
            Vector2 _tempSize = _sizedeta;
            var _height = _sizedeta.y * scales.y;
            var _width = _sizedeta.x * scales.x;

            _sizedeta = new Vector2(_width, _height);
            RectTransform _rt = (form.TransModel as RectTransform);
            FormDisplayManager.Instance.RefreshSize(form, _sizedeta, true);

            // The size is read again after RefreshSize, and the shift uses that value rather than
            // the requested one.
            RectTransform _newrt = (form.TransModel as RectTransform);
            _sizedeta = _newrt.sizeDelta;
            _height = _sizedeta.y - _tempSize.y;
            _width = _sizedeta.x - _tempSize.x;
            // No shift happens when both changes are approximately zero.
            if (!Mathf.Approximately(_width, 0) || !Mathf.Approximately(_height, 0))
            {

                switch (curScaleBallIndex)
                {
                    case GizmoOperateDirection.LowerCenter:
                    case GizmoOperateDirection.LowerRight:
                    case GizmoOperateDirection.MiddleRight:
                        _newrt.anchoredPosition += new Vector2(_width * 0.5f, -_height * 0.5f);
                        break;
                    case GizmoOperateDirection.LowerLeft:
                    case GizmoOperateDirection.MiddleLeft:
                        _newrt.anchoredPosition += new Vector2(-_width * 0.5f, -_height * 0.5f);
                        break;
                    case GizmoOperateDirection.UpperLeft:
                    case GizmoOperateDirection.UpperCenter:
                        _newrt.anchoredPosition += new Vector2(-_width * 0.5f, _height * 0.5f);
                        break;
                    case GizmoOperateDirection.UpperRight:
                        _newrt.anchoredPosition += new Vector2(_width * 0.5f, _height * 0.5f);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Ends the drag: it clears the dragging flag and applies the mask's final size to the
        /// dragged item, shifting it by half its real size change toward the grabbed handle. It
        /// then resizes form and text items through OnEndFormDrag and hides the mask.
        /// </summary>
        public virtual void OnEndDrag(GizmoOperateDirection curScaleBallIndex)
        {
            _isDragging = false;

            if (_selectInstance.TransModel != null)
            {
                //缩放变换数据返回
                _endRectSize = _maskRectTrans.sizeDelta;
                float height = _endRectSize.y - _startRectSize.y;
                float width = _endRectSize.x - _startRectSize.x;

                var _targetTrans = _selectInstance.TransModel as RectTransform;
                
                bool bResetSize = true; 
                bResetSize = false;

                // The mask's size is the requested size; the height and width computed above are
                // replaced once RefreshSize has run.
                FormDisplayManager.Instance.RefreshSize(_selectInstance, _maskRectTrans.sizeDelta, true);

                
                
                RectTransform _newrt = (_selectInstance.TransModel as RectTransform);

                float orginYOffset = _maskRectTrans.sizeDelta.y - _startRectSize.y;

                // The shift uses the item's size after RefreshSize. Example: a start of (200, 100)
                // and a final size of (260, 100) give width 60, so LowerRight moves
                // anchoredPosition by (30, 0).
                _endRectSize = _newrt.sizeDelta;
                height = _endRectSize.y - _startRectSize.y;
                width = _endRectSize.x - _startRectSize.x;
                
                if (!Mathf.Approximately(width, 0) || !Mathf.Approximately(height, 0))
                {
                    if (!bResetSize)
                    {
                        switch (curScaleBallIndex)
                        {
                            case GizmoOperateDirection.LowerCenter:
                            case GizmoOperateDirection.LowerRight:
                            case GizmoOperateDirection.MiddleRight:
                                _newrt.anchoredPosition += new Vector2(width * 0.5f, -height * 0.5f);
                                break;
                            case GizmoOperateDirection.LowerLeft:
                            case GizmoOperateDirection.MiddleLeft:
                                _newrt.anchoredPosition += new Vector2(-width * 0.5f, -height * 0.5f);
                                break;
                            case GizmoOperateDirection.UpperLeft:
                            case GizmoOperateDirection.UpperCenter:
                                _newrt.anchoredPosition += new Vector2(-width * 0.5f, height * 0.5f);
                                break;
                            case GizmoOperateDirection.UpperRight:
                                _newrt.anchoredPosition += new Vector2(width * 0.5f, height * 0.5f);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        switch (curScaleBallIndex)
                        {
                            case GizmoOperateDirection.LowerCenter:
                            case GizmoOperateDirection.LowerRight:
                            case GizmoOperateDirection.MiddleRight:
                                _newrt.anchoredPosition += new Vector2(width * 0.5f, height * 0.5f - orginYOffset);
                                break;
                            case GizmoOperateDirection.LowerLeft:
                            case GizmoOperateDirection.MiddleLeft:
                                _newrt.anchoredPosition += new Vector2(-width * 0.5f, height * 0.5f - orginYOffset);
                                break;
                            case GizmoOperateDirection.UpperLeft:
                            case GizmoOperateDirection.UpperCenter:
                                _newrt.anchoredPosition += new Vector2(-width * 0.5f, -height * 0.5f + orginYOffset);
                                break;
                            case GizmoOperateDirection.UpperRight:
                                _newrt.anchoredPosition += new Vector2(width * 0.5f, -height * 0.5f + orginYOffset);
                                break;
                            default:
                                break;
                        }
                    }
                    
                }
                // The other items that OnDrag did not resize take their final size from the ratio
                // of the dragged item's real size to its starting size, not from the mask size.
                var ratio = new Vector2(_endRectSize.x / _startRectSize.x, _endRectSize.y / _startRectSize.y);
                // Only form, 3D-text and text items other than the dragged one are finished here;
                // plain items keep the sizes and positions that OnDrag last gave them.
                for (int i = 0; i < _ctrlObjects.Count; i++)
                {
                    var item = _ctrlObjects[i];
                    if (item != null)
                    {
                        if (item.TransModel != _selectInstance.TransModel &&
                            (item.TransModel.gameObject.tag == FormStrDef.TAG_FORM || item.TransModel.gameObject.tag == FormStrDef.TAG_TEXT3D ||
                            item.TransModel.gameObject.tag == FormStrDef.TAG_TEXT))
                        {
                            OnEndFormDrag(curScaleBallIndex, ratio, item);
                        }
                    }
                }
            }

            // The mask is hidden rather than destroyed, so a later BeginDrag on the same item can
            // find it again.
            if (_maskRectTrans != null)
            {
                _maskRectTrans.gameObject.SetActive(false);
            }
        }
    }
}
