/*
 * Hand-written protobuf message for one 3D point, following proto3 rules: a field equal to 0 is
 * neither written nor counted in the size, and unknown fields are skipped on reading. Its
 * descriptor is entry 0 of VLPaintDataReflection, and PaintingData nests it through
 * VectorData.Parser.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// A point of a painting (protobuf message VectorData: x = 1, y = 2, z = 3).
    /// </summary>
    public sealed class VectorData : IMessage<VectorData>
    {
        public static MessageParser<VectorData> Parser { get; } = new MessageParser<VectorData>(() => new VectorData());

        public MessageDescriptor Descriptor => VLPaintDataReflection.Descriptor.MessageTypes[0];

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public void MergeFrom(VectorData other)
        {
            if (other == null)
                return;
            // In proto3, 0 means unset, so a merge never overwrites a non-zero value with 0.
            if (other.X != 0F) X = other.X;
            if (other.Y != 0F) Y = other.Y;
            if (other.Z != 0F) Z = other.Z;
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    // Each tag is the field number times 8 plus wire type 5 (32-bit), giving x =
                    // 13, y = 21 and z = 29.
                    case 13: X = input.ReadFloat(); break;
                    case 21: Y = input.ReadFloat(); break;
                    case 29: Z = input.ReadFloat(); break;
                    default: input.SkipLastField(); break;
                }
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            if (X != 0F) { output.WriteRawTag(13); output.WriteFloat(X); }
            if (Y != 0F) { output.WriteRawTag(21); output.WriteFloat(Y); }
            if (Z != 0F) { output.WriteRawTag(29); output.WriteFloat(Z); }
        }

        public int CalculateSize()
        {
            // Each set field costs one tag byte plus four float bytes, so (1, 0, 2) takes 10 bytes
            // and (0, 0, 0) takes none.
            return (X != 0F ? 5 : 0) + (Y != 0F ? 5 : 0) + (Z != 0F ? 5 : 0);
        }

        public VectorData Clone()
        {
            return new VectorData { X = X, Y = Y, Z = Z };
        }

        public bool Equals(VectorData other)
        {
            return other != null && X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object other)
        {
            return Equals(other as VectorData);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode() * 31 ^ Z.GetHashCode() * 17;
        }
    }
}
