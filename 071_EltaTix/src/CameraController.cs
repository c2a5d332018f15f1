/*
 * Turns right-button drags outside the UI into an orbit camera move, and updates every registered
 * camera component once per frame. A right press starts a coroutine that watches the pointer. A
 * quick drag enables the RPG camera on the current page root. LateUpdate picks up the release,
 * which disables and resets that camera. closeMoving then clears IsRun one frame later. Initialize
 * must run before the other members, because it registers the input listeners and the RPG camera
 * component that they look up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PriviZo.Statistic;
using PriviZo.InputEvent;
using EltaTix;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;

namespace EltaTix
{
    public class CameraController : MonoSingleton<CameraController>
    {
        Task _mouseButtonPressedTask = null;
        /// <summary>
        /// Keyed by camera type, so a second Initialize call throws when it adds TYPE_RPGCAM again.
        /// </summary>
        private Dictionary<CameraType, ICamComponent> _camSDKSet = new Dictionary<CameraType, ICamComponent>();
        private bool bPush = false;
        private bool _isInited = false;
        private bool isRun = false;

        public Dictionary<CameraType, ICamComponent> CamSDKSet
        {
            get { return _camSDKSet; }
        }

        public bool IsInited
        {
            get { return _isInited; }
            set { _isInited = value; }
        }

        public bool IsRun
        {
            get { return isRun; }
            set { isRun = value; }
        }

        /// <summary>
        /// Leaves IsInited false, and MouseButtonPressedMoving exits at once until a caller sets
        /// IsInited to true.
        /// </summary>
        public void Initialize()
        {
            _isInited = false;

            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnRightMouseButtonDown);

            KeyboardInputControl.Instance.AddResponseKeyboardTarget(OnKeyboardEventListen);

            var configFile = Application.streamingAssetsPath + "/Config/Camera/RGBCameraConfig.json";

            var rgbCam = new RPGCameraComponent();
            rgbCam.Init(configFile);
            _camSDKSet.Add(CameraType.TYPE_RPGCAM, rgbCam);
        }

        public void Release()
        {
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnRightMouseButtonDown);

            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(OnKeyboardEventListen);

            if (_camSDKSet != null)
                _camSDKSet.Clear();
        }
        
        /// <summary>
        /// A missed mouse-up event is also covered: while IsRun is true and the button is not held,
        /// the release path runs. It can run on consecutive frames until closeMoving clears IsRun.
        /// </summary>
        void LateUpdate()
        {
            if (_camSDKSet != null)
            {
                foreach (CameraType type in _camSDKSet.Keys)
                {
                    _camSDKSet[type].Update();
                }
            }

            if (Input.GetMouseButtonUp(1) || (isRun == true && Input.GetMouseButton(1) == false))
                OnRightMouseButtonUp(new MouseManager.ResonseInfo());
        }

        void OnDestroy()
        {
            Release();
        }

        /// <summary>
        /// Calling this with a null target and both flags false is how the other handlers switch
        /// orbiting off. Each call also rebinds the component to the main camera's GameObject.
        /// </summary>
        public void EnableRPGCam(GameObject target, bool bRotEnable, bool bScrollEnable)
        {
            if (_camSDKSet == null ||
                _camSDKSet.ContainsKey(CameraType.TYPE_RPGCAM) == false)
                return;

            (_camSDKSet[CameraType.TYPE_RPGCAM] as RPGCameraComponent).bEnableRotate = bRotEnable;
            (_camSDKSet[CameraType.TYPE_RPGCAM] as RPGCameraComponent).bEnableScroll = bScrollEnable;

            (_camSDKSet[CameraType.TYPE_RPGCAM] as RPGCameraComponent).GObj = CameraManager.MainCamera.gameObject;
            (_camSDKSet[CameraType.TYPE_RPGCAM] as RPGCameraComponent).SetTarget(target);
        }

        /// <summary>
        /// The position reset only happens when a press task was started, so releases that began
        /// over UI leave the camera where it is.
        /// </summary>
        void OnRightMouseButtonUp(MouseManager.ResonseInfo eventinfo)
        {
            EnableRPGCam(null, false, false);

            if (_mouseButtonPressedTask != null)
            {
                _mouseButtonPressedTask.Stop();

                if (_camSDKSet != null &&
                    _camSDKSet.ContainsKey(CameraType.TYPE_RPGCAM))
                    (_camSDKSet[CameraType.TYPE_RPGCAM] as RPGCameraComponent).ResetPos();
            }

            Task.CreateTask(closeMoving(), true);
        }

        /// <summary>
        /// A null objTarget gives a null layer, which is not equal to LayerId.UI, so presses on
        /// empty space still start the drag watch.
        /// </summary>
        void OnRightMouseButtonDown(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.objTarget?.layer != LayerId.UI)
                _mouseButtonPressedTask = Task.CreateTask(MouseButtonPressedMoving(Input.mousePosition, 1.0f), true);
        }

        /// <summary>
        /// Only a Ctrl key-up while bPush is set acts; it turns the orbit camera off and resets its
        /// position, like a right-button release.
        /// </summary>
        private void OnKeyboardEventListen(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                if (eventinfo.isKeyUp)
                {
                    if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Ctrl, eventinfo) &&
                        bPush)
                    {
                        bPush = false;
                        EnableRPGCam(null, false, false);
                        if (_camSDKSet != null &&
                            _camSDKSet.ContainsKey(CameraType.TYPE_RPGCAM))
                            (_camSDKSet[CameraType.TYPE_RPGCAM] as RPGCameraComponent).ResetPos();
                    }
                }
            }
        }

        /// <summary>
        /// Waits one frame and then to that frame's end before clearing IsRun, so other code
        /// reading IsRun during the release frame still sees the drag as active.
        /// </summary>
        IEnumerator closeMoving()
        {
            yield return null;
            yield return new WaitForEndOfFrame();

            isRun = false;
        }

        IEnumerator MouseButtonPressedMoving(Vector3 mousePosition, float time)
        {
            if (_isInited == false)
                yield break;

            float move = (Input.mousePosition - mousePosition).magnitude;

            float deltaTime = 0;
            // Loops until the pointer is 100 pixels from where it was pressed or the time runs
            // out. For example, a 150-pixel move after 0.3 s ends the loop with deltaTime 0.3.
            while (move < 100.0f && deltaTime < time)
            {
                deltaTime += Time.deltaTime;
                move = (Input.mousePosition - mousePosition).magnitude;

                yield return null;
            }

            // True only when the loop ended because of movement. Holding still for the full second
            // gives deltaTime of at least 1, so no orbit starts.
            if (deltaTime < 1.0f)
            {
                isRun = true;

                if (UIManager.Instance.GetExistDlg<DlgContextMenu>() != null)
                    UIManager.Instance.Close<DlgContextMenu>();
                if (UIManager.Instance.GetExistDlg<DlgTextShortcutTool>() != null)
                    UIManager.Instance.Close<DlgTextShortcutTool>();

                EnableRPGCam(GalroRo.FileManager.Instance.CurrentFile?.CurrentPage.Root, true, false);
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MainStageArea_SwitchView]);
            }
        }
    }
}
