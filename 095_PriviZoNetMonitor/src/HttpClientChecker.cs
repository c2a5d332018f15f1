/*
 * Polls a list of URLs in rounds. Each round sends one request per URL, waits one interval, and
 * counts the network as up if any finished request got a successful response. Requests still
 * initial, queued or processing after the wait are aborted and count as failures. The round's
 * result goes to _curStatus for Record to pick up.
 */
using System.Collections;
using System.Collections.Generic;

namespace PriviZo.NetMonitor
{
    internal class HttpClientChecker : BaseHttpChecker
    {
        public HttpClientChecker(HttpCheckArgs args) : base(args)
        {
        }

        public override IEnumerator CheckNetworkStatus()
        {
            // With no args or no URL list the coroutine ends at once, and the status stays at its
            // initial true.
            if (_args?.Urls == null)
            {
                yield break;
            }

            var deltaTime = _args.DeltaTime;
            if (deltaTime <= 0)
            {
                deltaTime = 1;
            }

            var deltaSecond = new UnityEngine.WaitForSeconds(deltaTime);

            var urls = _args.Urls;
            var requestList = new List<HTTPModule.NDHttpRequest>();
            // The timeout is the interval truncated to whole seconds, at least 1: an interval of
            // 2.5 gives 2, and 0.5 gives 1.
            var timeout = (int) System.Math.Max(deltaTime, 1);
            while (true)
            {
                urls.ForEach(url =>
                {
                    var httpRequest = new HTTPModule.NDHttpRequest(new System.Uri(url));
                    httpRequest.ConnectTimeOut = System.TimeSpan.FromSeconds(timeout);
                    httpRequest.Send();
                    requestList.Add(httpRequest);
                });

                yield return deltaSecond;

                // An empty URL list sends nothing, so every round ends with result false.
                var result = false;

                requestList.ForEach(request =>
                {
                    if (request.State != HTTPModule.HTTPRequestStates.Initial &&
                        request.State != HTTPModule.HTTPRequestStates.Queued &&
                        request.State != HTTPModule.HTTPRequestStates.Processing)
                    {
                        result |= request.response != null && request.response.IsSuccess;
                        return;
                    }

                    request.Abort();
                });

                requestList.Clear();

                _curStatus = result;
            }
        }
    }
}
