/*
 * Animates a 3D text item into another text item. It first checks that both are text items with
 * matching paragraph and word counts. It then builds temporary word-split copies of both, hides
 * the real target, and tweens the backgrounds, per-word colours, pivots, rich effects and sizes
 * from the source copy toward the target copy. Every tween it creates goes into _allTweens and
 * reports to OnOneTweenComplete. When the finished count reaches the list size, or when Stop kills
 * the list, OnTransitonComplete destroys both copies and shows the real target again. Word tweens
 * are staggered through the shared _delayTime field, while background tweens start at once.
 */
using System.Collections.Generic;
using System.Linq;
using BasicOperation;
using DG.Tweening;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;
using UnityEngine.UI;
using EffectBackGround;
using DG.Tweening.Core;
using EffectBackGround.EffectStyle.StaticBackShow9;
using ItemText = PriviZo.FlyingText3D.ItemText;
using PriviZo.TransitionEffect;

namespace SylaTec
{

    /// <summary>
    /// ITransitionItem for text. Per-run state lives in fields, so calling DoTransition again
    /// before completion overwrites the copies, the target and the tween list of the previous run.
    /// </summary>
    internal class TransitionText : ITransitionItem
    {
        /// <summary>
        /// Returns true only when both items are non-null ItemText instances with the same
        /// paragraph count and the same number of word entries. TransitionTextChar pairs words by
        /// position, so the counts must agree.
        /// </summary>
        public static bool IsValid(BaseInstance fromItem, BaseInstance toItem)
        {
            if (fromItem == null || toItem == null)
            {
                return false;
            }
            ItemText.ItemText fromItemText = fromItem as ItemText.ItemText;
            ItemText.ItemText toItemText = toItem as ItemText.ItemText;
            if (fromItemText == null || toItemText == null)
            {
                return false;
            }

            if (fromItemText.ParagraphInfo.Count != toItemText.ParagraphInfo.Count)
            {
                return false;
            }
            // Word entries are read from the TextObjectInfo component on each item's Root.
            List<WordInfo> fromInfoList =
                Text3DWordUtility.GetWordInfoWithoutCanGenerate(fromItemText.Root.GetComponent<TextObjectInfo>());
            List<WordInfo> toInfoList =
                Text3DWordUtility.GetWordInfoWithoutCanGenerate(toItemText.Root.GetComponent<TextObjectInfo>());

            if (fromInfoList.Count != toInfoList.Count)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The real target item. It stays hidden for the whole transition and is reactivated by
        /// OnTransitonComplete; the two fields below hold the disposable copies that are actually
        /// animated.
        /// </summary>
        private ItemText.ItemText _tempTransitoinTo = null;
        private ItemText.ItemText _tempFromItemText = null;
        private ItemText.ItemText _tempToItemText = null;
        
        /// <summary>
        /// Start delay for the current word's tweens. TransitionTextChar adds delayTimeAdd to it
        /// after each word, so later words start later.
        /// </summary>
        private float _delayTime = 0;
        /// <summary>
        /// Every tween whose completion is counted. Null means no run is being tracked, and
        /// OnOneTweenComplete then ignores callbacks.
        /// </summary>
        private List<Tween> _allTweens = null;
        /// <summary>
        /// Number of tweens from _allTweens that have finished; compared against _allTweens.Count
        /// to detect the end of the run.
        /// </summary>
        private int _completeTweensCount = 0;
        /// <summary>
        /// Returns false with no side effects when IsValid rejects the pair. Otherwise it starts
        /// the animation and returns true; the caller is notified of nothing further, and cleanup
        /// happens through the tween callbacks or Stop.
        /// </summary>
        public bool DoTransition(BaseInstance fromItem, BaseInstance toItem, float time, Vector3 fromItemPositionOffset)
        {
            if (!IsValid(fromItem,toItem))
            {
                return false;
            }
            ItemText.ItemText fromItemText = fromItem as ItemText.ItemText;
            ItemText.ItemText toItemText = toItem as ItemText.ItemText;
            // Both copies are parented under the grandparent of the real target's Root. Only the
            // source copy is shifted by fromItemPositionOffset.
            _tempFromItemText = CreateTransitionText(fromItemText, toItemText.Root.transform.parent.parent.gameObject,
                fromItemPositionOffset);
            _tempToItemText = CreateTransitionText(toItemText, toItemText.Root.transform.parent.parent.gameObject, Vector3.zero);
            _tempFromItemText.Root.SetLayerForEntireHierarchy(3);
            _tempToItemText.Root.SetLayerForEntireHierarchy(3);
            _tempTransitoinTo = toItemText;
            // The real target is hidden so that only the animated copies are seen until
            // OnTransitonComplete.
            SetGameObjectActive(_tempTransitoinTo, false);
            var fromWordsRelevantTran =
                Text3DWordUtility.CollectWordsGameObject(_tempFromItemText.Root.GetComponent<TextObjectInfo>());
            int wordCount = fromWordsRelevantTran.Count;

            // Timing example: with time 2 and 5 words, the background takes 1.6 and each word
            // starts 0.08 after the previous one. The fifth word starts at 0.32 and ends at 1.92,
            // inside the total time. A single word uses the full time with no stagger.
            float bgTransitionTime = time * 0.8f;
            float delayTimeAdd = (time - bgTransitionTime) / wordCount;
            if (wordCount == 1)
            {
                bgTransitionTime = time;
                delayTimeAdd = 0;
            }
            // The target copy's lossy scale is used to convert glyph centres for both the source
            // and the target words.
            _allTweens = TransitionTextBackground(bgTransitionTime);
            _allTweens.AddRange(TransitionTextChar(fromWordsRelevantTran,  
                Text3DWordUtility.CollectWordsGameObject(_tempToItemText.Root.GetComponent<TextObjectInfo>()), 
                bgTransitionTime, delayTimeAdd,_tempToItemText.Root.transform.lossyScale));

            // Hides the TextRoot/TextNumberRoot child in each copy when Find locates it; Find
            // returns null when the path is absent.
            string numRootPaht = string.Format("{0}/{1}", "TextRoot", "TextNumberRoot");
            Transform fromRandomRoot = _tempFromItemText.Root.transform.Find(numRootPaht);
            Transform toRandomRoot = _tempToItemText.Root.transform.Find(numRootPaht);
            if (fromRandomRoot != null)
            {
                fromRandomRoot.gameObject.SetActive(false);
            }
            if (toRandomRoot != null)
            {
                toRandomRoot.gameObject.SetActive(false);
            }
            // With no tweens, OnOneTweenComplete would never be called, so cleanup runs at once.
            if (_allTweens.Count == 0)
            {
                _allTweens = null;
                OnTransitonComplete();
            }
            return true;
        }

        /// <summary>
        /// DOTween's Kill without arguments does not fire OnComplete, so the list is cleared and
        /// cleanup is called directly. It can be called when nothing is running: null copies are
        /// skipped, but _tempTransitoinTo is still activated.
        /// </summary>
        public void Stop()
        {
            if (_allTweens != null)
            {
                for (int i = 0; i < _allTweens.Count; i++)
                {
                    _allTweens[i].Kill();
                }
                _allTweens = null;
            }
            OnTransitonComplete();
        }

        /// <summary>
        /// Chooses background tweens from effectBackTypeEnum, where 0 is treated as no background.
        /// The to-copy's background node is animated only when backgrounds crossfade; otherwise it
        /// is hidden.
        /// </summary>
        private List<Tween> TransitionTextBackground(float transitionTime)
        {
            bool fromTextHaveBg = _tempFromItemText.effectBackTypeEnum != 0;
            bool toTextHaveBg = _tempToItemText.effectBackTypeEnum != 0;
            bool needFadeBg = false;
            bool needTransformBg = false;
            bool needSizeBg = false;
            // When both have the same background type, the source background alone morphs into
            // place. When the types differ, the two backgrounds crossfade while both move. When
            // only one side has a background, it fades and moves. When neither does, no background
            // tween is made.
            if (fromTextHaveBg && toTextHaveBg)
            {
                if (_tempFromItemText.effectBackTypeEnum == _tempToItemText.effectBackTypeEnum)
                {
                    needFadeBg = false;
                    needTransformBg = true;
                }
                else
                {
                    needFadeBg = true;
                    needTransformBg = true;
                }
                needSizeBg = _tempFromItemText.Width != _tempToItemText.Width || _tempFromItemText.Height != _tempToItemText.Height;
            }
            else if (fromTextHaveBg || toTextHaveBg)
            {
                needFadeBg = true;
                needTransformBg = true;
                needSizeBg = _tempFromItemText.Width != _tempToItemText.Width || _tempFromItemText.Height != _tempToItemText.Height;
            }

            List<Tween> tweens = new List<Tween>();
            if (needFadeBg)
            {
                tweens.AddRange(DoBgAlphaAnimation(_tempFromItemText, transitionTime, 1, 0));
                tweens.AddRange(DoBgAlphaAnimation(_tempToItemText, transitionTime, 0, 1));
            }

            // Both background nodes travel from the source root's world pose to the target root's
            // world pose.
            if (needTransformBg)
            {
                Vector3 fromPositon = _tempFromItemText.Root.transform.position;
                Vector3 toPositon = _tempToItemText.Root.transform.position;
                Quaternion fromRotation = _tempFromItemText.Root.transform.rotation;
                Vector3 toRotation = _tempToItemText.Root.transform.rotation.eulerAngles;
                tweens.AddRange(DoBgTransformAnimation(_tempFromItemText, transitionTime, fromPositon, toPositon, fromRotation, toRotation));
                if (needFadeBg)
                {
                    tweens.AddRange(DoBgTransformAnimation(_tempToItemText, transitionTime, fromPositon, toPositon, fromRotation, toRotation));
                }
            }

            // Resizing is needed only when the two copies differ in Width or Height, and the
            // target background is resized only when it is visible (the crossfade case).
            if (needSizeBg)
            {
                tweens.AddRange(DoBGSizeAnimation(_tempFromItemText, transitionTime,_tempFromItemText,_tempToItemText));
                if (needFadeBg)
                {
                    tweens.AddRange(DoBGSizeAnimation(_tempToItemText, transitionTime,_tempFromItemText,_tempToItemText));
                }
            }
            
            

            // When no fade runs, the source background ends at the target's place and size, so it
            // stands in for the hidden target background.
            if (!needFadeBg && toTextHaveBg)
            {
                //两段文字背景相同，隐藏to文字的背景
                Transform toBg = GetBGNode(_tempToItemText);
                toBg?.gameObject.SetActive(false);
            }
            return tweens;
        }

        /// <summary>
        /// Pairs word i of each dictionary through ElementAt, so both must enumerate their words in
        /// matching order. Each word's list holds the glyph at index 0, then underline, strike and
        /// shadow transforms in that order when present. hideToTrans starts as every target
        /// transform; entries removed from it stay visible, and the rest are hidden at the end of
        /// the word.
        /// </summary>
        private List<Tween> TransitionTextChar(Dictionary<WordInfo,List<Transform>> fromWordsRelevantTran, Dictionary<WordInfo, List<Transform>> toWordsRelevantTran, float transitionTime,float delayTimeAdd,Vector3 lossyScale)
        {
            List<Tween> tweens = new List<Tween>();
            for (int i = 0; i < fromWordsRelevantTran.Count; i++)
            {
                var fromWordRelevantTran = fromWordsRelevantTran.ElementAt(i);
                var toWordRelevantTran = toWordsRelevantTran.ElementAt(i);
                bool textHide = false;
                byte hideAlpha = 255;
                bool hideToTran = true;

                // A word counts as having a background when its word-art type is anything other
                // than None or WORD_UNDERLINE.
                bool fromWordHasBG = fromWordRelevantTran.Key.wordArtType != WordArtType.None && fromWordRelevantTran.Key.wordArtType != WordArtType.WORD_UNDERLINE;
                bool toWordHasBG = toWordRelevantTran.Key.wordArtType != WordArtType.None && toWordRelevantTran.Key.wordArtType != WordArtType.WORD_UNDERLINE;
                
                bool needChangeToChar = false;
                bool needToFadeToChar = false;
                List<Transform> fromCharTrans = fromWordRelevantTran.Value;
                List<Transform> toCharTrans = toWordRelevantTran.Value;
                List<Transform> hideToTrans = new List<Transform>(toCharTrans);
                // A different font family, bold, italic or character forces a crossfade. Otherwise
                // a change in word-art presence, or in type or glyph type when both have word art,
                // forces the target glyph to be shown instead.
                if ((fromWordRelevantTran.Key.fontFamilyName != toWordRelevantTran.Key.fontFamilyName
                    || fromWordRelevantTran.Key.isBold != toWordRelevantTran.Key.isBold ||
                    fromWordRelevantTran.Key.isItalic != toWordRelevantTran.Key.isItalic) ||
                    fromWordRelevantTran.Key.character != toWordRelevantTran.Key.character)
                {
                    needToFadeToChar = true;
                }
                else
                {
                    if (fromWordHasBG != toWordHasBG)
                    {
                        needChangeToChar = true;
                    }
                    else if(fromWordHasBG)
                    {
                        needChangeToChar = fromWordRelevantTran.Key.wordArtType != toWordRelevantTran.Key.wordArtType || fromWordRelevantTran.Key.wordArtGlyphType != toWordRelevantTran.Key.wordArtGlyphType;
                    }
                }
                // In both cases the target glyph is removed from the hide list and fades in at
                // this word's delay. hideAlpha 0 then makes the source glyph fade out below. A
                // word-art target tweens its mesh alpha from 0 to 1; a plain target tweens from
                // the source colour at alpha 0 to its own colour.
                if (needChangeToChar || needToFadeToChar)
                {
                    //-------------------------------------
                    //背景切换动画
                    //-------------------------------------

                    hideAlpha = 0;
                    textHide = true;
                    hideToTran = false;

                    hideToTrans.RemoveAt(0);

                    
                    if (toWordHasBG)
                    {
                        tweens.AddRange(DoMeshAlphaAnimation(toCharTrans[0], transitionTime, _delayTime, 0,1));
                    }
                    else
                    {
                        Color32 fromColor = fromWordRelevantTran.Key.textFilling.color;
                        fromColor.a = 0;
                        tweens.AddRange(WordMeshColorAnimation(toCharTrans[0], transitionTime, _delayTime,
                            fromColor, toWordRelevantTran.Key.textFilling.color));
                    }
                }
                // Plain-to-plain words with true-colour fills of different colours only need
                // recolouring. Unless the branch above set hideAlpha to 0, it stays 255, so the
                // source glyph becomes the recoloured word while the target glyph stays hidden.
                if ((fromWordRelevantTran.Key.wordArtType == WordArtType.None ||
                     fromWordRelevantTran.Key.wordArtType == WordArtType.WORD_UNDERLINE) &&
                    (toWordRelevantTran.Key.wordArtType == WordArtType.None ||
                     toWordRelevantTran.Key.wordArtType == WordArtType.WORD_UNDERLINE)
                    && fromWordRelevantTran.Key.textFilling.fillingType == FillingType.TrueColor &&
                    toWordRelevantTran.Key.textFilling.fillingType == FillingType.TrueColor
                     && !fromWordRelevantTran.Key.textFilling.color.Equals(toWordRelevantTran.Key.textFilling.color))
                {
                    textHide = true;//字体颜色不一样
                }
                // Animates the source glyph: word-art glyphs fade their material alpha from 1 to
                // hideAlpha, and plain glyphs tween from their own colour to the target colour
                // with alpha hideAlpha.
                if (textHide)
                {
                    //--------------------------
                    //字体颜色切换动画
                    //--------------------------
                    if (fromWordHasBG)
                    {
                        tweens.AddRange(DoMeshAlphaAnimation(fromWordRelevantTran.Value[0], transitionTime,_delayTime, 1, hideAlpha));
                    }
                    else
                    {
                        Color32 toColor = toWordRelevantTran.Key.textFilling.color;
                        toColor.a = hideAlpha;
                        tweens.AddRange(WordMeshColorAnimation(fromWordRelevantTran.Value[0], transitionTime,_delayTime, 
                            fromWordRelevantTran.Key.textFilling.color,toColor));
                    }
                }

                // Only index 0, the glyph, gets a pivot. An empty parent is placed at the glyph's
                // bounds centre and the glyph is re-parented with its world pose kept, so moving
                // or rotating the pivot turns the glyph about its visual centre.
                for (int k = 0; k < fromCharTrans.Count && k < 1; k++)
                {
                    GameObject go = new GameObject();
                    go.name = "TransitionTextCharFrom";
                    Transform parent = go.transform;
                    parent.SetParent(fromCharTrans[k].parent, false);
                    Vector3 localPos = CharToCenter(fromCharTrans[k], lossyScale);
                    parent.localPosition = localPos;
                    fromCharTrans[k].SetParent(parent,true);

                    // Every target transform, effects included, goes under the target pivot so
                    // that all of them follow its motion.
                    GameObject go2 = new GameObject();
                    go2.name = "TransitionTextCharTo";
                    Transform parent2 = go2.transform;
                    parent2.SetParent(toCharTrans[k].parent, false);
                    Vector3 localPos2 = CharToCenter(toCharTrans[k], lossyScale);
                    parent2.localPosition = localPos2;
                    toCharTrans[k].SetParent(parent2,true);
                    for (int j = 1; j < toCharTrans.Count; j++)
                    {
                        toCharTrans[j].SetParent(parent2,true);
                    }

                    // fromPos and fromRote hold the target pivot's pose. Where the poses differ,
                    // the source pivot tweens to it, and the target pivot is first snapped to the
                    // source pose and then tweened back, so the two travel together. Unity's
                    // Vector3 == compares approximately.
                    var fromPos = parent2.position;
                    var fromRote = parent2.rotation.eulerAngles;
                    if (parent.rotation.eulerAngles != fromRote)
                    {
                        tweens.Add(parent.DORotate(fromRote, transitionTime).SetDelay(_delayTime).OnComplete(OnOneTweenComplete));
                        parent2.rotation = parent.rotation;
                        tweens.Add(parent2.DORotate(fromRote, transitionTime).SetDelay(_delayTime).OnComplete(OnOneTweenComplete));
                    }
                    if (parent.position != fromPos)
                    {
                        tweens.Add(parent.DOMove(fromPos, transitionTime).SetDelay(_delayTime).OnComplete(OnOneTweenComplete));
                        parent2.position = parent.position;
                        tweens.Add(parent2.DOMove(fromPos, transitionTime).SetDelay(_delayTime).OnComplete(OnOneTweenComplete));
                    }
                }

                // Rich effects are handled when the lists differ in length or the source list has
                // at least two entries. Indices start at 1 past the glyph and advance in
                // underline, strike, shadow order, with a hyperlink counted as underline. For
                // example, a source with underline and shadow has the underline at 1 and the
                // shadow at 2.
                if (fromCharTrans.Count != toCharTrans.Count || fromCharTrans.Count >= 2)
                {
                    int fromIndex = 1;
                    int toIndex = 1;

                    Transform fromUnderlineTran = null;
                    Transform toUnderlineTran = null;
                    if (fromWordRelevantTran.Key.isUnderline || fromWordRelevantTran.Key.hasHyperlink)
                    {
                        fromUnderlineTran = fromCharTrans[fromIndex++];
                    }
                    if (toWordRelevantTran.Key.isUnderline || toWordRelevantTran.Key.hasHyperlink)
                    {
                        toUnderlineTran = toCharTrans[toIndex++];
                    }
                    tweens.AddRange(DoRichEffectAnimation(transitionTime, fromCharTrans,toCharTrans,hideToTrans, fromUnderlineTran, toUnderlineTran));

                    Transform fromStrikeTran = null;
                    Transform toStrikeTran =null;
                    if (fromWordRelevantTran.Key.isStrike)
                    {
                        fromStrikeTran = fromCharTrans[fromIndex++];
                    }
                    if (toWordRelevantTran.Key.isStrike)
                    {
                        toStrikeTran = toCharTrans[toIndex++];
                    }
                    tweens.AddRange(DoRichEffectAnimation(transitionTime, fromCharTrans,toCharTrans,hideToTrans, fromStrikeTran, toStrikeTran));

                    Transform fromShadowTran =null;
                    Transform toShadowTran =null;
                    if (fromWordRelevantTran.Key.isShadow)
                    {
                        fromShadowTran = fromCharTrans[fromIndex++];
                    }
                    if (toWordRelevantTran.Key.isShadow)
                    {
                        toShadowTran = toCharTrans[toIndex++];
                    }
                    tweens.AddRange(DoRichEffectAnimation(transitionTime, fromCharTrans,toCharTrans,hideToTrans, fromShadowTran, toShadowTran));
                }

                

                // Sizes are animated only when both are positive and they differ. After the
                // re-parenting above, the parent of each word's glyph is the pivot created for it.
                if (fromWordRelevantTran.Key.size != toWordRelevantTran.Key.size && fromWordRelevantTran.Key.size > 0 && toWordRelevantTran.Key.size > 0)
                {
                    if (!hideToTran)
                    {
                        // When the target glyph is visible, its pivot starts scaled by source size
                        // over target size and grows back to unit scale, matching the source
                        // glyph's apparent size at the start.
                        Transform toWordTran = toCharTrans[0].parent;
                        toWordTran.localScale = toWordTran.localScale * (fromWordRelevantTran.Key.size / toWordRelevantTran.Key.size);
                        // This tween is added to the list because it calls
                        // OnOneTweenComplete, which raises the completion count.
                        tweens.Add(toWordTran.DOScale(Vector3.one, transitionTime).SetDelay(_delayTime).OnComplete(OnOneTweenComplete));
                    }
                    Transform fromWordTran = fromWordRelevantTran.Value[0].parent;
                    // The source pivot scales by target size over source size. For example, with
                    // source size 20 and target size 40, it goes from scale 1 to scale 2.
                    tweens.Add(fromWordTran.DOScale(fromWordTran.localScale * toWordRelevantTran.Key.size / fromWordRelevantTran.Key.size, transitionTime).SetDelay(_delayTime).OnComplete(OnOneTweenComplete));
                }
                // Hides the target transforms that this word did not keep, then moves the stagger
                // on by one step for the next word.
                HideObjs(hideToTrans);
                _delayTime += delayTimeAdd;
            }
            return tweens;
        }
        /// <summary>
        /// Each tween in _allTweens must call this exactly once on completion. With 6 tweens, the
        /// sixth call clears the list and runs cleanup. Calls after Stop or after completion find
        /// the list null and do nothing.
        /// </summary>
        void OnOneTweenComplete()
        {
            if (_allTweens != null)
            {
                _completeTweensCount++;
                if (_completeTweensCount >= _allTweens.Count)
                {
                    _allTweens = null;
                    OnTransitonComplete();
}
            }
        }

        /// <summary>
        /// Destroys the source copy, reshows the real target, then destroys the target copy. The
        /// copy fields are nulled so that a repeated call does not destroy them twice, but
        /// _tempTransitoinTo is kept and activated again on each call.
        /// </summary>
        void OnTransitonComplete()
        {
            if (_tempFromItemText != null)
            {
                _tempFromItemText.Destroy();
                _tempFromItemText = null;
            }
            SetGameObjectActive(_tempTransitoinTo, true);
            if (_tempToItemText != null)
            {
                _tempToItemText.Destroy();
                _tempToItemText = null;
            }
        }

        /// <summary>
        /// Makes two undelayed tweens, a move and a rotate, for the item's background node, or none
        /// when GetBGNode finds no node.
        /// </summary>
        List<Tween> DoBgTransformAnimation(ItemText.ItemText bgItemtext, float transitionTime, Vector3 fromPosition, Vector3 toPosition, Quaternion fromRotate, Vector3 toRotate)
        {
            List<Tween> tweens = new List<Tween>();
            //-----------------
            //背景移动动画
            //-----------------
            Transform bgTran = bgItemtext.Root.transform;
            Transform bgNode = GetBGNode(bgItemtext);
            if (bgNode != null)
            {
                // The offset is computed before the node is moved: it is the node's world offset
                // from its own root, added to toPosition so that the node ends at the target root
                // plus that offset. The node itself starts exactly at fromPosition.
                toPosition += bgTran.TransformPoint(bgNode.transform.localPosition) - bgTran.position;
                bgNode.position = fromPosition;
                tweens.Add(bgNode.DOMove(toPosition, transitionTime).OnComplete(OnOneTweenComplete));
                bgNode.transform.rotation = fromRotate;
                tweens.Add(bgNode.DORotate(toRotate, transitionTime).OnComplete(OnOneTweenComplete));
            }
            return tweens;
        }

        /// <summary>
        /// A node without a MaskableGraphic is treated as 3D and fades its mesh materials with no
        /// delay; a UI node fades through a CanvasGroup.
        /// </summary>
        List<Tween> DoBgAlphaAnimation(ItemText.ItemText bgItemtext, float transitionTime, float fromAlpha, float toAlpha)
        {
            List<Tween> tweens = new List<Tween>();
            //-----------------
            //背景淡入淡出动画
            //-----------------
            Transform bgNode = GetBGNode(bgItemtext);
            if (bgNode != null)
            {
                if (bgNode.GetComponent<MaskableGraphic>() == null)
                {
                    //3D背景
                    tweens.AddRange(DoMeshAlphaAnimation(bgNode, transitionTime, 0,fromAlpha, toAlpha));
                }
                else
                {
                    //2D背景
                    tweens.Add(BG2DAlphaAnimation(bgNode, transitionTime, fromAlpha, toAlpha));
                }
            }
            return tweens;
        }

        /// <summary>
        /// Three paths depending on the node: a RectTransform tweens its size, a
        /// ThreeDSlicerControl tweens its scale, and otherwise a child ParticleSystem tweens its
        /// emission rate and box shape. If none of these is found, no tween is made. bgItemtext
        /// chooses the node; fromItemText and toItemText give the start and end sizes.
        /// </summary>
        List<Tween> DoBGSizeAnimation(ItemText.ItemText bgItemtext, float transitionTime, ItemText.ItemText fromItemText, ItemText.ItemText toItemText)
        {
            //-----------------
            //背景尺寸缩放动画
            //-----------------
            List<Tween> tweens = new List<Tween>();
            Transform bgNode = GetBGNode(bgItemtext);
            if (bgNode != null)
            {
                RectTransform rectTran = bgNode as RectTransform;
                if (rectTran == null)
                {
                    var bg3DControl = bgNode.GetComponentInChildren<ThreeDSlicerControl>();
                    if (bg3DControl == null)
                    {
                        var particle = bgNode.GetComponentInChildren<ParticleSystem>();
                        if (particle != null)
                        {
                            // Emission rate follows the text area. For example, Width 200, Height
                            // 100 and particleValue 1 give 200*0.85*100*0.75*0.02 = 255.
                            float fromConstant = fromItemText.Width * 0.85f * fromItemText.Height * 0.75f * (0.01f + fromItemText.particleValue * 0.01f);
                            float toConstant = toItemText.Width * 0.85f * toItemText.Height * 0.75f * (0.01f + toItemText.particleValue * 0.01f);
                            // Unity's particle modules are structs that write through to their
                            // system, so the assignments inside the lambdas take effect.
                            ParticleSystem.EmissionModule emission = particle.emission;
                            emission.rateOverTime = new ParticleSystem.MinMaxCurve(fromConstant);
                            tweens.Add(DOTween.To(()=>fromConstant,(x)=>
                            {
                                emission.rateOverTime = new ParticleSystem.MinMaxCurve(x);
                            },toConstant, transitionTime).OnComplete(OnOneTweenComplete));


                            ParticleSystem.ShapeModule shape = particle.shape;
                            shape.shapeType = ParticleSystemShapeType.Box;
                            Vector3 fromScale = new Vector3(fromItemText.Width, fromItemText.Height, 1);
                            Vector3 toScale = new Vector3(toItemText.Width, toItemText.Height, 1);
                            shape.scale = fromScale;
                            tweens.Add(DOTween.To(() => shape.scale,(x) =>
                            {
                                shape.scale = x;
                            },toScale,transitionTime).OnComplete(OnOneTweenComplete));
                        }
                    }
                    else
                    {
                        // fromData is the config for bgItemtext's type and supplies padding and
                        // scale for both ends. toData (source text's type) and allToData (target
                        // text's type) supply only minimum sizes, which become 0 when the config
                        // is missing.
                        EffectBackData fromData,toData,allToData;
                        EffectCommon.Instance.AllConfForEnums.TryGetValue((EffectBackTypeEnum)bgItemtext.effectBackTypeEnum, out fromData);
                        EffectCommon.Instance.AllConfForEnums.TryGetValue((EffectBackTypeEnum)fromItemText.effectBackTypeEnum, out toData);
                        EffectCommon.Instance.AllConfForEnums.TryGetValue((EffectBackTypeEnum)toItemText.effectBackTypeEnum, out allToData);

                        float fromWidth = Mathf.Max(fromItemText.Width, toData?.min_width ?? 0);
                        float fromHeight = Mathf.Max(fromItemText.Height, toData?.min_height ?? 0);
                        // Example: width 300 with min_width 200, padding 10 on both sides and
                        // scale 2 gives an x of (300-20)/2 = 140.
                        Vector3 fromScale = new Vector3((fromWidth - fromData.padding_left - fromData.padding_right) / fromData.scale, (fromHeight - fromData.padding_top - fromData.padding_bottom) / fromData.scale,1);
                        bg3DControl.SetScale(fromScale);

                        float toWidth = Mathf.Max(toItemText.Width, allToData?.min_width ?? 0);
                        float toHeight = Mathf.Max(toItemText.Height, allToData?.min_height ?? 0);
                        Vector3 toScale = new Vector3((toWidth - fromData.padding_left - fromData.padding_right) / fromData.scale, (toHeight - fromData.padding_top - fromData.padding_bottom) / fromData.scale, 1);
                        Transform bgTran = bg3DControl.transform;
                        // DOTween reads the start value from the slicer transform's localScale
                        // when the tween starts, not from fromScale.
                        tweens.Add(DOTween.To(()=>bgTran.localScale,(x)=>
                        {
                            bg3DControl.SetScale(x);
                        },toScale, transitionTime).OnComplete(OnOneTweenComplete));
                    }
                }
                else
                {
                    //2D背景
                    rectTran.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fromItemText.Width);
                    rectTran.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, fromItemText.Height);

                    // The node is snapped to the source text's size first, then sizeDelta tweens
                    // to the target text's Width and Height.
                    tweens.Add(rectTran.DOSizeDelta(new Vector2(toItemText.Width, toItemText.Height),transitionTime).OnComplete(OnOneTweenComplete));
                }
            }
            return tweens;
        }

