/*
 * Single shared holder for the current handle mode and for two TransformCtrlBase components, a
 * single control and a multi control. Teardown of either control calls the component's own
 * DestroyHandle and then destroys the component immediately, and ReleaseHandle also puts the mode
 * back to UpMove. SetPressNull arms OnNothingCtrl, so its next call clears both controls and
 * disarms itself.
 */
using UnityEngine;

namespace BasicOperation
{
    public class ToolTransformCtrl
    {
        #region Fields
        /// <summary>
        /// Mode values with explicit numbers, kept separate from TransformToolManager.HandleType.
        /// </summary>
        public enum HandleType
        {
            None = 0, 				// 无操作模式，只有移动和选择
            RotationAround = 1, 	// 旋转
            Scale = 2,				// 缩放
            Up = 3,					// 拉伸
            UpMove = 4,				// 移动
        }

        private TransformCtrlBase ctrlBase;
        private TransformCtrlBase mulCtrlBase;
        private static ToolTransformCtrl _instance = null;
        private bool isNullCtrl = false;
        private bool isLeftCtrl = true;
        /// <summary>
        /// Starting mode; ReleaseHandle returns to this value.
        /// </summary>
        private HandleType m_handleType = HandleType.UpMove;
        #endregion

        #region Property
        public HandleType CurrentHandleType
        {
            get { return m_handleType; }
        }

        public static ToolTransformCtrl Instance
        {
            get
            {
                // Created on first access and reused by every later call.
                return _instance ?? (_instance = new ToolTransformCtrl());
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 设置handle的类型，旋转，缩放，拉伸等
        /// </summary>
        /// <param name="type"></param>
        public void SetHanldeType(HandleType type)
        {
            m_handleType = type;
        }

        public void SetLeftCtrlEnable(bool isEnable)
        {
            isLeftCtrl = isEnable;
        }

        public void SetPressNull(bool isNull)
        {
            isNullCtrl = isNull;
        }

        public void OnChooseSceneObject(uint curId, uint newId)
        {
        }

        /// <summary>
        /// Acts only if SetPressNull(true) was called since the last run; the flag is cleared
        /// first, so a second call in a row does nothing.
        /// </summary>
        public void OnNothingCtrl()
        {
            if (isNullCtrl)
            {
                isNullCtrl = false;
                Instance.ReleaseHandle();
                Instance.DestoryMultiHandle();
            }
        }

        public void DestoryAllCtrl()
        {
            Instance.ReleaseHandle();
            Instance.DestoryMultiHandle();
        }

        public void AddMultiCtrl()
        {
        }

        public void EnableMultiCtrl(bool isEnable)
        {
        }

        private bool LeftCtrlKeyCode(uint curId, uint _id)
        {
            return false;
        }

        /// <summary>
        /// Hover test comes from the single control only; with no single control it is false.
        /// </summary>
        public bool IsMouseHover()
        {
            if (ctrlBase != null)
                return ctrlBase.IsMouseHover();
            return false;
        }

        /// <summary>
        /// The component's DestroyHandle runs before the component itself is destroyed, and the
        /// reference is then cleared so IsMouseHover and later teardown calls see no control.
        /// </summary>
        public void DestoryHandle()
        {
            if (ctrlBase != null)
            {
                ctrlBase.DestroyHandle();
                Object.DestroyImmediate(ctrlBase);
                ctrlBase = null;
            }
        }

        /// <summary>
        /// Besides destroying the single control, resets the mode so the next handle starts in
        /// UpMove.
        /// </summary>
        public void ReleaseHandle()
        {
            DestoryHandle();
            m_handleType = HandleType.UpMove;
        }

        public void DestoryMultiBounds()
        {
            if (mulCtrlBase != null)
            {
                mulCtrlBase.DestroyHandle();
                Object.DestroyImmediate(mulCtrlBase);
            }
        }

        public void DestoryMultiHandle()
        {
            if (mulCtrlBase != null)
            {
                mulCtrlBase.DestroyHandle();
                Object.DestroyImmediate(mulCtrlBase);
            }
        }

        /// <summary>
        /// Clears both controls but, unlike DestoryAllCtrl, does not reset the handle mode.
        /// </summary>
        public void DestoryAllHandle()
        {
            DestoryHandle();
            DestoryMultiHandle();
            EnableMultiCtrl(false);
        }
        #endregion
    }
}
