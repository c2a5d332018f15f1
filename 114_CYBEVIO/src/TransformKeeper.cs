/*
 * Saves and re-applies a transform's local scale, position and rotation. store must run before
 * restore, because until then the fields hold default zero values. revert ignores the saved values
 * and resets to unit scale, the origin and identity rotation.
 */
using UnityEngine;
using System . Collections;
using System . Collections . Generic;
namespace PelmeNo . display {
    public class TransformKeeper {
        public Vector3 scale;
        public Vector3 position;
        public Quaternion rotation;
        public void store( Transform transform ) {
            scale = transform . localScale;
            position = transform . localPosition;
            rotation = transform . localRotation;
        }
        public void restore( Transform transform ) {
            transform . localScale = scale;
            transform . localPosition = position;
            transform . localRotation = rotation;
        }
        public void revert( Transform transform ) {
            transform . localScale = Vector3.one;
            transform . localPosition = Vector3.zero;
            transform . localRotation = Quaternion.identity;
        }
    }
}
