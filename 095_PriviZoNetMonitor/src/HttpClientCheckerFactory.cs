/*
 * Builds HttpClientChecker instances from a fixed URL list and interval, handing each checker's
 * polling coroutine to Task.CreateTask before returning it.
 */
using System.Collections.Generic;
using ND3DPPTCommon;

namespace PriviZo.NetMonitor
{
    public class HttpClientCheckerFactory : INetCheckerFactory
    {
        private readonly List<string> _urls;

        private readonly float _delta;

        public HttpClientCheckerFactory(List<string> urls, float delta)
        {
            _urls = urls;
            _delta = delta;
        }

        public INetChecker CreateChecker()
        {
            var checker = new HttpClientChecker(new BaseHttpChecker.HttpCheckArgs() {Urls = _urls, DeltaTime = _delta});
            Task.CreateTask(checker.CheckNetworkStatus(), true);
            return checker;
        }
    }
}
