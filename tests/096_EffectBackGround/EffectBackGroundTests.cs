/*
 * Tests how text backgrounds are attached to and taken off a text node. An image background adds a
 * child sized to the text and widens its padding, and choosing None restores both. The config
 * lists its categories and backgrounds in order, and a fire background sizes its particle emitter
 * from the text. Each test reloads the shared background data first and destroys its root
 * afterwards, running one frame so the deferred Destroy completes.
 */
using EffectBackGround;
using PriviZo.FlyingText3D;
using UnityEngine;
using Xunit;

namespace Tests.EffectBackGround
{
    public class EffectBackGroundTests
    {
        // A text as the dynamic-number plug-in gives it: 200 x 60 with the default padding, under its root node.
        private static TextInfo Text()
        {
            // Only the size is set; the padding keeps the default from DefaultTextInfo, which the
            // padding checks compare against.
            TextInfo text = TextInfo.DefaultTextInfo();
            text.textWidth = 200;
            text.textHeight = 60;
            return text;
        }

        [Fact]
        public void AnImageBackgroundFramesTheTextWithItsPaddingAndIsTakenOffAgain()
        {
            // As the editor's start reads the backgrounds (StreamingAssets/Res/EffectBack/EffectBackDataConfig.json).
            EffectCommon.Instance.InitData();
            GameObject root = new GameObject("TextRoot");
            TextInfo text = Text();
            // The starting values are kept so the later checks can prove that None puts width,
            // height and left padding back exactly.
            float width = text.textWidth, height = text.textHeight, defaultLeft = text.padding.left;
            EffectBackItem item = new EffectBackItem();
            int changed = 0;
            try
            {
                item.ChangeStyle(EffectBackTypeEnum.StaticType1, item, ref text, root, () => changed++);

                Transform back = root.transform.Find("Textback_StaticType1");
                Assert.Equal(EffectBackTypeEnum.StaticType1, back.GetComponent<EffectObject>().EffectType);
                Assert.Equal(30, text.padding.left);
                // The width grows by twice the new padding of 30, less twice the default; a
                // default of 10, for instance, gives 200 + 60 - 20 = 240.
                Assert.Equal(width + 60 - 2 * defaultLeft, text.textWidth, 3);
                Assert.Equal(new Vector2(text.textWidth, text.textHeight), back.GetComponent<RectTransform>().sizeDelta);
                Assert.Equal((int)EffectBackTypeEnum.StaticType1, text.effectBackTypeEnum);

                item.ChangeStyle(EffectBackTypeEnum.None, item, ref text, root, () => changed++);

                Assert.Null(root.transform.Find("Textback_StaticType1"));
                Assert.Equal(defaultLeft, text.padding.left);
                Assert.Equal(width, text.textWidth, 3);
                Assert.Equal(height, text.textHeight, 3);
                // ChangeStyle invokes the callback once per call: once for applying the background
                // and once for removing it.
                Assert.Equal(2, changed);
            }
            finally
            {
                Object.Destroy(root);
                // Object.Destroy only takes effect at the end of a frame, so a frame is run to
                // remove the root before the next test.
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void TheDialogsCategoriesListTheirPagesBackgroundsInConfigOrder()
        {
            // The editor's background dialog fills its dropdowns from these (ClassificationConfig.json).
            EffectCommon.Instance.InitData();
            EffectCommon common = EffectCommon.Instance;

            // The key lists and the order of the backgrounds in each list follow the config files.
            Assert.Equal(new[] { 1, 2 }, common.StaticBackDrops.Keys);
            Assert.Equal(new[] { EffectBackTypeEnum.StaticType1, EffectBackTypeEnum.StaticType2, EffectBackTypeEnum.StaticType3, EffectBackTypeEnum.StaticType4 },
                common.StaticBackDrops[1].ConvertAll(data => data.EffectBackTypeEnum).ToArray());
            Assert.Equal(new[] { 3 }, common.DynamicBackDrops.Keys);
            Assert.Equal(EffectBackTypeEnum.SloshingFire, Assert.Single(common.DynamicBackDrops[3]).EffectBackTypeEnum);
            Assert.Equal("TextBack_Category_3", common.ClassiFicationConf[3]);
        }

        [Fact]
        public void AFireBackgroundEmitsOverMostOfTheTextAndAsksForARender()
        {
            EffectCommon.Instance.InitData();
            GameObject root = new GameObject("TextRoot");
            TextInfo text = Text();
            EffectBackItem item = new EffectBackItem();
            int renders = 0;
            System.Action render = () => renders++;
            EffectCommon.UpdateRender += render;
            try
            {
                item.ChangeStyle(EffectBackTypeEnum.SloshingFire, item, ref text, root, null);
                ParticleSystem fire = root.GetComponentInChildren<ParticleSystem>();
                // The particle system is stopped right after creation; the two frames let the
                // background set the emitter shape and start it.
                Assert.True(fire.isStopped);
                PlayerLoopHost.RunFrame();
                PlayerLoopHost.RunFrame();

                // The emitter shape is taken from the text's current size, after the padding the
                // style added, at 85% of the width and 75% of the height.
                Assert.Equal(new Vector3(text.textWidth * 0.85f, text.textHeight * 0.75f, 1f), fire.shape.scale);
                Assert.False(fire.isStopped);
                Assert.True(renders > 0);
            }
            finally
            {
                // UpdateRender is a static event, so the handler is removed in finally so it
                // cannot count renders in later tests.
                EffectCommon.UpdateRender -= render;
                Object.Destroy(root);
                PlayerLoopHost.RunFrame();
            }
        }
    }
}
