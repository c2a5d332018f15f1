/*
 * Loads a plug-in folder through AssemblyMgr and checks type filtering and lookup by full name,
 * then lists a class's properties with AssemblyUtils.
 */
using System;
using System.IO;
using System.Linq;
using AssemblyManager;
using Xunit;

namespace Tests.AssemblyManager
{
    public class AssemblyMgrTests
    {
        [Fact]
        public void APluginFolderIsLoadedAndItsTypesFilteredByBaseTypeAndFoundByName()
        {
            string plugins = Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(plugins, "sub"));
            // The only assembly sits in a subfolder, so a single loaded assembly shows subfolders
            // are searched.
            File.Copy(typeof(Xunit.FactAttribute).Assembly.Location, Path.Combine(plugins, "sub", "xunit.core.dll"));

            var loaded = AssemblyMgr.Instance.AddAssembly(plugins);
            AssemblyMgr.Instance.AddFilterType(typeof(Attribute));

            Assert.Single(loaded);
            // TheoryAttribute derives from Attribute through FactAttribute, so the Attribute
            // filter keeps it.
            Assert.Contains(AssemblyMgr.Instance.GetClassTypeList<Attribute>(), t => t.FullName == "Xunit.TheoryAttribute");
            Assert.DoesNotContain(AssemblyMgr.Instance.GetClassTypeList<Attribute>(), t => t.FullName == "Xunit.Assert");
            Type found = AssemblyMgr.Instance.GetAssignedType("Xunit.FactAttribute");
            Assert.NotNull(found);
            // The name resolves to the very assembly AddAssembly returned.
            Assert.Same(loaded[0], found.Assembly);
            Assert.Null(AssemblyMgr.Instance.GetAssignedType("Xunit.NoSuchAttribute"));
            Directory.Delete(plugins, true);
        }

        private class Slide
        {
            public string Title { get; set; }
            public void Show() { }
        }

        [Fact]
        public void APropertyLookupListsOnlyTheProperties()
        {
            var properties = AssemblyUtils.GetClassPropertyInfo(typeof(Slide));

            // Show is a method, so Title is the only key.
            Assert.Equal(new[] { "Title" }, properties.Keys.ToArray());
        }
    }
}
