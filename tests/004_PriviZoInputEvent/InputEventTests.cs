/*
 * Checks that MouseManager and KeyboardManager turn simulated input into events for their
 * listeners. MakeScene builds an event system using StandaloneInputModuleEx and an overlay canvas
 * with a 200 by 200 image at the screen centre, under the pointer; PlayerLoopHost sets mouse and
 * key state and runs one frame at a time. Each test registers on the shared managers, drives
 * frames, then destroys the scene and removes its listeners in finally so later tests start
 * without them.
 */
using System.Collections.Generic;
using PriviZo.InputEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.InputEvent
{
    public class InputEventTests
    {
        private static GameObject MakeScene(out GameObject target)
        {
            var root = new GameObject("Root");
            var eventSystem = new GameObject("EventSystem");
            eventSystem.transform.SetParent(root.transform);
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModuleEx>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.AddComponent<GraphicRaycaster>();
            target = new GameObject("Target", typeof(RectTransform));
            // Passing false keeps the target's default centred anchors and zero position, so its
            // 200 by 200 area sits at the canvas centre, where the mouse is put next.
            target.transform.SetParent(canvas.transform, false);
            target.AddComponent<Image>();
            ((RectTransform)target.transform).sizeDelta = new Vector2(200, 200);
            PlayerLoopHost.SetMousePosition(Screen.width / 2f, Screen.height / 2f);
            // One frame runs with the pointer in place before the canvas is put under root, which
            // every test destroys at the end.
            PlayerLoopHost.RunFrame();
            canvas.transform.SetParent(root.transform);
            return root;
        }

        /// <summary>
        /// Press and release fall in separate frames; two calls in a row are expected to count as a
        /// double click.
        /// </summary>
        private static void Click()
        {
            PlayerLoopHost.SetMouseButton(0, true);
            PlayerLoopHost.RunFrame();
            PlayerLoopHost.SetMouseButton(0, false);
            PlayerLoopHost.RunFrame();
        }

        [Fact]
        public void ClicksOnAnObjectAreSentAsDownClickDoubleClickAndUp()
        {
            var heard = new List<string>();
            // A target that is null or destroyed prints as "-", through UnityEngine.Object's truth
            // test.
            MouseManager.MouseEventListener listener = e => heard.Add(e.eventtype + " " + e.mousekey + " " + (e.objTarget ? e.objTarget.name : "-"));
            var events = new[] { EMouseEvent.Down, EMouseEvent.Click, EMouseEvent.DoubleClick, EMouseEvent.Up };
            foreach (EMouseEvent type in events)
            {
                MouseManager.Instance.AddMouseEventListener(type, EMouseKey.Left, listener);
            }
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Enter, EMouseKey.None, listener);
            GameObject target;
            GameObject root = MakeScene(out target);
            try
            {
                // An extra frame before the clicks; the expected list starts with Enter on the
                // target, as the pointer already rests on it.
                PlayerLoopHost.RunFrame();
                Click();
                Click();
            }
            finally
            {
                Object.DestroyImmediate(root);
                foreach (EMouseEvent type in events)
                {
                    MouseManager.Instance.RemoveMouseEventListener(type, EMouseKey.Left, listener);
                }
                MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Enter, EMouseKey.None, listener);
            }

            // The first click gives Down, Click, Up, with Click ahead of Up; the second gives
            // DoubleClick in place of Click.
            Assert.Equal(new[]
            {
                "Enter None Target",
                "Down Left Target", "Click Left Target", "Up Left Target",
                "Down Left Target", "DoubleClick Left Target", "Up Left Target",
            }, heard);
        }

        [Fact]
        public void AListenerThatStopsListeningOnAClickLeavesTheClickToTheNextOne()
        {
            var heard = new List<string>();
            // Declared first so the lambda can refer to itself when it unsubscribes.
            MouseManager.MouseEventListener once = null;
            once = e =>
            {
                heard.Add("once");
                MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, once);
            };
            MouseManager.MouseEventListener listener = e => heard.Add(e.eventtype + " " + (e.objTarget ? e.objTarget.name : "-"));
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, once);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, listener);
            GameObject target;
            GameObject root = MakeScene(out target);
            try
            {
                PlayerLoopHost.RunFrame();
                Click();
            }
            finally
            {
                Object.DestroyImmediate(root);
                MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, once);
                MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, listener);
            }

            // Removing a listener while the click is being sent must not skip the next one: both
            // hear the same click, and once hears it just once.
            Assert.Equal(new[] { "once", "Click Target" }, heard);
        }

        [Fact]
        public void KeyCombinationIsSentOnChangeAndHeldKeysStaySilent()
        {
            var heard = new List<string>();
            // Each entry is the held keys joined with +, then the keys that went down or up in
            // that frame.
            KeyboardManager.KeyboardEventListener listener = e => heard.Add(string.Join("+", e.keys) + (e.isKeyDown ? " down " + string.Join("+", e.downKeys) : "") + (e.isKeyUp ? " up " + string.Join("+", e.upKeys) : ""));
            KeyboardManager.Instance.AddKeyboardEventListener(listener);
            GameObject target;
            GameObject root = MakeScene(out target);
            try
            {
                PlayerLoopHost.SetKey(KeyCode.LeftControl, true);
                PlayerLoopHost.RunFrame();
                PlayerLoopHost.SetKey(KeyCode.S, true);
                PlayerLoopHost.RunFrame();
                // Nothing changes in this frame, so no entry is expected for it.
                PlayerLoopHost.RunFrame();
                PlayerLoopHost.SetKey(KeyCode.S, false);
                // Both keys are released in the same frame, giving one entry that lists both as
                // up; the last frame, with no keys held, gives nothing.
                PlayerLoopHost.SetKey(KeyCode.LeftControl, false);
                PlayerLoopHost.RunFrame();
                PlayerLoopHost.RunFrame();
            }
            finally
            {
                Object.DestroyImmediate(root);
                KeyboardManager.Instance.RemoveKeyboardEventListener(listener);
            }

            Assert.Equal(new[] { "LeftControl down LeftControl", "LeftControl+S down S", "LeftControl+S up LeftControl+S" }, heard);
        }
    }
}
