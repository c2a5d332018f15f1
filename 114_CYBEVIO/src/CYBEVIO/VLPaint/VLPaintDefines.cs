/*
 * Declares the shared vocabulary of the painting module. It defines a canvas contract that takes a
 * tool to begin and end painting and that sets, erases, reads and clears data, and a tool contract
 * that receives the canvas and pointer positions. It also defines enums for stroke operations,
 * blend modes, UV channels, stroke prefabs, paint modes and raycaster sources.
 */
using System.ComponentModel;
using UnityEngine;

namespace CYBEVIO.VLPaint
{
    public interface ICanvas
    {
        void BeginPainting(IPaintingTool tool);
        void EndPainting(IPaintingTool tool);
        void SetData(object data);
        void Erasure(object data);
        object GetData();
        void ClearData();
    }

    public interface IPaintingTool
    {
        void OnBeginPainting(ICanvas canvas);
        void OnEndPainting(ICanvas canvas);
        void OnPainting(Vector3 mousePostion);
    }

    public enum Operation
    {
        NEWLINE = 0,
        ERASE = 1
    }

    public enum P3D_BlendMode
    {
        AlphaBlend = 0,
        AlphaBlendRgb = 1,
        AlphaErase = 2,
        AdditiveBlend = 3,
        SubtractiveBlend = 4,
        NormalBlend = 5
    }

    public enum P3D_CoordType
    {
        UV1 = 0,
        UV2 = 1
    }

    /// <summary>
    /// Each Description attribute holds a prefab path string for its stroke ID, readable through
    /// System.ComponentModel's DescriptionAttribute.
    /// </summary>
    public enum VLPaintID
    {
        [Description("DLLInside/Prefabs/Stroke/VLStroke_Lines")]
        Stroke_TYPE_1 = 0,
        [Description("DLLInside/Prefabs/Stroke/VLStroke_ParticleLine")]
        Stroke_TYPE_2 = 1,
        [Description("DLLInside/Prefabs/Stroke/VLStroke_ParticlePoint")]
        Stroke_TYPE_3 = 2
    }

    public enum VLPaintMode
    {
        Default = 0,
        Brush = 1,
        Eraser = 2
    }

    public enum VLPaintType
    {
        NORMAL = 0,
        PARTICLE_LINES = 1,
        PARTICLE_POINTS = 2
    }

    public enum VLRaycasterTag
    {
        ALL = 0,
        HMD = 1,
        LEFT_HAND = 2,
        RIGHT_HAND = 3
    }
}
