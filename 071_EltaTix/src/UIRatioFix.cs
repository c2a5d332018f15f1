/*
 * Keeps a RectTransform at a fixed aspect ratio by resizing it against the current size of a
 * reference rect, its own rect unless changedRectTrans is set. DoFix runs at Start and whenever
 * the rect's dimensions change; zero ratio fields are filled from the first positive size, so the
 * starting aspect becomes the kept one. Each resize raises OnFixAction with the new size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class UIRatioFix :MonoBehaviour
    {
        private RectTransform rectTrans = null;

        public UIRatioFixType radiofixType = UIRatioFixType.Width;

        /// <summary>
        /// A value of 0 means take the rect's own width on the first fix.
        /// </summary>
        public float ratioWidth = 0.0f;

        public float ratioHeight = 0.0f;

        public RectTransform changedRectTrans;

        private void Awake()
        {
            rectTrans = this.transform as RectTransform;
        }

        private void Start()
        {
            DoFix();
        }

        public event Action<Vector2> OnFixAction;

        public void SetFixType(UIRatioFixType fixType)
        {
            radiofixType = fixType;
        }

        public void SetRatio(float width, float height)
        {
            this.ratioWidth = width;
            this.ratioHeight = height;
        }

        private void OnRectTransformDimensionsChange()
        {
            DoFix();
        }

        public void DoFix()
        {
            if (rectTrans != null)
            {
                // Layouts with zero width or height are skipped, which also prevents division by
                // zero below.
                if (rectTrans.rect.width > 0 && rectTrans.rect.height > 0)
                {
                    if (this.ratioWidth == 0f)
                    {
                        this.ratioWidth = rectTrans.rect.width;
                    }
                    if (this.ratioHeight == 0f)
                    {
                        this.ratioHeight = rectTrans.rect.height;
                    }
                    if (this.ratioWidth != 0f && this.ratioHeight != 0f)
                    {
                        if (changedRectTrans == null)
                        {
                            changedRectTrans = rectTrans;
                        }
                        // The tolerance of 0.001 lets the callback from our own resize stop the
                        // cycle: once the ratio matches, no further resize occurs.
                        if (Math.Abs((changedRectTrans.rect.width / changedRectTrans.rect.height) - (this.ratioWidth / this.ratioHeight)) > 0.001)
                        {
                            Vector2 sizeVec = Vector2.zero;
                            switch (radiofixType)
                            {
                                case UIRatioFixType.Width:
                                    {
                                        sizeVec.x = changedRectTrans.rect.width;
                                        // Width mode keeps the width: ratio 16:9 and a 320×400
                                        // rect give 320×180.
                                        sizeVec.y = (changedRectTrans.rect.width * this.ratioHeight) / this.ratioWidth;
                                        break;
                                    }
                                case UIRatioFixType.Height:
                                    {
                                        sizeVec.x = (changedRectTrans.rect.height * this.ratioWidth) / this.ratioHeight;
                                        sizeVec.y = changedRectTrans.rect.height;
                                        break;
                                    }
                                case UIRatioFixType.Min:
                                    {
                                        float tempWidth = changedRectTrans.rect.width;
                                        float tempHeight = changedRectTrans.rect.height;
                                        // Min mode fits inside the current rect: for 16:9 and
                                        // 320×400, the scales are 20 and about 44.4, so width
                                        // limits it and the result is 320×180.
                                        float tempWidthRatio = (tempWidth / this.ratioWidth);
                                        float tempHeightRatio = (tempHeight / this.ratioHeight);
                                        if (tempWidthRatio < tempHeightRatio)
                                        {
                                            sizeVec.x = tempWidth;
                                            sizeVec.y = (tempWidth * this.ratioHeight) / this.ratioWidth;
                                        }
                                        else
                                        {
                                            sizeVec.x = (tempHeight * this.ratioWidth) / this.ratioHeight;
                                            sizeVec.y = tempHeight;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        // Any unknown enum value throws instead of leaving the
                                        // size unchanged.
                                        throw new ArgumentOutOfRangeException();
                                    }
                            }
                            // The size is applied to this object's rect even when a different rect
                            // was measured.
                            this.SetSizeWithCurrentAnchors(sizeVec.x, sizeVec.y);
                            OnFixAction?.Invoke(sizeVec);
                        }
                    }
                }
            }
        }

        private void SetSizeWithCurrentAnchors(float width, float height)
        {
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }

}
