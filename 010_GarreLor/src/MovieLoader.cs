/*
 * Reports LoaderResType.Movie. Its overload ignores guid, loads nothing, and calls the delegate at
 * once with only the path recorded.
 */
using UnityEngine;

namespace GarreLor
{
    internal class MovieLoader : ResLoader
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.Movie;
        }

        public virtual void LoadResource(string guid, string path, DelegateLoadFinished dgLoadFinished)
        {
            SetDelegate(path, dgLoadFinished);
            ExecuteDelegate();
        }
    }
}
