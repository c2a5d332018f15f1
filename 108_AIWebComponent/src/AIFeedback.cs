/*
 * Posts a feedback record (intent, answer and a raw items value) to the feedback service and
 * reports the outcome through a callback exactly once. A five-second timer and the response
 * handler race each other, and the shared finished flag lets only the first one to run invoke the
 * callback.
 */
using System;
using BestHTTP;
using UniRx;
using PriviZo.Network;
using LitJson;

namespace AIWebComponent
{
    public class AIFeedback
    {
         public void CreateFeedback(string intent, string answer, string items, Action<bool> callback)
         {
             var url = AIWebModule.Instance.Param.GetFeedbackUrl();
             var host = AIWebModule.Instance.Param.GetFeedbackHost();
             // Shared by both closures; whichever sets it first owns the callback, so a response
             // arriving after the timeout is dropped.
             bool finished = false;
             var imeOutTask = Observable.Timer(TimeSpan.FromSeconds(5)).Subscribe(_ =>
             {
                 if (finished)
                 {
                     return;
                 }
                 finished = true;
                 if (callback != null)
                 {
                     callback(false);
                 }
             });
             var request = new NetworkRequest(host, url, (resquest, objs) =>
             {
	             var respData = resquest.Response.DataAsText;
                 // Stops the timer as soon as any response arrives.
                 imeOutTask.Dispose();
                 if (finished)
                 {
                     return;
                 }
                 finished = true;
                 bool success = false;
                 JsonData resJson = null;
                 // Malformed JSON is treated like a missing result instead of being thrown.
                 try
                 {
                     resJson = JsonMapper.ToObject(respData);
                 }
                 catch (Exception)
                 {
                     resJson = null;
                 }
                 if (resJson != null && resJson.ContainsKey("result"))
                 {
                     // Only a "result" value of exactly "success" counts; {"result":"fail"} or a
                     // body without "result" yields false.
                     if (resJson["result"].ToString() == "success")
                     {
                         success = true;
                     }
                 }
                
                 if (callback != null)
                 {
                     callback(success);
                 }

             }, HTTPMethods.Post);

	         request.scheme = AIWebModule.Instance.Param.GetFeedbackScheme();
             var auth = AIWebModule.Instance.Param.GetAuthorization(HTTPMethods.Post, url, host);
             request.Headers.Add("Authorization", auth);
             request.Headers.Add("taldanex-app-id", "YOUR_TALDANEX_APP_ID");
             request.Headers.Add("Accept", "application/json");
             request.Headers.Add("Content-Type", "application/json");
             var data = AIWebModule.Instance.Param.BuildFeedbackMessage(intent, answer, items);
             request.data = data;
             UnityEngine.Debug.LogError("Feedback:" + data);
             request.Connect();

         }
    }
}
