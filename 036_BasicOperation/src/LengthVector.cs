using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// A bounds edge from one point to another, with its middle and its length.
    /// </summary>
    public class LengthVector
    {
        public Vector3 staVec;
        public Vector3 endVec;
        public Vector3 cenVec;
        public float curLength;

        public LengthVector(Vector3 start, Vector3 end)
        {
            staVec = start;
            endVec = end;
            cenVec = (start + end) / 2;
            curLength = Vector3.Distance(start, end);
        }
    }
}
