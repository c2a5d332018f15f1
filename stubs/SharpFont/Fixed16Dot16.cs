// Stands in for SharpFont's SharpFont.Fixed16Dot16: a FreeType 16.16 fixed-point number.
using System;

namespace SharpFont
{
    public struct Fixed16Dot16
    {
        private readonly int value;

        private Fixed16Dot16(int rawValue)
        {
            value = rawValue;
        }

        internal static Fixed16Dot16 FromRawValue(int rawValue)
        {
            return new Fixed16Dot16(rawValue);
        }

        internal int Value
        {
            get { return value; }
        }

        public static Fixed16Dot16 FromSingle(float value)
        {
            return new Fixed16Dot16((int)Math.Round(value * 65536f));
        }

        public float ToSingle()
        {
            return value / 65536f;
        }

        public double ToDouble()
        {
            return value / 65536.0;
        }
    }
}
