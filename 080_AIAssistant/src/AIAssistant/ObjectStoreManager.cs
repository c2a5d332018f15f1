/*
 * Sends an object-store request for the component and object ids set through _ComponentId and
 * _ObjectId, then passes the server reply to onGetMessage. One AiObjectStoreRequest is created on
 * first use and reused. The current ids are copied into it before every request, so ids changed
 * between calls take effect on the next DoRequest.
 */
using System;
using Common;
using AIWebComponent;
namespace AIAssistant
{
    public class ObjectStoreManager : DaldeTro.Common.Singleton<ObjectStoreManager>
    {
        public System.Action<string> onGetMessage;
        string strComponent_id;     //组件ID
        string strObject_id;        //对象ID

        AiObjectStoreRequest   _reqObjectStore;

        public void DoRequest()
        {
            Init();
            _reqObjectStore.DoRequest(OnGetMessageFromServer);
        }

        void Init()
        {
            if (_reqObjectStore == null)
                _reqObjectStore = new AiObjectStoreRequest();
            _reqObjectStore._ComponentId = strComponent_id;
            _reqObjectStore._ObjectId = strObject_id;
        }

        void OnGetMessageFromServer(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
                DebugLog.Info("ObjectStoreManager :: GetMessageFromServer:" + msg);

            // Forwarded even when empty or null; only the log is skipped.
            if (onGetMessage != null)
                onGetMessage(msg);
        }

        #region properties
        public string _ComponentId
        {
            set
            {
                strComponent_id = value;
            }
            get
            {
                return strComponent_id;
            }
        }
        public string _ObjectId
        {
            set
            {
                strObject_id = value;
            }
            get
            {
                return strObject_id;
            }
        }
        #endregion
    }
}
