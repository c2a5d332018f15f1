/*
 * Owns one browser UI component and its GameObject, created on demand and then reused. On its
 * first call, OpenWebUrl creates the component under that call's parent; every call with a
 * non-empty URL loads it at the requested render size. Later calls ignore the parent.
 * ChangeRenderSize and Release forward to the component only when it exists. WebObj lets callers
 * fetch components from the created object.
 */
using CEF;
using EvvoTix.CefHelper;
using UnityEngine;

namespace EvvoTix
{
    public class PlayInOrderWebImageManager
    {
        private static PlayInOrderWebImageManager _instance;
        /// <summary>
        /// Null until the first OpenWebUrl; CreateWebComponent sets it together with _webObj.
        /// </summary>
        private NdrWebUIComponent _webUIComponnet;
        private GameObject _webObj;

        public static PlayInOrderWebImageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayInOrderWebImageManager();
                    _instance.Init();
                }
                return _instance;
            }
        }

        public NdrWebUIComponent WebUIComponnet
        {
            get
            {
                return _webUIComponnet;
            }
        }

        public GameObject WebObj
        {
            get
            {
                return _webObj;
            }
        }

        public void OpenWebUrl(Transform trsParent, int width, int height, string url)
        {
            // The parent is used only here, so after creation the object stays where the first
            // call placed it.
            if (_webUIComponnet == null)
            {
                _webUIComponnet = CreateWebComponent(trsParent);
            }
            // A null or empty URL still creates the component but loads nothing.
            if (!string.IsNullOrEmpty(url))
            {
                Debug.Log(url);
                _webUIComponnet.OpenUrl(url, width, height, UrlType.Custom);
            }
        }

        public void ChangeRenderSize(int t_width, int t_height)
        {
            if (_webUIComponnet != null)
            {
                _webUIComponnet.ChangeRenderSize(t_width, t_height);
            }
        }

        public void Init()
        {

        }

        public void Release()
        {
            if (_webUIComponnet != null)
            {
                // The reference is kept after Close, so a later OpenWebUrl goes to this same
                // component rather than building a new one.
                _webUIComponnet.Close();
            }
        }

        private NdrWebUIComponent CreateWebComponent(Transform parent)
        {
            GameObject objImage = new GameObject();
            objImage.name = "UIWebImage";
            RectTransform tm = objImage.AddComponent<RectTransform>();
            if (tm != null)
            {
                // The object is parented before the stretch anchors are set, so it fills the
                // parent's rect; false keeps local values.
                tm.SetParent(parent, false);
                tm.anchorMax = Vector2.one;
                tm.anchorMin = Vector2.zero;
                tm.pivot = new Vector2(0.5f, 0.5f);
                tm.sizeDelta = Vector2.zero;
                tm.anchoredPosition = Vector2.zero;
                tm.localScale = Vector3.one;
            }
            _webUIComponnet = objImage.AddComponent<NdrWebUIComponent>();
            _webObj = objImage;
            return _webUIComponnet;
        }
    }
}
