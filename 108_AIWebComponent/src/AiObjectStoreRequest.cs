/*
 * Fetches the keys of one object in the object store. The caller sets _ComponentId and _ObjectId,
 * then DoRequest builds a signed GET for up to 999 keys from offset 0 and passes the raw response
 * text to the listener.
 */
using System;
using BestHTTP;
using PriviZo.Network;

namespace AIWebComponent
{
    public class AiObjectStoreRequest
    {
		private string strComponent_id;
	    private string strObject_id;
	    /// <summary>
	    /// Offset and limit have no setters, so every call requests the same single page.
	    /// </summary>
	    private string strOffset = "0";
	    private string strLimit = "999";

	    public void DoRequest(Action<string> onEventListener)
	    {
		    var objectStoreHost = AIWebModule.Instance.Param.GetObjectStoreHost();
		    // Unset component or object ids are formatted as empty path segments.
		    var objectStoreUrl = AIWebModule.Instance.Param.GetObjectStoreUrl(strComponent_id, strObject_id, strOffset, strLimit);
			var objectStoreSDPID = AIWebModule.Instance.Param.GetObjectStoreSDPID();
		    
		    var ObjectStoreRequest = new NetworkRequest(objectStoreHost, objectStoreUrl, (request, objs) =>
		    {
			    var msg = request.Response.DataAsText;
			    // A null listener drops the response.
			    if (onEventListener != null)
			    {
				    onEventListener(msg);
			    }

		    }, HTTPMethods.Get);

		    var ObjectStoreRequest_auth = AIWebModule.Instance.Param.GetAuthorization(HTTPMethods.Get, objectStoreUrl, objectStoreHost);
		    ObjectStoreRequest.Headers.Add("Authorization", ObjectStoreRequest_auth);
		    ObjectStoreRequest.Headers.Add("taldanex-app-id", objectStoreSDPID);
		    ObjectStoreRequest.Headers.Add("Accept", "application/json");
		    ObjectStoreRequest.Headers.Add("Content-Type", "application/json");
		    ObjectStoreRequest.scheme = AIWebModule.Instance.Param.GetCommonScheme();

		    ObjectStoreRequest.Connect();
	    }


	    /// <summary>
	    /// Must be set before DoRequest, which reads it when building the URL.
	    /// </summary>
	    public string _ComponentId
	    {
		    get { return strComponent_id; }
		    set { strComponent_id = value; }
	    }
	    public string _ObjectId
	    {
		    get { return strObject_id; }
		    set { strObject_id = value; }
	    }
    }
}
