/*
 * Drives the statistics singleton. One test starts the analytics SDK and sends each kind of event
 * through it. The other builds a Panel > Button > Icon hierarchy with tags on the panel and the
 * button, then reads from Unity's log which tag each click reports.
 */
using System;
using System.Collections.Generic;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Statistic
{
    public class StatisticManagerTests
    {
        [Fact]
        public void TheAnalyticsSdkIsStartedAndTakesTheEvents()
        {
            StatisticManager manager = StatisticManager.Instance;

            // Initialize must report success. The calls after it only have to run without
            // throwing.
            Assert.True(manager.Initialize("Plugins", "key", "1.0", "channel", true));

            manager.StatisticEvent("open");
            manager.StatisticEvent("open", "file");
            manager.StatisticEventMap("insert", new Dictionary<string, string> { { "type", "image" } });
            manager.StatisticEventMap("insert", new Dictionary<string, string> { { "type", "image" } }, 3);
            manager.StatisticException("crash", 1, "text");
            manager.DebugMode(false);
        }

        [Fact]
        public void ClickReportsTheNearestTagWhenItsControlIsInteractable()
        {
            var heard = new List<string>();
            // Clicks are seen only through their log text, so every message Unity logs while this
            // listener is attached is collected.
            Application.LogCallback listener = (text, stack, type) => heard.Add(text);
            var panel = new GameObject("Panel");
            var button = new GameObject("Button");
            button.transform.SetParent(panel.transform);
            var icon = new GameObject("Icon");
            icon.transform.SetParent(button.transform);
            StatisticManager manager = StatisticManager.Instance;
            manager.AddStatisticTag(panel, "panel_click");
            StatisticTag buttonTag = manager.AddStatisticTag(button, "button_click");
            Button selectable = button.AddComponent<Button>();
            Application.logMessageReceivedThreaded += listener;
            try
            {
                // The icon has no tag of its own, so this click reports the nearest tagged
                // ancestor, the button, and not the panel above it.
                manager.SelectStatistic(icon);
                selectable.interactable = false;
                // With the button not interactable, the same click logs nothing. As the expected
                // list shows, it does not fall back to the panel's tag.
                manager.SelectStatistic(icon);
                // Tagging an object that already has a tag hands back its existing StatisticTag
                // instead of making a second one.
                Assert.Same(buttonTag, manager.AddStatisticTag(button, ""));
                manager.SelectStatistic(panel);
            }
            finally
            {
                Application.logMessageReceivedThreaded -= listener;
                UnityEngine.Object.DestroyImmediate(panel);
            }

            Assert.Equal(new[]
            {
                "Click StatisticEvent: Name:Button TAG:button_click",
                "Click StatisticEvent: Name:Panel TAG:panel_click",
            }, heard);
        }
    }
}
