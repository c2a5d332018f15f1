using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Assertions;
using GPUTools.Physics.Scripts.Behaviours;
using GPUTools.Physics.Scripts.Wind;
using UnityEngine.Serialization;
using UniRx;
using GPUTools.Common.Scripts.PL.Abstract;
using GPUTools.Common.Scripts.PL.Tools;
using GPUTools.Hair.Scripts.Runtime.Render;
using GPUTools.Physics.Scripts.Kernels;
using GPUTools.Physics.Scripts.Types.Dynamic;

/// <summary>
/// Holds one bone's adjustment settings read from an XML element: edit type, allowed min and max
/// values per axis, and working values that start at zero.
/// </summary>
public class RangeValue
{
    /// <summary>
    /// Per-axis flags, one bool each for X, Y and Z, carried alongside the range values.
    /// </summary>
    public struct ReverseValue
    {
        public bool bReverseX;
        public bool bReverseY;
        public bool bReverseZ;

    }

    public Ajust_Type type;
    public string boneName;
    public Vector3 minValue;
    public Vector3 maxValue;
    public Vector3 oldValue;
    public Vector3 TempValue;
    public Vector3 UIDeltaValue;
    public Quaternion OrginRotation;
    public ReverseValue reverseValue;
    public int focusType;
    public string bodyPart;

    public bool isEffective = true;//刚体的子节点是否是刚体

    public int[] place = new int[3]; //parent -3  child  -4  left -1  right -2
    public float rate = 1;

    public RangeValue()
    {
    }

    /// <summary>
    /// Reads BoneName first. GetAttribute returns an empty string for a missing attribute, so an
    /// element without a name leaves every other field at its default, with isEffective still true.
    /// </summary>
    public RangeValue(XmlElement xl)
    {
        boneName = xl.GetAttribute("BoneName");
        if (boneName == null || boneName == "")
            return;
        // Any BoneEditType other than exactly "Position" or "Rotation", including an absent
        // attribute, falls through to Scale.
        var typeStr = xl.GetAttribute("BoneEditType");
        if (typeStr == "Position")
            type = Ajust_Type.Position;
        else if (typeStr == "Rotation")
            type = Ajust_Type.Rotation;
        else
            type = Ajust_Type.Scale;

        // BoneMinValue and BoneMaxValue must both exist with x, y and z attributes. float.Parse
        // reads them with the current culture and throws on a missing node or on text it cannot
        // parse.
        XmlNode legMin = xl.SelectSingleNode("BoneMinValue");
        minValue.x = float.Parse(legMin.Attributes["x"].Value);
        minValue.y = float.Parse(legMin.Attributes["y"].Value);
        minValue.z = float.Parse(legMin.Attributes["z"].Value);

        XmlNode legMax = xl.SelectSingleNode("BoneMaxValue");
        maxValue.x = float.Parse(legMax.Attributes["x"].Value);
        maxValue.y = float.Parse(legMax.Attributes["y"].Value);
        maxValue.z = float.Parse(legMax.Attributes["z"].Value);

        // effectChildrenBones is optional. Only when it is present does its IsEffective attribute,
        // parsed as "true" or "false", override the default of true.
        var node = xl.SelectSingleNode("effectChildrenBones");
        if (node != null)
        {
            isEffective = bool.Parse(node.Attributes["IsEffective"].Value);
        }

        // Working values start at zero whatever the range, so a freshly read bone carries no
        // adjustment.
        oldValue = Vector3.zero;
        TempValue = oldValue;
    }
}


#region 服装物理的噪声
namespace GPUTools.Physics.Scripts.Wind
{
    /// <summary>
    /// Gradient noise over a 2D integer lattice. Each corner gets one of four axis gradients from a
    /// seeded byte table, and the corner dot products are blended with a quintic fade. The octave
    /// overloads sum scaled samples and divide by the total weight.
    /// </summary>
    public class Perlin2D
    {
        private readonly byte[] permutationTable;
        /// <summary>
        /// Computes 6t^5 - 15t^4 + 10t^3, which maps 0 to 0 and 1 to 1 with a flat slope at both
        /// ends; for t = 0.5 it gives 0.125 * (0.5 * (3 - 15) + 10) = 0.5.
        /// </summary>
        private static float QunticCurve(float t)
        {
            // t * t * t * (t * (t * 6 - 15) + 10);
            float t3 = t * t * t;
            float t4 = t * (t * 6f - 15f) + 10f;
            return t3 * t4;
        }

