// The 3D text engine's own paragraph numbering (its missing file, written from its callers): the kind of number or
// bullet a paragraph shows, its level and value, and the label it gives.
using System;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    [Serializable]
    [DataStruct]
    public class TextNumber : ICloneable
    {
        public TextNumberType NumberType = TextNumberType.None;
        public int ListLevel;
        public int StartValue = 1;
        public int Number = 1;
        /// <summary>
        /// The label's size as a share of the paragraph's first character.
        /// </summary>
        public float NumberHeight = 1f;
        /// <summary>
        /// The label's colour; fully transparent means the text's own colour.
        /// </summary>
        public Color32 Color;
        public string FontName;
        public char SymbolChar = '\0';
        public float MinLabelWidth;
        public bool IsShowNumber = true;
        public int ParagraphIndex;

        /// <summary>
        /// A bullet (symbol) rather than a counted number.
        /// </summary>
        public bool IsProjectNumberFunc()
        {
            return NumberType != TextNumberType.None && (int)NumberType < (int)TextNumberType.NormalNumber || NumberType == TextNumberType.Symbol;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The label a paragraph shows: its bullet, or its number written in its kind (1. ① I. A. a) a. 一、).
        /// </summary>
        public static string GetTextNumberString(TextNumber textNumber)
        {
            if (textNumber == null || textNumber.NumberType == TextNumberType.None)
            {
                return string.Empty;
            }
            int n = Math.Max(1, textNumber.Number);
            switch (textNumber.NumberType)
            {
                case TextNumberType.NormalNumber:
                    return n + ".";
                case TextNumberType.CircleNumber:
                    return n <= 20 ? ((char)('\u2460' + n - 1)).ToString() : "(" + n + ")";
                case TextNumberType.RomanNumeral:
                    return Roman(n) + ".";
                case TextNumberType.Capital:
                    return Letters(n, 'A') + ".";
                case TextNumberType.LowercaseRightParenthesis:
                    return Letters(n, 'a') + ")";
                case TextNumberType.Lowercase:
                    return Letters(n, 'a') + ".";
                case TextNumberType.ChineseNumerals:
                    return Chinese(n) + "、";
                default:
                    return (textNumber.SymbolChar == '\0' ? '\u2022' : textNumber.SymbolChar).ToString();
            }
        }

        private static string Roman(int n)
        {
            int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] digits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            var text = new System.Text.StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                for (; n >= values[i]; n -= values[i])
                {
                    text.Append(digits[i]);
                }
            }
            return text.ToString();
        }

        private static string Letters(int n, char first)
        {
            string text = string.Empty;
            for (; n > 0; n = (n - 1) / 26)
            {
                text = (char)(first + (n - 1) % 26) + text;
            }
            return text;
        }

        private static string Chinese(int n)
        {
            const string digits = "零一二三四五六七八九";
            if (n < 10)
            {
                return digits[n].ToString();
            }
            if (n < 100)
            {
                return (n / 10 == 1 ? string.Empty : digits[n / 10].ToString()) + "十" + (n % 10 == 0 ? string.Empty : digits[n % 10].ToString());
            }
            return n.ToString();
        }
    }
}
