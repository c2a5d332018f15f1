/*
 * Extends the CEF web component with an optional thumbnail image and loading object, found at
 * awake as children named "thumbnail" and "loading". Opening a page hides the thumbnail and clamps
 * the requested size to the primary screen before delegating to the base. For SWF content, the
 * loading object is shown on open and hidden when a Close response arrives. The thumbnail setters
 * put the loading object in the opposite state.
 */
using UnityEngine;
using UnityEngine.Events;
using CEF;
using UnityEngine.UI;

namespace EvvoTix.CefHelper
{
    public class NdrWebUIComponent : NdWebUIComponent
    {

        RawImage _thumbnail = null;
        Transform _transLoading = null;
        protected override void OnAwake()
        {
            base.OnAwake();
            var child = transform.Find("thumbnail");
            if (child != null)
            {
                _thumbnail = child.GetComponent<RawImage>();
            }
            if (_transLoading == null)
            {
                _transLoading = transform.Find("loading");
            }
            // Listens for the base component's URL responses so that a Close can hide the loading
            // object.
            OnUrlResponse.AddListener(OnUrlResponseInvoke);
        }

        public override bool OpenUrl(string url, int width, int height, UrlType type)
        {
            SetThumbnailVisible(false);
            // Width and height are clamped separately. For example, a 2560-wide request on a
            // 1920-wide screen opens at 1920, while smaller sizes pass through unchanged.
            int finalWidth = width > Win32Helper.GetSysWidth() ? Win32Helper.GetSysWidth() : width;
            int finalHeight = height > Win32Helper.GetSysHeight() ? Win32Helper.GetSysHeight() : height;
            // This tests the requested type directly, whereas SetThumbnailVisible above tests the
            // stored urlType.
            if (type == UrlType.Swf && _transLoading != null)
                _transLoading.gameObject.SetActive(true);
            WebPluginMgr.KeepCheckNodeAlive();
            return base.OpenUrl(url, finalWidth, finalHeight, type);
        }

        public override bool OpenWordCard(string toolUrl, string resUrl, int width, int height)
        {
            SetThumbnailVisible(false);
            int finalWidth = width > Win32Helper.GetSysWidth() ? Win32Helper.GetSysWidth() : width;
            int finalHeight = height > Win32Helper.GetSysHeight() ? Win32Helper.GetSysHeight() : height;
            WebPluginMgr.KeepCheckNodeAlive();
            return base.OpenWordCard(toolUrl, resUrl, finalWidth, finalHeight);
        }

        public void SetThumbnail(Texture2D thumbnail, bool active)
        {
            // Without a thumbnail child, this returns early and the loading object is left
            // unchanged too.
            if (_thumbnail == null) return;
            _thumbnail.texture = thumbnail;
            SetThumbnailActive(active);
            SetSwfLoadingActive(!active);
        }
        public void SetThumbnailVisible(bool active)
        {
            SetThumbnailActive(active);
            SetSwfLoadingActive(!active);
        }
        void SetSwfLoadingActive(bool active)
        {
            // This acts only when the component's current urlType is Swf and a loading child
            // exists.
            if (urlType == UrlType.Swf && _transLoading != null)
                _transLoading.gameObject.SetActive(active);
        }
        void SetThumbnailActive(bool active)
        {
            if (_thumbnail == null)
                return;
            _thumbnail.gameObject.SetActive(active);
        }
        void OnUrlResponseInvoke(UrlResponse resp)
        {
            if (resp.action == ResponseAct.Close)
                SetSwfLoadingActive(false);
        }
    }
}
