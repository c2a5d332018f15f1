/*
 * Builds the protobuf file descriptor for VectorData and PaintingData in code when the class
 * loads. BuildProto assembles a FileDescriptorProto and serializes it, and FromGeneratedCode pairs
 * its message types, in order, with the CLR types, parsers and property names listed. The order
 * matters, because VectorData.Descriptor reads MessageTypes[0] and PaintingData.Descriptor reads
 * MessageTypes[1].
 */
using Google.Protobuf.Reflection;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// The descriptor of the paint data messages (VLPaintData.proto: VectorData, PaintingData).
    /// </summary>
    public static class VLPaintDataReflection
    {
        public static FileDescriptor Descriptor { get; } = FileDescriptor.FromGeneratedCode(BuildProto(), new FileDescriptor[0],
            new GeneratedClrTypeInfo(null, null, new[]
            {
                new GeneratedClrTypeInfo(typeof(VectorData), VectorData.Parser, new[] { "X", "Y", "Z" }, null, null, null, null),
                new GeneratedClrTypeInfo(typeof(PaintingData), PaintingData.Parser, new[] { "Points" }, null, null, null, null),
            }));

        private static byte[] BuildProto()
        {
            FileDescriptorProto file = new FileDescriptorProto { Name = "VLPaintData.proto", Package = "CYBEVIO.VLPaint", Syntax = "proto3" };
            DescriptorProto vector = new DescriptorProto { Name = "VectorData" };
            vector.Field.Add(Field("x", 1, FieldDescriptorProto.Types.Type.Float, null, false));
            vector.Field.Add(Field("y", 2, FieldDescriptorProto.Types.Type.Float, null, false));
            vector.Field.Add(Field("z", 3, FieldDescriptorProto.Types.Type.Float, null, false));
            DescriptorProto painting = new DescriptorProto { Name = "PaintingData" };
            // The message type is referenced by its fully qualified name, the package plus the
            // message, with a leading dot.
            painting.Field.Add(Field("points", 1, FieldDescriptorProto.Types.Type.Message, ".CYBEVIO.VLPaint.VectorData", true));
            file.MessageType.Add(vector);
            file.MessageType.Add(painting);
            return Google.Protobuf.MessageExtensions.ToByteArray(file);
        }

        private static FieldDescriptorProto Field(string name, int number, FieldDescriptorProto.Types.Type type, string typeName, bool repeated)
        {
            FieldDescriptorProto field = new FieldDescriptorProto
            {
                Name = name,
                Number = number,
                Type = type,
                Label = repeated ? FieldDescriptorProto.Types.Label.Repeated : FieldDescriptorProto.Types.Label.Optional,
                JsonName = name,
            };
            if (typeName != null)
                field.TypeName = typeName;
            return field;
        }
    }
}
