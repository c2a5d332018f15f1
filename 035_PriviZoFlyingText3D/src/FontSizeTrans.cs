/*
 * Converts font sizes between points, metres and a fixed list of named sizes. Points become metres
 * by multiplying by one factor and go back by dividing; GetFontSize picks the named size for a
 * point value and ConvertSizeToPT gives the point value of a named size, which ConvertSizeToMetre
 * then feeds to ToSize. The thresholds in GetFontSize equal the values in ConvertSizeToPT, so
 * turning a named size into points and back returns the same name.
 */
namespace PriviZo.FlyingText3D
{
internal class FontSizeTrans
{
		/// <summary>
		/// Bounds of the named sizes: the smallest entry maps to 4.5 pt and the largest to 96 pt,
		/// which is also GetFontSize's first threshold.
		/// </summary>
		public const float EnumMinFontSize = 4.5f;
		public const float EnumMaxFontSize = 96f;
		/// <summary>
		/// 磅制字号与真实大小之间的转换系数
		/// </summary>
		public const float convertValue = 0.0035146f;
        /// <summary>
        /// 将磅制字号转换为真实大小（米）
        /// </summary>
        /// <param name="fontSize">磅制字号大小</param>
        public static float ToSize(float fontSize)
        {
            // For example, 24 pt gives 24 × 0.0035146 = 0.0843504 m, and 96 pt gives 0.3374016 m.
            return fontSize * convertValue;
        }
        /// <summary>
        /// 将真实大小（米）转换为磅制字号(PT)数值
        /// </summary>
        /// <param name="fontSizePT">真实大小（米）</param>
        public static float MetreToPT(float fontSizePT)
        {
            // The inverse of ToSize: whatever the parameter name says, the argument is in metres,
            // so 0.0843504 / 0.0035146 gives back 24 pt.
            return fontSizePT / convertValue;
        }

        /// <summary>
        /// 将磅数值转换成列表中最近的枚举项
        /// </summary>
        public static FontSizeEnum GetFontSize(float fontSize)
        {
            // Only a start value; the chain below ends with an else, so every input overwrites it.
            FontSizeEnum result = FontSizeEnum.二十四;
            // Checks run from the largest size down and pick the largest named size whose point
            // value does not exceed the input, not the closest one: 25 and 27.9 both give the 24
            // pt entry, while 28 gives the 28 pt entry. Inputs of 96 or more give the 96 pt entry.
            if (fontSize  >= EnumMaxFontSize)
                result = FontSizeEnum.九十六;
            else if (fontSize >= 88)
                result = FontSizeEnum.八十八;
            else if (fontSize >= 80)
                result = FontSizeEnum.八十;
            else if (fontSize >= 72)
                result = FontSizeEnum.七十二;
            else if (fontSize >= 66)
                result = FontSizeEnum.六十六;
            else if (fontSize >= 63)
                result = FontSizeEnum.大特号;
            else if (fontSize >= 60)
                result = FontSizeEnum.六十;
            else if (fontSize >= 54)
                result = FontSizeEnum.特号;
            else if (fontSize >= 48)
                result = FontSizeEnum.四十八;
            else if (fontSize >= 44)
                result = FontSizeEnum.四十四;
            else if (fontSize >= 42)
                result = FontSizeEnum.初号;
            else if (fontSize >= 40)
                result = FontSizeEnum.四十;
            else if (fontSize >= 36)
                result = FontSizeEnum.小初号;
            else if (fontSize >= 32)
                result = FontSizeEnum.三十二;
            else if (fontSize >= 31.5)
                result = FontSizeEnum.大一号;
            else if (fontSize >= 28)
                result = FontSizeEnum.一号;
            else if (fontSize >= 24)
                result = FontSizeEnum.二十四;
            else if (fontSize >= 21)
                result = FontSizeEnum.二号;
            else if (fontSize >= 20)
                result = FontSizeEnum.二十;
            else if (fontSize >= 18)
                result = FontSizeEnum.小二号;
            else if (fontSize >= 16)
                result = FontSizeEnum.三号;
            else if (fontSize >= 14)
                result = FontSizeEnum.四号;
            else if (fontSize >= 12)
                result = FontSizeEnum.小四号;
            else if (fontSize >= 11)
                result = FontSizeEnum.十一;
            else if (fontSize >= 10.5)
                result = FontSizeEnum.五号;
            else if (fontSize >= 9)
                result = FontSizeEnum.小五号;
            else if (fontSize >= 8)
                result = FontSizeEnum.六号;
            else if (fontSize >= 6.875)
                result = FontSizeEnum.小六号;
            else if (fontSize >= 5.25)
                result = FontSizeEnum.七号;
            else
                result = FontSizeEnum.八号;

            // Anything below 5.25, including zero and negative values, ends up as the 4.5 pt
            // entry.
            return result;
        }

