// Stands in for Highlighting System's HighlightingSystem.HighlightingRenderer: the camera component that would
// render the highlights; it keeps its blur settings and draws nothing.
using UnityEngine;

namespace HighlightingSystem
{
    public class HighlightingRenderer : MonoBehaviour
    {
        public float blurMinSpread = 0.65f;
        public float blurSpread = 0.25f;
        public float blurIntensity = 0.3f;

        // Re-measures the render target against the camera; there is no target to measure here.
        public void Calibrate()
        {
        }
    }
}
