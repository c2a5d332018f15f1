/*
 * Two parallel enums give four multiplier choices with matching values 0 to 3, one carrying
 * Chinese and one English Description text for display. The stored value is an index, not the
 * multiplier: 大五 = 2 stands for 1.5x, and 二倍 = 3 for 2x.
 */
using System.ComponentModel;

namespace EltaTix.SwitchSettingEnum
{
    public enum TimeSettingEnum
    {
        [DescriptionAttribute("0.5倍")]
        小五 = 0,
        [DescriptionAttribute("1倍（正常）")]
        正常 = 1,
        [DescriptionAttribute("1.5倍")]
        大五 = 2,
        [DescriptionAttribute("2倍")]
        二倍 = 3,
    }

    public enum TimeSettingEnEnum
    {
        [DescriptionAttribute("0.5Times")]
        小五 = 0,
        [DescriptionAttribute("1Times (Nor)")]
        正常 = 1,
        [DescriptionAttribute("1.5Times")]
        大五 = 2,
        [DescriptionAttribute("2Times")]
        二倍 = 3,
    }
}