        // we use this to get a consistent random number
        public Perlin2D(int seed = 0)
        {
            // A given seed always fills the same 1024 bytes, so two instances with equal seeds
            // return identical noise.
            System.Random rng = new System.Random(seed);
            this.permutationTable = new byte[1024];
            rng.NextBytes(this.permutationTable);
        }

        /// <summary>
        /// The mixed coordinate hash is masked with 1023, so the index always lands inside the
        /// 1024-byte table.
        /// </summary>
        private Vector2 GetPseudoRandomGradientVector(int x, int y)
        {
            // 随机偏移
            int index = (int)(((x * 1836311903) ^ y * 2971215073L + 4807526976L) & 1023L);
            // Only the low two bits of the byte are used, choosing among four unit gradients along
            // +x, -x, +y and -y.
            int value = this.permutationTable[index] & 3;
            switch (value)
            {
                case 0:
                    return new Vector2(1f, 0f);
                case 1:
                    return new Vector2(-1f, 0f);
                case 2:
                    return new Vector2(0f, 1f);
                default:
                    return new Vector2(0f, -1f);
            }
        }


        public float Noise(Vector2 fp)
        {
            // Floor, unlike truncation, keeps negative inputs in the correct cell: for fp = (2.25,
            // -0.5), left = 2 and top = -1, giving in-cell offsets (0.25, 0.5).
            int left = (int)System.Math.Floor(fp.x);
            int top = (int)System.Math.Floor(fp.y);

            // fp是该坐标系下的某个点， pointInQuadX 是(left, top)的小数部分，这么算出了该点在单位正方形下的x正值和y正值
            float pointInQuadX = fp.x - left;
            float pointInQuadY = fp.y - top;

            // get the random gradient vector using the left/top points as index
            Vector2 topLeftGradVector = this.GetPseudoRandomGradientVector(left, top);
            Vector2 topRightGradVector = this.GetPseudoRandomGradientVector(left + 1, top);
            Vector2 bottomLeftGradVector = this.GetPseudoRandomGradientVector(left, top + 1);
            Vector2 bottomRightGradVector = this.GetPseudoRandomGradientVector(left + 1, top + 1);
            Vector2 distanceToTopLeft = new Vector2(pointInQuadX, pointInQuadY);
            Vector2 distanceToTopRight = new Vector2(pointInQuadX - 1, pointInQuadY);
            Vector2 distanceToBottomLeft = new Vector2(pointInQuadX, pointInQuadY - 1);
            Vector2 distanceToBottomRight = new Vector2(pointInQuadX - 1, pointInQuadY - 1);
            // The Vector2 values convert to Vector3 with z = 0, so these are ordinary 2D dot
            // products of corner offset and gradient.
            float tlDotProduct = Vector3.Dot(distanceToTopLeft, topLeftGradVector);
            float trDotProduct = Vector3.Dot(distanceToTopRight, topRightGradVector);
            float blDotProduct = Vector3.Dot(distanceToBottomLeft, bottomLeftGradVector);
            float brDotProduct = Vector3.Dot(distanceToBottomRight, bottomRightGradVector);

            // get the noise using the weighted gradient vectors
            pointInQuadX = QunticCurve(pointInQuadX);
            pointInQuadY = QunticCurve(pointInQuadY);
            float N0 = Mathf.Lerp(tlDotProduct, trDotProduct, pointInQuadX);
            float N1 = Mathf.Lerp(blDotProduct, brDotProduct, pointInQuadX);
            float ret = Mathf.Lerp(N0, N1, pointInQuadY);
            return ret;
        }

        /// <summary>
        /// Each pass doubles the frequency and multiplies the weight by persistence. With 3 octaves
        /// and 0.5, the weights are 1, 0.5 and 0.25 at scales 1, 2 and 4, and the sum is divided by
        /// 1.75. With octaves at zero or below, total stays 0 and the result is 0/0, which is NaN.
        /// </summary>
        public float Noise(Vector2 fp, int octaves, float persistence = 0.5f)
        {
            float totalCont = 1;
            float total = 0;
            float ret = 0;
            while (octaves-- > 0)
            {
                // accumulate - we do it this way so we can weight the octaves
                // i.e. give higher amplitude ones more importance
                total += totalCont;
                ret += this.Noise(fp) * totalCont;
                // next octave
                totalCont *= persistence;
                fp.x *= 2;
                fp.y *= 2;
            }
            // divide by the total amplitude so the range is -1 to 1 (ish)
            return ret / total;
        }

