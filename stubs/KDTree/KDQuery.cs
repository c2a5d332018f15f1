// Stands in for KDTree's KDQuery: nearest-point searches on a KDTree; results are indices into the tree's points,
// nearest first, with their squared distances when a distance list is given.
using System.Collections.Generic;
using UnityEngine;

public class KDQuery
{
    /// <summary>
    /// The queryNodesSize argument is ignored in this stub, which searches by recursion, whereas
    /// KDTree uses it to size the node queue of its search.
    /// </summary>
    public KDQuery(int queryNodesSize = 2048)
    {
    }

    public void ClosestPoint(KDTree tree, Vector3 queryPosition, List<int> resultIndices, List<float> resultDistances = null)
    {
        KNearest(tree, queryPosition, 1, resultIndices, resultDistances);
    }

    public void KNearest(KDTree tree, Vector3 queryPosition, int k, List<int> resultIndices, List<float> resultDistances = null)
    {
        var best = new List<KeyValuePair<float, int>>(k + 1);
        if (k > 0 && tree.points.Length > 0)
        {
            Search(tree, tree.root, queryPosition, k, best);
        }
        foreach (var pair in best)
        {
            resultIndices.Add(pair.Value);
            resultDistances?.Add(pair.Key);
        }
    }

    private static void Search(KDTree tree, KDNode node, Vector3 query, int k, List<KeyValuePair<float, int>> best)
    {
        if (node.Leaf)
        {
            for (int i = node.start; i < node.end; i++)
            {
                int index = tree.permutation[i];
                float distance = (tree.points[index] - query).sqrMagnitude;
                if (best.Count < k || distance < best[best.Count - 1].Key)
                {
                    int at = best.FindIndex(p => p.Key > distance);
                    best.Insert(at < 0 ? best.Count : at, new KeyValuePair<float, int>(distance, index));
                    if (best.Count > k)
                    {
                        best.RemoveAt(k);
                    }
                }
            }
            return;
        }
        float offset = query[node.axis] - node.split;
        var near = offset < 0f ? node.left : node.right;
        var far = offset < 0f ? node.right : node.left;
        Search(tree, near, query, k, best);
        if (best.Count < k || offset * offset < best[best.Count - 1].Key)
        {
            Search(tree, far, query, k, best);
        }
    }
}
