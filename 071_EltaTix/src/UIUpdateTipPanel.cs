/*
 * A modal dialog, loaded from the named asset bundle, that tells the user an update is available.
 * OnEnter finds three buttons by child name, wires them up and registers with ModalProxy; OnExit
 * unregisters. Every frame it moves itself to the last sibling to stay on top. The update and
 * detail buttons each call CheckUpdate with a different flag, log any exception, stop the app's
 * update-check timer and close the dialog. Cancel only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 更新通知界面
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgupdatetip.ab")]
    public class UIUpdateTipPanel : DlgModelBase, IModal
    {
        #region 变量

        private Button _btnCancel;
        private Button _btnUpdateNow;
        private Button _btnDetail;
        #endregion


        #region 继承
        protected override void OnEnter()
        {

            base.OnEnter();


            // Find returns null when a child name is missing, and GetComponent then throws, so the
            // prefab must contain all three buttons.
            _btnCancel = this.transform.Find("BtnCancel").GetComponent<Button>();
            _btnCancel.onClick.AddListener(OnCancelClick);

            _btnUpdateNow = this.transform.Find("BtnUpdateNow").GetComponent<Button>();
            _btnUpdateNow.onClick.AddListener(OnUpdateNowClick);
            _btnDetail = this.transform.Find("BtnDetail").GetComponent<Button>();
            _btnDetail.onClick.AddListener(OnDetailClick);
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            UnregisterModal();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Overridden with an empty body, so the base OnDisable does not run for this panel.
        /// </summary>
        protected override void OnDisable()
        {
        }

        private void Update()
        {
            // Logs every frame while the panel exists.
            Debug.Log("0316Update");
            //强制置顶
            this.transform.SetAsLastSibling();
        }
        #endregion

        #region 初始化
        public bool Init()
        {
            return true;
        }
        #endregion
        /// <summary>
        /// 我知道了
        /// </summary>
        private void OnCancelClick()
        {
            Debug.Log("OnCancelClick");
            UIManager.Instance.Close(this);

            Debug.Log("End OnCancelClick");
        }

        /// <summary>
        /// 立即更新
        /// </summary>
        private void OnUpdateNowClick()
        {
            try
            {
                // Caught and logged, so the timer stop and the close below still run after a
                // failed check.
                PriviZo.Update.UpdateManager.Instance.CheckUpdate(true);
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e);
            }
            AppManager.stopCheckUpdateTimer();
            UIManager.Instance.Close(this);
        }

        private void OnDetailClick()
        {
            try
            {
                PriviZo.Update.UpdateManager.Instance.CheckUpdate(false);
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e);
            }
            AppManager.stopCheckUpdateTimer();
            UIManager.Instance.Close(this);
        }
        #region IModal 接口 实现
        /// <summary>
        /// 注册Modal
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        /// <summary>
        /// 注销Modal
        /// </summary>
        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion

        /// <summary>
        /// 设置语言
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            
        }
    }
}
