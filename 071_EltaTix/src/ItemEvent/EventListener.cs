/*
 * Runs data-driven actions on a game object in response to pointer and lifecycle events. OnEnable
 * hooks the required PPTMouseEventHandler's enter, exit, down and up callbacks, and OnDisable
 * unhooks them. Those callbacks track hover and press state and turn them into TriggerEventType
 * names. TriggerEvent picks every EventData from SetData whose trigger matches, and DoEvent either
 * opens a dialog or creates an object, found by type name through reflection, then calls a named
 * method on it. Mouse down, up and click are dropped while the pointer is over a UI-layer object;
 * enter, exit, enable and disable are not.
 */
#region Imports

using EltaTix;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SylaTec;
#endregion

namespace EltaTix.ItemEvent
{
    /// <summary>
    /// Unity adds PPTMouseEventHandler alongside this component, so the GetComponent calls in
    /// OnEnable and OnDisable find it.
    /// </summary>
    [RequireComponent(typeof(PPTMouseEventHandler))]
    public class EventListener : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Null until SetData runs, and every trigger does nothing while it is null. The list is
        /// held by reference, so later changes the caller makes to it take effect.
        /// </summary>
        private List<EventData> _eventDatas = null;

        /// <summary>
        /// True between an enter and the following exit; down and up are ignored while it is false.
        /// </summary>
        private bool _isMouseEnterObj = false;

        private bool _isMouseDown = false;
        /// <summary>
        /// Realtime of the last accepted press, used by OnMouseUpObject to measure click length.
        /// </summary>
        private float _mouseDownTime = 0f;
        #endregion

        #region Methods
        public void SetData(List<EventData> datas)
        {
            _eventDatas = datas;
        }

        /// <summary>
        /// Handlers are added on every enable and removed on every disable, so toggling the object
        /// never doubles them. If SetData has not run before the first enable, the OnEnable trigger
        /// finds no data and does nothing.
        /// </summary>
        protected virtual void OnEnable()
        {
            PPTMouseEventHandler pmeh = GetComponent<PPTMouseEventHandler>();
            pmeh.onEnterAction += OnMouseEnterObject;
            pmeh.onExitAction += OnMouseExitObject;
            pmeh.onPointerDownAction += OnMouseDownObject;
            pmeh.onPointerUpAction += OnMouseUpObject;
                 
            DoTriggerEnableEvent();
        }

        protected virtual void OnDisable()
        {
            PPTMouseEventHandler pmeh = GetComponent<PPTMouseEventHandler>();
            pmeh.onEnterAction -= OnMouseEnterObject;
            pmeh.onExitAction -= OnMouseExitObject;
            pmeh.onPointerDownAction -= OnMouseDownObject;
            pmeh.onPointerUpAction -= OnMouseUpObject;
                 
            // The OnDisable trigger fires after the mouse handlers are removed.
            DoTriggerDisableEvent();
        }

        protected virtual void DoTriggerDownEvent()
        {
            TriggerEvent(TriggerEventType.MouseDown);
        }

        protected virtual void DoTriggerUpEvent()
        {
            TriggerEvent(TriggerEventType.MouseUp);
        }

        protected virtual void DoTriggerClickEvent()
        {
            TriggerEvent(TriggerEventType.MouseClick);
        }

        protected virtual void DoTriggerEnterEvent()
        {
            TriggerEvent(TriggerEventType.MouseEnter, true);
        }

        protected virtual void DoTriggerExitEvent()
        {
            TriggerEvent(TriggerEventType.MouseExit, true);
        }

        protected virtual void DoTriggerEnableEvent()
        {
            TriggerEvent(TriggerEventType.OnEnable, true);
        }

        protected virtual void DoTriggerDisableEvent()
        {
            TriggerEvent(TriggerEventType.OnDisable, true);
        }

