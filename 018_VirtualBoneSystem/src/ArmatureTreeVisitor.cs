/*
 * Declares a generic operation interface with Do and GetResult, and a struct holding position,
 * rotation and scale.
 */
using UnityEngine;

namespace VirtualBoneSystem
{
    public interface IOperater<TResult>
    {
        void Do();
        TResult GetResult();
    }


    // 变换数据
    public struct ObjTransformData
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
    }
}
