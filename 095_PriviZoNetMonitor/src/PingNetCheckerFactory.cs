/*
 * Builds PingNetChecker instances from stored addresses, interval and failed-round threshold,
 * passing each checker's CheckNetStatus coroutine to Task.CreateTask before returning it.
 */
using System.Collections.Generic;
using ND3DPPTCommon;

namespace PriviZo.NetMonitor
{
    public class PingNetCheckerFactory : INetCheckerFactory
    {
        private readonly List<string> _addresses;

        private readonly float _delta;

        private readonly int _allowFaiedCount;

        /// <summary>
        /// The defaults give a 2-second interval and mark the network down after 2 consecutive
        /// failed rounds.
        /// </summary>
        public PingNetCheckerFactory(List<string> addresses, float delta = 2f, int allowFailedCount = 2)
        {
            _addresses = addresses;
            _delta = delta;
            _allowFaiedCount = allowFailedCount;
        }

        public INetChecker CreateChecker()
        {
            var checker = new PingNetChecker(new PingNetChecker.PingNetCheckerArgs()
                {Addresses = _addresses, DeltaTime = _delta, AllowFailedCount = _allowFaiedCount});


            Task.CreateTask(checker.CheckNetStatus(), true);

            return checker;
        }
    }
}
