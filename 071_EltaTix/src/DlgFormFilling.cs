/*
 * Shows a modal popup with three rows of fill choices: solid colors, gradients and textures. Each
 * row reports typed preview, cancel-preview and select events, and this class turns them into a
 * single FillingData event for the caller. OnEnter builds the three groups from child transforms,
 * wires their callbacks, subscribes to page-state changes and registers as modal. OnExit removes
 * the subscription and the registration. Set must run after OnEnter, because it positions the
 * container, highlights the current fill and stacks the groups. Selecting an item or any
 * page-state transition closes the dialog through UIManager.
 */
namespace EltaTix
{
    using SylaTec;
    using PriviZo.Form;
    using System;
    using UnityEngine;

    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgformfilling.ab")]
    internal class DlgFormFilling : DlgBase, IModal
    {
        /// <summary>
        /// 打开预览回调
        /// </summary>
        public Action<FillingData> onPreview;
        /// <summary>
        /// 取消预览回调
        /// </summary>
        public Action<FillingData> onCancelPreview;
        /// <summary>
        /// 选中回调
        /// </summary>
        public Action<FillingData> onSelect;

        /// <summary>
        /// The "Container" child. Set moves it and resizes it, and the three group roots are looked
        /// up beneath it.
        /// </summary>
        private RectTransform _containerRT;
        /// <summary>
        /// Created in OnEnter. Set reads each group's Root without a null check, so Set only works
        /// after OnEnter has run.
        /// </summary>
        private FormColorFillingGroup _colorFilling;
        private FormGradientFillingGroup _gradientFilling;
        private FormTextureFillingGroup _textureFilling;

