// The project's own contract of a scene node plugin's item tree, whose items can carry agent scripts.
using System.Collections.Generic;

namespace CustomTypeInterface
{
    public interface IHierarchy
    {
        List<IHierarchyItem> Children { get; }

        /// <summary>
        /// The item with the id anywhere in the tree, or null.
        /// </summary>
        IHierarchyItem GetItem(string guid);
    }
}
