/*
 * Loads the number plug-in through the module loader and reads the background data, as the
 * editor's start does. A saved growth number is serialized to JSON and rebuilt through the factory
 * keyed by its tag. The test checks that the item is parented to the page and framed by its text
 * background. The plug-in changes static hooks and settings, so they are saved first and restored
 * in finally for the tests that follow.
 */
using System;
using Autofac;
using CalsaVoCommon;
using EffectBackGround;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.DynamicNumber;
using Tests.FlyingText3DPlugin;
using RenleNix.TomatoModule;
using UnityEngine;
using Xunit;

namespace Tests.DynamicNumberPlugin
{
    public class DynamicNumberPluginTests : IClassFixture<TextEngineFixture>
    {
        [Fact]
        public void SavedNumberIsRebuiltByTheFactoryOfItsTagWithItsTextBackground()
        {
            // The five static hooks and the shake distance are copied before loading the module,
            // because loading and creating the item change them.
            var hooks = new[] { ItemDynamicNumber.onCreated, ItemDynamicNumber.onSetNewItemData, ItemDynamicNumber.onShowStartNumber, ItemDynamicNumber.onRefreshSize, ItemDynamicNumber.onPlayUpdate };
            float shockMove = DynamicNumberSetting.ShockMoveDistance;
            var page = new GameObject("Page");
            try
            {
                // The plug-in's module started by the module loader, the backgrounds read as the editor's start reads them.
                StaticModuleCatalog catalog = new StaticModuleCatalog(new[] { typeof(ItemDynamicNumber).Assembly });
                // The catalog holds only the plug-in's assembly, so only that assembly's modules
                // can be found under the name "DynamicNumberPlugin".
                new StaticLoadModuleManager(new StaticLoadModuleInitializer(new ContainerBuilder().Build()), catalog).LoadModule("DynamicNumberPlugin", null);
                // The background data must be read before the factory builds a number that asks
                // for the StaticType1 background.
                EffectCommon.Instance.InitData();
                var saved = new ItemDynamicNumberData { Id = "n1" };
                saved.numberData.type = DynamicNumberType.Growth_Normal;
                saved.numberData.startValue = "7";
                saved.numberData.textInfo.effectBackTypeEnum = (int)EffectBackTypeEnum.StaticType1;
                // The JSON string is what the factory gets, the same form a saved page holds.
                string json = DataConvertUtility.ConvertInstanceToJsonString(saved);
                // The container is built from the plug-in's assembly so that a factory registered
                // under the key "ItemDynamicNumber" can be resolved.
                DependencyInjection.Build(new[] { typeof(ItemDynamicNumber).Assembly });
                BaseInstance made = null;

                // The instance is read straight after this call, so the test needs the factory to
                // call back before Create returns.
                DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemDynamicNumber").Create(json, page, instance => made = instance);

                ItemDynamicNumber number = Assert.IsType<ItemDynamicNumber>(made);
                Assert.Same(page.transform, number.Root.transform.parent);
                // A value of 0.3 shows that loading the module set the plug-in's shake distance.
                Assert.Equal(0.3f, DynamicNumberSetting.ShockMoveDistance);
                // The number framed by its background, the item as large as the framed text.
                var back = (EffectBackItem)number.TempRecord["EffectBack"];
                Assert.Equal(EffectBackTypeEnum.StaticType1, back.currentEffectBackTypeEnum);
                Assert.NotNull(number.Root.transform.Find("Textback_StaticType1"));
                // The item's width must equal the text width after framing, and the frame's left
                // padding must be 30.
                Assert.Equal(number.ItemData.numberData.textInfo.textWidth, number.ItemData.Width);
                Assert.Equal(30, number.ItemData.numberData.textInfo.padding.left);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(page);
                ItemDynamicNumber.onCreated = hooks[0];
                ItemDynamicNumber.onSetNewItemData = hooks[1];
                ItemDynamicNumber.onShowStartNumber = hooks[2];
                ItemDynamicNumber.onRefreshSize = hooks[3];
                ItemDynamicNumber.onPlayUpdate = hooks[4];
                DynamicNumberSetting.ShockMoveDistance = shockMove;
            }
        }
    }
}
