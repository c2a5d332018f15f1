/*
 * A list cell that shows an online image named by a string id, with a loading spinner until it
 * arrives. Loading goes through OnLoadOnlineTexture, which gets the id and SetIcon as the
 * callback, and SetIcon ignores answers for ids no longer shown. While enabled, the cell retries
 * when the network returns and no texture is set.
 */
using System;
using PriviZo.NetMonitor;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class SceneImageItem : BaseLoopItem<string>
    {
        private RawImage _icon;
        private GameObject _loadingBg;

        public event Action<string, Action<string, Texture>> OnLoadOnlineTexture;

        protected override void Awake()
        {
            base.Awake();
            _icon = GetComponent<RawImage>();
            _loadingBg = transform.Find("LoadingBg").gameObject;
            _loadingBg.AddComponent<LoadingRunner>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            NetMonitorSingleton.Instance.OnNetChanged += OnNetChangedEevnt;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _icon.texture = null;
            NetMonitorSingleton.Instance.OnNetChanged -= OnNetChangedEevnt;
        }

        private void OnNetChangedEevnt(bool has)
        {
            if (has && _icon.texture == null)
            {
                OnLoadOnlineTexture?.Invoke(GetData(), SetIcon);
            }
        }

        public override void SetData(string data)
        {
            base.SetData(data);
            _loadingBg.SetActive(true);
            // Hidden with a clear colour rather than deactivated. The reload check in
            // OnNetChangedEevnt tests whether a texture is set.
            _icon.color = Color.clear;
            _icon.texture = null;
            OnLoadOnlineTexture?.Invoke(data, SetIcon);
        }

        private void SetIcon(string id, Texture tex)
        {
            // Drops stale answers after the cell was reused for another id.
            if (GetData() != id)  return;
            
            var hasTexture = tex != null;
            _loadingBg.SetActive(!hasTexture);
            _icon.color = hasTexture ? Color.white : Color.clear;
            _icon.texture = tex;
        }

        /// <summary>
        /// Returns the size only when either side exceeds 16 pixels, so 8x8 or no texture gives
        /// zero.
        /// </summary>
        public Vector2 GetTextureVector2()
        {
            return _icon.texture != null && (_icon.texture.width > 16 || _icon.texture.height > 16)
                ? new Vector2(_icon.texture.width, _icon.texture.height)
                : Vector2.zero;
        }
    }
}
