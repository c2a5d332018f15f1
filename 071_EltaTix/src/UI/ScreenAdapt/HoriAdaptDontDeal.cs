/*
 * A fixed-width element that never resizes: both adapt methods report 0 used width. A non-zero
 * fixedWidth replaces the default and real widths, and CalcCurrentWidth sets it from the active
 * children of a container.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向组件自适应——不处理
    /// </summary>
    class HoriAdaptDontDeal : HoriAdapt
    {
        public float fixedWidth = 0;

        public override float DefaultWidth
        {
            get
            {
                return fixedWidth == 0 ? base.DefaultWidth : fixedWidth;
            }
            protected set
            {
                base.DefaultWidth = value;
            }
        }

        public override float RealWidth
        {
            get
            {
                return fixedWidth == 0 ? base.RealWidth : fixedWidth;
            }
        }

        public override bool ExpandAdapt(float expandWidth, out float usedWidth)
        {
            usedWidth = 0;
            return true;
        }

        public override bool ShrinkAdapt(float shrinkWidth, out float usedWidth)
        {
            usedWidth = 0;
            return true;
        }

        public void CalcCurrentWidth(List<RectTransform> Container, float space)
        {
            int activeCount = 0;
            float width = 0;
            // Sums the widths of active children plus one space between each pair: widths 40, 60
            // and 50 with space 10 give 150 + 20 = 170. An empty list leaves fixedWidth 0, so the
            // base widths apply again.
            if (Container.Count > 0)
            {
                for (int i = 0; i < Container.Count; i++)
                {
                    if (Container[i].gameObject.activeInHierarchy)
                    {
                        activeCount++;
                        width += Container[i].rect.width;
                    }
                }
                width += (activeCount - 1) * space;
            }
            fixedWidth = width;
        }
    }
}
