/*
 * Builds UnityWebChecker instances from a fixed URL list and interval, starting each checker's
 * polling coroutine through Task.CreateTask before returning it.
 */
using System.Collections.Generic;
using ND3DPPTCommon;

namespace PriviZo.NetMonitor
{
    public class UnityWebCheckerFactory : INetCheckerFactory
    {
        private readonly List<string> _urls;

        private readonly float _delta;

        public UnityWebCheckerFactory(List<string> urls, float delta)
        {
            _urls = urls;
            _delta = delta;
        }

        public INetChecker CreateChecker()
        {
            var checker = new UnityWebChecker(new BaseHttpChecker.HttpCheckArgs() {Urls = _urls, DeltaTime = _delta});
            Task.CreateTask(checker.CheckNetworkStatus(), true);
            return checker;
        }
    }
}
