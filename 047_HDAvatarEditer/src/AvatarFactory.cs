/*
 * Declares an empty AvatarFactory class and ModelAgeMorphInfo, a struct holding morph names, a
 * weight, vertex, normal and tangent deltas, and name-keyed texture paths and textures.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    public class AvatarFactory
    {
    }

    public struct ModelAgeMorphInfo
    {
        public string morphName;
        public string BodyPart;
        public string name;
        public string materialName;
        public string MorphPartCate;
        public string dmapID;
        public string blendShapeName;
        public float weight;
        public Vector3[] deltVerts;
        public Vector3[] deltNormals;
        public Vector3[] deltTangents;

        public List<KeyValuePair<string, KeyValuePair<string, string>>> texesPath;
        public List<KeyValuePair<string, KeyValuePair<Texture2D, Texture2D>>> texes;

        /// <summary>
        /// Linear search of texesPath that returns the first pair stored under name, or null when
        /// none matches; texesPath must not be null.
        /// </summary>
        public KeyValuePair<string, string>? GetTexesPathByName(string name)
        {
            foreach (var item in this.texesPath)
            {
                if (item.Key == name)
                    return item.Value;
            }

            return null;
        }
    }
}
