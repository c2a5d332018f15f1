/*
 * Shows one scene card in a selectable preview list: cover image, truncated title with a full-name
 * hover tip, 3D, default and downloaded flags, and a selection frame. Cover loading goes through
 * SceneResourceManager. Each completion is broadcast to every enabled card, and each card keeps
 * only the result whose id matches its current cover. Hover enlarges the card and shows the frame,
 * and while the pointer is in, SetData leaves that frame alone.
 */
using System;
using SylaTec;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public sealed class ScenePreviewItem : SelectedLoopItem<ScenePreviewData>, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Hover multiplies the Scale size by EnterScale and exit multiplies it by
        /// ExitScale/EnterScale, so with 1.05 and 1 the size returns to where it started.
        /// </summary>
        public float EnterScale = 1.05f;
        public float ExitScale  = 1f;

        private GameObject   _isDefualt;
        private GameObject   _downloaded;
        private GameObject   _frame;
        private GameObject   _noIcon;
        private RawImage     _icon;
        private Text         _title;
        private GameObject   _3DFlag;
        private RectTransform _scale;

        private bool         _pointIn;

        public event Action<string> OnShowTitleTips;

        protected  void Awake()
        {
            _scale     = transform.Find("Scale").GetComponent<RectTransform>();
            _frame     = _scale.Find("Frame").gameObject;
            _isDefualt = _scale.Find("FlagFrame/Default").gameObject;
            _downloaded = _scale.Find("FlagFrame/Downloaded").gameObject;
            _noIcon    = _scale.Find("NoIcon").gameObject;
            _icon      = TransformHelper.FindComponent<RawImage>(_scale,    "Icon");
            _title     = TransformHelper.FindComponent<Text>(transform,     "Title");
            _3DFlag    = transform.Find("Title/3D").gameObject;
            // The tip text is fetched through GetCurentSceneName when shown, so it follows the
            // current data and language.
            MouseHoverTip.AddMouseHoverTip(_title.gameObject, GetCurentSceneName, TextAnchor.MiddleCenter);
        }

        private string GetCurentSceneName()
        {
            return GetData()?.SceneData?.GetSceneName(MultiLanguageDef.CurrentLanguage);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _scale.sizeDelta *= EnterScale;
            _frame.SetActive(true);
            _pointIn           = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _scale.sizeDelta *= ExitScale / EnterScale;
            // After hover the frame stays visible only if the card's data is selected.
            _frame.SetActive(GetData().Selected);
            _pointIn           = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SceneResourceManager.Instance.OnLoadOnlineTextureCompleted += OnLoadOnlineTextureCompleteEvent;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            SceneResourceManager.Instance.OnLoadOnlineTextureCompleted -= OnLoadOnlineTextureCompleteEvent;
            // Clearing the texture makes the next SetData request the cover again, even when the
            // cover id is unchanged.
            _icon.texture                                   = null;
            _pointIn                                        = false;
        }

        public override void SetData(ScenePreviewData data)
        {
            if (data != null)
            {
                // Requests a load only when the cover differs from the previous data's or nothing
                // is shown yet. data.SceneData is read here, so it must be non-null.
                if (GetData()?.SceneData?.Cover != data.SceneData.Cover || _icon.texture == null)
                {
                    _noIcon.SetActive(true);
                    _icon.gameObject.SetActive(false);
                    SceneResourceManager.Instance.LoadOnlineTexture(data.SceneData.Cover);
                }

                base.SetData(data);
                string sceneName = data.SceneData.GetSceneName(MultiLanguageDef.CurrentLanguage);
                string temp      = LimitStringHelper.SplitNameByUTF8(data.SceneData.GetSceneName(MultiLanguageDef.CurrentLanguage), 12);
                //供 MouseHoverTip 使用，是否显示tip
                if (sceneName != temp)
                {
                    temp += "...";
                }
                _title.text   = temp;
                _3DFlag.SetActive(data.SceneData.Is3DScene);
                // A default scene shows only the default flag, never the downloaded one.
                _downloaded.SetActive(!data.SceneData.Default && data.SceneData.Local);
                _isDefualt.SetActive(data.SceneData.Default);

                // While hovered the frame stays on, so a selection change shows only after the
                // pointer leaves.
                if (!_pointIn)
                {
                    _frame.SetActive(data.Selected);
                }
            }
        }

        private void OnLoadOnlineTextureCompleteEvent(string id, Texture texture)
        {   
            // Every card receives every completion, so the id check stops a late or foreign
            // texture from replacing this card's cover. A null texture shows the no-icon
            // placeholder.
            if (GetData()?.SceneData?.Cover == id)
            {
                bool haveTexture = texture != null;
                _noIcon.SetActive(!haveTexture);
                _icon.gameObject.SetActive(haveTexture);
             
                _icon.texture = texture;
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                var data = GetData();
                // Clicking an already selected card does nothing. Otherwise the base handles the
                // selection, and the click is logged with the scene name when there is one.
                if (data?.Selected != true)
                {
                    base.OnPointerClick(eventData);
                    var name = data?.SceneData?.Name;
                    if (!string.IsNullOrEmpty(name))
                    {
                        StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Preview_Thumbnail), new System.Collections.Generic.Dictionary<string, string>() { { "SceneName", name } });
                    }
                }
            }
        }
    }
}
