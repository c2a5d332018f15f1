/*
 * Settings for one recording: cameras, microphone on or off, resolution, bit rate and frame rate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix {
    public class RecorderInfo {
        public List<Camera> cameras;
        public bool microphone;
        public Vector2Int resolution;
        public int bitRate;
        public int fps;
    }
}
