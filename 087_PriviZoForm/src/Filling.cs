/*
 * Describes a cell background: the active fill kind, the settings for color, gradient and texture
 * fills, and an alpha. Clone makes a deep copy that clones the gradient and texture, so the copy
 * shares no mutable object with the original.
 */
using System;
using UnityEngine;

namespace PriviZo.Form
{
    public class Filling : ICloneable
    {
        public FillingType fillingType;
        public Color32 color;
        public GradientColor gradientColor;
        public FillingTexture texture;
        public float alpha;

        public Filling()
        {
            this.fillingType = FillingType.Color;
            // The alpha channel of the color starts at 0, while the separate alpha field starts at
            // 1.
            this.color = new Color32(255, 255, 255, 0);
            this.gradientColor = new GradientColor();
            this.texture = new FillingTexture();
            this.alpha = 1;
        }

        public object Clone()
        {
            var filling = new Filling();
            filling.fillingType = this.fillingType;
            filling.color = this.color;
            filling.gradientColor = this.gradientColor == null ? this.gradientColor : this.gradientColor.Clone() as GradientColor;
            filling.texture = this.texture == null ? this.texture : this.texture.Clone() as FillingTexture;
            filling.alpha = this.alpha;
            return filling;
        }


    }
}
