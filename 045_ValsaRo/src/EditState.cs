/*
 * An FSM state for editing: entering opens the main dialog, docks a page view when the current
 * file has pages, blanks and reshapes the main camera and forces portrait; leaving closes the
 * dialog and restores the camera.
 */
using GalroRo;
using SylaTec;
using UnityEngine;
using UIManager = ValsaRo.BaseUIManager;

namespace ValsaRo
{
    public class EditState : FSMState
    {
        private int _oriMainCamCullingMask;

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();

            DlgMain dlgMain = UIManager.Instance.Open<DlgMain>();
            if (dlgMain != null)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0)
                {
                    DlgFilePageView dlgFilePageView = UIManager.Instance.Open<DlgFilePageView>();
                    dlgMain.AddDlgToMainContainer(dlgFilePageView);
                }
            }

            // Saved before it is zeroed so DoBeforeLeaving can put it back; a mask of 0 means the
            // main camera draws no layers while editing.
            _oriMainCamCullingMask = CameraManager.MainCamera.cullingMask;

            CameraManager.MainCamera.cullingMask = 0;
            float referticalRatio = (float)Screen.width / Screen.height;
            // A viewport band whose height is width/height, centred vertically, computed from the
            // screen size before the portrait switch: 1080x1920 gives y 0.21875 and height 0.5625.
            CameraManager.MainCamera.rect = new Rect(0, (1.0f - referticalRatio) * 0.5f, 1.0f, referticalRatio);

            Screen.orientation = ScreenOrientation.Portrait;
            if (PlatformUtility.IsAndroid)
            {
                AndroidStatusBar.dimmed = false;
                AndroidStatusBar.statusBarState = AndroidStatusBar.States.Visible;
                Screen.fullScreen = false;
            }

        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();

            UIManager.Instance.Close<DlgMain>();

            CameraManager.MainCamera.cullingMask = _oriMainCamCullingMask;
            CameraManager.MainCamera.rect = new Rect(0, 0, 1, 1);
        }
    }
}
