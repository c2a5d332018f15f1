/*
 * A Unity component that asks its INetChecker each frame whether status changed and raises
 * OnNetChanged with the new value when it has. Awake installs the reachability checker unless one
 * is already set, and CreateChecker can swap in another.
 */
using System;
using ND3DPPTCommon;
using UnityEngine;

namespace PriviZo.NetMonitor
{
    public class NetMonitor : MonoBehaviour
    {
        private INetChecker _checker;

        private readonly WeakAction<bool> _onNetChanged = new WeakAction<bool>();

        public event Action<bool> OnNetChanged
        {
            add => _onNetChanged.Add(value);
            remove => _onNetChanged.Remove(value);
        }

        /// <summary>
        /// Reports true while no checker exists.
        /// </summary>
        public bool HasNetwork => _checker?.HasNetwork() ?? true;

        public void CreateChecker(INetCheckerFactory factory)
        {
            var checker = factory.CreateChecker();
            if (checker != null)
            {
                _checker = checker;
                LogHelper.Log($"{GetType()} CreateChecker checker is {_checker.GetType()}");
            }
            else
            {
                LogHelper.Log($"{GetType()} CreateChecker checker is null");
            }
        }

        private void Awake()
        {
            if (_checker == null)
            {
                CreateChecker(new UnityNetCheckerFactory());
            }
        }

        void Start()
        {
            // Snapshots the starting status, so Update fires only on later changes.
            _checker.Record();
        }

        void Update()
        {
            if (_checker.HasChanged())
            {
                // Recording before the invoke gives subscribers the new value, and the next frame
                // then sees no change.
                _checker.Record();
                _onNetChanged.Invoke(_checker.HasNetwork());
            }
        }
    }
}
