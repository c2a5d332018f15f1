/*
 * Converts between text and editor values. Enum names are mapped to MODIFIER_TYPE, MODIFYDECALTYPE
 * or PHYSIQUE_TYPE by scanning a fixed range of integer values and comparing member names.
 * Comma-separated text is converted to and from Vector2, Vector3 and Color. Each enum lookup falls
 * back to its max member when nothing matches. The parsers fall back to zero, white or a default
 * color when too few parts are given.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace HDAvatarEditer
{
    public class VariableConvert
    {
        /// <summary>
        /// 字符串转变形类型
        /// </summary>
        public static MODIFIER_TYPE StringToModifierType(string str)
        {
            // Only values 0 to 22 are compared, by exact case-sensitive name, and anything else
            // gives max.
            for (int i = 0; i < 23; i++)
            {
                if (((MODIFIER_TYPE) i).ToString().Equals(str))
                {
                    return (MODIFIER_TYPE) i;
                }
            }

            return MODIFIER_TYPE.max;
        }

        public static MODIFYDECALTYPE StringToModifierDecalType(string str)
        {
            // This is the same scan over values 0 to 7, falling back to Max.
            for (int i = 0; i < 8; i++)
            {
                if (((MODIFYDECALTYPE)i).ToString().Equals(str))
                {
                    return (MODIFYDECALTYPE)i;
                }
            }
            return MODIFYDECALTYPE.Max;

        }

        public static PHYSIQUE_TYPE StringToPhysiqueType(string str)
        {

            // Values 0 to 5 are scanned, and an unmatched or differently cased name gives Max.
            for (int i = 0; i < 6; i++)
            {
                var stringPhysique= (PHYSIQUE_TYPE) i;

                if (stringPhysique.ToString()==str)
                {
                    return stringPhysique;
                }
            }

            return PHYSIQUE_TYPE.Max;
        }

        public static string ChangeVec3ToStr(Vector3 vec)
        {
            // This uses the current culture's number format, as stringToVec3 and stringToVec2 also
            // do when parsing.
            string str = vec.x.ToString() + "," + vec.y.ToString() + "," + vec.z.ToString();
            return str;
        }

        public static string ChangeVec2ToStr(Vector2 vec)
        {
            string str = vec.x.ToString() + "," + vec.y.ToString();
            return str;
        }

        public static string ChangeColorToStr(Color c)
        {
            // The invariant culture writes a period as the decimal separator, so commas here only
            // separate components.
            string str = c.r.ToString(CultureInfo.InvariantCulture) + "," + c.g.ToString(CultureInfo.InvariantCulture) + "," + c.b.ToString(CultureInfo.InvariantCulture) + "," + c.a.ToString(CultureInfo.InvariantCulture);
            return str; 
        }

        public static Vector3 stringToVec3(string str)
        {
            // Parts beyond the third are ignored, and fewer than three parts give Vector3.zero. A
            // non-numeric part makes float.Parse throw FormatException.
            string[] Dors = str.Split(',');
            if (Dors.Length >= 3)
            {
                Vector3 vec = new Vector3();

                vec.x = float.Parse(Dors[0]);
                vec.y = float.Parse(Dors[1]);
                vec.z = float.Parse(Dors[2]);

                return vec;
            }

            return Vector3.zero;
        }

        public static Vector2 stringToVec2(string str)
        {
            // Fewer than two parts give Vector2.zero, and any extra parts are ignored.
            string[] Dors = str.Split(',');
            if (Dors.Length >= 2)
            {
                Vector2 vec = new Vector2();

                vec.x = float.Parse(Dors[0]);
                vec.y = float.Parse(Dors[1]);

                return vec;
            }

            return Vector2.zero;
        }

        public static Color stringToColor(string str)
        {
            string[] Dors = str.Split(',');
            // Fewer than four parts give white rather than zero.
            if (Dors.Length >= 4)
            {
                Color color = new Color();
                color.r = float.Parse(Dors[0]);
                color.g = float.Parse(Dors[1]);
                color.b = float.Parse(Dors[2]);
                color.a = float.Parse(Dors[3]);

                return color;
            }

            return Color.white;
        }

        public static Color GetColorValue(string str)
        {
            // Components are 0 to 255 values scaled to 0 to 1, so "255,128,0" gives (1, 0.502, 0)
            // with alpha 1. With four parts the fourth sets alpha. Fewer than three parts return
            // the default Color, which is all zeros.
            string[] Dors = str.Split(',');

            Color color = new Color();
            if (Dors.Length > 3)
            {
                color.r = float.Parse(Dors[0], CultureInfo.InvariantCulture) / 255f;
                color.g = float.Parse(Dors[1], CultureInfo.InvariantCulture) / 255f;
                color.b = float.Parse(Dors[2], CultureInfo.InvariantCulture) / 255f;
                color.a = float.Parse(Dors[3], CultureInfo.InvariantCulture) / 255f;
            }
            else if(Dors.Length > 2)
            {
                color.r = float.Parse(Dors[0], CultureInfo.InvariantCulture) / 255f;
                color.g = float.Parse(Dors[1], CultureInfo.InvariantCulture) / 255f;
                color.b = float.Parse(Dors[2], CultureInfo.InvariantCulture) / 255f;
                color.a = 1 ;
            }

            return color;
        }
    }
}
