/*
 * Starts the 3D text engine once per test class from a temporary data folder, then checks the text
 * element's factory, its in-place editing input and its resource listing. TextEngineFixture copies
 * a system font and the shipped text bundle into a temporary StreamingAssets layout. It points
 * Application.dataPath at that layout only for the Initialize call, then runs frames until the
 * engine's completion callback sets Started. The tests share that started engine through
 * IClassFixture. Each one rebuilds the dependency container from the plug-in assembly and resolves
 * what is registered under the "ItemText" key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.FlyingText3DPlugin;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.FlyingText3DPlugin
{
    /// <summary>
    /// The text engine started as the editor starts it: fonts from StreamingAssets/FreetypeFont (a font of
    /// the machine copied there, since fonts are not shipped) and the text bundle of ThirdPlugins/3DText.
    /// </summary>
    public class TextEngineFixture : IDisposable
    {
        /// <summary>
        /// A GUID-named folder per fixture, so separate runs do not share font or bundle files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "text3d-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The real data path is read at construction. It is the source the bundle files are copied
        /// from, and it is restored after the engine has been pointed at Folder.
        /// </summary>
        private readonly string dataPath = Application.dataPath;
        /// <summary>
        /// Written by the onInitComplete callback with the engine's success flag, and asserted by
        /// EngineStartsWithTheFontsAndTheTextBundle.
        /// </summary>
        public bool Started;

        public TextEngineFixture()
        {
            string fonts = Path.Combine(Folder, "StreamingAssets/FreetypeFont");
            string bundle = Path.Combine(Folder, "StreamingAssets/ThirdPlugins/3DText");
            Directory.CreateDirectory(fonts);
            Directory.CreateDirectory(bundle);
            File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", Path.Combine(fonts, "DejaVuSans.ttf"));
            foreach (string file in Directory.GetFiles(Path.Combine(dataPath, "StreamingAssets/ThirdPlugins/3DText")))
            {
                File.Copy(file, Path.Combine(bundle, Path.GetFileName(file)));
            }
            // The callback is assigned before Initialize, so a completion reported during that
            // call is not missed.
            Text3DSetting.onInitComplete = ok => Started = ok;
            try
            {
                // The fonts are read at once; the bundle is read from its own path over the next frames.
                Application.dataPath = Folder;
                // The bundle is given by its full path under Folder, while the fonts are found
                // through the temporarily swapped dataPath.
                new Text3DComponent().Initialize(Path.Combine(bundle, "text3d.ab"));
            }
            finally
            {
                // Restored in finally, so a throwing Initialize does not leave later code reading
                // the temporary folder.
                Application.dataPath = dataPath;
            }
            // Initialization finishes over later frames, so frames run until the callback has
            // fired.
            ResourceServerFixture.RunFramesUntil(() => Started);
        }

        public void Dispose()
        {
            // Runs once, after every test in TextFactoryTests, and removes the whole temporary
            // layout.
            Directory.Delete(Folder, true);
            // Off Windows the engine "installs" its fonts beside the process (its system font folder is empty).
            File.Delete("DejaVuSans.ttf");
        }
    }

    public class TextFactoryTests : IClassFixture<TextEngineFixture>
    {
        private readonly TextEngineFixture engine;

        public TextFactoryTests(TextEngineFixture engine)
        {
            this.engine = engine;
        }

        [Fact]
        public void EngineStartsWithTheFontsAndTheTextBundle()
        {
            Assert.True(engine.Started);
            // The font is looked up by its family name, which differs from the file name it was
            // copied under.
            Assert.NotNull(FlyingText.GetFont("DejaVu Sans", true));
            Assert.NotNull(Text3DSetting.WordArtStyleJson.Get(WordArtGlyphType.Type1));
        }

        [Fact]
        public void SavedTextIsRebuiltByTheFactoryOfItsTag()
        {
            var saved = new ItemDataText { Id = "t1", Text = "Hi", Width = 200, Height = 60 };
            // Compatible is called before RichInfo is touched.
            // TextListsTheImagesItsCharactersAreFilledWith shows it also builds ParagraphInfo with
            // one CharInfo per character.
            saved.Compatible();
            saved.RichInfo.fontFamilyName = "DejaVu Sans";
            string json = DataConvertUtility.ConvertInstanceToJsonString(saved);
            // The container is rebuilt from the plug-in's assembly before the factory registered
            // under ItemText is resolved.
            DependencyInjection.Build(new[] { typeof(Text3DFactory).Assembly });
            IElementFactory factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemText");
            var page = new GameObject("Page");
            BaseInstance made = null;
            try
            {
                // Create hands back the element through its callback, and the assertions run
                // without any frames, so the element must be built synchronously.
                factory.Create(json, page, instance => made = instance);

                ItemText text = Assert.IsType<ItemText>(made);
                Assert.Same(page.transform, text.Root.transform.parent);
                Assert.Equal("Hi", text.Text);
                // GetComponentsInChildren searches Root and all its descendants, so glyph meshes
                // on child objects are found.
                MeshFilter[] meshes = text.Root.GetComponentsInChildren<MeshFilter>();
                Assert.NotEmpty(meshes);
                // The glyphs' faces triangulated from their outlines.
                Assert.Contains(meshes, m => m.sharedMesh != null && m.sharedMesh.vertexCount > 0 && m.sharedMesh.triangles.Length > 0);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(page);
            }
        }

        [Fact]
        public void TextPastedBeforeTheLastCharacterKeepsThatCharacter()
        {
            // A limit of 0 does not cut the paste: X goes between H and i at caret 1.
            Assert.Equal("HXi", Paste("Hi", 0, 1, "X"));
        }

        [Fact]
        public void TextPastedPastTheCharacterLimitIsCutAndTheTextKept()
        {
            // A limit of 3 with 2 characters present leaves room for one, so of XY only X is
            // inserted at caret 2, giving HiX.
            Assert.Equal("HiX", Paste("Hi", 3, 2, "XY"));
        }

        /// <summary>The text edited in place, as the editor opens it, and the paragraphs of another text pasted at the caret.</summary>
        private static string Paste(string text, int characterLimit, int caret, string pastedText)
        {
            var saved = new ItemDataText { Id = "t2", Text = text, Width = 200, Height = 60 };
            saved.Compatible();
            saved.RichInfo.fontFamilyName = "DejaVu Sans";
            var pasted = new ItemDataText { Text = pastedText };
            pasted.Compatible();
            string json = DataConvertUtility.ConvertInstanceToJsonString(saved);
            DependencyInjection.Build(new[] { typeof(Text3DFactory).Assembly });
            IElementFactory factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemText");
            var page = new GameObject("Page");
            // The input looks for the mouse through the text camera when it opens.
            Text3DSetting.TextCamera = new GameObject("TextCamera").AddComponent<Camera>();
            BaseInstance made = null;
            try
            {
                factory.Create(json, page, instance => made = instance);
                // The input is added to the built element's Root as the editor does when opening
                // the text for editing.
                FlyingText3DInput input = Assert.IsType<ItemText>(made).Root.AddComponent<FlyingText3DInput>();
                input.characterLimit = characterLimit;
                // Anchor equal to focus is an empty selection, a bare caret, so the paste replaces
                // nothing.
                input.selectionAnchorPosition = input.selectionFocusPosition = caret;

                // Append takes the pasted text's paragraphs with their character data, not a plain
                // string.
                input.Append(pasted.ParagraphInfo);
                return input.text;
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(page);
                // The camera is destroyed through the static it was stored in, after the page.
                UnityEngine.Object.DestroyImmediate(Text3DSetting.TextCamera.gameObject);
            }
        }

        [Fact]
        public void TextListsTheImagesItsCharactersAreFilledWith()
        {
            var data = new ItemDataText { Text = "abc" };
            data.Compatible();
            List<CharInfo> chars = data.ParagraphInfo[0].charInfos;
            // Character 0 gets an image in its face fill, character 2 in its outline fill and
            // character 1 none, so the listing has to look at both fills of each character.
            chars[0].richInfo.textFilling.fillingType = FillingType.Texture;
            chars[0].richInfo.textFilling.texture.path = "img-1";
            chars[2].richInfo.outlineFilling.fillingType = FillingType.Texture;
            chars[2].richInfo.outlineFilling.texture.path = "img-2";
            DependencyInjection.Build(new[] { typeof(Text3DFactory).Assembly });
            IResourceElement resources = DependencyInjection.Container.ResolveKeyed<IResourceElement>("ItemText");

            // Paths come out in character order, and character 1 adds nothing.
            Assert.Equal(new List<string> { "img-1", "img-2" }, resources.GetElementRes(data));
            // A text with no image fill yields null, not an empty list.
            Assert.Null(resources.GetElementRes(new ItemDataText { Text = "plain" }));
            // Data that is not an ItemDataText is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => resources.GetElementRes(new BaseData()));
        }
    }
}
