/*
 * Shows one numbered thumbnail whose icon is loaded through OnLoadOnlineTexture, with white and
 * yellow frames marking selection. SetData shows a placeholder and asks subscribers for the icon,
 * passing SetIcon as the callback. SetIcon keeps only a texture whose id matches the current data.
 * When the network comes back while no icon is shown, the load is requested again.
 */
using System;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PriviZo.NetMonitor;
using PriviZo.Statistic;

namespace EltaTix
{
    public sealed class SceneThumbnailItem : SelectedLoopItem<SceneThumbnailData>, IPointerEnterHandler, IPointerExitHandler
    {
        public event Action<string, Action<string, Texture>> OnLoadOnlineTexture;

        private GameObject _noIcon;
        private RawImage _icon;
        private Text _index;
        private GameObject _whiteFrame;
        private GameObject _yellowFrame;

        private bool _pointIn;

        protected void Awake()
        {
            _icon = TransformHelper.FindComponent<RawImage>(transform, "Thumb");
            _index = TransformHelper.FindComponent<Text>(transform, "IndexBg/Index");
            _noIcon = transform.Find("NoIcon").gameObject;
            _whiteFrame = transform.Find("Icon").gameObject;
            _yellowFrame = transform.Find("Checkmark").gameObject;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            NetMonitorSingleton.Instance.OnNetChanged += OnNetChangedEevnt;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Drops the texture and hover state so that a reused item starts without the old image
            // or hover.
            _icon.texture = null;
            _pointIn = false;
            NetMonitorSingleton.Instance.OnNetChanged -= OnNetChangedEevnt;
        }

        private void OnNetChangedEevnt(bool has)
        {
            if (has && !_icon.gameObject.activeSelf)
            {
                OnLoadOnlineTexture?.Invoke(GetData()?.Icon, SetIcon);
            }
        }

        public override void SetData(SceneThumbnailData data)
        {
            if (data != null)
            {
                base.SetData(data);

                // Index is zero-based, while the label counts from 1.
                _index.text = (data.Index + 1).ToString();
                if (!_pointIn)
                {
                    SetSelected(data.Selected);
                }

                _noIcon.SetActive(true);
                _icon.gameObject.SetActive(false);
                // A subscriber answers by calling SetIcon with the id and texture; a null texture
                // keeps the placeholder.
                OnLoadOnlineTexture?.Invoke(data.Icon, SetIcon);
            }
        }

        private void SetIcon(string id, Texture texture)
        {
            if (GetData()?.Icon == id)
            {
                bool haveTexture = texture != null;
                _noIcon.SetActive(!haveTexture);
                _icon.gameObject.SetActive(haveTexture);

                _icon.texture = texture;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover shows the yellow frame; exit restores the frame that matches the data's
            // selected flag.
            SetSelected(true);
            _pointIn   = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SetSelected(GetData().Selected);
            _pointIn   = false;
        }

        private void SetSelected(bool selected)
        {
            _whiteFrame.SetActive(!selected);
            _yellowFrame.SetActive(selected);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                base.OnPointerClick(eventData);
                // Every left click is logged, including a click on an already selected thumbnail.
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Operate_Detail_SelectThumbnail));

            }
        }
    }
}
