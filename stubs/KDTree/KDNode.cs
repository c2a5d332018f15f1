// Stands in for KDTree's KDNode: a node of the tree, holding a range of the point permutation and, unless it is a
// leaf, the axis and value it is split on.
internal class KDNode
{
    internal int start;
    internal int end;
    internal int axis;
    internal float split;
    internal KDNode left;
    internal KDNode right;

    internal bool Leaf
    {
        get { return left == null; }
    }
}
