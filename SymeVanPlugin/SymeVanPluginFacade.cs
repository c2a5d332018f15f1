using System;
using UnityEngine;

namespace SymeVanPlugin
{
    /// <summary>
    /// The document plug-in's entry: opens a PDF at a page in the system's viewer.
    /// </summary>
    public class SymeVanPluginFacade
    {
        private static readonly SymeVanPluginFacade instance = new SymeVanPluginFacade();

        public static SymeVanPluginFacade Instance
        {
            get { return instance; }
        }

        private SymeVanPluginFacade()
        {
        }

        /// <summary>
        /// Opens the PDF at the given (one-based) page; inPlayer is false when the editor opens it.
        /// </summary>
        public void OpenPDFUrl(string path, int page, bool inPlayer)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            Application.OpenURL(new Uri(path).AbsoluteUri + "#page=" + page);
        }
    }
}
