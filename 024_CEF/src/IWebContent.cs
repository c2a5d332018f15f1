/*
 * Per-view backend that does the browser work behind IWebComponent. WebComponent forwards almost
 * every call here, and SymeVanUIRawImage, through NdWebContent, implements it by drawing the view
 * into a RawImage.
 */
using System;
using UnityEngine;

namespace CEF {
    public interface IWebContent {

        int ViewID {
            get;
        }

        bool IsFocus {
            get;
        }

        int Width {
            get;
        }

        int Height {
            get;
        }

        Texture MainTexture {
            get;
        }

        ContentType ContentType {
            get;
        }

        bool OpenUrl(string url, int width, int height, bool flash, string language);

        bool OpenWordCard(string toolUrl, string resUrl, int width, int height, string language);

        bool OpenReadAound(string toolUrl, string resUrl, int width, int height, string language);

        void Send(uint message, IntPtr wParam, IntPtr lParam);

        void SetViewVisible(bool active);

        void ChangeUrl(string url, bool flash);

        void Reload();

        void ResetWordCard();

        void ClearCookies();

        void ClearCookies(string url, string cookies);

        void Zoom(int percentage);

        void ChangeRenderSize(int width, int height);

        bool IsValidTexture {
            get;
        }

        bool GoForward();

        bool GoBack();

        void GetText();

        void GetSource();

        void Render();

        void OnEvent();

        /// <summary>
        /// WebComponent.Close always passes true.
        /// </summary>
        void Release(bool releaseCore);

        void Destroy();

        /// <summary>
        /// SymeVanUIRawImage answers this with a UI raycast that is true only when its own image is
        /// the topmost hit under the mouse.
        /// </summary>
        bool IsMousePositionInRectangle();

        bool IsLoaded {
            get;
        }
    }
}
