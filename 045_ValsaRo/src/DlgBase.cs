/*
 * Serves as the base MonoBehaviour for dialogs that BaseUIManager manages. Awake runs OnEnter,
 * which subscribes to language changes so subclasses can refresh their text in SetLanguage.
 * OnDestroy runs OnExit, which unsubscribes, invokes onExitAction with the dialog and unloads
 * unused assets, and then asks the manager to unregister the dialog. The base OnEnter and OnExit
 * hold the matching subscribe and unsubscribe pair, so overrides that skip them leave it
 * unbalanced.
 */
using System;
using MultiLanguage;
using UnityEngine;
using UIManager = ValsaRo.BaseUIManager;

namespace ValsaRo
{
    /// <summary>
    /// 界面基类
    /// </summary>
    public class DlgBase : MonoBehaviour
    {
        #region 基类成员
        /// <summary>
        /// 是否自动关闭
        /// </summary>
        private bool isAutoClose = false;
        /// <summary>
        /// 是否有友元界面
        /// </summary>
        private bool haveFriendDlgs = false;

        protected GameObject BindObj = null;

        /// <summary>
        /// 是否自动关闭
        /// </summary>
        protected bool IsAutoClose
        {
            get { return isAutoClose; }
            set { isAutoClose = value; }
        }

        /// <summary>
        /// 是否可以带有友元界面
        /// </summary>
        protected bool HaveFriendDlgs
        {
            get { return haveFriendDlgs; }
            set { haveFriendDlgs = value; }
        }

        /// <summary>
        /// Invoked from OnExit with this dialog, so it fires while the object is being destroyed.
        /// </summary>
        public Action<DlgBase> onExitAction = null;
        #endregion

        /// <summary>
        /// Awake runs once per object, so the language subscription is made only once even when the
        /// dialog is hidden and shown many times.
        /// </summary>
        private void Awake()
        {
            OnEnter();
        }

        // Use this for initialization
        protected virtual void Start()
        {
        }

        /// <summary>
        /// Covers dialogs destroyed directly as well as those destroyed through the manager.
        /// Close(this) drops any remaining registry entry; if the manager started the destruction,
        /// the entry is already gone.
        /// </summary>
        private void OnDestroy()
        {
            OnExit();
            UIManager.Instance.Close(this);
        }

        protected virtual void OnEnable()
        {

        }

        protected virtual void OnDisable()
        {

        }

        #region 界面封装的基本接口
        /// <summary>
        /// 界面打开执行的内容
        /// </summary>
        protected virtual void OnEnter()
        {
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
        }

        /// <summary>
        /// 界面关闭时执行的内容
        /// </summary>
        protected virtual void OnExit()
        {
            MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;

            onExitAction?.Invoke(this);

            //关闭UI后卸载内存
            SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
        }

        #endregion
        #region 界面通用接口
        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            SetLanguage();
        }

        /// <summary>
        /// 计算edit对象在屏幕上的位置 
        /// </summary>
        /// <returns></returns>
        public virtual Vector2[] GetScreenCorners()
        {
            // Returns null when the transform is not a RectTransform. Otherwise it returns four
            // screen points, in the order GetWorldCorners fills them, projected with the UI
            // camera.
            Vector2[] Corners = null;
            RectTransform re = this.transform as RectTransform;
            if (re != null)
            {
                Corners = new Vector2[4];
                //获取左下右上四个点的位置
                Vector3[] wordlCorners = new Vector3[4];
                re.GetWorldCorners(wordlCorners);
                for (int i = 0; i < wordlCorners.Length; i++)
                {
                    Vector2 screenpos = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, wordlCorners[i]);
                    Corners[i] = screenpos;
                }
            }
            return Corners;
        }

        private void OnBindGameObjectHide()
        {
            UIManager.Instance.Close(this);
        }
        #endregion


        protected virtual void SetLanguage()
        {
        }
    }
}
