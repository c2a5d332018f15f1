// Stands in for SharpFont's SharpFont.Fixed26Dot6: a FreeType 26.6 fixed-point number (pixels and points).
using System;

namespace SharpFont
{
    public struct Fixed26Dot6
    {
        private readonly int value;

        private Fixed26Dot6(int rawValue)
        {
            value = rawValue;
        }

        internal static Fixed26Dot6 FromRawValue(int rawValue)
        {
            return new Fixed26Dot6(rawValue);
        }

        internal int Value
        {
            get { return value; }
        }

        public float ToSingle()
        {
            return value / 64f;
        }

        public static implicit operator Fixed26Dot6(int value)
        {
            return new Fixed26Dot6(value << 6);
        }

        public static explicit operator Fixed26Dot6(float value)
        {
            return new Fixed26Dot6((int)Math.Round(value * 64f));
        }

        public static implicit operator float(Fixed26Dot6 value)
        {
            return value.ToSingle();
        }
    }
}
