/*
 * Saves two live VLGameObjects, a parent and a child with a local position, to a template file,
 * reads it back and builds new objects from it. The rebuilt child must be a new object with the
 * same GUID. It must be parented to the rebuilt parent rather than the original and keep its
 * position (1, 2, 3).
 */
using System;
using System.Collections.Generic;
using System.IO;
using AssemblyManager;
using FrameworkCore;
using UnityEngine;
using Xunit;

namespace Tests.FrameworkCore
{
    public class VLPrefabTests
    {
        [Fact]
        public void LiveObjectsAreSavedToATemplateAndRebuiltWithTheirFieldsAndParent()
        {
            FrameworkCoreSystem.Instance.Init();
            // The assembly holding VLComponent is added to AssemblyMgr before any template is
            // written or read.
            AssemblyMgr.Instance.AddAssembly(typeof(VLComponent).Assembly);
            VLGameObject parent = FrameworkCoreSystem.Instance.CreateGameObject("TemplateParent");
            VLGameObject child = FrameworkCoreSystem.Instance.CreateGameObject("TemplateChild");
            child.vlTransform.SetParent(parent.vlTransform);
            child.vlTransform.LocalPosition = new Vector3(1f, 2f, 3f);
            // One frame runs after the parent and position are set and before they are saved.
            PlayerLoopHost.RunFrame();

            // A GUID in the name keeps each run's file apart in the shared temp folder, and the
            // file is deleted right after it is read.
            string file = Path.Combine(Path.GetTempPath(), "template-" + Guid.NewGuid().ToString("N") + ".config");
            VLPrefabTools.CreatePrefabDataMgr(new VLPrefabHead(), new List<VLGameObject> { parent, child }).WriteFile(file);
            VLPrefabDataMgr read = VLPrefabDataMgr.ReadTemplateFile(file);
            List<VLGameObject> made = FrameworkCoreSystem.Instance.CreateGameObject(read);
            File.Delete(file);

            Assert.Equal(2, made.Count);
            VLGameObject madeChild = made.Find(go => go.Name == "TemplateChild");
            Assert.NotSame(child, madeChild);
            Assert.Equal(child.GUID, madeChild.GUID);
            Assert.Same(made.Find(go => go.Name == "TemplateParent").vlTransform, madeChild.vlTransform.GetParent());
            Assert.Equal(new Vector3(1f, 2f, 3f), madeChild.vlTransform.LocalPosition);
        }
    }
}
