/*
 * Lets the action module's fade and the transition fade module include video. Each handler finds
 * the video component on the fading target and adds its graphic to the event's ListGraphics.
 */
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using UnityEngine;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine.UI;
namespace SylaTec
{
    // 动作组件，对视频特效的支持
    internal class VideoActionEffect
    {
        internal static void Init()
        {
            // Guards against subscribing twice, which would add the same graphic to a list twice
            // per fade.
            if (!isInit)
            {
                ActionModule.Instance.OnFadeEvent += OnGraphicFadeUIEvent;//添加动画支持
                TransitionFadeModule.Instance.OnFadeEvent += Instance_OnFadeEvent;//添加转场动画支持
                isInit = true;
            }
        }
        internal static void Release()
        {
            ActionModule.Instance.OnFadeEvent -= OnGraphicFadeUIEvent;
            TransitionFadeModule.Instance.OnFadeEvent -= Instance_OnFadeEvent;
            isInit = false;
        }

        private static void Instance_OnFadeEvent(object sender, OnTransitionFadeEventArgs e)
        {
            if (e.Target != null)
            {
                var lists = e.ListGraphics;
                if (lists != null)
                {
                    // Only the target object itself is searched here, not its children.
                    PriviZo.MediaComponent.EasyMovieUGUI movie = e.Target.GetComponent<PriviZo.MediaComponent.EasyMovieUGUI>();
                    if (movie != null) lists.Add(movie);
                }
            }
        }

        private static void OnGraphicFadeUIEvent(object sender, OnFadeEventArgs e)
        {
            if (e.Target != null)
            {
                var lists = e.ListGraphics;
                if (lists != null)
                {
                    // Searches the target and its children, and adds the view's PlayerScreenProxy
                    // graphic rather than the view itself.
                    PriviZo.MediaComponent.MediaPlayerView item = e.Target.GetComponentInChildren<PriviZo.MediaComponent.MediaPlayerView>();
                    if (item != null)
                    {
                        Graphic graphic = item.PlayerScreenProxy;
                        lists.Add(graphic);
                    }
                }
            }
        }


        /// <summary>
        /// Set by Init and cleared by Release.
        /// </summary>
        private static bool isInit = false;
    }
}