        /// <summary>
        /// With ignoreHoverUI false, the trigger is dropped when IsHoverUI reports a UI-layer hit.
        /// Matching entries are copied to an array first and run in list order.
        /// </summary>
        private void TriggerEvent(string triggerType, bool ignoreHoverUI = false)
        {
            if (null != _eventDatas && (ignoreHoverUI || !IsHoverUI()))
            {
                var tempDatas = _eventDatas.Where(item => item.triggerEventType == triggerType).ToArray();
                for(int i = 0; i < tempDatas.Length; ++i)
                {
                    DoEvent(tempDatas[i]);
                }
            }
        }
        #region EventTrigger
        protected virtual void OnMouseDownObject(PointerEventData eventData)
        {
            // A press counts only while the pointer is inside the object; that press is what later
            // lets an up fire.
            if ( _isMouseEnterObj )
            {
                _isMouseDown = true;
                _mouseDownTime = Time.realtimeSinceStartup;
                DoTriggerDownEvent();
            }

        }

        /// <summary>
        /// Fires MouseUp, then MouseClick if the press lasted at most 0.35 s. Example: down at
        /// 10.00 and up at 10.30 gives 0.30, so Up then Click; up at 10.40 fires only Up.
        /// </summary>
        protected virtual void OnMouseUpObject(PointerEventData eventData)
        {
            if ( _isMouseEnterObj && _isMouseDown )
            {
                DoTriggerUpEvent();
                if (Time.realtimeSinceStartup - _mouseDownTime <= 0.35f)
                {
                    DoTriggerClickEvent();
                }
            }
            // Cleared on every up, even one that fired nothing, so a new press is needed for the
            // next up.
            _isMouseDown = false;
        }

        /// <summary>
        /// Not guarded, so a repeated enter without an exit fires MouseEnter again.
        /// </summary>
        protected virtual void OnMouseEnterObject(PointerEventData eventData)
        {
            _isMouseEnterObj = true;
            DoTriggerEnterEvent();
        }

        protected virtual void OnMouseExitObject(PointerEventData eventData)
        {
            // Guarded, so a second exit without a new enter fires nothing.
            if ( _isMouseEnterObj )
            {
                _isMouseEnterObj = false;
                DoTriggerExitEvent();
            }
        }
        #endregion

        /// <summary>
        /// If the params hold a PPTState that parses as an integer, the event runs only when it
        /// equals PPTStateManager.Instance.CurState cast to int. A missing or non-numeric state
        /// does not filter anything out.
        /// </summary>
        protected virtual void DoEvent(EventData data)
        {
            if (null != data.param)
            {
                string pptState;
                if (data.param.TryGetValue(EventParamKey.PPTState, out pptState))
                {
                    int st;
                    if (int.TryParse(pptState, out st))
                    {
                        if (st != (int)PPTStateManager.Instance.CurState)
                            return;
                    }
                }
            }
            // Dispatches on exact, case-sensitive strings; any other doEventType does nothing.
            switch(data.doEventType)
            {
                case "LoadUI":
                    DoLoadUIEvent(data.param);
                    break;
                case "Class":
                    DoCreateClass(data.param);
                    break;
                default:
                  break;
            }
        }

        /// <summary>
        /// The DlgName value is a type name. It is looked up in the assembly named by the Assembly
        /// param, or otherwise with Type.GetType, which for a name without assembly qualification
        /// searches only the calling assembly and the core library.
        /// </summary>
        private void DoLoadUIEvent(Dictionary<string, string> eventParams)
        {
            if (null == eventParams)
            {
                LogHelper.Log("** Event **  Can't execute event, because event param is null.", LogHelper.LogType.Warning);
                return;
            }

            string partName;
            if (eventParams.TryGetValue(EventParamKey.DlgName, out partName))
            {
                System.Type t = null;

                var assembly = GetAssembly(eventParams);
                if (null == assembly)
                {
                    t = System.Type.GetType(partName);
                }
                else
                {
                    t = assembly.GetType(partName);
                }

                if (null == t)
                {
                    LogHelper.Log("** Event **  Can't get dlg type. type is " + partName, LogHelper.LogType.Warning);
                    return;
                }

                // The opened dialog instance becomes the target of the Method param.
                DlgBase dlgbase = UIManager.Instance.Open(t);
                if (null == dlgbase)
                {
                    LogHelper.Log("** Event **  Can't open dlg. type is " + partName, LogHelper.LogType.Warning);
                    return;
                }
                InvokeMethod(eventParams, dlgbase);
            }
            else
            {
                LogHelper.Log("** Event **  Can't get dlg name.", LogHelper.LogType.Warning);
            }
        }

