/*
 * Creates a bare GameObject for empty and light-map nodes and reports itself fully loaded at once,
 * with no dependencies.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace SceneMgr
{
    class EmptyNode : SceneNode
    {
        public EmptyNode(SceneNodeType type)
            : base(type)
        {

        }

        public override List<string> GetDependResourceIDs()
        {
            return new List<string>();
        }

        protected override void ProtectedLoad(object data = null)
        {
            RealObject = new GameObject();
            if (mode == LoadMode.Default)
            {
                // Only Default mode names the object; other modes keep Unity's default name.
                RealObject.name = "Empty";
            }
            Progress = 1.0f;
            IsSuccess = true;
        }
    }
}
