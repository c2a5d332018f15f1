using System;

namespace GarreLor
{
    /// <summary>
    /// A request to load a cached resource (or a file by path) into a Unity object.
    /// </summary>
    public class LoadData
    {
        public LoaderResType LoaderType;
        public string ResourceId = "";
        public LODValue Lod;
        public ResStyle resStyle;
        public string Category = "";
        public bool ExactMatch;

        /// <summary>
        /// The local file to load (found in the cache from the resource id when not given).
        /// </summary>
        public string Path = "";

        /// <summary>
        /// Loaded before the others waiting in the asset-bundle queue.
        /// </summary>
        public bool Important;

        /// <summary>
        /// Load the file again rather than hand back an object loaded before.
        /// </summary>
        public bool isAlwaysNew;

        public DelegateLoadFinished DgLoadFinished;
        public Action<LoadProgress> ProgressAction;

        public LoadData(LoaderResType type, string resourceId, LODValue lod, ResStyle style, bool important, string category, bool isAlwaysNew,
            DelegateLoadFinished dgLoadFinished = null, Action<LoadProgress> progressAction = null, bool exactMatch = false)
        {
            LoaderType = type;
            ResourceId = resourceId;
            Lod = lod;
            resStyle = style;
            Important = important;
            Category = category;
            this.isAlwaysNew = isAlwaysNew;
            DgLoadFinished = dgLoadFinished;
            ProgressAction = progressAction;
            ExactMatch = exactMatch;
        }

        /// <summary>
        /// A request to load the file at path.
        /// </summary>
        public LoadData(LoaderResType type, string path, bool important, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction,
            bool isAlwaysNew = false, bool exactMatch = false)
        {
            LoaderType = type;
            Path = path;
            Important = important;
            DgLoadFinished = dgLoadFinished;
            ProgressAction = progressAction;
            this.isAlwaysNew = isAlwaysNew;
            ExactMatch = exactMatch;
        }
    }
}
