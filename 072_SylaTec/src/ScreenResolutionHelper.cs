using System;
using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// The screen the editor shows on and its UI scale. The asset bundles are made for scale 1 and
    /// sit in the plain folders (no folder suffix, no manifest of their own): the Linux player has no
    /// display scaling, so the scale stays 1.
    /// </summary>
    public static class ScreenResolutionHelper
    {
        /// <summary>
        /// The factor UI sizes designed in pixels are multiplied by.
        /// </summary>
        public static int ScaleRatio { get; private set; } = 1;

        /// <summary>
        /// Appended to a bundle's folder name for the bundles made for ScaleRatio; empty for the plain ones.
        /// </summary>
        public static string AddDirExtension { get; private set; } = string.Empty;

        /// <summary>
        /// Those bundles' manifest, from StreamingAssets; empty for the plain ones.
        /// </summary>
        public static string ManifestPath { get; private set; } = string.Empty;

        public static int ScreenWidth { get; private set; } = Screen.width;

        public static int ScreenHeight { get; private set; } = Screen.height;

        public static Vector2 CurScreenResolution
        {
            get { return new Vector2(ScreenWidth, ScreenHeight); }
        }

        /// <summary>
        /// Reads the size of the screen that the window is on.
        /// </summary>
        public static void GetScreenResolution(IntPtr windowHandle)
        {
            ScreenWidth = Screen.width;
            ScreenHeight = Screen.height;
        }
    }
}
