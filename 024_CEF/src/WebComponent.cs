/*
 * Front for one browser view that checks arguments and then forwards to the IWebContent it wraps.
 * Property reads, Render, OnEvent and SetViewVisible tolerate missing content and return defaults
 * or do nothing. Most commands instead throw ArgumentNullException named "WebContent". Checks run
 * in a fixed order, URL, then content, then size, and that order decides which exception a caller
 * sees when several inputs are bad. Event handlers are not stored here but registered on the
 * shared Event.System under the given message number.
 */
using System;
using UnityEngine;

namespace CEF
{
    public class WebComponent : IWebComponent
    {
        public IWebContent WebContent
        {
            get;
            set;
        }

        public int ViewID
        {
            get
            {
                return WebContent != null ? WebContent.ViewID : 0;
            }
        }

        public WebComponent(IWebContent content)
        {
            this.WebContent = content;
        }

        /// <summary>
        /// 加载URL。
        /// </summary>
        /// <returns></returns>
        public bool OpenUrl(string url, int width, int height, bool flash, string language)
        {
            // Example: OpenUrl("", 0, 0, ...) fails on the URL with ArgumentNullException before
            // content or size is examined.
            this.CheckCustomUrlArgumentsAreValid(url, width, height);
            return WebContent.OpenUrl(url, width, height, flash, language);
        }

        /// <summary>
        /// 加载白卡。
        /// </summary>
        /// <param name="toolUrl">白卡URL路径</param>
        /// <param name="resUrl">白卡内容URL路径</param>
        /// <returns></returns>
        public bool OpenWordCard(string toolUrl, string resUrl, int width, int height, string language)
        {
            // The tool URL is checked before everything else, so an empty toolUrl is reported
            // ahead of an empty resUrl, missing content or a bad size.
            this.CheckUrlArgumenuIsValid(toolUrl);
            this.CheckCustomUrlArgumentsAreValid(resUrl, width, height);
            return WebContent.OpenWordCard(toolUrl, resUrl, width, height, language);
        }

        public bool GoForward()
        {
            return WebContent.GoForward();
        }

        public bool GoBack()
        {
            return WebContent.GoBack();
        }

        public void GetText()
        {
            WebContent.GetText();
        }

        public void GetSource()
        {
            WebContent.GetSource();
        }

        /// <summary>
        /// 加载阅读测试。
        /// </summary>
        /// <param name="toolUrl">白卡URL路径</param>
        /// <param name="resUrl">阅读测试URL路径</param>
        /// <returns></returns>
        public bool OpenReadAound(string toolUrl, string resUrl, int width, int height, string language)
        {
            this.CheckUrlArgumenuIsValid(toolUrl);
            this.CheckCustomUrlArgumentsAreValid(resUrl, width, height);
            return WebContent.OpenReadAound(toolUrl, resUrl, width, height, language);            
        }

        public void Send(uint message, IntPtr wParam, IntPtr lParam)
        {
            this.CheckWebContentArgumentIsValid();
            WebContent.Send(message, wParam, lParam);
        }

        public void ResetWordCard()
        {
            this.CheckWebContentArgumentIsValid();
            WebContent.ResetWordCard();
        }

        public void ClearCookies()
        {
            this.CheckWebContentArgumentIsValid();
            WebContent.ClearCookies();
        }

        public void ClearCookies(string url, string cookies)
        {
            this.CheckWebContentArgumentIsValid();
            WebContent.ClearCookies(url, cookies);
        }

        public void Zoom(int percentage)
        {
            this.CheckWebContentArgumentIsValid();
            WebContent.Zoom(percentage);
        }

        public void Reload()
        {
            this.CheckWebContentArgumentIsValid();
            WebContent.Reload();
        }

        public void Close()
        {
            this.CheckWebContentArgumentIsValid();
            // Close releases the content with releaseCore set to true rather than calling Destroy.
            WebContent.Release(true);
        }


        public void ChangeRenderSize(int width, int height)
        {
            this.CheckWebContentArgumentIsValid();
            this.CheckWidthOrHeightArgumentsAreValid(width, height);
            WebContent.ChangeRenderSize(width, height);
        }

        public bool IsValidTexture
        {
            get
            {
                return WebContent != null && WebContent.IsValidTexture;
            }
        }

        public bool IsFocus
        {
            get
            {
                return WebContent != null && WebContent.IsFocus;
            }
        }

        public Texture MainTexture
        {
            get
            {
                return WebContent != null ? WebContent.MainTexture : null;
            }
        }

        public int RenderWidth
        {
            get
            {
                return WebContent == null ? 0 : WebContent.Width;
            }
        }

        public int RenderHeight
        {
            get
            {
                return WebContent == null ? 0 : WebContent.Height;
            }
        }

        public void Render()
        {
            if (WebContent == null)
            {
                return;
            }
            WebContent.Render();
        }

        public void OnEvent()
        {
            if (WebContent == null)
            {
                return;
            }
            WebContent.OnEvent();
        }

        void CheckUrlArgumenuIsValid(string url)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
        }

        void CheckCustomUrlArgumentsAreValid(string url, int width, int height)
        {
            this.CheckUrlArgumenuIsValid(url);
            this.CheckWebContentArgumentIsValid();

            this.CheckWidthOrHeightArgumentsAreValid(width, height);
        }

        void CheckWidthOrHeightArgumentsAreValid(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                // When both sizes are bad, the width message wins, so (0, -5) reports width.
                string errorMessage = width <= 0 ? "width must be more than zero" : "height must be more than zero.";
                throw new ArgumentException(errorMessage);
            }
        }

        void CheckWebContentArgumentIsValid()
        {
            if (WebContent == null)
            {
                throw new ArgumentNullException("WebContent");
            }
        }

        public void RegisterEvent(int message, Action<string> func)
        {
            // Skips the add when this handler is already registered for the message, so repeated
            // calls do not stack it.
            if (Event.System.HasRegistered(message, func))
            {
                return;
            }

            Event.System.AddListener(message, func);
        }


        public void RegisterEvent(int message, Action<int, string> func)
        {
            if (Event.System.HasRegistered(message, func))
            {
                return;
            }

            Event.System.AddListener(message, func);
        }

        public void RemoveEvent(int message, Action<string> func)
        {
            // Removal goes straight to the event system with no check of its own.
            Event.System.RemoveListener(message, func);
        }


        public void RemoveEvent(int message, Action<int, string> func)
        {
            Event.System.RemoveListener(message, func);
        }

        public void ChangeUrl(string url, bool flash)
        {
            this.CheckUrlArgumenuIsValid(url);
            this.CheckWebContentArgumentIsValid();
            WebContent.ChangeUrl(url, flash);
        }

        public void Destroy()
        {
            // Close runs first and throws when content is missing. Destroy on the content is
            // therefore reached only after the content has been released.
            this.Close();
            WebContent.Destroy();
        }

        public void SetViewVisible(bool visible)
        {
            // Showing or hiding with no content is silently ignored.
            if (WebContent == null)
            {
                return;
            }
            WebContent.SetViewVisible(visible);
        }
    }
}
