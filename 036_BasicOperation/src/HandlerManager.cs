/*
 * Holds snap settings for rotation gizmos and a singleton that keeps the scene's rotation and
 * translation handlers. CustomGizmoSnapSettings is serializable, so its two private fields can be
 * set in the inspector.
 */
using Vectrosity;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using CanvasPlugin;

namespace BasicOperation
{
    [System.Serializable]
    public class CustomGizmoSnapSettings
    {
        public static float MinStepValue { get { return 0.1f; } } //步长 度数控制

        [SerializeField]
        bool _isSnappingEnabled = false;//是否自动对齐
        [SerializeField]
        float _stepValueInDegrees = 15f;

        public bool IsSnappingEnabled
        {
            get { return _isSnappingEnabled; }
            set { _isSnappingEnabled = value; }
        }

        public float StepValueInDegrees
        {
            get { return _stepValueInDegrees; }
            // Clamped so the step never falls below MinStepValue: assigning 0.05 stores 0.1.
            set { _stepValueInDegrees = Mathf.Max(CustomGizmoSnapSettings.MinStepValue, value); }
        }
    }
    /// <summary>
    /// 控件移动操控句柄 和 控件旋转操控句柄 管理
    /// </summary>
    public class HandlerManager : MonoSingletonBase<HandlerManager>
    {
        /// <summary>
        /// Inspector-assigned references that other code can reach through the singleton instance.
        /// </summary>
        public RotationHandler RotHandler;
        public TranslateHandler TransHandler; //预设件 移动操控句柄
    }
}
