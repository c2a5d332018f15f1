using System;
using System.Collections.Generic;
using ResTransfer;

namespace ResClassify.Scripts
{
    /// <summary>
    /// The resource classification plug-in: after sign-in, reads the resource repository's classification (the
    /// category list of the server's classification code) that the resource lists are sorted by.
    /// </summary>
    public class ResClassifyComponent
    {
        /// <summary>The classification server; its name is the repository's category code of its classification.</summary>
        public enum ServerType
        {
            STAR,
        }

        private static ResClassifyComponent _instance;

        public static ResClassifyComponent Instance
        {
            get { return _instance ?? (_instance = new ResClassifyComponent()); }
        }

        /// <summary>The classification's top categories, read by Init.</summary>
        public List<ResCategoryItem> Classifies { get; private set; } = new List<ResCategoryItem>();

        private ResClassifyComponent()
        {
        }

        /// <summary>Reads the classification of the given server; finished gets whether it was read.</summary>
        public void Init(Action<bool> finished, ServerType serverType)
        {
            ResTransferCompontent.Instance.GetResCategory(serverType.ToString(), "ROOT", 0, 500, string.Empty, result =>
            {
                if (result.IsSuccess)
                {
                    Classifies = result.listCategory;
                }
                finished?.Invoke(result.IsSuccess);
            });
        }
    }
}
