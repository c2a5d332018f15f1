/*
 * Serializable description of a linear gradient: an angle and a list of colour stops, each with a
 * position. Clone copies every stop, so the copy does not share stops with the source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PriviZo.FlyingText3D
{
    [Serializable]
    public class GradientAperture : ICloneable
    {
        public Color32 color;
        public float position;

        public object Clone()
        {
            GradientAperture clone = new GradientAperture();
            clone.position = position;
            clone.color    = color;
            return clone;
        }
    }

    [Serializable]
    public class GradientColor : ICloneable
    {
        public float                    angle;
        public List<GradientAperture>   aperture;

        /// <summary>
        /// The constructor always creates an empty stop list.
        /// </summary>
        public GradientColor()
        {
            aperture = new List<GradientAperture>();
        }

        /// <summary>
        /// When the source list is null, the clone keeps the empty list from its constructor rather
        /// than null.
        /// </summary>
        public object Clone()
        {
            GradientColor clone = new GradientColor();
            clone.angle = angle;
            if(aperture != null)
            {
                List<GradientAperture> list = new List<GradientAperture>(aperture.Count);
                for (int i = 0; i < aperture.Count; ++i)
                {
                    list.Add(aperture[i].Clone() as GradientAperture);
                }
                clone.aperture = list;
            }
            return clone;
        }
    }
}
