/*
 * Public surface of one embedded browser view: navigation, input messages, cookies, zoom, sizing,
 * rendering and event hooks. WebComponent implements it by validating arguments and forwarding
 * each call to an IWebContent, so most methods mirror IWebContent. The exceptions are Close, which
 * maps to Release(true), and the RegisterEvent and RemoveEvent overloads, which go to a shared
 * event system keyed by message number.
 */
using System;
using UnityEngine;

namespace CEF {
    public interface IWebComponent {

        IWebContent WebContent {
            get;
            set;
        }

        int ViewID {
            get;
        }

        void SetViewVisible(bool active);

        /// <summary>
        /// 加载URL。
        /// </summary>
        /// <param name="url"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        bool OpenUrl(string url, int width, int height, bool flash, string language);

        /// <summary>
        /// 加载白卡。
        /// </summary>
        /// <param name="toolUrl">白卡URL路径</param>
        /// <param name="resUrl">白卡内容URL路径</param>
        /// <returns></returns>
        bool OpenWordCard(string toolUrl, string resUrl, int width, int height, string language);

        bool GoForward();
        bool GoBack();
        void GetSource();
        void GetText();

        /// <summary>
        /// 加载阅读测试。
        /// </summary>
        /// <param name="tUrl">白卡URL路径</param>
        /// <param name="rsUrl">阅读测试URL路径</param>
        /// <returns></returns>
        bool OpenReadAound(string tUrl, string rsUrl, int width, int height, string language);

        void ChangeUrl(string url, bool flash);

        /// <summary>
        /// Takes a message number and two pointer-sized parameters in the shape of a window
        /// message, passed on unchanged to the content.
        /// </summary>
        void Send(uint message, IntPtr wParam, IntPtr lParam);

        void ResetWordCard();

        void ClearCookies();

        void ClearCookies(string url, string cookies);

        void Zoom(int percentage);

        void Reload();

        void Close();

        /// <summary>
        /// In WebComponent this runs Close first, so the content is released before it is
        /// destroyed.
        /// </summary>
        void Destroy();

        void ChangeRenderSize(int width, int height);
        
        int RenderWidth
        {
            get;
        }

        int RenderHeight {
            get;
        }

        void Render();

        void OnEvent();

        
        /// <summary>
        /// Handlers are keyed by message number, such as a NotifyMsg value. The two overloads
        /// differ only in whether the handler also receives an int.
        /// </summary>
        void RegisterEvent(int message, Action<string> func);

        void RegisterEvent(int message, Action<int, string> func);

        void RemoveEvent(int message, Action<string> func);

        void RemoveEvent(int message, Action<int, string> func);

        bool IsFocus
        {
            get;
        }

        bool IsValidTexture {
            get;
        }

        Texture MainTexture {
            get;
        }
    }
}
