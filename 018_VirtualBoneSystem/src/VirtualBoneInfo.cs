/*
 * Stores one virtual bone's source vertex, bind matrix and current frame.
 */
using System;
using UnityEngine;

namespace VirtualBoneSystem
{
    [Serializable]
    public class VirtualBoneInfo
    {
        public int VertexIndex;
        public Matrix4x4 BindPose;
        public Matrix4x4 BoneTrans;
    }
}
