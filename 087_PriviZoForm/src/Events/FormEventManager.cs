/*
 * A lazily created, process-wide hub through which form, selection and 3D-text code raise and
 * receive notifications without holding references to each other. Three patterns are used.
 * Internal events are fired through public On... methods. Single-slot handler fields are filled by
 * Set... methods, where each call replaces the previous handler. Multicast events get public
 * Add/Remove methods and internal Invoke methods. Every raiser first checks for subscribers, so
 * raising an event that has none does nothing. The singleton keeps every added delegate, and the
 * objects behind it, alive until the same delegate instance is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Form.Drag;

namespace PriviZo.Form.Events
{
    public class FormEventManager
    {
        /// <summary>
        /// Stays null until Instance is first read. After that it is never reset.
        /// </summary>
        private static FormEventManager _instance;
        /// <summary>
        /// Guards only the creation of _instance. Raising and subscribing to events does not take
        /// this lock.
        /// </summary>
        private static readonly object _locker = new object();

        public static FormEventManager Instance
        {
            get
            {
                // Double-checked creation. The outer test skips the lock once the instance exists.
                // The inner test stops two threads that both saw null from each building an
                // instance.
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null) _instance = new FormEventManager();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get the manager.
        /// </summary>
        FormEventManager()
        {
            
        }

        internal delegate void OnGetSelectCurrentItemDelegate(ItemFormComp itemForm);

        internal event OnGetSelectCurrentItemDelegate OnGetSelectCurrentItemEvent;
        internal delegate void OnGetSelectCurrentItemListDelegate(List<ItemFormComp> itemFormList);

        /// <summary>
        /// Any use of this event or its raiser outside the type produces a compiler warning.
        /// </summary>
        [Obsolete("Please don't use this.")]
        internal event OnGetSelectCurrentItemListDelegate OnGetSelectCurrentItemListEvent;
        internal delegate void OnItemsRotateDelegate(GameObject obj);

        internal event OnItemsRotateDelegate OnItemsRotateEvent;
        /// <summary>
        /// isCtrlA and isDeSelect are passed to subscribers unchanged. The manager gives them no
        /// meaning of its own.
        /// </summary>
        internal delegate void OnEditSelectListChangeDelegate(List<ItemFormComp> itemList,bool isCtrlA,bool isDeSelect);

        internal event OnEditSelectListChangeDelegate OnEditSelectListChangeEvent;

        internal delegate void OnEditSelectItemDelegate(ItemFormComp itemForm);

        internal event OnEditSelectItemDelegate OnEditSelectItemEvent;

        internal delegate void OnPlaySelectListChangeDelegate(List<ItemFormComp> itemList);

        internal event OnPlaySelectListChangeDelegate OnPlaySelectListChangeEvent;

        /// <summary>
        /// Raised only with a non-null sequence; see ReListenner.
        /// </summary>
        internal delegate void ReListennerDelegate(IEnumerable<GameObject> target);

        internal event ReListennerDelegate ReListennerEvent;

        internal delegate void OnGetIsPressMouseDelegate(bool value);

        internal event OnGetIsPressMouseDelegate OnGetIsPressMouseEvent;

        internal event OnGetIsInputingDelegate OnGetIsInputingEvent;
        internal delegate void OnGetIsInputingDelegate(bool value);

        internal event OnGetFlyingTextInputDelegate OnGetFlyingTextInputEvent;
        internal delegate void OnGetFlyingTextInputDelegate(FlyingText3DInput flyingTextInput);

        internal event OnGetEditItemTextDelegate OnGetEditItemTextEvent;
        internal delegate void OnGetEditItemTextDelegate(FlyingText3D.ItemText.ItemText itemText);

        internal event On3DTextValueChangedDelegate On3DTextValueChangedEvent;
        internal delegate void On3DTextValueChangedDelegate(Transform textTrans, string text);

        internal event OnGetCurrentPageIndexDelegate OnGetCurrentPageIndexEvent;
        internal delegate void OnGetCurrentPageIndexDelegate(int pageIndex);

        // 取消选择
        internal event Action OnClearSelectionEvent;

        /// <summary>
        /// A value-returning event. It is read back through InvokePickSelectObjectEvent.
        /// </summary>
        internal event OnOnPickSelectObjectDelegate OnPickSelectObjectEvent;

        /// <summary>
        /// The delegate is public so outside code can build pickers for
        /// AddPickSelectObjectListener, even though the event itself is internal.
        /// </summary>
        public delegate GameObject OnOnPickSelectObjectDelegate();

        internal event Action<bool> OnEnableGizmoEvent;

        internal event Action<GameObject, PointerEventData> OnPointerDownFormEvent;

        internal event Action<GameObject, PointerEventData> OnPointerExitFormEvent;

        internal event Action<GameObject, PointerEventData> OnPointerEnterFormEvent;

        internal event Action<GameObject, PointerEventData> OnPointerUpFormEvent;

        internal event Action<GameObject, PointerEventData> OnBeginDragFormEvent;

        internal event Action<GameObject, PointerEventData> OnDragFormEvent;

        internal event Action<GameObject, PointerEventData> OnEndDragFormEvent;

        internal event Action<GameObject, bool> OnEnableHandleEvent;

        internal event Action<FormItemDrag.SelectedItemCellData> OnSelectCellChangeEvent;

        /// <summary>
        /// Same shape as each On... raiser below: invoke the event only when it has subscribers.
        /// Arguments, null included, are passed on as they are.
        /// </summary>
        public  void OnGetSelectCurrentItem(ItemFormComp itemForm)
        {
            if (OnGetSelectCurrentItemEvent != null)
            {
                OnGetSelectCurrentItemEvent(itemForm);
            }
        }

        [Obsolete("Please don't use this.")]
        public void OnGetSelectCurrentItemList(List<ItemFormComp> itemFormList)
        {
            if (OnGetSelectCurrentItemListEvent != null)
            {
                OnGetSelectCurrentItemListEvent(itemFormList);
            }
        }

        public void OnItemsRotate(GameObject obj)
        {
            if (OnItemsRotateEvent != null)
            {
                OnItemsRotateEvent(obj);
            }
        }

        /// <summary>
        /// Both flags default to false, so a caller that passes only the list reports a plain
        /// selection change.
        /// </summary>
        public void OnEditSelectListChange(List<ItemFormComp> itemList, bool isCtrlA = false, bool isDeSelect = false)
        {
            if (OnEditSelectListChangeEvent != null)
            {
                OnEditSelectListChangeEvent(itemList, isCtrlA, isDeSelect);
            }
        }

        public void OnEditSelectItem(ItemFormComp itemForm)
        {
            if (OnEditSelectItemEvent != null)
            {
                OnEditSelectItemEvent(itemForm);
            }
        }

        public void OnPlaySelectListChange(List<ItemFormComp> itemList)
        {
            if (OnPlaySelectListChangeEvent != null)
            {
                OnPlaySelectListChangeEvent(itemList);
            }
        }

        /// <summary>
        /// Unlike the other raisers, this one also drops a null target, so subscribers never
        /// receive a null sequence.
        /// </summary>
        public void ReListenner(IEnumerable<GameObject> target)
        {
            if (target != null && ReListennerEvent != null)
            {
                ReListennerEvent(target);
            }
        }

        public void OnGetIsPressMouse(bool value)
        {
            if (OnGetIsPressMouseEvent != null)
            {
                OnGetIsPressMouseEvent(value);
            }
        }

        public void OnGetIsInputing(bool value)
        {
            if (OnGetIsInputingEvent != null)
            {
                OnGetIsInputingEvent(value);
            }
        }

        public void OnGetFlyingTextInput(FlyingText3DInput input)
        {
            if (OnGetFlyingTextInputEvent != null)
            {
                OnGetFlyingTextInputEvent(input);
            }
        }

        /// <summary>
        /// ItemText here is the same type as FlyingText3D.ItemText.ItemText, reached through the
        /// using directive.
        /// </summary>
        public void OnGetEditItemText(ItemText itemText)
        {
            if (OnGetEditItemTextEvent != null)
            {
                OnGetEditItemTextEvent(itemText);
            }
        }

        public void On3DTextValueChanged(Transform textTrans, string text)
        {
            if (On3DTextValueChangedEvent != null)
            {
                On3DTextValueChangedEvent(textTrans, text);
            }
        }

        #region 文本输入事件

        //监听方法
        internal Action<ItemText, int, bool> ShowTextInputEvent;

        /// <summary>
        /// 设置监听方法
        /// </summary>
        public void SetShowTextInputHandler(Action<ItemText, int, bool> showTextInputAct)
        {
            // Plain assignment, not +=. A second call replaces the first handler, and passing null
            // clears it. This class never invokes the field itself; other code reads it.
            ShowTextInputEvent = showTextInputAct;
        }

        /// <summary>
        /// Fires OnGetCurrentPageIndexEvent with the index exactly as given. No range check is done
        /// here.
        /// </summary>
        public void OnGetCurrentPageIndex(int pageIndex)
        {
            if (OnGetCurrentPageIndexEvent != null)
            {
                OnGetCurrentPageIndexEvent(pageIndex);
            }
        }

        /// <summary>
        /// A single-slot callback, separate from the multicast OnGetIsInputingEvent raised by
        /// OnGetIsInputing.
        /// </summary>
        internal Action<bool> SetIsInputingEvent;

        public void SetIsInputing(Action<bool> setIsInputing)
        {
            SetIsInputingEvent = setIsInputing;
        }

        /// <summary>
        /// Holds one handler at a time, set by SetPageParseItem.
        /// </summary>
        internal Action<ItemFormComp, bool> PageParseItemEvent;

        public void SetPageParseItem(Action<ItemFormComp, bool> pageParseItemHandler)
        {
            PageParseItemEvent = pageParseItemHandler;
        }

        /// <summary>
        /// Holds one handler at a time, set by SetAddItem.
        /// </summary>
        internal Action<ItemFormComp> AddItemFormEvent;

        public void SetAddItem(Action<ItemFormComp> addItemHandler)
        {
            AddItemFormEvent = addItemHandler;
        }

        /// <summary>
        /// A Func, so callers get back the ItemText the handler creates from the string and
        /// position. It is null until SetAddItemText runs.
        /// </summary>
        internal Func<string, Vector3, ItemText> AddItemTextEvent;

        public void SetAddItemText(Func<string, Vector3, FlyingText3D.ItemText.ItemText> addItemTextHandler)
        {
            AddItemTextEvent = addItemTextHandler;
        }

        #endregion 文本输入事件

        #region UFormComp组件

        //增加取消选择方案监听
        public void AddClearSelectionListener(Action action)
        {
            // Adding the same delegate twice makes it run twice per raise. Each Remove call takes
            // out only one occurrence.
            OnClearSelectionEvent += action;
        }

        //删除取消选择方案监听
        public void RemoverClearSelectionListener(Action action)
        {
            // Removing a delegate that was never added leaves the event unchanged.
            OnClearSelectionEvent -= action;
        }

        /// <summary>
        /// Called from inside the assembly to notify every clear-selection listener, in the order
        /// they were added.
        /// </summary>
        internal void InvokeClearSelectionEvent()
        {
            if (OnClearSelectionEvent != null)
            {
                OnClearSelectionEvent();
            }
        }

        //增加拾取选择对象监听
        public void AddPickSelectObjectListener(OnOnPickSelectObjectDelegate action)
        {
            OnPickSelectObjectEvent += action;
        }

        //删除拾取选择对象监听
        public void RemoverPickSelectObjectListener(OnOnPickSelectObjectDelegate action)
        {
            OnPickSelectObjectEvent -= action;
        }

        /// <summary>
        /// All pickers run, but a multicast delegate returns only the last one's result. With
        /// pickers A then B, B's object is returned. With no pickers, the result is null.
        /// </summary>
        internal GameObject InvokePickSelectObjectEvent()
        {
            if (OnPickSelectObjectEvent != null)
            {
                return OnPickSelectObjectEvent();
            }

            return null;
        }

        //增加是否启用gizmo监听
        public void AddEnableGizmoListener(Action<bool> action)
        {
            OnEnableGizmoEvent += action;
        }

        //删除是否启用gizmo监听
        public void RemoverEnableGizmoListener(Action<bool> action)
        {
            OnEnableGizmoEvent -= action;
        }

        internal void InvokeEnableGizmoEvent(bool enable)
        {
            if (OnEnableGizmoEvent != null)
            {
                OnEnableGizmoEvent(enable);
            }
        }

        //增加指针按下表格监听
        public void AddPointerDownFormListener(Action<GameObject, PointerEventData> action)
        {
            // The seven pointer and drag events below all follow the same Add/Remove/Invoke trio.
            // Each passes the form's GameObject and the Unity PointerEventData through untouched.
            OnPointerDownFormEvent += action;
        }

        //删除指针按下表格监听
        public void RemoverPointerDownFormListener(Action<GameObject, PointerEventData> action)
        {
            OnPointerDownFormEvent -= action;
        }

        internal void InvokePointerDownFormEvent(GameObject o, PointerEventData eventData)
        {
            if (OnPointerDownFormEvent != null)
            {
                OnPointerDownFormEvent(o, eventData);
            }
        }

        //增加指针退出表格监听
        public void AddPointerExitFormListener(Action<GameObject, PointerEventData> action)
        {
            OnPointerExitFormEvent += action;
        }

        //删除指针退出表格监听
        public void RemoverPointerExitFormListener(Action<GameObject, PointerEventData> action)
        {
            OnPointerExitFormEvent -= action;
        }

        internal void InvokePointerExitFormEvent(GameObject o, PointerEventData eventData)
        {
            if (OnPointerExitFormEvent != null)
            {
                OnPointerExitFormEvent(o, eventData);
            }
        }

        //增加指针进入表格监听
        public void AddPointerEnterFormListener(Action<GameObject, PointerEventData> action)
        {
            OnPointerEnterFormEvent += action;
        }

        //删除指针进入表格监听
        public void RemoverPointerEnterFormListener(Action<GameObject, PointerEventData> action)
        {
            OnPointerEnterFormEvent -= action;
        }

        internal void InvokePointerEnterFormEvent(GameObject o, PointerEventData eventData)
        {
            if (OnPointerEnterFormEvent != null)
            {
                OnPointerEnterFormEvent(o, eventData);
            }
        }

        //增加指针弹起表格监听
        public void AddPointerUpFormListener(Action<GameObject, PointerEventData> action)
        {
            OnPointerUpFormEvent += action;
        }

        //删除指针弹起表格监听
        public void RemoverPointerUpFormListener(Action<GameObject, PointerEventData> action)
        {
            OnPointerUpFormEvent -= action;
        }

        internal void InvokePointerUpFormEvent(GameObject o, PointerEventData eventData)
        {
            if (OnPointerUpFormEvent != null)
            {
                OnPointerUpFormEvent(o, eventData);
            }
        }

        //增加开始拖拽表格监听
        public void AddBeginDragFormListener(Action<GameObject, PointerEventData> action)
        {
            OnBeginDragFormEvent += action;
        }

        //删除开始拖拽表格监听
        public void RemoverBeginDragFormListener(Action<GameObject, PointerEventData> action)
        {
            OnBeginDragFormEvent -= action;
        }

        /// <summary>
        /// Begin, during and end drag are three independent events. The manager does not enforce
        /// their order, so ordering depends entirely on the caller.
        /// </summary>
        internal void InvokeBeginDragFormEvent(GameObject o, PointerEventData eventData)
        {
            if (OnBeginDragFormEvent != null)
            {
                OnBeginDragFormEvent(o, eventData);
            }
        }

        //增加拖拽表格监听
        public void AddDragFormListener(Action<GameObject, PointerEventData> action)
        {
            OnDragFormEvent += action;
        }

        //删除拖拽表格监听
        public void RemoverDragFormListener(Action<GameObject, PointerEventData> action)
        {
            OnDragFormEvent -= action;
        }

        internal void InvokeDragFormEvent(GameObject o, PointerEventData eventData)
        {
            if (OnDragFormEvent != null)
            {
                OnDragFormEvent(o, eventData);
            }
        }

        //增加拖拽结束表格监听
        public void AddEndDragFormListener(Action<GameObject, PointerEventData> action)
        {
            OnEndDragFormEvent += action;
        }

        //删除拖拽结束表格监听
        public void RemoverEndDragFormListener(Action<GameObject, PointerEventData> action)
        {
            OnEndDragFormEvent -= action;
        }

        internal void InvokeEndDragFormEvent(GameObject o, PointerEventData eventData)
        {
            if (OnEndDragFormEvent != null)
            {
                OnEndDragFormEvent(o, eventData);
            }
        }

        //增加启用手柄监听
        public void AddEnableHandleListener(Action<GameObject, bool> action)
        {
            OnEnableHandleEvent += action;
        }

        //删除启用手柄监听
        public void RemoverEnableHandleListener(Action<GameObject, bool> action)
        {
            OnEnableHandleEvent -= action;
        }

        /// <summary>
        /// Passes the target object and the enable flag through as given.
        /// </summary>
        internal void InvokeEnableHandleEvent(GameObject o, bool enable)
        {
            if (OnEnableHandleEvent != null)
            {
                OnEnableHandleEvent(o, enable);
            }
        }

        //增加选择单元格改变监听
        public void AddSelectCellChangeListener(Action<FormItemDrag.SelectedItemCellData> action)
        {
            OnSelectCellChangeEvent += action;
        }

        //删除选择单元格改变监听
        public void RemoverSelectCellChangeListener(Action<FormItemDrag.SelectedItemCellData> action)
        {
            OnSelectCellChangeEvent -= action;
        }

        /// <summary>
        /// The cell data is handed to listeners as given. Because it is not copied here, each
        /// listener sees the caller's value.
        /// </summary>
        internal void InvokeSelectCellChangeEvent(FormItemDrag.SelectedItemCellData data)
        {
            if (OnSelectCellChangeEvent != null)
            {
                OnSelectCellChangeEvent(data);
            }
        }

        #endregion UFormComp组件
    }
}
