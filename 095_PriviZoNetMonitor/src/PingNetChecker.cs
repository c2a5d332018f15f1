/*
 * Polls a list of addresses with Unity Ping in rounds. Each round starts one ping per address,
 * waits an interval, and counts the round as good if any ping finished. A good round sets
 * _curStatus true at once, while false is set only after a run of consecutive failed rounds.
 * Record, HasChanged and HasNetwork then work on that value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.NetMonitor
{
    internal class PingNetChecker : INetChecker
    {
        internal class PingNetCheckerArgs
        {
            public List<string> Addresses;

            public float DeltaTime;

            public int AllowFailedCount;
        }

        private readonly PingNetCheckerArgs _args;

        private bool _recordStatus = true;

        private bool _curStatus = true;

        public PingNetChecker(PingNetCheckerArgs args)
        {
            _args = args;
        }

        public IEnumerator CheckNetStatus()
        {
            // A null or empty address list ends the coroutine, and the status stays true.
            if (_args?.Addresses == null || _args.Addresses.Count == 0)
            {
                yield break;
            }

            var deltaTime = _args?.DeltaTime ?? 1;
            if (deltaTime <= 0)
            {
                deltaTime = 1;
            }

            var deltaSecond = new WaitForSeconds(deltaTime);

            var allowfailedCount = _args?.AllowFailedCount ?? 1;
            if (allowfailedCount <= 0)
            {
                allowfailedCount = 1;
            }

            var addresses = _args.Addresses;
            var curFailedCount = 0;
            var pingList = new List<Ping>();
            while (true)
            {
                addresses.ForEach(address => { pingList.Add(new Ping(address)); });

                yield return deltaSecond;

                var result = false;
                pingList.ForEach(ping =>
                {
                    result |= ping.isDone;
                    // Every ping is destroyed after the wait, whether it finished or not.
                    ping.DestroyPing();
                });
                pingList.Clear();

                if (result)
                {
                    curFailedCount = 0;

                    _curStatus = true;
                }
                else
                {
                    curFailedCount++;
                }

                // With a threshold of 2 and an interval of 2, one failed round leaves the status
                // unchanged. A second consecutive failure, about 4 seconds in, sets it false. Any
                // good round resets the count.
                if (curFailedCount >= allowfailedCount)
                {
                    _curStatus = false;
                }
            }
        }

        public void Record()
        {
            _recordStatus = _curStatus;
        }

        public bool HasChanged()
        {
            return !(_recordStatus == _curStatus);
        }

        public bool HasNetwork()
        {
            return _recordStatus;
        }
    }
}
