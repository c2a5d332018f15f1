/*
 * Swings text along an arc during a swing-text action, either as one block or word by word with
 * staggered starts. In one-by-one mode, start hides the original text and shows a copy whose words
 * are separate objects. Each word of the copy gets a TextBlendData with its delay, line,
 * transforms and own TextBendPart, kept in the parameter's BlendDatas list. Each update moves
 * every started word's angle between zero and the maximum and drops a word once its swings run
 * out. Stop destroys the copy, shows the original again and restores bent vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriviZo.ActionComponent;
using static PriviZo.ActionComponent.ActionSwingText;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// 文字动作
    /// </summary>
    internal class ActionSwingTextEffect
    {
        /// <summary>
        /// Per-word swing state: direction is a countdown whose parity sets how the angle moves
        /// (even raises it, odd lowers it), and angle is the word's current bend in degrees.
        /// </summary>
        private class TextBlendData
        {
            public float delay;
            public int wordIndex;
            public WordInfo wordInfo;
            public LineInfo lineInfo;
            public List<Transform> trans;
            public int direction;
            public TextBendPart blend;
            public float angle;
        }
        private static bool _isInit;
        /// <summary>
        /// 绑定相关事件
        /// </summary>
        internal static void Init()
        {
            if (_isInit) return;
            ActionModuleEvent.OnSwingTextStartEvent.AddListener(OnStart);
            ActionModuleEvent.OnSwingTextUpdateOneByOneEvent.AddListener(OnUpdateOneByOne);
            ActionModuleEvent.OnSwingTextUpdateWholeEvent.AddListener(OnUpdateWhole);
            ActionModuleEvent.OnSwingTextStopEvent.AddListener(OnStop);
            _isInit = true;
        }
        /// <summary>
        /// 释放相关事件
        /// </summary>
        internal static void Release()
        {
            ActionModuleEvent.OnSwingTextStartEvent.RemoveListener(OnStart);
            ActionModuleEvent.OnSwingTextUpdateOneByOneEvent.RemoveListener(OnUpdateOneByOne);
            ActionModuleEvent.OnSwingTextUpdateWholeEvent.RemoveListener(OnUpdateWhole);
            ActionModuleEvent.OnSwingTextStopEvent.RemoveListener(OnStop);
            _isInit = false;
        }

        public static void OnStart(SwintTextParam param)
        {
            TextObjectInfo textObjectInfo = param?.Target?.GetComponentInChildren<TextObjectInfo>();
            if (textObjectInfo == null) return;
            param.TextInfo = textObjectInfo;
            if (param.IsOneByOne)
            {
                // The original stays hidden until OnStop; the split copy goes under the same
                // parent at the same local position so it shows in its place.
                textObjectInfo.gameObject.SetActive(false);
                TextInfo textInfo = TextInfo.ParseTextInfo(textObjectInfo);
                textInfo.splitWord = true;
                var splitWordGo = FlyingText.GetObject(null, null, textInfo, false);
                splitWordGo.transform.SetParent(textObjectInfo.transform.parent, false);
                splitWordGo.transform.localPosition = textObjectInfo.transform.localPosition;
                TextObjectInfo splitWordTextObjectInfo = splitWordGo.GetComponent<TextObjectInfo>();
                param.SplitWordTextInfo = splitWordTextObjectInfo;

                int wordCount = splitWordTextObjectInfo.lineInfos.Sum((t) => t.wordInfos.Count);
                var wordDic = TextActionUtility.CollectWordsGameObject(splitWordTextObjectInfo);

                param.BlendDatas.Clear();
                float delay = 0;
                // Word i starts at i times TempDelay / wordCount, and Speed is raised so the last
                // word still ends within TotalTime. E.g. TotalTime 4, TempDelay 2 and 5 words give
                // a step of 0.4, a last start at 1.6, 2.4 seconds left, and Speed times 4 / 2.4,
                // about 1.67.
                float tempDelay = param.TempDelay / wordCount;
                float extendSpeedTime = param.TotalTime - (tempDelay * (wordCount -1));
                param.Speed = param.Speed * param.TotalTime / extendSpeedTime;
                for (int i = 0; i < wordCount; i++)
                {
                    // The i-th dictionary entry is paired with the line found for word index i, so
                    // both count words in the same line-by-line order.
                    KeyValuePair<WordInfo, List<Transform>> pair = wordDic.ElementAt(i);
                    param.BlendDatas.Add(new TextBlendData()
                    {
                        delay = delay,
                        wordIndex = i,
                        wordInfo = pair.Key,
                        lineInfo = TextActionUtility.GetWordLine(splitWordTextObjectInfo, i),
                        trans = pair.Value,
                        direction = param.DirectionValue,
                        blend = new TextBendPart(),
                    });
                    delay += tempDelay;
                }
            }
            else
                param.TextBlendWhole = new TextBlendWhole();
        }

        public static void OnUpdateOneByOne(SwintTextParam param)
        {
            if (param == null) return;
            for (int i = 0; i < param.BlendDatas.Count;)
            {
                var data = param.BlendDatas[i] as TextBlendData;
                // A word is left alone until UpdateTime reaches its delay; i only advances when
                // the entry is kept, so a removal does not skip the next word.
                if (data.delay <= param.UpdateTime)
                {
                    bool needRemove = false;
                    // Past the maximum the angle is reflected back (maximum 30 and angle 32 give
                    // 28) and the decremented direction turns odd, so the angle falls; a direction
                    // below zero is held at -1, which is still odd in C#.
                    if(data.angle >= param.MaxAngel)
                    {
                        data.direction -= 1;
                        data.angle = param.MaxAngel - (data.angle - param.MaxAngel);
                        if (data.direction < 0)
                        {
                            data.direction = -1;
                        }
                    }
                    else if(data.angle < 0)
                    {
                        // Below zero the angle is mirrored upward and the direction steps down
                        // again; reaching zero ends the word, so a start value of 2 gives one rise
                        // and fall and 4 gives two.
                        data.direction -= 1;
                        data.angle = -data.angle;
                        if (data.direction == 0)
                        {
                            data.angle = 0;
                            needRemove = true;
                        }
                        else if (data.direction < 0)
                        {
                            data.direction = -1;
                        }
                    }
                    // The bend uses the angle from before this frame's step, so a finished word is
                    // drawn once at angle 0, which restores its vertices, before it is removed.
                    data.blend.Blend(param.SplitWordTextInfo as TextObjectInfo,data.lineInfo,data.wordInfo, data.trans, data.angle, param.Direction,BlendAnchor.None);
                    if(data.direction % 2 == 0)
                    {
                        data.angle += Time.deltaTime * param.Speed;
                    }
                    else
                        data.angle -= Time.deltaTime * param.Speed;
                    if (needRemove)
                    {
                        param.BlendDatas.RemoveAt(i);
                        continue;
                    }
                }
                i++;
            }
        }

        public static void OnUpdateWhole(SwintTextParam param)
        {
            (param?.TextBlendWhole as TextBlendWhole)?.Blend(param.TextInfo as TextObjectInfo,param.CurrentAngle,param.Direction,BlendAnchor.None);
        }

        public static void OnStop(SwintTextParam param)
        {
            if (param == null) return;
            if (param.IsOneByOne)
            {
                if (param.SplitWordTextInfo != null)
                {
                    TextObjectInfo textObjectInfo = param.SplitWordTextInfo as TextObjectInfo;
                    if (textObjectInfo != null)
                    {
                        // Detaching first takes the copy out of the hierarchy at once, since
                        // Destroy only takes effect later in the frame.
                        textObjectInfo.transform.SetParent(null);
                        UnityEngine.Object.Destroy(textObjectInfo.gameObject);
                    }
                }
                (param.TextInfo as TextObjectInfo)?.gameObject.SetActive(true);
            }
            (param.TextBlendWhole as TextBlendWhole)?.Clear();
            param.TextBlendWhole = null;
            if (param.BlendDatas == null) return;
            // Words still in the list get their original vertices back; words removed earlier were
            // restored when they reached angle 0.
            foreach (var data in param.BlendDatas)
            {
                (data as TextBlendData)?.blend.RestoreVertices();
            }
            param.BlendDatas.Clear();
        }
    }
}
