/*
 * Plugs a note element into CalsaVo under the tag ItemNote and loads scene nodes from build
 * parameters of the form "tag|json". The Register attributes key NoteFactory and NoteResources by
 * that tag. Load picks the factory by the text before the bar, and the factory turns the JSON into
 * NoteData and creates a Note. The node then answers with its dependent resources and its build
 * parameter. A tag with no factory ends in a failed callback with no node.
 */
using System;
using System.Collections.Generic;
using Autofac;
using CalsaVo;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using Tests.Container;
using UnityEngine;
using Xunit;

namespace Tests.SceneNodes
{
    public class CalsaVoTests
    {
        public class NoteData : BaseData
        {
            public string text = string.Empty;
        }

        public class Note : BaseInstance
        {
            /// <summary>
            /// Root is created first, and the test later expects it as the node's first child,
            /// named Note.
            /// </summary>
            public override void Create(GameObject parent, Action callback)
            {
                Root = new GameObject("Note");
                base.Create(parent, callback);
                callback();
            }
        }

        // An element plugin as the *Plugin parts write them, under the tag "ItemNote".
        [Register(Singleton = true, As = typeof(IElementFactory), Key = "ItemNote")]
        public class NoteFactory : IElementFactory
        {
            public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
            {
                var note = new Note { Data = DataConvertUtility.ConvertJsonStringToInstance<NoteData>(buildParam) };
                note.Create(parent, () => callback(note));
            }
        }

        [Register(Singleton = true, As = typeof(IResourceElement), Key = "ItemNote")]
        public class NoteResources : IResourceElement
        {
            public List<string> GetElementRes(BaseData itemData)
            {
                // The element's own ResFile comes first and the fixed font-1 second, which is the
                // order the test expects.
                return new List<string> { itemData.ResFile, "font-1" };
            }
        }

        [Fact]
        public void NodeIsBuiltByTheFactoryOfItsTagAndSavedBack()
        {
            // Called at the start of each test, before CalsaVo is used.
            DependencyInjectionTests.Start();
            string json = DataConvertUtility.ConvertInstanceToJsonString(new NoteData { Id = "n1", text = "hi", ResFile = "res-1" });
            bool loaded = false;
            GameObject node = null;
            float progress = 0;

            CalsaVo.CalsaVo.Instance.Load("ItemNote|" + json, (ok, go) => { loaded = ok; node = go; }, p => progress = p, null);

            // Load calls back before it returns here, so the results are checked with no frame
            // loop, and progress must have reached 1.
            Assert.True(loaded);
            Assert.Equal(1f, progress);
            Assert.Equal("hi", ((NoteData)node.GetComponent<SceneNodeDataComponent>().Data).text);
            Assert.Equal("Note", node.transform.GetChild(0).name);
            Assert.Equal(new List<string> { "res-1", "font-1" }, CalsaVo.CalsaVo.Instance.GetDependResourceIDs(node));
            // The build parameter comes back exactly as it was passed to Load, with the tag and
            // the JSON.
            Assert.Equal("ItemNote|" + json, CalsaVo.CalsaVo.Instance.GetBuildParam(node));
        }

        [Fact]
        public void TagWithoutFactoryBuildsNothing()
        {
            DependencyInjectionTests.Start();
            bool? loaded = null;
            GameObject node = null;

            CalsaVo.CalsaVo.Instance.Load("ItemUnknown|{}", (ok, go) => { loaded = ok; node = go; }, null, null);

            // A nullable flag tells "called with false" apart from "never called".
            Assert.Equal(false, loaded);
            Assert.Null(node);
        }
    }
}
