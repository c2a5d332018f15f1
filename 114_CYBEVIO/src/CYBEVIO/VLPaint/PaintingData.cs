/*
 * Holds a painting as a list of points and reads and writes it in the protobuf wire format by
 * hand. MergeFrom(CodedInputStream) collects every points entry it meets and skips any other
 * field. WriteTo and CalculateSize go through the same codec, and the descriptor is the second
 * message type that VLPaintDataReflection builds.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// A saved painting, the .pt file (protobuf message PaintingData: repeated VectorData points = 1).
    /// </summary>
    public sealed class PaintingData : IMessage<PaintingData>
    {
        public static MessageParser<PaintingData> Parser { get; } = new MessageParser<PaintingData>(() => new PaintingData());

        /// <summary>
        /// Tag 10 is field 1 with wire type 2 (length-delimited), (1 &lt;&lt; 3) | 2, so each point
        /// travels as its own nested VectorData message.
        /// </summary>
        private static readonly FieldCodec<VectorData> PointsCodec = FieldCodec.ForMessage(10, VectorData.Parser);

        public MessageDescriptor Descriptor => VLPaintDataReflection.Descriptor.MessageTypes[1];

        public RepeatedField<VectorData> Points { get; } = new RepeatedField<VectorData>();

        public void MergeFrom(PaintingData other)
        {
            if (other == null)
                return;
            // Appends rather than replaces, so merging a painting of 3 points into one of 2 gives
            // 5.
            Points.Add(other.Points);
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    // A stream may hold the field many times, and each occurrence adds its points
                    // in order.
                    case 10: Points.AddEntriesFrom(input, PointsCodec); break;
                    default: input.SkipLastField(); break;
                }
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            Points.WriteTo(output, PointsCodec);
        }

        public int CalculateSize()
        {
            return Points.CalculateSize(PointsCodec);
        }

        public PaintingData Clone()
        {
            PaintingData clone = new PaintingData();
            // RepeatedField.Clone clones each VectorData message, so changing a point in the clone
            // leaves this painting unchanged.
            clone.Points.Add(Points.Clone());
            return clone;
        }

        public bool Equals(PaintingData other)
        {
            return other != null && Points.Equals(other.Points);
        }

        public override bool Equals(object other)
        {
            return Equals(other as PaintingData);
        }

        public override int GetHashCode()
        {
            return Points.GetHashCode();
        }
    }
}