        /// <summary>
        /// Same type lookup as DoLoadUIEvent, but using the Class key. Activator.CreateInstance
        /// uses the type's public parameterless constructor.
        /// </summary>
        private void DoCreateClass(Dictionary<string, string> eventParams)
        {
            if (null == eventParams)
            {
                LogHelper.Log("** Event **  Can't execute event, because event param is null.", LogHelper.LogType.Warning);
                return;
            }

            string className;
            if (eventParams.TryGetValue(EventParamKey.Class, out className))
            {
                System.Type t = null;

                var assembly = GetAssembly(eventParams);
                if (null == assembly)
                {
                    t = System.Type.GetType(className);
                }
                else
                {
                    t = assembly.GetType(className);
                }

                if (null == t)
                {
                    LogHelper.Log("** Event **  Can't get instance type. type is " + className, LogHelper.LogType.Warning);
                    return;
                }

                var obj = System.Activator.CreateInstance(t);
                if (null == obj)
                {
                    LogHelper.Log("** Event **  Can't create instance. type is " + className, LogHelper.LogType.Warning);
                    return;
                }
                InvokeMethod(eventParams, obj);
            }
            else
            {
                LogHelper.Log("** Event **  Can't get dlg name.", LogHelper.LogType.Warning);
            }
        }

        /// <summary>
        /// The Method value has the form name;arg;arg. Example: "Show;a;b" calls a public
        /// Show(GameObject, string, string) with this game object, "a" and "b". Plain "Show" calls
        /// Show(GameObject). If no method matches that exact signature, it logs a warning and calls
        /// nothing.
        /// </summary>
        private void InvokeMethod(Dictionary<string, string> eventParams, object classObj)
        {
            if (null == eventParams || null == classObj)
                return;

            string method;
            if (eventParams.TryGetValue(EventParamKey.Method, out method))
            {
                var mds = method.Split(';');
                if (mds.Length == 0)
                    return;

                var methodName = mds[0];
                var objs = new object[mds.Length > 1 ? mds.Length : 1];
                var tys = mds.Length > 1 ? new System.Type[mds.Length] : new System.Type[1];
                // Slot 0 always holds the listener's game object; the split parts after the name
                // fill slots 1 and up as strings.
                objs[0] = this.gameObject;
                tys[0] = typeof(GameObject);
                for (int i = 1; i < mds.Length; ++i)
                {
                    objs[i] = mds[i];
                    tys[i] = typeof(string);
                }

                var mi = null == tys ?  classObj.GetType().GetMethod(methodName) : classObj.GetType().GetMethod(methodName, tys);
                if (null == mi)
                {
                    LogHelper.Log("** Event **  Can't invoke method. " + method, LogHelper.LogType.Warning);
                    return;
                }
                
                mi.Invoke(classObj, objs);
            }
        }

        /// <summary>
        /// Compares the simple name of each loaded assembly with the Assembly param; the first
        /// match wins. Returns null when the key is missing or nothing matches, which sends callers
        /// to Type.GetType.
        /// </summary>
        private Assembly GetAssembly(Dictionary<string, string> eventParams)
        {
            Assembly retAssembly = null;
            string customAssemblyName = null;
            if (eventParams.TryGetValue(EventParamKey.Assembly, out customAssemblyName))
            {
                Assembly[] allAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();

                for (int i = 0; i < allAssemblies.Length; i++)
                {
                    AssemblyName an = allAssemblies[i].GetName();

                    if (an.Name == customAssemblyName)
                    {
                        retAssembly = allAssemblies[i];
                        break;
                    }
                }
            }

            return retAssembly;
        }

        /// <summary>
        /// True if any UI raycast hit under the pointer lies on LayerId.UI; an empty result gives
        /// false.
        /// </summary>
        private bool IsHoverUI()
        {
            List<RaycastResult> uiRaycastResults = Tools.GetPointerOverUIObject();
            bool isHoverInEditor = false;
            for (int i = 0; i < uiRaycastResults.Count; ++i)
            {
                if (uiRaycastResults[i].gameObject.layer == LayerId.UI)
                {
                    isHoverInEditor = true;
                    break;
                }
            }
            return isHoverInEditor;
        }
        #endregion
    }
}
