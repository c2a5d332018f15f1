// The project's own contract of a scene manager plugin that builds and saves one custom kind of scene node.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CustomTypeInterface
{
    public interface ICustomTypeFactory
    {
        /// <summary>
        /// Builds the node from its build parameter (or from data when the caller has it ready) and
        /// reports progress and the result.
        /// </summary>
        void Load(string buildParam, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object data);

        /// <summary>
        /// The build parameter that Load takes to build the node again.
        /// </summary>
        string GetBuildParam(GameObject obj);

        List<string> GetDependResourceIDs(GameObject obj);
    }
}
