// Stands in for SharpFont's SharpFont.Outline: a glyph's outline in FreeType's memory, read and changed in place
// (points, contours, orientation, emboldening, decomposition into lines and curves).
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    /// <summary>
    /// SharpFont's Outline is disposable and checks for disposal in its members; this stub has
    /// neither and never frees the outline.
    /// </summary>
    public class Outline
    {
        private readonly IntPtr reference;

        internal Outline(IntPtr reference)
        {
            this.reference = reference;
        }

        private Internal.OutlineRec Rec
        {
            get { return Marshal.PtrToStructure<Internal.OutlineRec>(reference); }
        }

        public short ContoursCount
        {
            get { return Rec.n_contours; }
        }

        public FTVector[] Points
        {
            get
            {
                var rec = Rec;
                if (rec.points == IntPtr.Zero)
                {
                    return null;
                }
                var points = new FTVector[(ushort)rec.n_points];
                int size = Marshal.SizeOf<FTVector>();
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = Marshal.PtrToStructure<FTVector>(rec.points + i * size);
                }
                return points;
            }
        }

        public void Decompose(OutlineFuncs funcInterface, IntPtr user)
        {
            var record = funcInterface.ToRecord();
            int error = FT.FT_Outline_Decompose(reference, ref record, user);
            GC.KeepAlive(funcInterface);
            FT.Check(error);
        }

        public void Embolden(Fixed26Dot6 strength)
        {
            FT.Check(FT.FT_Outline_Embolden(reference, (IntPtr)strength.Value));
        }

        public void EmboldenXY(int xStrength, int yStrength)
        {
            FT.Check(FT.FT_Outline_EmboldenXY(reference, (IntPtr)xStrength, (IntPtr)yStrength));
        }

        public Orientation GetOrientation()
        {
            return FT.FT_Outline_Get_Orientation(reference);
        }

        public void Reverse()
        {
            FT.FT_Outline_Reverse(reference);
        }
    }
}
