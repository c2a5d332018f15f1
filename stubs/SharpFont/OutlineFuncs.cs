// Stands in for SharpFont's SharpFont.OutlineFuncs: the callbacks, shift and delta given to Outline.Decompose.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    public class OutlineFuncs
    {
        private readonly MoveToFunc moveTo;
        private readonly LineToFunc lineTo;
        private readonly ConicToFunc conicTo;
        private readonly CubicToFunc cubicTo;
        private readonly int shift;
        private readonly int delta;

        public OutlineFuncs(MoveToFunc moveTo, LineToFunc lineTo, ConicToFunc conicTo, CubicToFunc cubicTo, int shift, int delta)
        {
            this.moveTo = moveTo;
            this.lineTo = lineTo;
            this.conicTo = conicTo;
            this.cubicTo = cubicTo;
            this.shift = shift;
            this.delta = delta;
        }

        // The record FreeType reads; the delegates stay referenced by this object while it is in use.
        internal Internal.OutlineFuncsRec ToRecord()
        {
            return new Internal.OutlineFuncsRec
            {
                moveTo = Marshal.GetFunctionPointerForDelegate(moveTo),
                lineTo = Marshal.GetFunctionPointerForDelegate(lineTo),
                conicTo = Marshal.GetFunctionPointerForDelegate(conicTo),
                cubicTo = Marshal.GetFunctionPointerForDelegate(cubicTo),
                shift = shift,
                delta = (IntPtr)delta
            };
        }
    }
}
