// The program keeps process-wide state (singletons, the Unity stand-in's frame loop): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
// The started program (the shell and the editor with it) runs last: its objects and singletons stay after it.
[assembly: Xunit.TestCollectionOrderer("Tests.ProgramLast", "Tests")]

namespace Tests
{
    public class ProgramLast : Xunit.ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> collections)
        {
            return System.Linq.Enumerable.OrderBy(collections, c => c.DisplayName == "Program" ? 1 : 0);
        }
    }
}