        protected override void OnEnter()
        {
            base.OnEnter();

            this.IsAutoClose = true;
            
            _containerRT = this.transform.Find("Container") as RectTransform;

            // The callbacks are assigned after Init has built the items. Items call the group's
            // forwarders, which read these fields only when an event fires, so the later
            // assignment still reaches every item.
            _colorFilling = new FormColorFillingGroup();
            _colorFilling.Init(_containerRT.Find("ColorGroup") as RectTransform);
            _colorFilling.onCancelPreview = OnCancelPreviewColor;
            _colorFilling.onPreview = OnPreviewColor;
            _colorFilling.onSelect = OnSelectColor;

            _gradientFilling = new FormGradientFillingGroup();
            _gradientFilling.Init(_containerRT.Find("GraditenGroup") as RectTransform);
            _gradientFilling.onCancelPreview = OnCancelPreviewGradient;
            _gradientFilling.onPreview = OnPreviewGradient;
            _gradientFilling.onSelect = OnSelectGradient;

            _textureFilling = new FormTextureFillingGroup();
            _textureFilling.Init(_containerRT.Find("TextureGroup") as RectTransform);
            _textureFilling.onCancelPreview = OnCancelPreviewTexture;
            _textureFilling.onPreview = OnPreviewTexture;
            _textureFilling.onSelect = OnSelectTexture;

            // This subscription is removed again in OnExit. While it is active, any page state
            // transition closes the dialog.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            RegisterModal();
        }
        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UnregisterModal();
        }
        /// <summary>
        /// 设置默认参数
        /// </summary>
        /// <param name="anchorPosition"></param>
        /// <param name="defaultFilling"></param>
        public void Set(Vector2 anchorPosition, FillingData defaultFilling)
        {
            // The position is snapped to whole units, so (120.6, -40.2) becomes (121, -40).
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;

            // Only the group matching fillType is asked to highlight. None calls no group at all,
            // so item states are left as they were.
            switch (defaultFilling.fillType)
            {
                case FillingType.None:
                    break;
                case FillingType.Color:
                    _colorFilling?.Highlight(defaultFilling.color);
                    break;
                case FillingType.Gradient:
                    _gradientFilling?.Highlight(defaultFilling.gradient);
                    break;
                case FillingType.Texture:
                    _textureFilling?.Highlight(defaultFilling.texture);
                    break;
            }

            // Groups are stacked downward from a 2-unit top margin. With group heights 100, 60 and
            // 80, the roots land at y -2, -102 and -162.
            float totalHeight = 2f;
            _colorFilling.Root.anchoredPosition = new Vector2(0f, -totalHeight);
            totalHeight += _colorFilling.GetHeight();

            _gradientFilling.Root.anchoredPosition = new Vector2(0f, -totalHeight);
            totalHeight += _gradientFilling.GetHeight();

            _textureFilling.Root.anchoredPosition = new Vector2(0f, -totalHeight);
            totalHeight += _textureFilling.GetHeight();

            // A matching 2-unit bottom margin is added, so in that example the container becomes
            // 2+100+60+80+2 = 244 high.
            totalHeight += 2f;
            _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalHeight);
        }
        /// <summary>
        /// Color预览
        /// </summary>
        /// <param name="value"></param>
        private void OnPreviewColor(Color32 value)
        {
            // Each wrapper fills only the field that matches its type. The other fields keep their
            // default values.
            onPreview?.Invoke(new FillingData() { fillType = FillingType.Color,color = value });
        }
        /// <summary>
        /// Color取消预览
        /// </summary>
        /// <param name="value"></param>
        private void OnCancelPreviewColor(Color32 value)
        {
            onCancelPreview?.Invoke(new FillingData() { fillType = FillingType.Color, color = value });
        }
        /// <summary>
        /// Color选中
        /// </summary>
        /// <param name="value"></param>
        private void OnSelectColor(Color32 value)
        {
            // The dialog is closed before onSelect runs, so the listener is notified after
            // UIManager.Close has been called on this dialog.
            CloseSelf();
            onSelect?.Invoke(new FillingData() { fillType = FillingType.Color, color = value });
        }
        /// <summary>
        /// Gradient预览
        /// </summary>
        /// <param name="value"></param>
        private void OnPreviewGradient(PriviZo.Form.GradientColor value)
        {
            onPreview?.Invoke(new FillingData() { fillType = FillingType.Gradient, gradient = value });
        }
        /// <summary>
        /// Gradient取消预览
        /// </summary>
        /// <param name="value"></param>
        private void OnCancelPreviewGradient(PriviZo.Form.GradientColor value)
        {
            onCancelPreview?.Invoke(new FillingData() { fillType = FillingType.Gradient, gradient = value });
        }
        /// <summary>
        /// Gradient选中
        /// </summary>
        /// <param name="value"></param>
        private void OnSelectGradient(PriviZo.Form.GradientColor value)
        {
            CloseSelf();
            onSelect?.Invoke(new FillingData() { fillType = FillingType.Gradient, gradient = value });
        }
        /// <summary>
        /// Texture预览
        /// </summary>
        /// <param name="value"></param>
        private void OnPreviewTexture(FillingTexture value)
        {
            onPreview?.Invoke(new FillingData() { fillType = FillingType.Texture, texture = value });
        }
        /// <summary>
        /// Texture取消预览
        /// </summary>
        /// <param name="value"></param>
        private void OnCancelPreviewTexture(FillingTexture value)
        {
            onCancelPreview?.Invoke(new FillingData() { fillType = FillingType.Texture, texture = value });
        }
        /// <summary>
        /// Texture选中
        /// </summary>
        /// <param name="value"></param>
        private void OnSelectTexture(FillingTexture value)
        {
            CloseSelf();
            onSelect?.Invoke(new FillingData() { fillType = FillingType.Texture, texture = value });
        }
        /// <summary>
        /// 页面状态发生改变响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Any page state change, whatever its arguments, dismisses the popup without a
            // selection.
            CloseSelf();
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }
        /// <summary>
        /// fillType tells which one of color, gradient or texture carries the value. The other
        /// fields stay at their defaults.
        /// </summary>
        public struct FillingData
        {
            public FillingType fillType;
            public Color32 color;
            public PriviZo.Form.GradientColor gradient;
            public FillingTexture texture;
            public float alpha;
        }

        #region 模态相关

        /// <summary>
        /// RegisterModal is called at the end of OnEnter and UnregisterModal in OnExit, so the two
        /// calls pair with the dialog's lifetime.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }
        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        #endregion

    }
}
