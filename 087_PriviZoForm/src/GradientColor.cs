/*
 * Describes a linear gradient as a rotation angle plus a list of color stops. Clone builds a
 * separate copy, with each stop cloned into a new list. Equal compares the angles, then the stops
 * pairwise in list order, with colors compared by exact channel bytes. GradientTexturePool uses
 * Equal to match cached textures by content.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace PriviZo.Form
{
    /// <summary>
    /// 渐变色
    /// </summary>
    [System.Serializable]
    public class GradientColor:ICloneable
    {
        /// <summary>
        /// 旋转度数
        /// </summary>
        public float angle;
        /// <summary>
        /// 圆环集合，均匀分布
        /// </summary>
        public List<GradientAperture> aperture;

        public GradientColor()
        {
            this.aperture = new List<GradientAperture>();
        }

        public object Clone()
        {
            var gradientColor = new GradientColor();
            gradientColor.angle = this.angle;
            // A null list is not copied. The clone keeps the empty list its constructor made.
            if(this.aperture != null)
            {
                List<GradientAperture> gradientApertures = new List<GradientAperture>(this.aperture.Count);
                
                for(int i = 0; i < this.aperture.Count; i++)
                {
                    gradientApertures.Add(this.aperture[i].Clone() as GradientAperture);
                }

                gradientColor.aperture = gradientApertures;
            }
            return gradientColor;
        }

        public bool Equal(GradientColor other)
        {
            // equal starts false and only the loop sets it true, so two gradients with equal
            // angles but no stops compare unequal.
            var equal = false;
            if (other != null)
            {
                // Both lists must be non-null here. The same stops in a different order compare
                // unequal.
                if(this.angle == other.angle
                   && this.aperture.Count == other.aperture.Count)
                {
                    for (int i = 0; i < other.aperture.Count; i++)
                    {
                        if(EqualColor(this.aperture[i].color, other.aperture[i].color) 
                            && this.aperture[i].position == other.aperture[i].position)
                        {
                            equal = true;
                        }
                        else
                        {
                            equal = false;
                            break;
                        }
                    }
                }
            }
            return equal;
        }

        private bool EqualColor(Color32 color1, Color32 color2)
        {
            return color1.r == color2.r
                   && color1.g == color2.g
                   && color1.b == color2.b
                   && color1.a == color2.a;
        }
    }
}
