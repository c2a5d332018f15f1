// The project's own contract of one item of a scene node plugin's item tree.
using System.Collections.Generic;
using UnityEngine;

namespace CustomTypeInterface
{
    public interface IHierarchyItem
    {
        string Guid { get; }

        GameObject RealObject { get; }

        List<IHierarchyItem> Children { get; }
    }
}
