/*
 * Lets a user pick a photo-wall object by left-clicking it while in Edit state, gives that object
 * an ItemHandler and, at the end of the frame, makes it the SelectionManager target, then releases
 * it on long-tap end, swipe start or entering Play. The state machine drives Enter and Quit, which
 * add and remove the click listener and switch the wall's colliders through Inst cast to
 * PhotoWallComp. Start and OnDestroy subscribe and unsubscribe the EasyTouch gesture handlers. The
 * click handler and the gesture handlers share _curSelectedObj and _isSelectedImage. IsSelected,
 * which checks whether this component's own GameObject is in the item selection, gates most
 * branches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using UnityEngine.EventSystems;
using SylaTec;
using BasicOperation;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using static PriviZo.InputEvent.MouseManager;
using _3DPPT_IMAGE;
using Autofac;
using EltaTix;
using ND3DPPTCommon;
using CameraManager = SylaTec.CameraManager;

namespace EltaTix
{
public class PhotoWallControl : MonoBehaviour, IBaseControl
{
    /// <summary>
    /// Set true when a click selects a photo-wall hit, and cleared when a click lands on UI. The
    /// swipe-start handler reads it.
    /// </summary>
    private bool _isSelectedImage = false;

    /// <summary>
    /// The object hit by the last selecting click. It can differ from this component's GameObject.
    /// </summary>
    private GameObject _curSelectedObj;

    private int _selectedID = -1;

    public int SelectedID => _selectedID;

    /// <summary>
    /// Set by ControlHelper.AddControl. Enter and the click handler cast it to PhotoWallComp when
    /// it is non-null.
    /// </summary>
    public BaseInstance Inst
    {
        get;
        set;
    }

    void Start()
    {
        AddListener();
    }

    void OnDestroy()
    {
        RemoveListener();
        // Also drops the click callback, so a component destroyed while still in Edit state leaves
        // nothing registered with MouseManager.
        MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click,
                                                  EMouseKey.Left,
                                                  OnLeftMouseClickEvent);
    }

    private void AddListener()
    {
        EasyTouch.On_LongTapStart += OnLongTapStart;
        EasyTouch.On_LongTapEnd += OnLongTapEnd;
        EasyTouch.On_Twist += EasyTouch_On_Twist;
        EasyTouch.On_TwistEnd += EasyTouch_On_TwistEnd;
        EasyTouch.On_Pinch += EasyTouch_On_Pinch;
        EasyTouch.On_PinchEnd += EasyTouch_On_PinchEnd;
        EasyTouch.On_SwipeStart += EasyTouch_On_SwipeStart;
        EasyTouch.On_SwipeEnd += EasyTouch_On_SwipeEnd;
    }

    private void RemoveListener()
    {
        EasyTouch.On_LongTapStart -= OnLongTapStart;
        EasyTouch.On_LongTapEnd -= OnLongTapEnd;
        EasyTouch.On_Twist -= EasyTouch_On_Twist;
        EasyTouch.On_TwistEnd -= EasyTouch_On_TwistEnd;
        EasyTouch.On_Pinch -= EasyTouch_On_Pinch;
        EasyTouch.On_PinchEnd -= EasyTouch_On_PinchEnd;
        EasyTouch.On_SwipeStart -= EasyTouch_On_SwipeStart;
        EasyTouch.On_SwipeEnd -= EasyTouch_On_SwipeEnd;
    }

    /// <summary>
    /// Removes the ItemHandler from the picked object only while the host object is in the item
    /// selection. A null _curSelectedObj makes DetachComponent return at once.
    /// </summary>
    void OnLongTapEnd(Gesture gesture)
    {
        if (IsSelected())
        {
            TransformHelper.DetachComponent<ItemHandler>(_curSelectedObj);
        }
    }

    void OnLongTapStart(Gesture gesture)
    {
        if (gesture.touchCount != 1)
        {
            return;
        }
    }

    void EasyTouch_On_Twist(Gesture gesture)
    {

    }

    void EasyTouch_On_TwistEnd(Gesture gesture)
    {

    }

    /// <summary>
    /// Runs when a photo was picked but the host is no longer selected. It drops the picked object
    /// from SelectionManager and strips its ItemHandler, but leaves _isSelectedImage true, so a
    /// later swipe does the same again.
    /// </summary>
    void EasyTouch_On_SwipeStart(Gesture gesture)
    {
        if (!IsSelected() && _isSelectedImage)
        {
            BasicOperation.SelectionManager.Instance.RemoveSelectedGameObject(_curSelectedObj);
            TransformHelper.DetachComponent<ItemHandler>(_curSelectedObj);
        }
    }

    void EasyTouch_On_PinchEnd(Gesture gesture)
    {

    }

    void EasyTouch_On_Pinch(Gesture gesture)
    {

    }

    void EasyTouch_On_SwipeEnd(Gesture gesture)
    {

    }

    /// <summary>
    /// Layer 5 is Unity's built-in UI layer. Any EventSystem hit on it counts as the pointer being
    /// over UI.
    /// </summary>
    private bool IsHoverUI()
    {
        List<RaycastResult> uiR = GetPointerOverUIObject();
        bool isHoverUI = false;
        for (int i = 0; i < uiR.Count; i++)
        {

            if (uiR[i].gameObject.layer == 5)
            {
                isHoverUI = true;
                break;
            }
        }

        return isHoverUI;
    }


    /// <summary>
    /// True when parent is child itself or any ancestor of it, found by walking child.parent up to
    /// the root.
    /// </summary>
    private bool IsParent(Transform child, Transform parent)
    {
        if (child == parent)
        {
            return true;
        }
        while (child.parent != null)
        {
            child = child.parent;
            if (child == parent)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resolves ItemSelection from the container on every call. Returns true if any selected item's
    /// Root is this component's GameObject, not _curSelectedObj. A null list gives false.
    /// </summary>
    private bool IsSelected()
    {
        bool isSelected = false;
        var selectedList = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
        if (selectedList != null)
        {
            for (int i = 0; i < selectedList.Count; i++)
            {
                if (selectedList[i].Root == gameObject)
                {
                    isSelected = true;
                }
            }
        }
        return isSelected;
    }

    /// <summary>
    /// Raycasts every EventSystem raycaster at the current mouse position. The list is empty when
    /// nothing is under the pointer.
    /// </summary>
    private List<RaycastResult> GetPointerOverUIObject ()
    {

        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results;
    }

    /// <summary>
    /// Registered only between Enter(Edit) and Quit(Edit). A click on UI clears _isSelectedImage
    /// and does nothing else.
    /// </summary>
    private void OnLeftMouseClickEvent(ResonseInfo eventinfo)
    {
        if (IsHoverUI())
        {
            _isSelectedImage = false;
            return;
        }

        Ray ray = CameraManager.MainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;
        // The mask 1 << 29 = 536870912 limits the ray to layer 29 alone. A miss leaves every field
        // unchanged.
        int layer = 1 << 29; // gameobject layer = 29 
        if (Physics.Raycast(ray, out hitInfo, float.MaxValue, layer))
        {
            bool isSelectedFlag = false;
            // A hit on an object not tagged "TagPhotoWall" ends the handler with no change.
            if (hitInfo.transform.CompareTag("TagPhotoWall"))
            {
                isSelectedFlag = true;
            }
            else
            {
                return;
            }

            if (isSelectedFlag && !IsSelected())
            { // Selected

                // Reached only when the host is not yet selected. It records the hit, adds its
                // ItemHandler, queues the gizmo attach, marks the image picked and sets the wall
                // to ClickPlay.
                _curSelectedObj = hitInfo.transform.gameObject;

                global::LogHelper.Log(" ## Uni OutOut ## cls:PhotoWallControl func:OnLeftMouseClickEvent info: cur Selected Obj Name !! " + _curSelectedObj.name);

                if (_curSelectedObj != null)
                {
                    TransformHelper.AttachComponent<ItemHandler>(_curSelectedObj);

                    // The selection target is set later by WaitOneFrameAttach, through
                    // ND3DPPTCommon.Task, rather than here.
                    ND3DPPTCommon.Task.CreateTask(WaitOneFrameAttach(_curSelectedObj), true);
                    _isSelectedImage = true;
                    if (Inst != null)
                    {
                        (Inst as PhotoWallComp).SetPhotoWallPlayMode(PhotoWallPlayMode.ClickPlay);
                    }
                }
            }
            else
            {
                if (!IsSelected())
                {
                    _isSelectedImage = false;
                    List<GameObject> emptyObj2Gizmo = new List<GameObject>();
                    var selecteditem = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                    if (selecteditem != null && (selecteditem.Count == 0))
                    {
                        EasyGizmoManager.Instance.Attach2Target(emptyObj2Gizmo, true);
                    }
                    _curSelectedObj = null;
                }
            }
        }
    }

    /// <summary>
    /// Checks for null before waiting, then at the end of the frame makes obj the sole
    /// SelectionManager target through a one-element list.
    /// </summary>
    IEnumerator WaitOneFrameAttach(GameObject obj)
    {
        if (obj == null)
        {
            yield break;
        }
        yield return new WaitForEndOfFrame();

        global::LogHelper.Log(" ## Uni OutOut ## cls:PhotoWallControl func:WaitOneFrameAttach info: Attach Obj !! " + obj.name);
        var selectionManager = SelectionManager.Instance;
        var selection = new List<GameObject>();
        selection.Add(obj);
        selectionManager.Attach2Target(selection, true);
    }

    /// <summary>
    /// Play strips the picked object's ItemHandler, drops it from selection and enables the wall
    /// colliders, but keeps _curSelectedObj. Edit disables the colliders and starts listening for
    /// clicks.
    /// </summary>
    public void Enter(SylaTec.FSMStateEnum state)
    {
        global::LogHelper.Log("## Uni Output ## cls:PhotoWallBaseControl func:Enter info: Enter State " + state);
        switch (state)
        {
            case SylaTec.FSMStateEnum.Play:
                {
                    if (_curSelectedObj != null)
                    {
                        TransformHelper.DetachComponent<ItemHandler>(_curSelectedObj);
                        BasicOperation.SelectionManager.Instance.RemoveSelectedGameObject(_curSelectedObj);
                    }
                    if (Inst != null)
                    {
                        (Inst as PhotoWallComp).SetItemPhotoWallColliderActive(true);
                    }
                }
                break;
            case SylaTec.FSMStateEnum.Edit:
                {
                    if (Inst != null)
                    {
                        (Inst as PhotoWallComp).SetItemPhotoWallColliderActive(false);
                    }
                    // Each entry into Edit adds this callback, so it must be paired with
                    // Quit(Edit), which removes it.
                    MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click,
                        EMouseKey.Left,
                        OnLeftMouseClickEvent);
                }
                break;
        }
    }

    /// <summary>
    /// Only leaving Edit has an effect: it removes the click listener added by Enter(Edit).
    /// </summary>
    public void Quit(SylaTec.FSMStateEnum oldState)
    {
        switch (oldState)
        {
            case SylaTec.FSMStateEnum.Play:
                {

                }
                break;
            case SylaTec.FSMStateEnum.Edit:
                {
                    MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click,
                                                              EMouseKey.Left,
                                                              OnLeftMouseClickEvent);
                }
                break;
            default:
                break;
        }
    }

    public void Switch(SylaTec.FSMStateEnum oldState, SylaTec.FSMStateEnum destState)
    {
    }
}
}
