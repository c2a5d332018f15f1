/*
 * Plain mutable holder of keyboard-shortcut settings, with defaults: rotation steps of 15 and 8, a
 * move step of 1, and move-step range ratios from 0.1 to 0.8.
 */
using UnityEngine;

namespace BasicOperation
{
    public class ShortcutConfig
    {
        public bool isSupportShortcut = true;

        public float rotateShortcutDelta = 15.0f;
        public float rotateShortcutDeltaSlowly = 8.0f;
        public float moveShortcutDelta = 1.0f;
        public bool handlePositionAdapt = false;
        public bool limitMoveStepRange = false;
        public float minMoveStepRangeRatio = 0.1f;
        public float maxMoveStepRangeRatio = 0.8f;
    }
}
