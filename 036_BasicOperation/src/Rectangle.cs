/*
 * Rectangle graph data with a size that defaults to one by one.
 */
using UnityEngine;

namespace BasicOperation
{
    public class Rectangle : BaseGraph
    {
        public Vector2 size = Vector2.one;

        public Rectangle()
        {
        }
    }
}
