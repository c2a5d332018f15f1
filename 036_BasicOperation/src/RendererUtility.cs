using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Helpers for measuring posed meshes: one shared mesh to bake skinned renderers into, a pool
    /// of spare transforms to stand in for their parents, and growing a model's local bounds by a mesh.
    /// </summary>
    static class RendererUtility
    {
        private static Mesh _bakeMesh;
        private static readonly Stack<Transform> _freeTrans = new Stack<Transform>();
        private static readonly List<Transform> _usedTrans = new List<Transform>();

        public static Mesh BakeMesh
        {
            get
            {
                if (_bakeMesh == null)
                {
                    _bakeMesh = new Mesh();
                }
                return _bakeMesh;
            }
        }

        public static Transform GetTranFromPool()
        {
            Transform tran = null;
            while (_freeTrans.Count > 0 && tran == null)
            {
                tran = _freeTrans.Pop();
            }
            if (tran == null)
            {
                GameObject go = new GameObject("RendererUtility_Tran");
                go.hideFlags = HideFlags.HideAndDontSave;
                tran = go.transform;
            }
            _usedTrans.Add(tran);
            return tran;
        }

        public static void ReturnTranToPool(Transform tran)
        {
            if (tran != null && _usedTrans.Remove(tran))
            {
                _freeTrans.Push(tran);
            }
        }

        public static void ReturnAllTranToPool()
        {
            for (int i = 0; i < _usedTrans.Count; i++)
            {
                if (_usedTrans[i] != null)
                {
                    _freeTrans.Push(_usedTrans[i]);
                }
            }
            _usedTrans.Clear();
        }

        /// <summary>
        /// Grows the bounds (in its root's local space) by the mesh's vertices placed by tran.
        /// </summary>
        public static void CalcBoundRange(Mesh mesh, Transform tran, DynamicModelBounds bounds)
        {
            if (mesh == null || tran == null || bounds == null || bounds.root == null)
            {
                return;
            }
            Vector3[] vertices = mesh.vertices;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 local = bounds.root.InverseTransformPoint(tran.TransformPoint(vertices[i]));
                if (!bounds.isSetData)
                {
                    bounds.minLocalPoint = local;
                    bounds.maxLocalPoint = local;
                    bounds.isSetData = true;
                }
                else
                {
                    bounds.minLocalPoint = Vector3.Min(bounds.minLocalPoint, local);
                    bounds.maxLocalPoint = Vector3.Max(bounds.maxLocalPoint, local);
                }
            }
        }
    }
}
