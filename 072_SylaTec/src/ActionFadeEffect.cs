/*
 * Runs the fade action's lifecycle callbacks for 3D text. On init it finds the target's text and a
 * move direction. On start it hides that text and builds a word-split copy in the same place. On
 * stop it destroys the copy and shows the original again. The FadeParam carries TextInfo from init
 * to start and SplitWordTextInfo from start to stop, so the callbacks only work in that order.
 */
using System.Collections.Generic;
using System.Linq;
using PriviZo.ActionComponent;
using static PriviZo.ActionComponent.ActionFadeEnterOut;
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.Events;

namespace SylaTec
{
    class ActionFadeEffect
    {
        /// <summary>
        /// Set by Init and cleared by Release, so a second Init adds no duplicate listeners.
        /// </summary>
        static bool _isInit;

        internal static void Init()
        {
            if (_isInit) return;
            ActionModuleEvent.OnFadeInitEvent.AddListener(OnInit);
            ActionModuleEvent.OnFadeStartEvent.AddListener(OnStart);
            ActionModuleEvent.OnFadeStopEvent.AddListener(OnStop);
            _isInit = true;
        }
        internal static void Release()
        {
            ActionModuleEvent.OnFadeInitEvent.RemoveListener(OnInit);
            ActionModuleEvent.OnFadeStartEvent.RemoveListener(OnStart);
            ActionModuleEvent.OnFadeStopEvent.RemoveListener(OnStop);
            _isInit = false;
        }
        public static void OnInit(FadeParam param)
        {
            if (param?.Target == null) return;
            param.TextInfo = param.Target.GetComponentInChildren<TextObjectInfo>();
            // Half the vector from the main camera to the target: camera at (0,0,-10) and target
            // at the origin give (0,0,5).
            param.MoveDirection = (param.Target.position - CameraManager.MainCamera.transform.position) * 0.5f;

        }

        public static void OnStart(FadeParam param)
        {
            var _textInfo = param?.TextInfo as TextObjectInfo;
            if (_textInfo == null) return;

            // The original stays hidden while the split copy is shown; OnStop turns it back on.
            _textInfo.gameObject.SetActive(false);
            var _splitTextInfo = TextInfo.ParseTextInfo(_textInfo);
            _splitTextInfo.splitWord = true;
            var _flyText = FlyingText.GetObject(null, null, _splitTextInfo);
            // Parented with local values kept, then given the original's local position, so both
            // sit in the same spot.
            _flyText.transform.SetParent(_textInfo.transform.parent, false);
            _flyText.transform.localPosition = _textInfo.transform.localPosition;
            var _textObject = _flyText.GetComponent<TextObjectInfo>();
            if (_textObject == null)
                return;

            param.SplitWordTextInfo = _textObject;
            // Sum of the word counts of all lines, e.g. lines of 3 and 2 words give 5.
            param.WordCount = _textObject.lineInfos.Sum(t => t.wordInfos.Count);
            Dictionary<WordInfo,List<Transform>> _transformList = TextActionUtility.CollectWordsGameObject(_textObject);
            param.WordTrans = _transformList.Values.ToList();
        }

        public static void OnStop(FadeParam param)
        {
            if (param == null) return;
            var _splitTextObject = param.SplitWordTextInfo as TextObjectInfo;
            if (_splitTextObject != null)
            {
                // Detached first because Destroy only takes effect at the end of the frame.
                _splitTextObject.transform.SetParent(null);
                Object.Destroy(_splitTextObject.gameObject);
            }

            (param.TextInfo as TextObjectInfo)?.gameObject.SetActive(true);
        }

    }
}
