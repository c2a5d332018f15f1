using System.Collections.Generic;
using ProtoBuf;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// The terrain lines of a scene, as saved to its .pbs file.
    /// </summary>
    [ProtoContract]
    public class TerrainPaintings
    {
        [ProtoMember(1)] public List<TerrainLineData> lines = new List<TerrainLineData>();
    }
}
