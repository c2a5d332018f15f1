using System.Collections.Generic;
using PriviZo.Network;

namespace EltaTix.UI.ChapterEditor
{
    /// <summary>
    /// The addresses of the 3D model platform (its host, its category and resource lists) and the account the resource
    /// centre signs in with silently (ContentManager.SilnetLogin), read from the network settings file (HelperNetUrl.ini,
    /// "KEY|value" lines) as UrlManager reads the content server's addresses.
    /// </summary>
    public static class ContentUrlManager
    {
        public static string _modelHost = Setting("MODEL_HOST");

        public static string _modelCategoryChildrenUrl = Setting("MODEL_CATEGORY_CHILDREN");

        public static string _modelCategoryResourcesUrl = Setting("MODEL_CATEGORY_RESOURCES");

        public static string _loginName = Setting("MODEL_LOGIN_NAME");

        public static string _password = Setting("MODEL_PASSWORD");

        public static string _organization = Setting("MODEL_ORGANIZATION");

        private static string Setting(string key)
        {
            // GetCsUrl loads the settings file the first time it is asked.
            UrlManager.GetCsUrl(UrlManager.CsUriType.None);
            string value;
            return UrlManager.dicNet != null && UrlManager.dicNet.TryGetValue(key, out value) ? value : string.Empty;
        }
    }
}
