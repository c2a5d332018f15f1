using PriviZo.ActionComponent;

using UnityEngine;
using UnityEngine.Events;

using System;
using System.Collections.Generic;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// Arguments for OnFadeEvent. Target can be set only inside this assembly.
    /// </summary>
    public class OnFadeEventArgs :EventArgs
    {
        GameObject target = null;
        public GameObject Target
        {
            get { return target; }
            internal set { target = value; }
        }
        /// <summary>
        /// Each args object gets its own empty list. The reference can't be replaced, so handlers
        /// can only change its contents.
        /// </summary>
        List<UnityEngine.UI.Graphic> listGraphics = new List<UnityEngine.UI.Graphic>();
        public List<UnityEngine.UI.Graphic> ListGraphics
        {
            get { return listGraphics; }
        }
    }

    /// <summary>
    /// Static UnityEvents shared by the whole module. They are created once and never cleared here,
    /// so listeners survive ActionModule.Release and each subscriber must remove its own. Several
    /// events share one argument type: open text start, update and stop; the four swing events; and
    /// the flip, fade and flow light phases. A listener can tell these phases apart only by which
    /// event it is attached to. The nested classes give each generic UnityEvent a concrete type so
    /// Unity can serialize it.
    /// </summary>
    public class ActionModuleEvent
    {

        /// <summary>
        /// 动作模块 -> 朗读播放动作
        /// </summary>
        public static OnReadPlayActionUnityEvent OnReadPlayActionEvent = new OnReadPlayActionUnityEvent();

        /// <summary>
        /// 动作模块 -> 设置文字字体效果
        /// </summary>
        public static OnSetFontEffectUnityEvent OnSetFontEffectEvent = new OnSetFontEffectUnityEvent();

        /// <summary>
        /// 动作模块 -> 停止字体效果
        /// </summary>
        public static OnStopFontEffectUnityEvent OnStopFontEffectEvent = new OnStopFontEffectUnityEvent();

        /// <summary>
        /// 动作模块 -> 设置字体大小
        /// </summary>
        public static OnSetTextFontSizeUnityEvent OnSetTextFontSizeEvent = new OnSetTextFontSizeUnityEvent();

        /// <summary>
        /// 动作模块 -> 文字展开
        /// </summary>
        public static OnOpenTextUnityEvent OnOpenTextStartEvent = new OnOpenTextUnityEvent();

        /// <summary>
        /// 动作模块 -> 文字展开
        /// </summary>
        public static OnOpenTextUnityEvent OnOpenTextUpdateEvent = new OnOpenTextUnityEvent();

        /// <summary>
        /// 动作模块 -> 文字展开
        /// </summary>
        public static OnOpenTextUnityEvent OnOpenTextStopEvent = new OnOpenTextUnityEvent();

        /// <summary>
        /// 动作模块 -> 文字摆动
        /// </summary>
        public static OnSwingTextUnityEvent OnSwingTextStartEvent = new OnSwingTextUnityEvent();

        /// <summary>
        /// 动作模块 -> 文字摆动 Update
        /// </summary>
        public static OnSwingTextUnityEvent OnSwingTextUpdateOneByOneEvent = new OnSwingTextUnityEvent();

        /// <summary>
        /// 动作模块 -> 文字摆动 Update
        /// </summary>
        public static OnSwingTextUnityEvent OnSwingTextUpdateWholeEvent = new OnSwingTextUnityEvent();

        /// <summary>
        /// 动作模块 -> 文字摆动 Update
        /// </summary>
        public static OnSwingTextUnityEvent OnSwingTextStopEvent = new OnSwingTextUnityEvent();

        /// <summary>
        /// 动作模块 -> 设置翻转动作的内容演示
        /// </summary>
        public static OnFilpUnityEvent OnFilpInitEvent = new OnFilpUnityEvent();

        /// <summary>
        /// 动作模块 -> 翻转执行动作
        /// </summary>
        public static OnFilpUnityEvent OnFilpStartEvent = new OnFilpUnityEvent();

        /// <summary>
        /// 动作模块 -> 翻转结束动作
        /// </summary>
        public static OnFilpUnityEvent OnFilpStopEvent = new OnFilpUnityEvent();

        /// <summary>
        /// 动作模块 -> 设置渐变内容演示
        /// </summary>
        public static OnFadeUnityEvent OnFadeInitEvent = new OnFadeUnityEvent();

        /// <summary>
        /// 动作模块 -> 渐变执行动作
        /// </summary>
        public static OnFadeUnityEvent OnFadeStartEvent = new OnFadeUnityEvent();

        /// <summary>
        /// 动作模块 -> 渐变结束动作
        /// </summary>
        public static OnFadeUnityEvent OnFadeStopEvent = new OnFadeUnityEvent();

        /// <summary>
        /// 动作模块 -> 逐渐点亮动作开始
        /// </summary>
        public static OnFlowLightUnityEvent OnFlowLightStartEvent = new OnFlowLightUnityEvent();

        /// <summary>
        /// 动作模块 -> 逐渐点亮动作开始
        /// </summary>
        public static OnFlowLightUnityEvent OnFlowLightUpdateEvent = new OnFlowLightUnityEvent();

        /// <summary>
        /// 动作模块 -> 逐渐点亮动作开始
        /// </summary>
        public static OnFlowLightUnityEvent OnFlowLightStopEvent = new OnFlowLightUnityEvent();

        /// <summary>
        /// 动作模块 -> 动作Action开始执行时
        /// </summary>
        public static ActionEvent OnActionStartEvent = new ActionEvent();

        /// <summary>
        /// 动作模块 -> 动作Action回退时
        /// </summary>
        public static ActionEvent OnActionRevertEvent = new ActionEvent();

        /// <summary>
        /// 动作模块 -> 动作Action完成时
        /// </summary>
        public static ActionEvent OnActionCompleteEvent = new ActionEvent();

        /// <summary>
        /// 动作模块 -> 声音播放完成时
        /// </summary>
        public static ActionEvent OnActionSoundFinishEvent = new ActionEvent();


        /// <summary>
        /// 朗读播放动作
        /// </summary>
        public class OnReadPlayActionUnityEvent : UnityEvent<ActionData>
        {

        }

        /// <summary>
        /// 动作模块 -> 设置文字字体效果
        /// </summary>
        public class OnSetFontEffectUnityEvent : UnityEvent<GameObject,TextEffectStyle, System.Object,int>
        {

        }

        /// <summary>
        /// 动作模块 -> 停止字体效果
        /// </summary>
        public class OnStopFontEffectUnityEvent : UnityEvent<GameObject, TextEffectStyle, System.Object, int>
        {

        }

        /// <summary>
        /// 动作模块 -> 设置字体大小
        /// </summary>
        public class OnSetTextFontSizeUnityEvent : UnityEvent<GameObject,float>
        {

        }

        /// <summary>
        /// 动作模块 -> 文字展开
        /// </summary>
        public class OnOpenTextUnityEvent : UnityEvent<ActionOpenText.OpenTextParam>
        {

        }

        /// <summary>
        /// 动作模块 -> 文字摆动
        /// </summary>
        public class OnSwingTextUnityEvent : UnityEvent<ActionSwingText.SwintTextParam>
        {

        }

        /// <summary>
        /// 动作模块 -> 翻转动作的执行
        /// </summary>
        public class OnFilpUnityEvent : UnityEvent<ActionFlip.FlipParam>
        {

        }

        /// <summary>
        /// 动作模块 -> 渐变动作的执行
        /// </summary>
        public class OnFadeUnityEvent : UnityEvent<ActionFadeEnterOut.FadeParam>
        {

        }

        /// <summary>
        /// 动作模块 -> 逐渐点亮动作
        /// </summary>
        public class OnFlowLightUnityEvent : UnityEvent<ActionTextFlowLight.FlowLightParam>
        {

        }

        /// <summary>
        /// 动作模块 -> 动作Action执行的事件
        /// </summary>
        public class ActionEvent : UnityEvent<ActionData>
        {

        }
    }
}
