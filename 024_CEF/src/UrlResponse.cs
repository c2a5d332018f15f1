using UnityEngine;

namespace CEF
{
    /// <summary>
    /// What NdWebUIComponent.OnUrlResponse tells its listeners: the component's object, whether the page
    /// succeeded, what happened and its data (the notification's JSON, or a RespLoadingState).
    /// </summary>
    public class UrlResponse
    {
        public GameObject sender;
        public bool result;
        public ResponseAct action;
        public object data;

        public UrlResponse(GameObject sender, bool result, ResponseAct action, object data)
        {
            this.sender = sender;
            this.result = result;
            this.action = action;
            this.data = data;
        }
    }
}
