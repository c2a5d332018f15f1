// The plug-ins' shared asset-bundle loader (namespace ResManagerPlugin, which no part holds), written from its callers in 006.
using UnityEngine;

namespace ResManagerPlugin
{
    /// <summary>
    /// One asset that ResManager loaded.
    /// </summary>
    public class ResUnit
    {
        public ResUnit(Object resObj)
        {
            ResObj = resObj;
        }

        public Object ResObj { get; private set; }
    }
}