        public float Noise(Vector2 fp, List<NoiseOctave> octaves)
        {
            float ret = 0;
            float totalContribution = 0;

            // Each octave samples at fp scaled by its Scale and is weighted by its Amplitude. The
            // sum is divided by the summed amplitudes, so an empty list, or amplitudes summing to
            // zero, divides by zero.
            for (int i = 0; i < octaves.Count; i++)
            {
                var currentOct = octaves[i];
                totalContribution += currentOct.Amplitude;

                // accumulate
                ret += this.Noise(fp * currentOct.Scale) * currentOct.Amplitude;
            }
            // divide by the amount contributed so the range is between -1 and 1
            return ret / totalContribution;
        }
    }

    /// <summary>
    /// One octave's frequency multiplier and weight, marked Serializable so Unity can store lists
    /// of them.
    /// </summary>
    [Serializable]
    public struct NoiseOctave
    {
        public float Scale;
        public float Amplitude;

        public NoiseOctave(float scale, float amplitude)
        {
            Scale = scale;
            Amplitude = amplitude;
        }
    }

}
#endregion


#region Skinned Mesh Collider

namespace GPUTools.Physics.Scripts.Behaviours
{
    /// <summary>
    /// Exposes the vertices of the assigned mesh in world space and can draw them as small red wire
    /// spheres in the scene view.
    /// </summary>
    public class SkinnedMeshCollider : MonoBehaviour
    {
        [SerializeField]
        private bool debugDraw = false;

        [SerializeField]
        private MeshFilter filter;

        /// <summary>
        /// Each read allocates a new array and transforms every shared-mesh vertex by this object's
        /// transform, so every access costs a full pass over the mesh.
        /// </summary>
        public Vector3[] Vertices
        {
            get
            {
                var ret = new Vector3[filter.sharedMesh.vertexCount];
                var verts = filter.sharedMesh.vertices;
                for (int i = 0; i < ret.Length; i++)
                {
                    ret[i] = transform.TransformPoint(verts[i]);
                }
                return ret;
            }
        }

        private void OnDrawGizmos()
        {
            // debugDraw gates drawing; when it is off, nothing is drawn.
            if (Vertices == null || !debugDraw)
                return;

            Gizmos.color = Color.red;
            foreach (var vertex in Vertices)
            {
                Gizmos.DrawWireSphere(vertex, 0.01f);
            }
        }
    }
}

#endregion


namespace GPUTools.Physics.Scripts.Types.Dynamic
{
    /// <summary>
    /// Particle state laid out as seven consecutive floats (position, previous position, radius),
    /// matching Size().
    /// </summary>
    public struct GPParticle
    {
        /// <summary>
        /// LastPosition starts equal to Position, so the first step sees no displacement between
        /// them.
        /// </summary>
        public GPParticle(Vector3 position, float radius)
        {
            Position = position;
            LastPosition = position;
            Radius = radius;
        }

        /// <summary>
        /// Gives the per-element stride in bytes: 3 + 3 + 1 floats = 28. It must change if a field
        /// is added or removed.
        /// </summary>
        public static int Size()
        {
            return 7 * sizeof(float);
        }

        public Vector3 Position;

        public Vector3 LastPosition;

        public float Radius;
    }
}

namespace GPUTools.Physics.Scripts.Types.Shapes
{
    public struct GPLineSphere
    {
        public GPLineSphere(Vector3 positionA, Vector3 positionB, float radiusA, float radiusB)
        {
            this.PositionA = positionA;
            this.PositionB = positionB;
            this.RadiusA = radiusA;
            this.RadiusB = radiusB;
        }

        /// <summary>
        /// Two positions and two radii: 3 + 3 + 1 + 1 floats = 32 bytes per element.
        /// </summary>
        public static int Size()
        {
            return 8 * sizeof(float);
        }

        public Vector3 PositionA;

        public Vector3 PositionB;

