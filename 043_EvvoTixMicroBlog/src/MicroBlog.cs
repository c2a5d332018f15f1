/*
 * Opens the microblog UI panels from AssetBundle prefabs, and fetches timeline, avatar, image and
 * user data over HTTPS with a login Authorization header. ShowMicroblogs stores the parent for the
 * preview panel, builds the list panel once and requests the timeline. The timeline callback
 * parses the JSON and fills each item's image list from its addition JSON. It passes the items to
 * OnGetMicroblogFinishEvent only when there are some. The other fetch methods hand the raw
 * response to the caller's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriviZo.Network;
using PriviZo.Network.Login;
using BestHTTP;
using UnityEngine.Events;
using System.Text;

namespace EvvoTix.MicroBlog
{
    public class MicroBlogPreviewManager
    {
        private static MicroBlogPreviewManager _instance;
        public static MicroBlogPreviewManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MicroBlogPreviewManager();
                }
                return _instance;
            }
        }

        private GameObject _dlgMbPreviewImgPanelPfb;
        private UIDlgMbPreviewImgPanel _dlgMbPreviewImgPanel;

        /// <summary>
        /// Set by ShowMicroblogs and read when the preview panel is first instantiated; it must be
        /// assigned before then for the panel to land under the intended transform.
        /// </summary>
        public static Transform Parent { get; set; }

        public UIDlgMbPreviewImgPanel OpenDlgMbPreviewImgPanel()
        {
            // The panel is built once and reused; every later call only shows it again.
            if (_dlgMbPreviewImgPanel == null)
            {
                _dlgMbPreviewImgPanelPfb = LoadAssetsByAssetBundle.Instance.LoadAseets<GameObject>(MicroblogDataManager.WeiboABPath, "DlgMbPreviewImgPanel");
                GameObject go = UnityEngine.Object.Instantiate(_dlgMbPreviewImgPanelPfb, Parent);
                _dlgMbPreviewImgPanel = new UIDlgMbPreviewImgPanel();
                _dlgMbPreviewImgPanel.uiPanel = go.GetComponent<RectTransform>();
                _dlgMbPreviewImgPanel.Init();
            }
            _dlgMbPreviewImgPanel.ShowDialog();
            return _dlgMbPreviewImgPanel;
        }
    }

    public class MicroblogsModule
    {
        private static MicroblogsModule _instance;

        public static MicroblogsModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MicroblogsModule();
                }
                return _instance;
            }
        }

        private GameObject _dlgMbPanelPfb;
        private UIDlgMicroblogsPanel _dlgMbPanel;
        public UIDlgMicroblogsPanel DlgMbPanel
        {
            get
            {
                return _dlgMbPanel;
            }
            set
            {
                _dlgMbPanel = value;
            }
        }

        private Transform _parent;

        /// <summary>
        /// Invoked only with a non-empty parsed list; empty or unparsable responses raise nothing.
        /// </summary>
        public UnityAction<List<MicroblogInfo>> OnGetMicroblogFinishEvent;

        public void ShowMicroblogs(Transform parent)
        {
            MicroBlogPreviewManager.Parent = parent;
            CreateMicroblog(parent);
        }

        public void RefreshMicroblogs()
        {
            OpenUrl();
        }

        /// <summary>
        /// The panel is built and the first request sent only while _dlgMbPanel is null; later
        /// ShowMicroblogs calls change only the preview parent, and RefreshMicroblogs is the way to
        /// request again.
        /// </summary>
        private void CreateMicroblog(Transform parent)
        {
            if (_dlgMbPanel == null)
            {
                _dlgMbPanel = OpenDlgMbImgPanel(parent);
                OpenUrl();
            }
        }

        private void OpenUrl()
        {
            string host = "microblog.service.example";
            // Expands to "/v0.1/timelines/square/0?$count=true".
            string path = string.Format("/v0.1/timelines/{0}/{1}?$count=true", "square", 0);
            NetworkRequest request = new NetworkRequest(host, path, OnMicroblogsInfoCallBack);
            request.scheme = "https://";

            // The header is built from the same method, path and host that the request uses.
            string header = LoginModule.Instance.GetLoginHeader(HTTPMethods.Get, path, host);
            request.Headers.Add("Authorization", header);

            request.Connect();
        }

        private void OnMicroblogsInfoCallBack(HTTPRequest resquest, object[] args)
        {
            // The body is decoded as UTF-8 before it is parsed as an MBInfoList.
            string response = Encoding.UTF8.GetString(resquest.Response.Data);

            MBInfoList result = JsonConvert.DeserializeObject<MBInfoList>(response);

            if (result != null && result.items != null)
            {
                for (int i = 0; i < result.items.Count; i++)
                {
                    // Image lists are filled before the event fires, so listeners receive items
                    // with imgListinfo already set.
                    result.items[i].imgListinfo = GetImageList(result.items[i]);
                }
            }

            if (result != null && result.items != null && result.items.Count > 0)
            {
                if (OnGetMicroblogFinishEvent != null)
                {
                    OnGetMicroblogFinishEvent(result.items);
                }
            }
        }

        public UIDlgMicroblogsPanel OpenDlgMbImgPanel(Transform parent)
        {
            // Each call loads the prefab and instantiates a new panel; only CreateMicroblog keeps
            // the result.
            _dlgMbPanelPfb = LoadAssetsByAssetBundle.Instance.LoadAseets<GameObject>(MicroblogDataManager.WeiboABPath, "DlgMicroblogPanel");
            GameObject go = UnityEngine.Object.Instantiate(_dlgMbPanelPfb, parent);
            UIDlgMicroblogsPanel uiDlgMbPanel = new UIDlgMicroblogsPanel();
            uiDlgMbPanel.uiPanel = go.GetComponent<RectTransform>();
            uiDlgMbPanel.Init();
            uiDlgMbPanel.ShowDialog();
            return uiDlgMbPanel;
        }

        public void GetUserFaceTex(int uid, UnityAction<HTTPRequest, object[]> callback)
        {
            string host = "cdncs.service.example";
            // The uid appears twice, e.g. uid 123 gives
            // "/v0.1/static/cscommon/avatar/123/123.jpg?size=80".
            string path = string.Format("/v0.1/static/cscommon/avatar/{0}/{1}.jpg?size=80", uid, uid);
            NetworkRequest request = new NetworkRequest(host, path, callback);
            request.scheme = "https://";

            string header = LoginModule.Instance.GetLoginHeader(HTTPMethods.Get, path, host);
            request.Headers.Add("Authorization", header);

            request.Connect();
        }

        /// <summary>
        /// size goes straight into the query string and defaults to 240.
        /// </summary>
        public void GetMicroblogSingleTex(string dentryID, UnityAction<HTTPRequest, object[]> callback, int size = 240)
        {
            string host = "cs.service.example";
            string path = string.Format("/v0.1/download?dentryId={0}&size={1}&ext=jpg&profile=true", dentryID, size);
            NetworkRequest request = new NetworkRequest(host, path, callback);
            request.scheme = "https://";

            string header = LoginModule.Instance.GetLoginHeader(HTTPMethods.Get, path, host);
            request.Headers.Add("Authorization", header);
            request.Connect();
        }

        public void GetUserInfo(int uid, UnityAction<HTTPRequest, object[]> callback)
        {
            string host = "users.service.example";
            string path = string.Format("/v0.93/users/{0}", uid);
            NetworkRequest request = new NetworkRequest(host, path, callback);
            request.scheme = "https://";

            string header = LoginModule.Instance.GetLoginHeader(HTTPMethods.Get, path, host);
            request.Headers.Add("Authorization", header);

            request.Connect();
        }

        /// <summary>
        /// Matches the timeline JSON shape, with a count field and an items array.
        /// </summary>
        public class MBInfoList
        {
            public int count;
            public List<MicroblogInfo> items;
        }

        /// <summary>
        /// image_list holds comma-separated keys. addition is a JSON object that maps each key to
        /// an extension and holds width and height under imageSize[key]. Example: "a,b" with
        /// {"a":"jpg","imageSize":{"a":{"width":100,"height":50}}} gives one entry, a/jpg/100x50.
        /// Key b is skipped because addition lacks it. Null is returned only for null info; no
        /// images or no addition gives an empty list.
        /// </summary>
        private List<MicroblogImageInfo> GetImageList(MicroblogInfo info)
        {
            if (info != null)
            {
                List<MicroblogImageInfo> listResult = new List<MicroblogImageInfo>();
                string imageList = info.image_list;
                if (!string.IsNullOrEmpty(imageList))
                {
                    List<string> keyList = new List<string>(imageList.Split(','));
                    if (keyList != null && keyList.Count > 0)
                    {
                        if (info != null && !string.IsNullOrEmpty(info.addition))
                        {
                            JObject additionObj = JObject.Parse(info.addition);
                            for (int i = 0; i < keyList.Count; i++)
                            {
                                MicroblogImageInfo imageInfo = new MicroblogImageInfo();
                                string key = keyList[i];
                                imageInfo.id = key;
                                JToken token;
                                if (additionObj.TryGetValue(key, out token))
                                {
                                    imageInfo.extension = additionObj[key].ToString();
                                    // If a value does not parse, TryParse leaves the width or
                                    // height at 0.
                                    float.TryParse(additionObj["imageSize"][key]["width"].ToString(), out imageInfo.width);
                                    float.TryParse(additionObj["imageSize"][key]["height"].ToString(), out imageInfo.height);
                                    listResult.Add(imageInfo);
                                }
                            }
                        }
                    }
                }

                if (listResult != null)
                {
                    return listResult;
                }
            }
            return null;
        }
    }
}
