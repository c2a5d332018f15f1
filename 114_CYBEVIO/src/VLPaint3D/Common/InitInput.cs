/*
 * Wires GarraTec's input hooks to UnityEngine.Input and EventSystem, so code that calls through
 * GarraTec reads live Unity input. Init runs from Awake. Every hook except the mouse position is
 * attached with +=, so each further Init call, or each extra InitInput instance, adds another
 * handler. For hooks that return a value, the last handler added supplies the result.
 * mousePositionCallBack is assigned with = and is replaced each time.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLPaint3D.Common
{
    public class InitInput : MonoBehaviour
    {
        void Awake()
        {
            Init();
        }
        
        public void Init()
        {
            GarraTec.anyKeyCallBack += () => { return Input.anyKey; };
            GarraTec.getJoystickNames += () => { return Input.GetJoystickNames(); };
            GarraTec.resetInputAxes += () => { Input.ResetInputAxes(); };
            GarraTec.getMouseButtonUp += (value) => { return Input.GetMouseButtonUp(value); };
            GarraTec.getMouseButtonDown += (value) => { return Input.GetMouseButtonDown(value); };
            GarraTec.getMouseButton += (value) => { return Input.GetMouseButton(value); };
            // These three button hooks convert their argument with Convert.ToInt32 and pass it to
            // the mouse-button queries. The value must therefore convert to a mouse-button index,
            // for example 0 or "1".
            GarraTec.getButtonUpCallBack += (value) => { return Input.GetMouseButtonUp(System.Convert.ToInt32(value)); };
            GarraTec.getButtonDownCallBack += (value) => { return Input.GetMouseButtonDown(System.Convert.ToInt32(value)); };
            GarraTec.getButtonCallBack += (value) => { return Input.GetMouseButton(System.Convert.ToInt32(value)); };
            GarraTec.getAxisRawCallBack += (value) => { return Input.GetAxisRaw(value); };
            GarraTec.getKeyByString += (value) => { return Input.GetKey(value); };
            GarraTec.anyKeyDownCallBack += () => { return Input.anyKeyDown; };
            GarraTec.getAxisCallBack += (value) => { return Input.GetAxis(value); };
            GarraTec.setCompositionCursorPos += (value) => { Input.compositionCursorPos = value; };
            // Plain assignment replaces any earlier mouse-position provider instead of adding to
            // it.
            GarraTec.mousePositionCallBack = () => { return Input.mousePosition; };
            GarraTec.compositionStringCallBack += () => { return Input.compositionString; };
            GarraTec.inputStringCallBack += () => { return Input.inputString; };
            GarraTec.getCompositionCursorPos += () => { return Input.compositionCursorPos; };
            GarraTec.touchCountCallBack += () => { return Input.touchCount; };
            GarraTec.touchesCallBack += () => { return Input.touches; };
            GarraTec.touchPositionCallBack += (index) => { return Input.GetTouch(index).position; };
            GarraTec.mousePresentCallBack += () => { return Input.mousePresent; };
            GarraTec.touchSupportedCallBack += () => { return Input.touchSupported; };
            GarraTec.getMultiTouchEnabledCallBack += () => { return Input.multiTouchEnabled; };
            GarraTec.setMultiTouchEnabledCallBack += (value) => { Input.multiTouchEnabled = value; };
            GarraTec.isPointerOverUI += () => { return EventSystem.current.IsPointerOverGameObject(); };
            // The position argument is not used; the check reads EventSystem.current's own pointer
            // state, so it gives the same answer as isPointerOverUI.
            GarraTec.isPointerOverUIByVec3 += (position) =>
            {
                return EventSystem.current.IsPointerOverGameObject();
            };
        }
    }
}
