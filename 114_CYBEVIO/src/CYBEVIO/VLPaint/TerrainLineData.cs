/*
 * Describes one terrain line for protobuf-net. VLTerrainLine.GetProtoData fills it, and the
 * VLTerrainLine(TerrainLineData) constructor rebuilds the line from it, with the colour kept as
 * four separate channel floats.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// One saved terrain line: its points, width and colour.
    /// </summary>
    [ProtoContract]
    public class TerrainLineData
    {
        [ProtoContract]
        public class Point
        {
            [ProtoMember(1)] public float x;
            [ProtoMember(2)] public float y;
            [ProtoMember(3)] public float z;
        }

        [ProtoMember(1)] public List<Point> points = new List<Point>();
        [ProtoMember(2)] public float lineWidth;
        [ProtoMember(3)] public float r;
        [ProtoMember(4)] public float g;
        [ProtoMember(5)] public float b;
        [ProtoMember(6)] public float a;
    }
}
