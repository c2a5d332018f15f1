/*
 * Bends a whole text object onto an arc while an open-text action runs, by handling that action's
 * start, update and stop events. Init registers the three handlers once. OnStart finds the
 * TextObjectInfo under the target, stores it and a new TextBlendWhole on the shared parameter
 * object, and applies a first Forward bend. OnUpdate bends again at the parameter's current angle,
 * and OnStop puts the original vertices back and drops the blender.
 */
using PriviZo;
using PriviZo.ActionComponent;
using static PriviZo.ActionComponent.ActionOpenText;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// 文字动作
    /// </summary>
    internal class ActionOpenTextEffect
    {
        /// <summary>
        /// Keeps repeated Init calls from adding the handlers twice; Release clears it so a later
        /// Init registers them again.
        /// </summary>
        private static bool _isInit;
        /// <summary>
        /// 绑定相关事件
        /// </summary>
        internal static void Init()
        {
            if (_isInit) return;
            ActionModuleEvent.OnOpenTextStartEvent.AddListener(OnStart);
            ActionModuleEvent.OnOpenTextUpdateEvent.AddListener(OnUpdate);
            ActionModuleEvent.OnOpenTextStopEvent.AddListener(OnStop);
            _isInit = true;
        }
        /// <summary>
        /// 释放相关事件
        /// </summary>
        internal static void Release()
        {
            ActionModuleEvent.OnOpenTextStartEvent.RemoveListener(OnStart);
            ActionModuleEvent.OnOpenTextUpdateEvent.RemoveListener(OnUpdate);
            ActionModuleEvent.OnOpenTextStopEvent.RemoveListener(OnStop);
            _isInit = false;
        }

        public static void OnStart(OpenTextParam param)
        {
            if (param == null) return;
            // Without a TextObjectInfo under the target nothing is stored, so later updates find
            // no blender and do nothing.
            TextObjectInfo textObjectInfo = param.Target?.GetComponentInChildren<TextObjectInfo>();
            if (textObjectInfo == null) return;
            param.TextInfo = textObjectInfo;
            TextBlendWhole textBlendWhole = new TextBlendWhole();
            param.TextBlendWhole = textBlendWhole;
            textBlendWhole.Blend(textObjectInfo,param.CurrentAngle,BlendDirection.Forward,param.BlendAnchor);
        }

        public static void OnUpdate(OpenTextParam param)
        {
            (param?.TextBlendWhole as TextBlendWhole)?.Blend(param.TextInfo as TextObjectInfo,param.CurrentAngle,BlendDirection.Forward,param.BlendAnchor);
        }

        public static void OnStop(OpenTextParam param)
        {
            if (param == null) return;
            (param.TextBlendWhole as TextBlendWhole)?.Clear();
            param.TextBlendWhole = null;
        }
    }
}