        public float RadiusA;

        public float RadiusB;
    }
}

namespace GPUTools.Physics.Scripts.Types.Shapes
{
    public struct GPSphere
    {
        public GPSphere(Vector3 position, float radius)
        {
            this.Position = position;
            this.Radius = radius;
        }

        public static int Size()
        {
            // Position plus radius: 4 floats = 16 bytes.
            return 4 * sizeof(float);
        }

        public Vector3 Position;

        public float Radius;
    }
}


namespace GPUTools.Physics.Scripts.Types.Joints
{
    public struct GPPointJoint
    {
        public GPPointJoint(int bodyId, int matrixId, Vector3 point, float elasticity)
        {
            this.BodyId = bodyId;
            this.Point = point;
            this.MatrixId = matrixId;
            this.Elasticity = elasticity;
        }

        /// <summary>
        /// The two int ids are counted as float-sized slots, since both types are four bytes: 1 + 1
        /// + 3 + 1 = 6 slots, or 24 bytes.
        /// </summary>
        public static int Size()
        {
            return 6 * sizeof(float);
        }

        public int BodyId;

        public int MatrixId;


        public Vector3 Point;

        public float Elasticity;
    }
}
namespace GPUTools.Physics.Scripts.DebugDraw
{
    public class GPDebugDraw
    {
        /// <summary>
        /// Particles are always pulled, even when only joints are drawn, because each joint line
        /// looks up its two ends in particles.Data by Body1Id and Body2Id. Joints are pulled only
        /// when they will be drawn.
        /// </summary>
        public static void Draw(GpuBuffer<GPUTools.Physics.Scripts.Types.Joints.GPDistanceJoint> joints, GpuBuffer<GPParticle> particles, bool drawParticles, bool drawJoints)
        {
            particles.PullData();
            if (drawJoints)
                joints.PullData();
            Gizmos.color = Color.green;
            if (drawParticles)
            {
                foreach (var cParticle in particles.Data)
                {
                    Gizmos.DrawWireSphere(cParticle.Position, cParticle.Radius);
                }
            }

            if (drawJoints)
            {
                foreach (var cJoint in joints.Data)
                {
                    var cP1 = particles.Data[cJoint.Body1Id];
                    var cP2 = particles.Data[cJoint.Body2Id];
                    Gizmos.DrawLine(cP1.Position, cP2.Position);
                }
            }
        }

        /// <summary>
        /// Draws a polyline through consecutive vertices, treating every segmentsNum vertices as
        /// one strand.
        /// </summary>
        public static void DrawTesselated(GpuBuffer<TessRenderParticle> vertices, int segmentsNum)
        {
            Gizmos.color = Color.green;
            vertices.PullData();

            for (var i = 1; i < vertices.Data.Length; i++)
            {
                // Skipping indices that are multiples of segmentsNum avoids drawing a line from
                // the last vertex of one strand to the first of the next. With segmentsNum = 4,
                // lines join 0-1, 1-2, 2-3, then 4-5, 5-6, 6-7. segmentsNum must be non-zero, or
                // the modulo throws.
                if (i % segmentsNum == 0)
                    continue;
                Gizmos.DrawLine(vertices.Data[i - 1].Position, vertices.Data[i].Position);
            }
        }
    }
}
namespace GPUTools.Physics.Scripts.Kernels {
    /// <summary>
    /// Tags Particles with the name "particles" and names the CSReset kernel in the
    /// HDAvatarPlugin/Compute/Reset shader.
    /// </summary>
    public class ResetKernel : GPUTools.Common.Scripts.PL.Abstract.KernelBase {

        [GPUTools.Common.Scripts.PL.Attributes.GpuData("particles")]
        public GPUTools.Common.Scripts.PL.Tools.GpuBuffer<GPUTools.Physics.Scripts.Types.Dynamic.GPParticle> Particles { get; set; }

        public ResetKernel()
            : base("HDAvatarPlugin/Compute/Reset", "CSReset") {
        }

        /// <summary>
        /// Uses one group per 1024 particles, rounding up: 2500 particles give ceil(2.44) = 3
        /// groups, the last only partly filled.
        /// </summary>
        public override int GetGroupsNumX() {
            return Mathf.CeilToInt(Particles.ComputeBuffer.count / 1024.0f);
        }
    }
}
