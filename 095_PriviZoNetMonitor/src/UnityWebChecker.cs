/*
 * Polls URLs with UnityWebRequest HEAD requests in rounds. Requests go out, the coroutine waits
 * one interval, and the round counts as up if any finished request had no network or HTTP error
 * and a 200 code. Unfinished requests are aborted, and the result goes to _curStatus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace PriviZo.NetMonitor
{
    internal class UnityWebChecker : BaseHttpChecker
    {
        public UnityWebChecker(HttpCheckArgs args) : base(args)
        {
        }

        public override IEnumerator CheckNetworkStatus()
        {
            // Without args or a URL list the coroutine stops, and the status stays true.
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
            var requestList = new List<UnityWebRequest>();
            // The timeout is in whole seconds, at least 1: an interval of 0.5 gives 1, and 3.7
            // gives 3.
            var timeout = (int) System.Math.Max(deltaTime, 1);
            while (true)
            {
                urls.ForEach(url =>
                {
                    var httpRequest = UnityWebRequest.Head(url);
                    httpRequest.timeout = timeout;
                    httpRequest.SendWebRequest();
                    requestList.Add(httpRequest);
                });

                yield return deltaSecond;

                var result = false;

                requestList.ForEach(request =>
                {
                    if (request.isDone)
                    {
                        // Any code other than 200, such as 204, counts as a failure.
                        result |= !request.isNetworkError && !request.isHttpError && request.responseCode == 200;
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
