using System;

namespace CEF
{
    /// <summary>
    /// A page asked to open a popup window: eventData is its url.
    /// </summary>
    [Serializable]
    internal class UrlPopupInfo
    {
        public int id;
        public string eventData;
    }
}
