/*
 * Obsolete horizontal-or-vertical direction, each value carrying a Chinese Description label for
 * display.
 */
using System;
using System.ComponentModel;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    [DataStruct]
    [Obsolete("Please don't use this.")]
    public enum FontDirection
    {
        [Description("横排")]
        Horizontal = 0,
        [Description("竖排")]
        Vertical = 1,
    }
}
