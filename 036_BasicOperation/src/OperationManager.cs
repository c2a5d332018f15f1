/*
 * Acts as the single entry point for gizmo features. It is a lazily created singleton that is not
 * a MonoBehaviour, and it forwards settings and commands to the EasyGizmoManager scene singleton,
 * PreciseMouseEventManager and TransformToolManager. It keeps registries of MouseEventHandler and
 * MonGizmoScript objects, and it holds the CustomGizmo handed in through SetCustomGizmo, attaching
 * caller listeners to that gizmo's events. Gizmo code inside the assembly reports 2D and 3D events
 * through On2DEventTrigger and On3DEventTrigger, which relay them to the delegates callers add
 * here. SetCustomGizmo must run before any custom gizmo listener is added or removed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

namespace BasicOperation
{
    public class OperationManager
    {
        private static OperationManager _instance;

        public static OperationManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the outer check from creating two instances.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new OperationManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private OperationManager() { }
        

        private CustomGizmo customGizmo;
       
        /// <summary>
        /// Must be called before any of the custom gizmo Register or Remove methods below, because
        /// they dereference customGizmo without a null check. Only SetCustomGizmoEnabled tolerates
        /// it being unset.
        /// </summary>
        internal void SetCustomGizmo(CustomGizmo gizmo) 
        {
            customGizmo = gizmo;
        }

        /// <summary>
        /// 二维Gizmo控制点是否可以交互
        /// </summary>
        private bool is2DGizmoInteractable = true;
        /// <summary>
        /// 是否只显示外框
        /// </summary>
        private bool isOnlyShowFrame = false;

        //是否开启拖动
        private bool is3DDraging = false;

        public bool Is2DGizmoInteractable
        {
            get
            {
                return is2DGizmoInteractable;
            }
            set
            {
                // The setter refreshes handles even when the value has not changed. Reading
                // EasyGizmoManager's Instance creates that manager if the scene has none.
                is2DGizmoInteractable = value;
                MonoSingletonBase<EasyGizmoManager>.Instance.RefreshHandleEnable();
            }
        }

        public bool Is2DGizmoOnlyShowFrame
        {
            get
            {
                return isOnlyShowFrame;
            }
            set
            {
                isOnlyShowFrame = value;
                MonoSingletonBase<EasyGizmoManager>.Instance.RefreshHandleEnable();
            }
        }

        /// <summary>
        /// Hides or shows the whole custom gizmo object, and does nothing until a gizmo has been
        /// set.
        /// </summary>
        public void SetCustomGizmoEnabled(bool enabled)
        {
            if (customGizmo != null)
            {
                customGizmo.gameObject.SetActive(enabled);
            }
        }

        /// <summary>
        /// 附靠事件监听
        /// </summary>
        private UnityAction<List<Gizmo2DControlInfo>> _onAttachGizmo;
        /// <summary>
        /// Read-only from inside the assembly, so gizmo code can invoke the attach listeners. It is
        /// null while no listener is registered.
        /// </summary>
        internal UnityAction<List<Gizmo2DControlInfo>> onAttachGizmo { get { return _onAttachGizmo; } }

        internal void Init()
        {

        }

        private bool showSelectionGizmo = true;
        /// <summary>
        /// Only stored here; nothing in this class reads it except the getter.
        /// </summary>
        public bool ShowSelectionGizmo
        {
            get
            {
                return showSelectionGizmo;
            }
            set
            {
                showSelectionGizmo = value;
            }
        }

        List<MonGizmoScript> _monGizmoScripts = new List<MonGizmoScript>();

        List<MouseEventHandler> _eventHandlers = new List<MouseEventHandler>();

        internal void RegisterEventHandler(MouseEventHandler eventHander)
        {
            // The Contains check keeps each handler in the list at most once, so registering twice
            // needs only one unregister.
            if (!_eventHandlers.Contains(eventHander))
            {
                _eventHandlers.Add(eventHander);
            }
        }

        internal void UnRegisterEventHander(MouseEventHandler eventHander)
        {
            if (_eventHandlers.Contains(eventHander))
            {
                _eventHandlers.Remove(eventHander);
            }
        }

        /// <summary>
        /// Not stored here: it reads and writes the flag on PreciseMouseEventManager, so it also
        /// reflects changes made there directly.
        /// </summary>
        public bool DragEnabled
        {
            get
            {
                return PreciseMouseEventManager.Instance.EventHandlerDragEnabled;
            }
            set
            {
                PreciseMouseEventManager.Instance.EventHandlerDragEnabled = value;
            }
        }

        public void ClearAllGizmos()
        {
            MonoSingletonBase<EasyGizmoManager>.Instance.ClearGizmos();
        }

        public List<GameObject> Controlled3DObjects
        {
            get
            {
                return MonoSingletonBase<EasyGizmoManager>.Instance.Gizmo3DControlObjs;
            }
        }
        public List<GameObject> Controlled2DObjects
        {
            get
            {
                return MonoSingletonBase<EasyGizmoManager>.Instance.Gizmo2DControlObjs;
            }
        }

        /// <summary>
        /// Returns the registry list itself, so any change a caller makes to it changes the
        /// registered handlers.
        /// </summary>
        public List<MouseEventHandler> EventHandlers
        {
            get
            {
                return _eventHandlers;
            }
        }

        public CustomGizmo CustomGizmo
        {
            get
            {
                return customGizmo;
            }
        }

        #region Gizmo2D
        UnityAction<GizmoKind, GizmoEventType> gizmo2DEventListener;
        internal void On2DEventTrigger(GizmoKind gizmokind, GizmoEventType eventType)
        {
            // With no listeners the event is dropped, not queued.
            if (gizmo2DEventListener != null)
                gizmo2DEventListener(gizmokind, eventType);
        }

        public void AddGizmo2DEventListener(UnityAction<GizmoKind, GizmoEventType> action)
        {
            gizmo2DEventListener += action;
        }

        public void RemoveGizmo2DEventListener(UnityAction<GizmoKind, GizmoEventType> action)
        {
            gizmo2DEventListener -= action;
        }

        #endregion

        #region Gizmo3D
        UnityAction<Gizmo3DKind, GizmoEventType, GameObject> gizmo3DEventListener;
        /// <summary>
        /// Turns a drag into a closing EndDrag. A Drag delivered to at least one listener sets the
        /// flag, and the next Up first sends EndDrag, clears the flag, then sends the Up itself.
        /// Example: Down, Drag, Drag, Up reaches listeners as Down, Drag, Drag, EndDrag, Up. The
        /// flag is shared by every kind and object, so EndDrag carries the kind and target of the
        /// Up, and a Drag with no listener never sets it.
        /// </summary>
        internal void On3DEventTrigger(Gizmo3DKind kind, GizmoEventType eventType, GameObject targetGo)
        {
            if (is3DDraging && eventType == GizmoEventType.Up)
            {
                if (gizmo3DEventListener != null)
                    gizmo3DEventListener(kind, GizmoEventType.EndDrag, targetGo);

                // Cleared even if no listener received EndDrag, so a later Up does not send it
                // again.
                is3DDraging = false;
            }

            if (gizmo3DEventListener != null)
            {
                gizmo3DEventListener(kind, eventType, targetGo);
                if (eventType == GizmoEventType.Drag)
                {
                    is3DDraging = true;
                }
            }
        }

        public void AddGizmo3DEventListener(UnityAction<Gizmo3DKind, GizmoEventType, GameObject> action)
        {
            gizmo3DEventListener += action;
        }
        public void RemoveGizmo3DEventListener(UnityAction<Gizmo3DKind, GizmoEventType, GameObject> action)
        {
            gizmo3DEventListener -= action;
        }


        /// <summary>
        /// These three methods forward straight to EasyGizmoManager, creating it if it is absent.
        /// </summary>
        public void ShowGizmo(bool show)
        {
            MonoSingletonBase<EasyGizmoManager>.Instance.ShowGizmo(show);
        }

        public void AdjustHandler(GameObject go)
        {
            MonoSingletonBase<EasyGizmoManager>.Instance.AdjustHandler(go);
        }

        public GameObject GetGizmosByObj(GameObject gizmo)
        {
            return MonoSingletonBase<EasyGizmoManager>.Instance.GetGizmoByObj(gizmo);
        }
        #endregion



        #region 2D控制方法

        /// <summary>
        /// Registered scripts are the ones Set2DGizmoInteractable updates, and duplicates are
        /// ignored.
        /// </summary>
        internal void Register2DMonGizmo(MonGizmoScript mon)
        {
            if (!_monGizmoScripts.Contains(mon))
            {
                _monGizmoScripts.Add(mon);
            }
        }

        internal void Unregister2DMonGizmo(MonGizmoScript mon)
        {
            if (_monGizmoScripts.Contains(mon))
            {
                _monGizmoScripts.Remove(mon);
            }
        }

        /// <summary>
        /// Applies the setting to each registered script. Entries that compare equal to null, such
        /// as destroyed components, are skipped but stay in the list.
        /// </summary>
        public void Set2DGizmoInteractable(GizmoKind gizmoKind, bool interactable)
        {
            for (int i = 0; i < _monGizmoScripts.Count; i++)
            {
                if (_monGizmoScripts[i] != null)
                {
                    _monGizmoScripts[i].IntertactableGizmo(gizmoKind, interactable);
                }
            }
        }


        #endregion

        #region 3D控制方法


        /// <summary>
        /// Both 3D handler methods pass the list as it is to TransformToolManager.
        /// </summary>
        public void Remove3DHandler(List<GameObject> games)
        {
            TransformToolManager.Instance.DestroyHandle(games);
        }
        public void ADd3DHandler(List<GameObject> gos, bool enabled, bool onlyScaleEnabled)
        {
            TransformToolManager.Instance.AddCtrlComponent(gos, enabled, onlyScaleEnabled);
        }

        public void RegisterCustomGizmoEventObjectsMoveListener(CustomGizmo.GameObjectsMoveEvent moveListener)
        {
            customGizmo.OnGameObjectsMove += moveListener;
        }

        public void RemoveCustomGizmoEventObjectsMoveListener(CustomGizmo.GameObjectsMoveEvent moveListener)
        {
            customGizmo.OnGameObjectsMove -= moveListener;
        }

        public void RegisterCustomGizmoEventObjectsMoveEndListener(CustomGizmo.GameObjectsMoveEndEvent moveListener)
        {
            customGizmo.OnGameObjectsMoveEnd += moveListener;
        }

        public void RemoveCustomGizmoEventObjectsMoveEndListener(CustomGizmo.GameObjectsMoveEndEvent moveListener)
        {
            customGizmo.OnGameObjectsMoveEnd -= moveListener;
        }

        public void RegisterCustomGizmoEventObjectsRotateListener(CustomGizmo.GameObjectsRotateEvent rotateListener)
        {
            customGizmo.OnGameObjectsRotate += rotateListener;
        }

        public void RemoveCustomGizmoEventObjectsRotateListener(CustomGizmo.GameObjectsRotateEvent rotateListener)
        {
            customGizmo.OnGameObjectsRotate -= rotateListener;
        }
        public void RegisterCustomGizmoEventObjectsScaleListener(CustomGizmo.GameObjectsScaleEvent scaleListener)
        {
            customGizmo.OnGameObjectsScale += scaleListener;
        }

        public void RemoveCustomGizmoEventObjectsScaleListener(CustomGizmo.GameObjectsScaleEvent scaleListener)
        {
            customGizmo.OnGameObjectsScale -= scaleListener;
        }
        
        /// <summary>
        /// Each CustomGizmo event has a register and a remove method using += and -=, so adding the
        /// same delegate twice needs two removals.
        /// </summary>
        public void RegisterCustomGizmoEventObjectsPreScaleListener(CustomGizmo.PrevGameObjectsScaleEvent scaleListener)
        {
            customGizmo.OnPrevGameObjectsScale += scaleListener;
        }

        public void RegisterCustomGizmoEventObjectsScaleStartListener(CustomGizmo.GameObjectsStartScaleEvent scaleListener)
        {
            customGizmo.OnGameObjectsStartScale += scaleListener;
        }

        public void RemoveCustomGizmoEventObjectsScaleStartListener(CustomGizmo.GameObjectsStartScaleEvent scaleListener)
        {
            customGizmo.OnGameObjectsStartScale -= scaleListener;
        }

        public void RemoveCustomGizmoEventObjectsPreScaleListener(CustomGizmo.PrevGameObjectsScaleEvent scaleListener)
        {
            customGizmo.OnPrevGameObjectsScale -= scaleListener;
        }

        public void RegisterCustomGizmoEventObjectsControlOverListener(CustomGizmo.ControlOverEvent overListener)
        {
            customGizmo.OnControlOver += overListener;
        }

        [System.Obsolete("Please use RemoveCustomGizmoEventObjectsControlOverListener replace.")]
        public void RemoveCustomGizmoEventObjectsControlOvListener(CustomGizmo.ControlOverEvent overListener)
        {
            RemoveCustomGizmoEventObjectsControlOverListener(overListener);
        }

        public void RemoveCustomGizmoEventObjectsControlOverListener(CustomGizmo.ControlOverEvent overListener)
        {
            customGizmo.OnControlOver -= overListener;
        }

        /// <summary>
        /// These two methods feed the delegate exposed through onAttachGizmo.
        /// </summary>
        public void RegisterAttachGizmoListener(UnityAction<List<Gizmo2DControlInfo>> action)
        {
            _onAttachGizmo += action;
        }

        public void RemoveAttachGizmoListener(UnityAction<List<Gizmo2DControlInfo>> action)
        {
            _onAttachGizmo -= action;
        }
        #endregion

        private static object locker = new object();
    }
}