        /// <summary>
        /// Handles one effect kind per call; a null transform means that side lacks the effect. The
        /// source effect is moved under the source glyph's parent, which is the source pivot after
        /// TransitionTextChar's re-parenting, so it follows the pivot's motion.
        /// </summary>
        List<Tween> DoRichEffectAnimation(float transitionTime, List<Transform> fromWordTrans, List<Transform> toWordTrans, List<Transform> hideToTrans, Transform fromUnderlineTran, Transform toUnderlineTran)
        {
            List<Tween> tweens = new List<Tween>();
            if (fromUnderlineTran != null || toUnderlineTran != null)
            {
                if (fromUnderlineTran != null)
                {
                    fromUnderlineTran.SetParent(fromWordTrans[0].parent,true);
                }

                // When both sides have the effect, the target one is simply kept visible by
                // leaving the hide list.
                if (fromUnderlineTran != null && toUnderlineTran != null)
                {
                    //需要改变动效的情况
                    if (hideToTrans.Contains(toUnderlineTran))
                    {
                        hideToTrans.Remove(toUnderlineTran);
                    }
                }
                else if (fromUnderlineTran == null)
                {
                    //新加的动效：淡入
                    toUnderlineTran.SetParent(toWordTrans[0].parent, true);
                    // A newly added effect fades in at the current word's delay.
                    tweens.AddRange(DoMeshAlphaAnimation(toUnderlineTran ,transitionTime,_delayTime, 0, 1));
                    if (hideToTrans.Contains(toUnderlineTran))
                    {
                        hideToTrans.Remove(toUnderlineTran);
                    }
                }
                else
                {
                    //移除的动效：淡出
                    tweens.AddRange(DoMeshAlphaAnimation(fromUnderlineTran,transitionTime,_delayTime, 1, 0));
                }
            }
            return tweens;
        }

