/*
 * Adds SVG shape parts to the graphics lists carried by fade events, so fades raised by
 * ActionModule and TransitionFadeModule also act on SVG fill and stroke components. Init
 * subscribes both handlers once, guarded by a shared flag. Release unsubscribes them and clears
 * the flag, so a later Init subscribes again. The transition handler looks only on the target
 * object itself, while the action handler also searches its children.
 */
using PriviZo.ActionComponent;
using UnityEngine.UI;

using UnityEngine;
using SVGImporter;

namespace SylaTec
{
    internal class ShapeActionEffect
    {
        /// <summary>
        /// Stops repeated Init calls from adding the same handlers more than once until Release
        /// resets it.
        /// </summary>
        private static bool isInit = false;
        internal static void Init()
        {
            if (!isInit)
            {
                ActionModule.Instance.OnFadeEvent += OnGraphicFadeUIEvent;
                TransitionFadeModule.Instance.OnFadeEvent += Instance_OnFadeEvent;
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
                // Handlers add to the list the event already carries, so nothing is added when
                // that list is null.
                var graphs = e.ListGraphics;
                if (graphs != null)
                {
                    var shapeContent = e.Target.GetComponent<SVGImageContent>();
                    if (shapeContent != null)
                    {
                        graphs.Add(shapeContent);
                    }
                    var stroke = e.Target.GetComponent<SVGImageStroke>();
                    if (stroke != null)
                    {
                        graphs.Add(stroke);
                    }
                }
            }
        }
        private static void OnGraphicFadeUIEvent(object sender, OnFadeEventArgs e)
        {
            if (e.Target != null)
            {
                var graphs = e.ListGraphics;
                if (graphs != null)
                {
                    // GetComponentInChildren checks the target and then its children and returns
                    // only the first match. A target with several SVG children adds only one
                    // content and one stroke component.
                    var shapeContent = e.Target.GetComponentInChildren<SVGImageContent>();
                    if (shapeContent != null)
                    {
                        graphs.Add(shapeContent);
                    }

                    var stroke = e.Target.GetComponentInChildren<SVGImageStroke>();
                    if (stroke != null)
                    {
                        graphs.Add(stroke);
                    }
                }
            }
        }
    }
}
