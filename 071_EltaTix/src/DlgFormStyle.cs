/*
 * Popup that lists form styles, one FormStyleItem per config, cloned from a hidden template row.
 * OnEnter finds the container and template, subscribes to PPT state transitions and registers as a
 * modal; OnExit undoes both. Set uses the fields found in OnEnter, so it must come afterwards: it
 * positions the container, builds and highlights the items and registers horizontal adaptation.
 * Each item's preview, cancel-preview and click events are relayed to the public callbacks, and a
 * selection or any state transition closes the dialog through UIManager.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EltaTix.UI.ScreenAdapt;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgformstyle.ab")]
    internal class DlgFormStyle : DlgModelBase, IModal
    {
        public System.Action<PriviZo.Form.FormStyle> onPreview;
        public System.Action<PriviZo.Form.FormStyle> onCancelPreview;
        public System.Action<PriviZo.Form.FormStyle> onSelect;
        private List<FormStyleItem> _styleItems = new List<FormStyleItem>();

        private RectTransform _containerRT;
        private GameObject _itemPrefab;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;

            _containerRT = transform.Find("Container") as RectTransform;

            _itemPrefab = _containerRT.Find("Scroll View/Viewport/Content/StylePrefab").gameObject;
            // The template stays inactive; each clone is activated and placed under the same
            // parent.
            _itemPrefab.SetActive(false);

            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();

            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UnregisterModal();
        }

        public void Set(Vector2 anchorPosition, List<PriviZo.Form.FormStyle> configs, string defaultStyleId)
        {
            // The anchor position is rounded to whole units before it is applied.
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;



            // Items are appended to _styleItems on every call; earlier ones are not removed.
            if (configs != null && _itemPrefab != null)
            {
                for (int i = 0; i < configs.Count; i++)
                {
                    GameObject itemObj = Object.Instantiate(_itemPrefab) as GameObject;
                    itemObj.gameObject.SetActive(true);
                    itemObj.transform.SetParent(_itemPrefab.transform.parent, false);
                    FormStyleItem item = itemObj.AddComponent<FormStyleItem>();
                    item.onPreview.AddListener(OnPreview);
                    item.onCancelPreview.AddListener(OnCancelPreview);
                    item.onClick.AddListener(OnSelect);
                    item.SetItem(configs[i]);
                    item.HighLight(defaultStyleId);
                    _styleItems.Add(item);
                }
            }

            RegeistHoriAdpt();
        }
        public void OnPreview(PriviZo.Form.FormStyle value)
        {
            onPreview?.Invoke(value);
        }

        public void OnCancelPreview(PriviZo.Form.FormStyle value)
        {
            onCancelPreview?.Invoke(value);
        }

        public void OnSelect(PriviZo.Form.FormStyle value)
        {
            // The dialog is closed before onSelect is invoked with the chosen style.
            CloseSelf();
            onSelect?.Invoke(value);
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            CloseSelf();
        }

        private void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        #region 横竖屏适配 
        /// <summary>
        /// Adds a HoriAdaptGroup to the dialog and a HoriAdaptDropDownList to the container. Its
        /// left padding is the container's current x, so this runs after Set has placed it. Minimum
        /// width 300 and right padding 78 + 228 are scaled by ScaleRatio; at a ratio of 1.5 they
        /// become 450 and 459.
        /// </summary>
        public void RegeistHoriAdpt()
        {
            HoriAdaptGroup horiAdaptGroup = transform.AddComponent<HoriAdaptGroup>();
            HoriAdaptDropDownList monitor = _containerRT.gameObject.AddComponent<HoriAdaptDropDownList>();
            monitor.group = horiAdaptGroup;
            monitor.priorityLevel = 1;
            monitor.minWidth = SylaTec.ScreenResolutionHelper.ScaleRatio * 300;
            monitor.leftPadding = _containerRT.anchoredPosition.x;
            monitor.rightPadding = SylaTec.ScreenResolutionHelper.ScaleRatio * (78 + 228);
            monitor.Register();
        }
        #endregion
    }
}
