/*
 * Named font sizes whose size values live in Description strings, not in the enum values. The
 * integers are indexes 0 to 29 sorted by ascending size, so comparing two members orders them by
 * size, but casting one to a number never yields its size.
 */
using System.ComponentModel;

namespace PriviZo.FlyingText3D
{
    public enum FontSizeEnum
    {
        [Description("4.5")]
        八号 = 0,
        [Description("5.25")]
        七号 = 1,
        [Description("6.875")]
        小六号 = 2,
        [Description("8")]
        六号 = 3,
        [Description("9")]
        小五号 = 4,
        /// <summary>
        /// Example: 五号 casts to 5, while its Description parses to 10.5.
        /// </summary>
        [Description("10.5")]
        五号 = 5,
        [Description("11")]
        十一 = 6,
        [Description("12")]
        小四号 = 7,
        [Description("14")]
        四号 = 8,
        [Description("16")]
        三号 = 9,
        [Description("18")]
        小二号 = 10,
        /// <summary>
        /// Sizes named by a spelled-out number, like 二十, carry that number.
        /// </summary>
        [Description("20")]
        二十 = 11,
        [Description("21")]
        二号 = 12,
        [Description("24")]
        二十四 = 13,
        [Description("28")]
        一号 = 14,
        [Description("31.5")]
        大一号 = 15,
        [Description("32")]
        三十二 = 16,
        [Description("36")]
        小初号 = 17,
        [Description("40")]
        四十 = 18,
        [Description("42")]
        初号 = 19,
        [Description("44")]
        四十四 = 20,
        [Description("48")]
        四十八 = 21,
        [Description("54")]
        特号 = 22,
        [Description("60")]
        六十 = 23,
        [Description("63")]
        大特号 = 24,
        [Description("66")]
        六十六 = 25,
        [Description("72")]
        七十二 = 26,
        [Description("80")]
        八十 = 27,
        [Description("88")]
        八十八 = 28,
        [Description("96")]
        九十六 = 29,
    }
}
