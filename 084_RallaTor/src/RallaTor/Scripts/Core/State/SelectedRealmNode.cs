/*
 * State that only checks its context for null and logs entry into dungeon selection.
 */
using System;
using UnityEngine;

namespace RallaTor.Scripts.Core.State
{
    public class SelectedRealmNode : IState
    {
        public void StateHandler(IContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            Debug.Log("进入副本选择");
        }
    }
}