        /// <summary>
        /// Makes one tween for each material with a _Color property across all child MeshRenderers.
        /// The RGB is kept, the alpha is set to fromAlpha at once, and then the alpha is tweened. A
        /// delay is set only when it is positive. Renderer.materials returns instances, so only
        /// these renderers are affected.
        /// </summary>
        List<Tween> DoMeshAlphaAnimation(Transform tran, float transitionTime, float delayTime,float fromAlpha, float toAlpha)
        {
            List<Tween> tweens;
            List<Material> mats = new List<Material>();
            MeshRenderer[] mrs = tran.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < mrs.Length; i++)
            {
                mats.AddRange(mrs[i].materials);
            }
            tweens = new List<Tween>(mats.Count);
            for (int i = 0; i < mats.Count; ++i)
            {
                Material meshRendererMat = mats[i];
                if (meshRendererMat != null && meshRendererMat.HasProperty("_Color"))
                {
                    Color fromColor = meshRendererMat.GetColor("_Color");
                    fromColor.a = fromAlpha;
                    Color toColor = fromColor;
                    toColor.a = toAlpha;
                    meshRendererMat.SetColor("_Color", fromColor);
                    if (delayTime <= 0)
                    {
                        tweens.Add(meshRendererMat.DOColor(toColor, transitionTime).OnComplete(OnOneTweenComplete));
                    }
                    else
                    {
                        tweens.Add(meshRendererMat.DOColor(toColor, transitionTime).SetDelay(delayTime).OnComplete(OnOneTweenComplete));
                    }
                    
                }
            }
            return tweens;
        }

        /// <summary>
        /// Sets the vertex colours of every child mesh to opaque white before animating, so any
        /// earlier per-vertex tint is cleared. Then each material's _Color is set to fromColor and
        /// tweened to toColor after delayTime. MeshFilter.mesh returns an instance owned by that
        /// filter.
        /// </summary>
        List<Tween> WordMeshColorAnimation(Transform tran, float transitionTime,float delayTime, Color32 fromColor, Color32 toColor)
        {
            List<Tween> tweens;
            List<Material> mats = new List<Material>();
            MeshRenderer[] mrs = tran.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < mrs.Length; i++)
            {
                mats.AddRange(mrs[i].materials);
            }
            MeshFilter[] mfs = tran.GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < mfs.Length; i++)
            {
                Mesh r = mfs[i].mesh;
                r.colors32 = Enumerable.Repeat(new Color32(255, 255, 255, 255), r.vertexCount).ToArray();
            }
            tweens = new List<Tween>(mats.Count);
            for (int i = 0; i < mats.Count; ++i)
            {
                Material meshRendererMat = mats[i];
                if (meshRendererMat != null && meshRendererMat.HasProperty("_Color"))
                {
                    meshRendererMat.SetColor("_Color", fromColor);
                    tweens.Add(meshRendererMat.DOColor(toColor, transitionTime).SetDelay(delayTime).OnComplete(OnOneTweenComplete));
                }
            }
            return tweens;
        }

        /// <summary>
        /// Uses the node's CanvasGroup, adding one if absent, so the whole UI subtree fades
        /// together.
        /// </summary>
        Tween BG2DAlphaAnimation(Transform tran, float transitionTime, float fromAlpha, float toAlpha)
        {
            CanvasGroup group = tran.GetOrAddComponent<CanvasGroup>();
            group.alpha = fromAlpha;
            return group.DOFade(toAlpha, transitionTime).OnComplete(OnOneTweenComplete);
        }

        /// <summary>
        /// Converts a world-unit offset into local units component by component. For example, (1,
        /// 0.5, 0) with scale (0.5, 0.5, 1) becomes (2, 1, 0).
        /// </summary>
        Vector3 CharToCenter(Transform tran, Vector3 fromLossyScale)
        {
            Vector3 localPos = CalcCenter(tran);
            localPos.x /= fromLossyScale.x;
            localPos.y /= fromLossyScale.y;
            localPos.z /= fromLossyScale.z;
            return localPos;
        }

        /// <summary>
        /// Temporarily puts the transform at the origin with no rotation, so the world bounds give
        /// the visual centre's offset from the pivot along unrotated axes. The original pose is
        /// restored before returning. With no renderers, the result is zero.
        /// </summary>
        Vector3 CalcCenter(Transform tran)
        {
            Transform parent = tran;
            Vector3 originalPos = parent.position;
            Quaternion originalRot = parent.rotation;
            parent.position = Vector3.zero;
            parent.rotation = Quaternion.Euler(Vector3.zero);

            Vector3 center = Vector3.zero;
            var renderers = parent.GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers)
            {
                center += renderer.bounds.center;
            }
            // The mean of the renderer centres seeds the box before Encapsulate.
            if (renderers.Length > 0)
            {
                center /= renderers.Length;
            }
            // The mean lies inside the union of the boxes, so seeding there never enlarges the
            // result. Seeding at zero would stretch the box to include the origin whenever the
            // renderers do not cover it.
            Bounds bounds = new Bounds(center,Vector3.zero);
            foreach (var renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }
            parent.position = originalPos;
            parent.rotation = originalRot;
            return bounds.center;
        }

        /// <summary>
        /// Deactivates each listed transform's GameObject; a null or empty list does nothing.
        /// </summary>
        void HideObjs(List<Transform> trans)
        {
            if (trans != null && trans.Count > 0)
            {
                for (int j = 0; j < trans.Count; j++)
                {
                    trans[j].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Calls SyncData first so the copy is parsed from the item's current state, and sets
        /// splitWord before building it. The source root's local position, rotation and scale are
        /// copied onto the copy under the new parent, and then positionOffset is added in world
        /// space.
        /// </summary>
        ItemText.ItemText CreateTransitionText(ItemText.ItemText text, GameObject parent, Vector3 positionOffset)
        {
            text.SyncData();
            TextInfo textInfo = TextInfo.ParseTextInfo(text);
            textInfo.splitWord = true;
            ItemDataText itemDataText = new ItemDataText();
            itemDataText.CopyFrom(textInfo);
            ItemText.ItemText tempText = new ItemText.ItemText(itemDataText);
            tempText.Create(parent, null);
            tempText.Root.transform.localPosition = text.Root.transform.localPosition;
            tempText.Root.transform.localRotation = text.Root.transform.localRotation;
            tempText.Root.transform.localScale = text.Root.transform.localScale;
            tempText.Root.transform.position += positionOffset;

            return tempText;
            
        }

        /// <summary>
        /// Ignores a null item.
        /// </summary>
        void SetGameObjectActive(ItemText.ItemText itemText, bool active)
        {
            if (itemText != null)
            {
                itemText.Root.SetActive(active);
            }
        }

        /// <summary>
        /// Background nodes are named "Textback_" plus the config name; null data yields just
        /// "Textback_".
        /// </summary>
        string GetBGName(EffectBackData data)
        {
            return "Textback_" + data?.name;
        }

        /// <summary>
        /// Returns null when no config exists for the item's background type or when Root has no
        /// direct child with that name, since Find with a plain name searches only direct children.
        /// </summary>
        Transform GetBGNode(ItemText.ItemText itemText)
        {
            EffectBackData backData;
            if (EffectCommon.Instance.AllConfForEnums.TryGetValue((EffectBackTypeEnum)itemText.effectBackTypeEnum, out backData))
            {
                return itemText.Root.transform.Find(GetBGName(backData));
            }
            return null;
        }
    }
}