        /// <summary>
        /// 将字号枚举类型转换为实际磅数值
        /// </summary>
        /// <param name="fontSize">字号枚举类型的值</param>
        public static float ConvertSizeToPT(FontSizeEnum fontSize)
        {
            // Kept for any enum value that no case below handles, such as an integer cast to
            // FontSizeEnum.
            float result = 24;
            switch (fontSize)
            {
                // The smallest and largest entries reuse the bound constants; changing
                // EnumMinFontSize alters only this value, while EnumMaxFontSize also moves
                // GetFontSize's first threshold.
                case FontSizeEnum.八号:
                    result = EnumMinFontSize;
                    break;
                case FontSizeEnum.七号:
                    result = 5.25f;
                    break;
                case FontSizeEnum.小六号:
                    result = 6.875f;
                    break;
                case FontSizeEnum.六号:
                    result = 8;
                    break;
                case FontSizeEnum.小五号:
                    result = 9f;
                    break;
                // Half-point sizes such as 10.5, 31.5 and 5.25 are exact in binary floating point,
                // so GetFontSize compares them exactly when converting back.
                case FontSizeEnum.五号:
                    result = 10.5f;
                    break;
                case FontSizeEnum.十一:
                    result = 11;
                    break;
                case FontSizeEnum.小四号:
                    result = 12;
                    break;
                case FontSizeEnum.四号:
                    result = 14;
                    break;
                case FontSizeEnum.三号:
                    result = 16;
                    break;
                case FontSizeEnum.小二号:
                    result = 18;
                    break;
                case FontSizeEnum.二十:
                    result = 20;
                    break;
                case FontSizeEnum.二号:
                    result = 21;
                    break;
                case FontSizeEnum.二十四:
                    result = 24;
                    break;
                case FontSizeEnum.一号:
                    result = 28;
                    break;
                case FontSizeEnum.大一号:
                    result = 31.5f;
                    break;
                case FontSizeEnum.三十二:
                    result = 32;
                    break;
                case FontSizeEnum.小初号:
                    result = 36;
                    break;
                case FontSizeEnum.四十:
                    result = 40;
                    break;
                case FontSizeEnum.初号:
                    result = 42;
                    break;
                case FontSizeEnum.四十四:
                    result = 44;
                    break;
                case FontSizeEnum.四十八:
                    result = 48;
                    break;
                case FontSizeEnum.特号:
                    result = 54;
                    break;
                case FontSizeEnum.六十:
                    result = 60;
                    break;
                case FontSizeEnum.大特号:
                    result = 63;
                    break;
                case FontSizeEnum.六十六:
                    result = 66;
                    break;
                case FontSizeEnum.七十二:
                    result = 72;
                    break;
                case FontSizeEnum.八十:
                    result = 80;
                    break;
                case FontSizeEnum.八十八:
                    result = 88;
                    break;
                case FontSizeEnum.九十六:
                    result = EnumMaxFontSize;
                    break;
            }
            return result;
        }
        /// <summary>
        /// 根据字号的枚举值，获取字号大小（单位米）
        /// </summary>
        public static float ConvertSizeToMetre(FontSizeEnum fontSize)
        {
            // For example, the 10.5 pt entry gives 10.5 × 0.0035146 = 0.0369033 m.
            return ToSize(ConvertSizeToPT(fontSize));
        }
    }
}
