/*
 * Runs the flip action's lifecycle callbacks for 3D text. On init it records the target's text. On
 * start it hides that text and puts a word-split copy in its place. On stop it destroys the copy
 * and reactivates the original. Init hooks the three events once, guarded by a static flag.
 * Release unhooks them and allows Init to run again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine;
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using static PriviZo.ActionComponent.ActionFlip;

namespace SylaTec
{
    class ActionFlipEffect
    {
        /// <summary>
        /// Keeps repeated Init calls from adding the same listeners again.
        /// </summary>
        static bool _isInit;

        internal static void Init()
        {
            if (_isInit) return;
            ActionModuleEvent.OnFilpInitEvent.AddListener(OnInit);
            ActionModuleEvent.OnFilpStartEvent.AddListener(OnStart);
            ActionModuleEvent.OnFilpStopEvent.AddListener(OnStop);
            _isInit = true;
        }
        internal static void Release()
        {
            ActionModuleEvent.OnFilpInitEvent.RemoveListener(OnInit);
            ActionModuleEvent.OnFilpStartEvent.RemoveListener(OnStart);
            ActionModuleEvent.OnFilpStopEvent.RemoveListener(OnStop);
            _isInit = false;
        }

        public static void OnInit(FlipParam param)
        {
            if (param == null) return;
            // Unlike the fade effect, no move direction is computed; a missing Target leaves
            // TextInfo null, so OnStart returns early.
            param.TextInfo = param.Target?.GetComponentInChildren<TextObjectInfo>();
        }

        public static void OnStart(FlipParam param)
        {
            var _textInfo = param?.TextInfo as TextObjectInfo;
            if (_textInfo == null) return;

            // Hidden until OnStop, so only the split copy is visible during the flip.
            _textInfo.gameObject.SetActive(false);
            var _splitTextInfo = TextInfo.ParseTextInfo(_textInfo);
            _splitTextInfo.splitWord = true;
            var _flyText = FlyingText.GetObject(null, null, _splitTextInfo);
            _flyText.transform.SetParent(_textInfo.transform.parent, false);
            _flyText.transform.localPosition = _textInfo.transform.localPosition;
            
            var _textObject = _flyText.GetComponent<TextObjectInfo>();
            if (_textObject == null)
                return;

            param.SplitWordTextInfo = _textObject;
            param.WordCount = _textObject.lineInfos.Sum(t => t.wordInfos.Count);
            Dictionary<WordInfo,List<Transform>> _transformList = TextActionUtility.CollectWordsGameObject(_textObject);
            // One transform list per word, in the dictionary's value order.
            param.WordTrans = _transformList.Values.ToList();

        }

        public static void OnStop(FlipParam param)
        {
            if (param == null) return;
            if (param.SplitWordTextInfo != null)
            {
                var _splitTextInfo = param.SplitWordTextInfo as TextObjectInfo;
                if (_splitTextInfo != null)
                {
                    // Detached first, since Destroy is deferred to the end of the frame.
                    _splitTextInfo.transform.SetParent(null);
                    Object.Destroy(_splitTextInfo.gameObject);
                }
            }

            (param.TextInfo as TextObjectInfo)?.gameObject?.SetActive(true);
        }
    }
}
