/*
 * Loads frame images for the frame items and relays completion through OnResLoadedEvent.
 * LoadFrameImage starts a coroutine through ND3DPPTCommon.Task that waits for a WWW download,
 * turns the texture into a sprite covering the whole image with a centred pivot and hands it to
 * the caller. OnResLoaded defers the event by one frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace _3DPPT_IMAGE
{
    public class UIBorderQuadItemBase
    {
        public void OnResLoaded()
        {
            ND3DPPTCommon.Task.CreateTask(WaitToTriggerResLoadedHandler(), true);
        }
        IEnumerator WaitToTriggerResLoadedHandler()
        {
            // Waiting one frame makes listeners run in the frame after the one in which the
            // callback set the sprite and called SetAllDirty.
            yield return null;
            OnResLoadedEvent.Invoke();
        }

        IEnumerator LoadFrameImageAndShowImp(string url, OnLoadFinishFunc func)
        {
            using (WWW www = new WWW(url))
            {
                yield return www;
                // On a load error the callback never runs, so OnResLoaded is raised directly for that
                // image and anyone waiting on the event still hears back.
                if (www != null && string.IsNullOrEmpty(www.error))
                {
                    if (null != func)
                    {
                        func(www);
                    }
                    www.Dispose();
                }
                else
                {
                    OnResLoaded();
                }
            }
        }
        protected void LoadFrameImage(string url, OnVoidHandler<Sprite> func)
        {
            ND3DPPTCommon.Task.CreateTask(LoadFrameImageAndShowImp(url,
               (www) =>
               {
                   //防止横版设计的图片加载进来成为竖版进行设计
                   Texture2D tex = www.texture;
                   if (tex != null)
                   {
                       // The rect spans the full texture and the pivot (0.5, 0.5) is its centre,
                       // e.g. a 1024×512 image gives a 1024×512 sprite.
                       Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                       if (null != func)
                       {
                           func(sprite);
                       }
                   }
               }), true);
        }

        private delegate void OnLoadFinishFunc(WWW www);
 
        /// <summary>
        /// Each item instance has its own event, and the subclasses' Register and DeRegister
        /// methods add and remove listeners here.
        /// </summary>
        public UnityEvent OnResLoadedEvent = new UnityEvent();

    }
}
