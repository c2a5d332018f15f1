/*
 * Shows a small modal menu with two choices that apply a stored foreground decoration to the
 * current page or to every page. A caller sets the decoration with SetData and places the menu
 * beside a rectangle with SetPosByRect. Either button shows a loading dialog, closes the menu and
 * hands the decoration to the foreground control. The menu also closes when the state machine
 * enters Play, and it listens for right-button presses while open.
 */
using PriviZo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Autofac;
using SylaTec;
using PriviZo.Statistic;
using GalroRo;
using PriviZo.InputEvent;

namespace EltaTix
{
    //更多按钮弹出来的菜单
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmoreapplyforeground.ab")]
    internal partial class DlgMoreApplyForeground : DlgFocusable,IModal
    {
        private Text _txtApplyCurr;
        private Text _txtApplyAll;
        private RectTransform _itemsPanel;
        private ForegroundControl _foregroundControl;
        /// <summary>
        /// Decoration to apply. SetData must run before a button is clicked, because both handlers
        /// read its resource id for statistics.
        /// </summary>
        private ForegroundComponent.ForegroundDecoration _foreground;
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _itemsPanel = GetComponent<RectTransform>();



            var btnApplyCurrForeground = transform.FindDeepChildComponent<Button>("BtnApplyCurr", true);
            btnApplyCurrForeground.onClick.AddListener(OnBtnApplyForegroundClick);
            _txtApplyCurr = transform.FindDeepChildComponent<Text>("BtnApplyCurr/Text",true);

            var btnApplyAllForeground = transform.FindDeepChildComponent<Button>("BtnApplyAll", true);
            btnApplyAllForeground.onClick.AddListener(OnBtnApplyAllForegroundClick);
            _txtApplyAll = transform.FindDeepChildComponent<Text>("BtnApplyAll/Text",true);

            // This subscription, the modal registration and the mouse listener below are all
            // removed again in OnExit.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            RegisterModal();

            _foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();

            // 添加鼠标点击事件监听，如果检测到非当前视图非相机的点击事件则隐藏菜单
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseEvent);
        }

        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UnregisterModal();
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseEvent);
        }

        /// <summary>
        /// The loading dialog appears and the menu closes before the apply call starts.
        /// </summary>
        private void OnBtnApplyForegroundClick()
        {
            DlgLoadingForeground.OpenLoading(MultiLanguageDef.Foreground_Loading);
            CloseSelf();
            _foregroundControl.ApplyCurrentPage(_foreground);
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_ApplyForegoundToCurrentPage), new Dictionary<string, string>() { { "BackId", _foreground.Data.resourceId } });
        }

        private void OnBtnApplyAllForegroundClick()
        {
            DlgLoadingForeground.OpenLoading(MultiLanguageDef.Foreground_Loading);
            CloseSelf();
            _foregroundControl.ApplyAllPage(_foreground);
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_ApplyForegoundToAllPage), new Dictionary<string, string>() { { "BackId", _foreground.Data.resourceId } });
        }

        /// <summary>
        /// Only a switch into Play closes the menu; None, Edit and other states leave it open.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Edit:
                    break;
                default:
                    break;
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
        }

        private void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }

        public void SetData(ForegroundComponent.ForegroundDecoration data)
        {
            _foreground = data;
        }

        /// <summary>
        /// Anchors the menu at the rectangle's bottom-left corner, converted to rounded screen
        /// pixels. Subtracting the screen height turns y into a negative offset counted down from
        /// the top edge: y 300 on a 1080-pixel screen gives -780.
        /// </summary>
        public void SetPosByRect(RectTransform rect)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector3 p = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera,corners[0]);
            p.x = Mathf.RoundToInt(p.x);
            p.y = Mathf.RoundToInt(p.y) - Screen.height;
            _itemsPanel.anchoredPosition = p;
        }

      /// <summary>
      /// Called from OnEnter and paired with UnregisterModal in OnExit.
      /// </summary>
      public void RegisterModal()
      {
        ModalProxy.Instance.RegisterModal(this);
      }

      public void UnregisterModal()
      {
        ModalProxy.Instance.UnregisterModal(this);
      }
    }
}
