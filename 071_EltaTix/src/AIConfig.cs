/*
 * Holds default assistant display settings: a layer ID, initial and preview screen positions,
 * three scale values, a camera distance and a UseBlender flag.
 */
using UnityEngine;

namespace EltaTix
{
    public class AIConfig
    {
        public int LayerID = 17;
        
        public float InitialScreenPositionX = 0.8f;
        public float InitialScreenPositionY = 0.2f;
        
        public float PreviewScreenPositionX;
        public float PreviewScreenPositionY;

        public float AIScale = 1.0f;
        public float AILargeScale = 1.4f;
        public float AIMinScale = 1.0f;

        public float AICameraDistance = 200f;

        public bool UseBlender = false;
    }
}
