/*
 * Shows a hover tip made of a title and a content prefab loaded from an asset bundle, with the tip
 * sized around that content. OnEnter caches the container parts and hooks pointer enter and exit
 * on the TipBlock child. SetPanel then positions the container, loads and parents the content,
 * measures it and resizes the container to fit. The onPointerEnter and onPointerExit actions let
 * the opener react when the pointer enters the tip or truly leaves it.
 */
using DG.Tweening;
using ND3DPPTCommon;
using SylaTec;
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgitementrytip.ab")]
    public sealed class DlgItemEntryTip : DlgBase
    {
        /// <summary>
        /// The container is never narrower than this plus the padding on both sides.
        /// </summary>
        const float MIN_WIDTH = 100f;
        const float PADDING = 12f;

        RectTransform _containerRT = null;
        RectTransform _titleRT = null;
        Text _txtTitle = null;
        RectTransform _contentRT = null;

        public Action onPointerEnter;
        public Action onPointerExit;

        protected override void OnEnter()
        {
            base.OnEnter();

            _containerRT = transform.Find("Container") as RectTransform;
            _titleRT = _containerRT.FindDeepChildComponent<RectTransform>("Title", true);
            _txtTitle = _containerRT.FindDeepChildComponent<Text>("Title/Text", true);
            _contentRT = _containerRT.FindDeepChildComponent<RectTransform>("Content", true);

            // PointerEnter and PointerExit just for container TipBlock
            var goContainer = _containerRT.Find("TipBlock").gameObject;
            PointerEnterEventListener.Get(goContainer).AddListener(OnPointerEnter);
            PointerExitEventListener.Get(goContainer).AddListener(OnPointerExit);
        }

        public void SetPanel(Vector2 anchorPosition, 
            string title, string contentABPath, Type componentType)
        {
            // Rounded to whole units so the container sits on integer coordinates.
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;

            _txtTitle.text = title;

            var content = LoadContentObj(contentABPath);
            if (content != null)
            {
                content.transform.SetParent(_contentRT, false);

                var contentRT = content.transform as RectTransform;
                // The content's layout is rebuilt at once, so its rect reflects its children
                // before it is measured.
                LayoutRebuilder.ForceRebuildLayoutImmediate(contentRT);
                float width = contentRT.rect.width;
                float height = contentRT.rect.height;
                _contentRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                _contentRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

                // Width is the content width raised to at least MIN_WIDTH, plus 12 padding on each
                // side; height stacks title, content and padding. Content of 60 by 80 under a
                // 30-high title gives 124 by 134.
                _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Max(MIN_WIDTH, width) + PADDING * 2);
                _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _titleRT.rect.height + height + PADDING * 2);

                if (componentType != null)
                {
                    // The optional component is added only after the sizing is done.
                    content.AddComponent(componentType);
                }
            }
        }

        GameObject LoadContentObj(string contentABPath)
        {
            // The asset name is the path's file name without extension; the loaded prefab is
            // cloned, and null is returned if loading fails.
            var assetBundle = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>
                (contentABPath, System.IO.Path.GetFileNameWithoutExtension(contentABPath));
            if (assetBundle != null)
            {
                return GameObject.Instantiate(assetBundle);
            }
            return null;
        }

        void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (onPointerEnter != null)
            {
                onPointerEnter();
            }
        }

        void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The callback fires only when the pointer is outside the whole container, so moving
            // onto other parts of the tip does not count as leaving.
            if (!RectTransformUtility.RectangleContainsScreenPoint(_containerRT, eventData.position, CameraManager.UICamera))
            {
                if (onPointerExit != null)
                {
                    onPointerExit();
                }
            }
        }
    }
}
