/*
 * Tests the container-registered factories for the web and word-card elements. Each factory builds
 * its element from saved JSON under the scene object and hands it to a callback, with the web
 * object set up for the embedded browser view. The web test runs inside a WebScene. It checks that
 * a saved address opens a page sized like the element, and that empty or parentless input throws.
 */
using System;
using Autofac;
using CalsaVoCommon;
using CEF;
using EvvoTix;
using EvvoTix.CefHelper;
using ItemCefPlugin;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.ItemCefPlugin
{
    public class ItemCefFactoryTests
    {
        // The factory as the scene loader (052) finds it in the container the start builds.
        private static IElementFactory Factory(string key)
        {
            // The container is rebuilt on each call, so every test resolves from fresh
            // registrations.
            DependencyInjection.Build(new[] { typeof(ItemCefFactory).Assembly });
            return DependencyInjection.Container.ResolveKeyed<IElementFactory>(key);
        }

        // The element's web object: the component, its own canvas drawn above its siblings, its raycaster and a collider that takes no room.
        private static void AssertWebObject(GameObject root, string name, GameObject scene)
        {
            Assert.Equal(name, root.name);
            Assert.Same(scene.transform, root.transform.parent);
            Assert.NotNull(root.GetComponent<NdrWebUIComponent>());
            Assert.True(root.GetComponent<Canvas>().overrideSorting);
            Assert.NotNull(root.GetComponent<GraphicRaycaster>());
            Assert.Equal(Vector3.zero, root.GetComponent<BoxCollider>().size);
        }

        [Fact]
        public void WebElementIsBuiltByItsFactoryAndOpensItsSavedPageAtItsSize()
        {
            // The using declaration disposes the WebScene at the end of the method, after the
            // finally block has destroyed the scene object.
            using var web = new Tests.CEF.WebScene();
            IElementFactory factory = Factory("ItemCefWeb");
            var scene = new GameObject("Scene");
            try
            {
                BaseInstance made = null;
                // The assertions straight after rely on the callback having run before Create
                // returns.
                factory.Create(DataConvertUtility.ConvertInstanceToJsonString(new ItemDataCefWeb { Width = 640, Height = 480 }), scene, i => made = i);

                AssertWebObject(Assert.IsType<ItemCefWeb>(made).Root, "CefWebItem", scene);
                // Resolving the key again yields the same factory instance, so the registration is
                // shared rather than made on each resolve.
                Assert.Same(factory, DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemCefWeb"));
                // An empty JSON string is rejected with ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => factory.Create("", scene, null));
                // A saved address is opened at once.
                string saved = DataConvertUtility.ConvertInstanceToJsonString(new ItemDataCefWeb { urlPath = "https://page.example/", Width = 640, Height = 480 });
                // The second element replaces made; its page size is read from the browser content
                // behind the element's component.
                factory.Create(saved, scene, i => made = i);
                IWebContent page = ((ItemCefWeb)made).Root.GetComponent<NdrWebUIComponent>().WebComponent.WebContent;
                Assert.Equal(new Vector2(640, 480), new Vector2(page.Width, page.Height));
            }
            finally
            {
                // Destroying the scene object also destroys the element roots parented under it by
                // both Create calls.
                UnityEngine.Object.DestroyImmediate(scene);
            }
        }

        [Fact]
        public void WordCardElementIsBuiltByTheFactoryOfItsElementsTag()
        {
            IElementFactory factory = Factory("ItemCefWordCard");
            var scene = new GameObject("Scene");
            try
            {
                BaseInstance made = null;
                factory.Create(DataConvertUtility.ConvertInstanceToJsonString(new ItemDataWordCard { Width = 320, Height = 200 }), scene, i => made = i);

                AssertWebObject(Assert.IsType<ItemCefWordCard>(made).Root, "WordCardItem", scene);
                // A null parent is rejected with ArgumentNullException even when the JSON is a
                // valid empty object.
                Assert.Throws<ArgumentNullException>(() => factory.Create("{}", null, null));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(scene);
            }
        }
    }
}
