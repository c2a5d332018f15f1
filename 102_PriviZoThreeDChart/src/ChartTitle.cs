/*
 * Holds a chart title's text, its font size and whether it is shown.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using PriviZo.FlyingText3D.ItemText;

namespace PriviZo.ThreeDChart
{
    [Serializable]
    public class ChartTitle
    {
        public bool isShow = false;
        public ItemDataText title;
        public float fontSize;
    }
}
