/*
 * Edits GPU hair strands interactively and saves them to disk. Update turns the mouse position
 * into a world-space brush point and, depending on the key held, runs one of five compute kernels
 * on the selected geometry group. Each brush call copies the group's data into ComputeBuffers,
 * dispatches the kernel, reads the results back into the group's lists and calls ResetSetting,
 * which rebuilds the runtime GPU buffers of the hair settings in a fixed order. BuildHair
 * generates fresh groups from the scalp mesh. SaveSettings and LoadSettings write and read a flat
 * binary layout: geometry first, then physics, render and LOD settings. The segments field, the
 * number of vertices per strand, is shared by the brushes, the removal loop and the file format.
 */
using HDAvatarEditer;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GPUTools.Physics.Scripts.Types.Dynamic;
using GPUTools.Physics.Scripts.Types.Joints;
using GPUTools.Physics.Scripts.Types.Shapes;
using GPUTools.Common.Scripts.PL.Tools;
using GPUTools.Hair.Scripts.Runtime.Render;

/// <summary>
/// Unity only calls OnPostRender, which draws the brush outline, when this component sits on a
/// GameObject with a Camera. Brush placement and the kernel matrices always use Camera.main.
/// </summary>
public class Rebuild : MonoBehaviour {
    public string shaderPath = null;
    /// <summary>
    /// Supplies the geometry groups that every brush edits through
    /// Geomery.List[Geomery.SelectedIndex]. If it is null, Start does not activate the editor, and
    /// BuildHair, ResetSetting and LoadSettings return without doing anything.
    /// </summary>
    public GPUTools.Hair.Scripts.Geometry.Create.HairGeometryCreator hairCreator = null;
    public GPUTools.Hair.Scripts.HairSettings hairSetting = null;
    /// <summary>
    /// Initial Length given to each group that BuildHair creates; it has no effect on groups that
    /// were already generated.
    /// </summary>
    [Range(0.1f, 2f)]
    public float hairLength = 0.5f;
    /// <summary>
    /// Sent to the kernels as brushLenght2, while backLenght is sent as brushLenght1, so the two
    /// names swap order on the way in.
    /// </summary>
    [Range(1f, 2f)]
    public float frontLenght = 1f;
    [Range(1f, 2f)]
    public float backLenght = 1f;
    /// <summary>
    /// Vertices per strand on the CPU side. RemoveBrush steps through strands by this count, and
    /// the move, shrink and selected-color kernels receive it. BuildHair and LoadSettings overwrite
    /// it with hairCreator.Segments, so a value set in the Inspector lasts only until one of them
    /// runs.
    /// </summary>
    public int segments = 3;
    /// <summary>
    /// World-space radius sent to every kernel as brushRadius and also used to draw the outline
    /// circle.
    /// </summary>
    public float brushRadius = 0.02f;
    public Color brushColor = Color.red;
    public Color hairPaint = Color.black;
    public bool showDebugLine = false;
    public bool enableBrush = false;
    /// <summary>
    /// Sent only to the move and shrink kernels, which are also the only kernels that get the
    /// static sphere buffers.
    /// </summary>
    public float brushCollisionDistance = 0.01f;
    /// <summary>
    /// Length step per key press. S sends its negative and G sends it unchanged as
    /// brushLengthSpeed, so with the default value each press passes -0.01 or +0.01.
    /// </summary>
    public float shrinkFactor = 0.01f;
    public float brushStrength = 0.1f;

    /// <summary>
    /// Gate for brushing, outline drawing, collider edits and settings (de)serialization. Start
    /// sets it only when every dependency is present; BuildHair sets it without any checks.
    /// </summary>
    private bool settingEffective = false;
    /// <summary>
    /// Together with brushOldPos this is updated every frame while the brush is enabled. The M key
    /// therefore moves hair by the last frame's mouse travel, not by the travel since the key was
    /// pressed.
    /// </summary>
    private Vector3 brushPos = Vector3.zero;
    private Vector3 brushOldPos = Vector3.zero;
    private bool isBuilded = false;
    /// <summary>
    /// Holds all five brush kernels, looked up by name on every call. Start loads it from
    /// Resources.
    /// </summary>
    ComputeShader computerShader = null;
    /// <summary>
    /// Created on the first OnPostRender that draws the brush and destroyed in OnDestroy.
    /// </summary>
    private Material lineMaterial = null;
    /// <summary>
    /// The &amp;&amp; chain checks for nulls before dereferencing. Activation needs the shader,
    /// both references, at least one geometry group and a strands provider. If any check fails, the
    /// editor stays inactive until BuildHair runs.
    /// </summary>
    void Start() {
       
        computerShader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/HairEditor");
        if (computerShader != null && hairCreator != null && hairSetting != null && hairCreator.Geomery.List.Count > 0 && hairSetting.StandsSettings.Provider != null) {
            settingEffective = true;
        }
    }

    /// <summary>
    /// The line material was created at runtime with new Material and no asset owns it, so it must
    /// be destroyed here.
    /// </summary>
    void OnDestroy() {
        computerShader = null;
        if (lineMaterial != null) Destroy(lineMaterial);
    }

    /// <summary>
    /// Draws the outline as 361 separate GL segments at depth OrgPt.z. The loop counter goes
    /// straight into Cos and Sin, so each segment runs from angle i to i+0.1 radians. The color
    /// comes from the material pass set before the call, as OnPostRender does.
    /// </summary>
    void DrawCircle(Vector3 OrgPt,float Radius, Color CircleColor) {
        for (int i = 0; i < 361; i++) {
            GL.Begin(GL.LINES);
            Vector3 prePos = new Vector3(OrgPt.x + Mathf.Cos(i) * Radius, OrgPt.y + Mathf.Sin(i) * Radius, OrgPt.z);
            Vector3 afterPos = new Vector3(OrgPt.x + Mathf.Cos(i + 0.1f) * Radius, OrgPt.y + Mathf.Sin(i + 0.1f) * Radius, OrgPt.z);
            GL.Vertex(prePos);
            GL.Vertex(afterPos);
            GL.End();
        }
    }
    /// <summary>
    /// Sets the material color and pass before the empty check, then joins each pair of
    /// neighbouring points with its own segment. An array with a single point draws nothing.
    /// </summary>
    void DrawLine(Vector3[] pts, Material mat,Color col) {
        mat.SetColor("_Color", col);
        mat.SetPass(0);
        if (pts.Length == 0) return;
        for (int i = 1; i < pts.Length; i++) {
            GL.Begin(GL.LINES);
            GL.Vertex(pts[i - 1]);
            GL.Vertex(pts[i]);
            GL.End();
        }
    }
    /// <summary>
    /// Runs at most one action per frame, because the else-if chain puts S ahead of G, R, M, C and
    /// T. S, G and R fire once per key press. M, C and T repeat every frame the key is held, so
    /// moving and colouring build up with the frame rate.
    /// </summary>
    void Update() {
        if (enableBrush && settingEffective) {
            brushOldPos = brushPos;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Depth of the hair creator's origin in camera space, minus the near clip distance.
            // GetPoint measures this as a distance along the mouse ray, so it equals that depth
            // only for a ray along the camera's forward axis.
            var dis = Camera.main.transform.InverseTransformPoint(hairCreator.transform.position).z - Camera.main.nearClipPlane;
            brushPos = ray.GetPoint(dis);
            if (Input.GetKeyDown(KeyCode.S)) {
                ShrinkBrush(brushPos, -shrinkFactor);
            } else if (Input.GetKeyDown(KeyCode.G)) {
                ShrinkBrush(brushPos, (shrinkFactor));
            } else if (Input.GetKeyDown(KeyCode.R)) {
                RemoveBrush(brushPos);
            } else if (Input.GetKey(KeyCode.M)) {
                MoveBrush(brushPos, brushPos - brushOldPos);
            } else if (Input.GetKey(KeyCode.C)) {
                ColorBrush(brushPos, hairPaint);
            } else if (Input.GetKey(KeyCode.T)) {
                SelectedColorBrush(brushPos, hairPaint);
            }
        }
    }

    /// <summary>
    /// Both line colors and both endpoints are given the same values and _NoColorLerp is 1, so the
    /// outline is one flat color. SetPass must run before the GL calls in DrawCircle for these
    /// properties to take effect.
    /// </summary>
    void OnPostRender() {
        if(settingEffective) {
            if (enableBrush) {
                if (lineMaterial == null) lineMaterial = new Material(Shader.Find("GPUTools/LineShader"));
                lineMaterial.SetColor("_Color1", brushColor);
                lineMaterial.SetColor("_Color2", brushColor);
                lineMaterial.SetVector("_StartPos", new Vector4(brushPos.x, brushPos.y, brushPos.z, 1));
                lineMaterial.SetVector("_EndPos", new Vector4(brushPos.x, brushPos.y, brushPos.z, 1));
                lineMaterial.SetInt("_NoColorLerp", 1);
                lineMaterial.SetPass(0);
                DrawCircle(brushPos, brushRadius, brushColor);
            }
        }
    }

    /// <summary>
    /// Sends the selected group to CSRemoveBrush, reads back one distance value per vertex, then
    /// deletes every strand that has a near-zero value. Afterwards it rebuilds all runtime buffers,
    /// because particle counts change.
    /// </summary>
    void RemoveBrush(Vector3 brushPos) {
        var kid = computerShader.FindKernel("CSRemoveBrush");
        // Three 4x4 matrices of 64 bytes each, uploaded in this order: world-to-camera, creator
        // local-to-world, then its inverse. The other four brushes build the same array.
        Matrix4x4[] matrixs = new Matrix4x4[] {
                Camera.main.transform.worldToLocalMatrix,
                hairCreator.transform.localToWorldMatrix,
                hairCreator.transform.localToWorldMatrix.inverse
            };
        Vector3[] vertexs = new Vector3[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.Count];
        // An empty group returns before any ComputeBuffer exists, so there is nothing to release
        // on this path.
        if (vertexs.Length == 0) return;
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.CopyTo(vertexs);
        // Sized by the vertex count, giving one slot per vertex, because the distance buffer is
        // read back per vertex after the dispatch.
        float[] distancess = new float[vertexs.Length];
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Distances.CopyTo(distancess);
        ComputeBuffer vertexBuffer = new ComputeBuffer(vertexs.Length, 3 * 4);
        vertexBuffer.SetData(vertexs);
        ComputeBuffer distanceBuffer = new ComputeBuffer(distancess.Length, 4);
        distanceBuffer.SetData(distancess);
        ComputeBuffer matrixBuffer = new ComputeBuffer(matrixs.Length, 16 * 4);
        matrixBuffer.SetData(matrixs);
        computerShader.SetBuffer(kid, "vertices", vertexBuffer);
        computerShader.SetBuffer(kid, "distances", distanceBuffer);
        computerShader.SetBuffer(kid, "matrices", matrixBuffer);
        computerShader.SetFloats("brushPosition", new float[] { brushPos.x, brushPos.y, brushPos.z });
        computerShader.SetFloat("brushRadius", brushRadius);
        computerShader.SetFloat("brushLenght1", backLenght);
        computerShader.SetFloat("brushLenght2", frontLenght);
        // The group count is integer division plus one. For example, 3000 vertices give 3 groups,
        // and an exact multiple such as 2048 still gets one extra group.
        computerShader.Dispatch(kid, vertexs.Length / 1024 + 1, 1, 1);
        distanceBuffer.GetData(distancess);
        var vrtx = hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices;
        var color = hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Colors;
        var distance = hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Distances;
        // Walks strands from last to first so that removing one strand never shifts the indices of
        // strands not yet checked. With segments 3 and 9 entries, i takes the values 8, 5 and 2,
        // checking indices 8–6, 5–3 and 2–0 for strands 2, 1 and 0. The loop stops when i reaches
        // 0 or below.
        for (int i = distancess.Length - 1; i > 0; i -= segments) {
            bool flog = false;
            for (int j = 0; j < segments; j++) {
                if (!flog) {
                    // A value within 1e-8 of zero marks the strand for removal. flog stops the
                    // strand from being removed twice when several of its vertices match.
                    if (Mathf.Abs(distancess[i - j]) < 1e-8f) {
                        // Maps the matching vertex back to its strand; for example, vertex 7 with
                        // segments 3 gives strand 2.
                        var index = (i - j) / segments;
                        // Vertices and Colors drop segments entries per strand, while Distances
                        // drops one entry, so this removal treats Distances as one value per
                        // strand.
                        vrtx.RemoveRange(index * segments, segments);
                        color.RemoveRange(index * segments, segments);
                        distance.RemoveAt(index);
                        flog = true;
                    }
                }
            }
        }
        // Buffers are released before ResetSetting so the temporary GPU memory is freed whatever
        // the rebuild does.
        vertexBuffer.Release();
        distanceBuffer.Release();
        matrixBuffer.Release();
        // Rebuilds the particles, joints and render data from the shortened lists, so GPU counts
        // match the new vertex total.
        ResetSetting();
    }
    /// <summary>
    /// speed is this frame's brush displacement in world space. The kernel gets it as brushSpeed,
    /// together with the strength, collision distance and the static colliders.
    /// </summary>
    void MoveBrush(Vector3 brushPos, Vector3 speed) {
        var kid = computerShader.FindKernel("CSMoveBrush");
        Matrix4x4[] matrixs = new Matrix4x4[] {
                Camera.main.transform.worldToLocalMatrix,
                hairCreator.transform.localToWorldMatrix,
                hairCreator.transform.localToWorldMatrix.inverse
            };
        Vector3[] vertexs = new Vector3[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.Count];
        if (vertexs.Length == 0) return;
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.CopyTo(vertexs);
        // Unlike RemoveBrush, this array is sized by Distances.Count, and the readback replaces
        // the Distances list at that length.
        float[] distancess = new float[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Distances.Count];
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Distances.CopyTo(distancess);
        ComputeBuffer vertexBuffer = new ComputeBuffer(vertexs.Length, 3 * 4);
        vertexBuffer.SetData(vertexs);
        ComputeBuffer distanceBuffer = new ComputeBuffer(distancess.Length, 4);
        distanceBuffer.SetData(distancess);
        ComputeBuffer matrixBuffer = new ComputeBuffer(matrixs.Length, 16 * 4);
        matrixBuffer.SetData(matrixs);
        // Each collider buffer is built only when the runtime data has it. A missing one is left
        // unbound and does not need releasing.
        ComputeBuffer staticSp = null;
        ComputeBuffer staticSpLine = null;
        if (hairSetting.RuntimeData.StaticSpheres != null) {
            GPSphere[] spheres = new GPSphere[hairSetting.RuntimeData.StaticSpheres.Data.Length];
            hairSetting.RuntimeData.StaticSpheres.Data.CopyTo(spheres,0);
            // Stride 16 is four floats per sphere, and the line sphere stride below is eight
            // floats. GPSphere and GPLineSphere must keep those layouts for the uploads to line
            // up.
            staticSp = new ComputeBuffer(spheres.Length, 4 * 4);
            staticSp.SetData(spheres);
        }
        if (hairSetting.RuntimeData.StaticLineSpheres != null) {
            GPLineSphere[] lineSpheres = new GPLineSphere[hairSetting.RuntimeData.StaticLineSpheres.Data.Length];
            hairSetting.RuntimeData.StaticLineSpheres.Data.CopyTo(lineSpheres, 0);
            staticSpLine = new ComputeBuffer(lineSpheres.Length, 8 * 4);
            staticSpLine.SetData(lineSpheres);
        }
        computerShader.SetBuffer(kid, "vertices", vertexBuffer);
        computerShader.SetBuffer(kid, "distances", distanceBuffer);
        computerShader.SetBuffer(kid, "matrices", matrixBuffer);
        if (staticSp != null) computerShader.SetBuffer(kid, "staticSpheres", staticSp);
        if (staticSpLine != null) computerShader.SetBuffer(kid, "staticLineSpheres", staticSpLine);
        computerShader.SetFloats("brushPosition", new float[] { brushPos.x, brushPos.y, brushPos.z });
        computerShader.SetFloats("brushSpeed", new float[] { speed.x, speed.y, speed.z });
        computerShader.SetFloat("brushRadius", brushRadius);
        computerShader.SetFloat("brushLenght1", backLenght);
        computerShader.SetFloat("brushLenght2", frontLenght);
        computerShader.SetFloat("brushStrength", brushStrength);
        computerShader.SetFloat("brushCollisionDistance", brushCollisionDistance);
        computerShader.SetInt("segments", segments);
        computerShader.Dispatch(kid, vertexs.Length / 1024 + 1, 1, 1);
        vertexBuffer.GetData(vertexs);
        distanceBuffer.GetData(distancess);
        // Vertices and GuideVertices each get a new list built from the same readback array. They
        // start out equal but do not share storage.
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices = new List<Vector3>(vertexs);
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].GuideVertices = new List<Vector3>(vertexs);
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Distances = new List<float>(distancess);
        vertexBuffer.Release();
        distanceBuffer.Release();
        matrixBuffer.Release();
        if(staticSp!=null) staticSp.Release();
        if (staticSpLine != null) staticSpLine.Release();
        ResetSetting();
    }
    /// <summary>
    /// The sign of speed chooses shrinking or growing: Update passes -shrinkFactor for S and
    /// +shrinkFactor for G. Unlike MoveBrush, only the static spheres are bound, not the line
    /// spheres.
    /// </summary>
    void ShrinkBrush(Vector3 brushPos,float speed) {
        var kid = computerShader.FindKernel("CSShrinkBrush");
        Matrix4x4[] matrixs = new Matrix4x4[] {
                Camera.main.transform.worldToLocalMatrix,
                hairCreator.transform.localToWorldMatrix,
                hairCreator.transform.localToWorldMatrix.inverse
            };
        Vector3[] vertexs = new Vector3[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.Count];
        if (vertexs.Length == 0) return;
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.CopyTo(vertexs);
        float[] distancess = new float[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Distances.Count];
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Distances.CopyTo(distancess);
        ComputeBuffer vertexBuffer = new ComputeBuffer(vertexs.Length, 3 * 4);
        vertexBuffer.SetData(vertexs);
        ComputeBuffer distanceBuffer = new ComputeBuffer(distancess.Length, 4);
        distanceBuffer.SetData(distancess);
        ComputeBuffer matrixBuffer = new ComputeBuffer(matrixs.Length, 16 * 4);
        matrixBuffer.SetData(matrixs);
        ComputeBuffer staticSp = null;
        if (hairSetting.RuntimeData.StaticSpheres != null) {
            GPSphere[] spheres = new GPSphere[hairSetting.RuntimeData.StaticSpheres.Data.Length];
            hairSetting.RuntimeData.StaticSpheres.Data.CopyTo(spheres, 0);
            staticSp = new ComputeBuffer(spheres.Length, 4 * 4);
            staticSp.SetData(spheres);
        }
        computerShader.SetBuffer(kid, "vertices", vertexBuffer);
        computerShader.SetBuffer(kid, "distances", distanceBuffer);
        computerShader.SetBuffer(kid, "matrices", matrixBuffer);
        if (staticSp != null) computerShader.SetBuffer(kid, "staticSpheres", staticSp);
        computerShader.SetFloats("brushPosition", new float[] { brushPos.x, brushPos.y, brushPos.z });
        computerShader.SetFloat("brushRadius", brushRadius);
        computerShader.SetFloat("brushLenght1", backLenght);
        computerShader.SetFloat("brushLenght2", frontLenght);
        computerShader.SetFloat("brushStrength", brushStrength);
        computerShader.SetFloat("brushCollisionDistance", brushCollisionDistance);
        computerShader.SetFloat("brushLengthSpeed", speed);
        computerShader.SetInt("segments", segments);
        computerShader.Dispatch(kid, vertexs.Length / 1024 + 1, 1, 1);
        vertexBuffer.GetData(vertexs);
        distanceBuffer.GetData(distancess);
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices = new List<Vector3>(vertexs);
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].GuideVertices = new List<Vector3>(vertexs);
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Distances = new List<float>(distancess);
        vertexBuffer.Release();
        distanceBuffer.Release();
        matrixBuffer.Release();
        if (staticSp != null) staticSp.Release();
        ResetSetting();
    }

    /// <summary>
    /// Vertices go up alongside the colors, but only the color buffer is read back, so this brush
    /// never changes the geometry lists.
    /// </summary>
    void ColorBrush(Vector3 brushPos, Color color) {
        var kid = computerShader.FindKernel("CSColorBrush");
        Matrix4x4[] matrixs = new Matrix4x4[] {
                Camera.main.transform.worldToLocalMatrix,
                hairCreator.transform.localToWorldMatrix,
                hairCreator.transform.localToWorldMatrix.inverse
            };
        Vector3[] vertexs = new Vector3[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.Count];
        if (vertexs.Length == 0) return;
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.CopyTo(vertexs);
        Color[] colorss = new Color[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Colors.Count];
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Colors.CopyTo(colorss);
        ComputeBuffer vertexBuffer = new ComputeBuffer(vertexs.Length, 3 * 4);
        vertexBuffer.SetData(vertexs);
        ComputeBuffer matrixBuffer = new ComputeBuffer(matrixs.Length, 16 * 4);
        matrixBuffer.SetData(matrixs);
        // Stride 16 holds all four float channels of a Color, so alpha goes up and comes back with
        // the rest.
        ComputeBuffer colorBuffer = new ComputeBuffer(colorss.Length, 4 * 4);
        colorBuffer.SetData(colorss);
        computerShader.SetBuffer(kid, "vertices", vertexBuffer);
        computerShader.SetBuffer(kid, "matrices", matrixBuffer);
        computerShader.SetBuffer(kid, "colors", colorBuffer);
        computerShader.SetFloats("brushPosition", new float[] { brushPos.x, brushPos.y, brushPos.z });
        computerShader.SetFloat("brushRadius", brushRadius);
        computerShader.SetFloat("brushLenght1", backLenght);
        computerShader.SetFloat("brushLenght2", frontLenght);
        computerShader.SetFloat("brushStrength", brushStrength);
        // Only the RGB of the paint color is sent; the kernel never sees its alpha.
        computerShader.SetFloats("brushColor", new float[] { color.r,color.g,color.b });
        computerShader.Dispatch(kid, vertexs.Length / 1024 + 1, 1, 1);
        colorBuffer.GetData(colorss);
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Colors = new List<Color>(colorss);
        vertexBuffer.Release();
        colorBuffer.Release();
        matrixBuffer.Release();
        ResetSetting();
    }
    /// <summary>
    /// Follows ColorBrush step for step but uses the CSSelectedColorBrush kernel and also binds
    /// segments.
    /// </summary>
    void SelectedColorBrush(Vector3 brushPos, Color color) {
        var kid = computerShader.FindKernel("CSSelectedColorBrush");
        Matrix4x4[] matrixs = new Matrix4x4[] {
                Camera.main.transform.worldToLocalMatrix,
                hairCreator.transform.localToWorldMatrix,
                hairCreator.transform.localToWorldMatrix.inverse
            };
        Vector3[] vertexs = new Vector3[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.Count];
        if (vertexs.Length == 0) return;
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Vertices.CopyTo(vertexs);
        Color[] colorss = new Color[hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Colors.Count];
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Colors.CopyTo(colorss);
        ComputeBuffer vertexBuffer = new ComputeBuffer(vertexs.Length, 3 * 4);
        vertexBuffer.SetData(vertexs);
        ComputeBuffer matrixBuffer = new ComputeBuffer(matrixs.Length, 16 * 4);
        matrixBuffer.SetData(matrixs);
        ComputeBuffer colorBuffer = new ComputeBuffer(colorss.Length, 4 * 4);
        colorBuffer.SetData(colorss);
        computerShader.SetBuffer(kid, "vertices", vertexBuffer);
        computerShader.SetBuffer(kid, "matrices", matrixBuffer);
        computerShader.SetBuffer(kid, "colors", colorBuffer);
        computerShader.SetFloats("brushPosition", new float[] { brushPos.x, brushPos.y, brushPos.z });
        computerShader.SetFloat("brushRadius", brushRadius);
        computerShader.SetFloat("brushLenght1", backLenght);
        computerShader.SetFloat("brushLenght2", frontLenght);
        computerShader.SetFloat("brushStrength", brushStrength);
        computerShader.SetFloats("brushColor", new float[] { color.r, color.g, color.b });
        computerShader.SetInt("segments", segments);
        computerShader.Dispatch(kid, vertexs.Length / 1024 + 1, 1, 1);
        colorBuffer.GetData(colorss);
        hairCreator.Geomery.List[hairCreator.Geomery.SelectedIndex].Colors = new List<Color>(colorss);
        vertexBuffer.Release();
        colorBuffer.Release();
        matrixBuffer.Release();
        ResetSetting();
    }

    /// <summary>
    /// Replaces all geometry groups with count new ones and selects the last. It generates each
    /// group from the scalp mesh, registers the creator as the strands provider and brings the hair
    /// settings up. With count 0 the list stays empty and SelectedIndex keeps its old value.
    /// </summary>
    public void BuildHair(int count = 1) {
        if (hairCreator == null || hairSetting == null) return;
        hairCreator.Geomery.List.Clear();
        for (int i = 0; i < count; i++) {
            var data = new GPUTools.Hair.Scripts.Geometry.Create.GeometryGroupData();
            data.Length = hairLength;
            hairCreator.Geomery.List.Add(data);
            hairCreator.Geomery.SelectedIndex = hairCreator.Geomery.List.Count - 1;
        }
        for (int i = 0; i < hairCreator.Geomery.List.Count; i++) {
            var group = hairCreator.Geomery.List[i];
            // Uses hairCreator.Segments, which LoadSettings sets before calling here, so loaded
            // files generate groups with the stored strand length.
            group.Generate(hairCreator.ScalpProvider.Mesh, hairCreator.Segments);
        }
        hairSetting.StandsSettings.Provider = hairCreator;
        // The creator is set as provider before Awake, and Awake runs before the settings rebuild.
        // A setting that is already enabled is rebuilt directly; a disabled one is only switched
        // on.
        hairCreator.Awake();
        if (hairSetting.enabled)
            hairSetting.RebuildHairSetting();
        else
            hairSetting.enabled = true;
        hairSetting.RenderSettings.ColorProviderType = GPUTools.Hair.Scripts.Settings.ColorProviderType.Geometry;
        // Copies the creator's strand length back into the field the brushes and the save format
        // use.
        segments = hairCreator.Segments;
        isBuilded = true;
        // Marks the editor active without Start's checks, which lets a load restore the settings
        // block and lets the brushes run after a build.
        settingEffective = true;
        Debug.Log("Build Success");
    }
    /// <summary>
    /// Re-reads geometry into the creator and rebuilds the hair settings, without touching the GPU
    /// runtime buffers the way ResetSetting does.
    /// </summary>
    public void RebuildSettings() {
        if (hairCreator == null || hairSetting == null) return;
        hairCreator.Awake();
        hairSetting.RebuildHairSetting();
    }

    /// <summary>
    /// Runs after every brush edit. ResetParticles must come before ResetDistanceJoints and
    /// ResetParticleData, because both read the Particles buffer it replaces. The build command is
    /// reset last, once every buffer exists.
    /// </summary>
    void ResetSetting() {
        if (hairCreator == null || hairSetting == null) return;
        hairCreator.Awake();
        ResetParticles();
        ResetDistanceJoints();
        ResetPointJoints();
        ResetBarycentrics();
        ResetParticleData();
        ResetTesselation();
        hairSetting.HairBuidCommand.Reset();
    }

    void ResetParticles() {
        if (this.hairSetting == null)
            return;
        // Particle positions are the creator's vertices transformed into world space with the
        // current local-to-world matrix.
        var vertices = this.hairCreator.GetVertices();
        var tMatrix = this.hairCreator.transform.localToWorldMatrix;
        // Only the x scale is used; for example, StandRadius 0.002 with scale (2, 2, 2) gives a
        // particle radius of 0.004.
        var radius = this.hairSetting.PhysicsSettings.StandRadius * this.hairCreator.transform.localScale.x; // use the Scale of scalp
        var ps = new GPParticle[vertices.Count];
        for (var i = 0; i < vertices.Count; i++) {
            ps[i] = new GPParticle(tMatrix.MultiplyPoint(vertices[i]), radius);
        }

        var stride = GPParticle.Size();
        // The old GPU buffer is disposed first so that each brush stroke does not leave an
        // unreleased buffer behind.
        this.hairSetting.RuntimeData.Particles.Dispose();
        this.hairSetting.RuntimeData.Particles = new GpuBuffer<GPParticle>(ps, stride);
    }

    /// <summary>
    /// Links each particle to the one before it in the same strand, with a rest length taken from
    /// current positions, so edited strands keep their new spacing. It depends on ResetParticles
    /// having run first.
    /// </summary>
    void ResetDistanceJoints() {
        if (this.hairSetting == null)
            return;
        var rootSegmentCount = this.hairSetting.StandsSettings.Segments;

        var gJoints = new GroupedData<GPDistanceJoint>();

        var evens = new List<GPDistanceJoint>(); 
        var odds = new List<GPDistanceJoint>();

        for (var i = 0; i < this.hairSetting.RuntimeData.Particles.Count; i++) {
            // Index 0 of each strand starts the strand and has no predecessor. A Segments value of
            // zero would make this modulo throw.
            if (i % rootSegmentCount == 0)
                continue;

            var p1 = this.hairSetting.RuntimeData.Particles.Data[i - 1];
            var p2 = this.hairSetting.RuntimeData.Particles.Data[i];

            var length = Vector3.Distance(p1.Position, p2.Position);

            // Alternating by parity means no two joints in a group share a particle. With 4
            // segments, joints (0,1) and (2,3) go to odds and (1,2) goes to evens, while i=4 is
            // skipped as the start of the next strand.
            var joints = i % 2 == 0 ? evens : odds;
            var joint = new GPDistanceJoint(i - 1, i, length, 0.5f);
            joints.Add(joint);
        }

        gJoints.AddGroup(evens);
        gJoints.AddGroup(odds);

        this.hairSetting.RuntimeData.DistanceJoints = gJoints;
    }

    /// <summary>
    /// Counts the joint areas whose localPosition lies within Radius of the vertex, comparing
    /// squared lengths. Each containing area adds 1.
    /// </summary>
    float JointAreaAdd(Vector3 vertex) {
        var value = 0.0f;
        foreach (GPUTools.Hair.Scripts.Geometry.Constrains.HairJointArea ja in hairSetting.PhysicsSettings.JointAreas) {
            if ((vertex - ja.transform.localPosition).sqrMagnitude < ja.Radius * ja.Radius)
                value += 1;
        }
        return value;
    }
    /// <summary>
    /// Anchors every vertex to its strand's scalp root with a value of 1 at the root and 1 minus
    /// the elasticity curve elsewhere, plus any joint area hits, clamped to 0..1. For example, with
    /// 5 segments, i=7 is segment 2 at t=0.4; a curve value of 0.3 gives 0.7, and one area hit
    /// raises that to 1.7, which clamps to 1.
    /// </summary>
    void ResetPointJoints() {
        if (this.hairSetting == null)
            return;
        var joints = new GPPointJoint[this.hairSetting.StandsSettings.Provider.GetVertices().Count];//最初由mesh生成的顶点共享的点数
        var vertices = this.hairSetting.StandsSettings.Provider.GetVertices();//所有的点（包含拉伸后的点）
        var rootSegmentCount = this.hairSetting.StandsSettings.Segments;//切片的个数
        var hairRootMaps = this.hairSetting.StandsSettings.Provider.GetHairRootToScalpMap();

        for (var i = 0; i < vertices.Count; i++) {
            var vertex = vertices[i];

            // i divided by the strand length gives the strand index, which selects that strand's
            // root in the scalp map.
            var hairRootIndex = hairRootMaps[i / rootSegmentCount];
            var segmentIndex = i % rootSegmentCount;

            var value = segmentIndex == 0 ? 1.0f : Mathf.Clamp01(1.0f - this.hairSetting.PhysicsSettings.ElasticityCurve.Evaluate(segmentIndex / (float)rootSegmentCount));
            value += JointAreaAdd(vertex);
            joints[i] = new GPPointJoint(i, hairRootIndex, vertex, Mathf.Clamp01(value));
        }
        var stride = GPPointJoint.Size();
        this.hairSetting.RuntimeData.PointJoints.Dispose();
        this.hairSetting.RuntimeData.PointJoints = new GpuBuffer<GPPointJoint>(joints, stride);
    }

    /// <summary>
    /// Picks random barycentric weights that sum to 1. If x+y goes over 1, both are reflected back
    /// into the triangle. For example, x=0.7 and y=0.6 become 0.3 and 0.4, giving z=0.3.
    /// </summary>
    Vector3 GetRandomK() {

        float k_x = UnityEngine.Random.Range(0f, 1f);
        float k_y = UnityEngine.Random.Range(0f, 1f);

        if ((k_x + k_y) > 1f) {
            k_x = 1f - k_x;
            k_y = 1f - k_y;
        }

        var k_z = 1f - (k_x + k_y);

        return new Vector3(k_x, k_y, k_z);
    }
    /// <summary>
    /// The loop runs while the count is 64 or less and adds at most one entry per pass, so it ends
    /// with exactly 65 weights in the buffer.
    /// </summary>
    void ResetBarycentrics() {
        var barycentrics = new List<Vector3>();
        while (barycentrics.Count <= 64) {
            var k = GetRandomK();
            if (!barycentrics.Contains(k))
                barycentrics.Add(GetRandomK());
        }
        var result = barycentrics.ToArray();
        var stride = 3 * sizeof(float);
        this.hairSetting.RuntimeData.Barycentrics.Dispose();
        this.hairSetting.RuntimeData.Barycentrics = new GpuBuffer<Vector3>(result, stride);
    }

    /// <summary>
    /// Drops alpha and keeps only r, g and b.
    /// </summary>
    public Vector3 ColorToVector(Color color) {
        return new Vector3(color.r, color.g, color.b);
    }
    /// <summary>
    /// Builds one render record per particle. The local segments comes from the provider, not from
    /// the field. With 4 segments, i=6 is strand 1, segment 2, so d=0.5 for every curve lookup.
    /// </summary>
    void ResetParticleData() {
        var rp = new RenderParticle[hairSetting.RuntimeData.Particles.Count];
        var renderSettings = hairSetting.RenderSettings;
        var segments = hairSetting.StandsSettings.Provider.GetSegmentsNum();
        for (var i = 0; i < rp.Length; i++) {
            // d runs from 0 at the root up to (segments-1)/segments and never reaches 1.
            int standIndex = i / segments;
            int segIndex = i % segments;
            var d = (float)segIndex / (float)segments;
            var pp = new RenderParticle {
                Color = ColorToVector(renderSettings.ColorProvider.GetColor(hairSetting, standIndex, segIndex, segments)),
                Interpolation = Mathf.Clamp01(renderSettings.InterpolationCurve.Evaluate(d)),
                WavinessScale = Mathf.Clamp01(renderSettings.WavinessScaleCurve.Evaluate(d)) * renderSettings.WavinessScale,
                WavinessFrequency = Mathf.Clamp01(renderSettings.WavinessFrequencyCurve.Evaluate(d)) * renderSettings.WavinessFrequency
            };

            rp[i] = pp;
        }
        var stride = RenderParticle.Size();
        this.hairSetting.RuntimeData.RenderParticles.Dispose();
        this.hairSetting.RuntimeData.RenderParticles = new GpuBuffer<RenderParticle>(rp, stride);
    }

    /// <summary>
    /// Allocates 64 tessellation entries per strand without data, so the count follows the current
    /// strand total after removals.
    /// </summary>
    void ResetTesselation() {
        var count = hairSetting.StandsSettings.Provider.GetStandsNum() * 64;

        var stride = TessRenderParticle.Size();

        this.hairSetting.RuntimeData.TessRenderParticles.Dispose();
        this.hairSetting.RuntimeData.TessRenderParticles = new GpuBuffer<TessRenderParticle>(count, stride);
    }

    /// <summary>
    /// File layout: int group count, int segments, then for each group its index, vertex count with
    /// xyz floats, distance count with floats, and color count with RGBA floats. The settings block
    /// follows. For example, one group with 6 vertices, 2 distances and 6 colors takes 200 bytes
    /// before the settings. BitConverter writes in machine byte order.
    /// </summary>
    public void SaveSettings(string path) {
        FileStream fs = new FileStream(path, FileMode.Create);    
        BinaryWriter writer = new BinaryWriter(fs);
        if (hairCreator == null || hairSetting == null) return;
        List<byte> bytes = new List<byte>();
        int geometryCount = hairCreator.Geomery.List.Count;
        //Geomery
        bytes.AddRange(BitConverter.GetBytes(geometryCount));
        bytes.AddRange(BitConverter.GetBytes(segments));
        for (int i = 0; i < geometryCount; i++) {
            
            int geoID = i;
            // The group's list index is stored as its id; LoadSettings skips past it.
            bytes.AddRange(BitConverter.GetBytes(geoID));
            Vector3[] vertices = new Vector3[hairCreator.Geomery.List[i].Vertices.Count];
            hairCreator.Geomery.List[i].Vertices.CopyTo(vertices);
            bytes.AddRange(BitConverter.GetBytes(vertices.Length));
            foreach (var v in vertices) {
                bytes.AddRange(BitConverter.GetBytes(v.x));
                bytes.AddRange(BitConverter.GetBytes(v.y));
                bytes.AddRange(BitConverter.GetBytes(v.z));
            }
            float[] distances = new float[hairCreator.Geomery.List[i].Distances.Count];
            hairCreator.Geomery.List[i].Distances.CopyTo(distances);
            bytes.AddRange(BitConverter.GetBytes(distances.Length));
            foreach (var d in distances) {
                bytes.AddRange(BitConverter.GetBytes(d));
            }
            Color[] colors = new Color[hairCreator.Geomery.List[i].Colors.Count];
            hairCreator.Geomery.List[i].Colors.CopyTo(colors);
            bytes.AddRange(BitConverter.GetBytes(colors.Length));
            foreach (var c in colors) {
                bytes.AddRange(BitConverter.GetBytes(c.r));
                bytes.AddRange(BitConverter.GetBytes(c.g));
                bytes.AddRange(BitConverter.GetBytes(c.b));
                bytes.AddRange(BitConverter.GetBytes(c.a));
            }
        }
        // Appended after all groups. It writes nothing while the editor is inactive, so such a
        // file ends after the geometry.
        SerializeSetting(bytes);
        byte[] bs = new byte[bytes.Count];
        bytes.CopyTo(bs);

        writer.Write(bs);
        fs.Flush();
        fs.Close();
        bs = null;
        bytes.Clear();
        bytes = null;
    }

    /// <summary>
    /// Reads the whole file, rebuilds that many groups with the stored strand length, overwrites
    /// their generated data with the stored vertices, distances and colors, then restores the
    /// settings. It returns early for a missing file, missing references or an empty file.
    /// </summary>
    public void LoadSettings(string path) {
        if (!File.Exists(path)) {
            Debug.Log("File did not exist");
            return;
        }
        if (hairCreator == null || hairSetting == null) return;
        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        BinaryReader reader = new BinaryReader(fs);
        byte[] bytes = new byte[fs.Length];
        bytes = reader.ReadBytes((int)fs.Length);
        fs.Close();

        if (bytes.Length == 0) return;
        // The header has the group count at offset 0 and segments at offset 4. Segments is applied
        // to the creator first so BuildHair generates groups of the right length.
        segments = BitConverter.ToInt32(bytes, 4);
        hairCreator.Segments = segments;
        int geometryCount = BitConverter.ToInt32(bytes,0);
        hairCreator.Geomery.List.Clear();
        // BuildHair also sets settingEffective, so DeserializeSetting always tries to read a
        // settings block after the geometry.
        BuildHair(geometryCount);
        int start = 8;
        for(int i = 0; i < geometryCount; i++) {
            // Read only to move past the 4-byte id; groups are filled by position.
            var geoID = BitConverter.ToInt32(bytes, start);
            start += 4;
            int vertexCount = BitConverter.ToInt32(bytes, start);
            start += 4;
            Vector3[] vertices = new Vector3[vertexCount];
            for(int j = 0; j < vertexCount; j++) {
                var vX = BitConverter.ToSingle(bytes, start);start += 4;
                var vY = BitConverter.ToSingle(bytes, start);start += 4;
                var vZ = BitConverter.ToSingle(bytes, start);start += 4;
                vertices[j] = new Vector3(vX, vY, vZ);
            }
            int distantCount = BitConverter.ToInt32(bytes, start);
            start += 4;
            float[] distances = new float[distantCount];
            for (int j = 0; j < distantCount; j++) {
                distances[j] = BitConverter.ToSingle(bytes, start);
                start += 4;
            }
            int colorCount = BitConverter.ToInt32(bytes, start);
            start += 4;
            Color[] colors = new Color[colorCount];
            for (int j = 0; j < colorCount; j++) {
                var cR = BitConverter.ToSingle(bytes,start);start+=4;
                var cG = BitConverter.ToSingle(bytes, start); start+=4;
                var cB = BitConverter.ToSingle(bytes, start); start += 4;
                var cA = BitConverter.ToSingle(bytes, start); start += 4;
                colors[j] = new Color(cR, cG, cB, cA);
            }
            // Replaces the freshly generated lists with the stored ones, giving Vertices and
            // GuideVertices separate copies of the same data.
            hairCreator.Geomery.List[i].Colors = new List<Color>(colors);
            hairCreator.Geomery.List[i].Distances = new List<float>(distances);
            hairCreator.Geomery.List[i].Vertices = new List<Vector3>(vertices);
            hairCreator.Geomery.List[i].GuideVertices = new List<Vector3>(vertices);
        }
        // start now points just past the last group, where the settings block begins.
        DeserializeSetting(bytes, start);
        RebuildSettings();
    }

    /// <summary>
    /// Writes stands, physics, render and LOD fields in a fixed order. Animation curves go through
    /// the Serialize helper, so their size depends on that helper. DeserializeSetting must read the
    /// fields in exactly the same order.
    /// </summary>
    void SerializeSetting(List<byte> bytes) {
        if (hairSetting == null || bytes == null) return;
        if (!settingEffective) return;
        //StandsSetting
        bytes.AddRange(BitConverter.GetBytes(hairSetting.StandsSettings.HeadCenter.x));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.StandsSettings.HeadCenter.y));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.StandsSettings.HeadCenter.z));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.StandsSettings.BoundsSize.x));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.StandsSettings.BoundsSize.y));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.StandsSettings.BoundsSize.z));
        //Physics
        bytes.AddRange(BitConverter.GetBytes(hairSetting.PhysicsSettings.Iterations));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.PhysicsSettings.Gravity.x));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.PhysicsSettings.Gravity.y));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.PhysicsSettings.Gravity.z));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.PhysicsSettings.Drag));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.PhysicsSettings.StandRadius));
        bytes.AddRange(Serialize<int>.SerializeAnimCurveToBytes(hairSetting.PhysicsSettings.ElasticityCurve));
        //Render
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.PrimarySpecular));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.SecondarySpecular));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.Length1));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.Length2));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.Length3));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.WavinessScale));
        bytes.AddRange(Serialize<int>.SerializeAnimCurveToBytes(hairSetting.RenderSettings.WavinessScaleCurve));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.WavinessFrequency));
        bytes.AddRange(Serialize<int>.SerializeAnimCurveToBytes(hairSetting.RenderSettings.WavinessFrequencyCurve));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.WavinessAxis.x));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.WavinessAxis.y));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.WavinessAxis.z));
        bytes.AddRange(Serialize<int>.SerializeAnimCurveToBytes(hairSetting.RenderSettings.InterpolationCurve));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.RenderSettings.Volume));
        //LOD
        bytes.AddRange(BitConverter.GetBytes(hairSetting.LODSettings.DensityMin));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.LODSettings.DensityMax));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.LODSettings.DetailMin));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.LODSettings.DetailMax));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.LODSettings.WidthMin));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.LODSettings.WidthMax));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.LODSettings.StartDistance));
        bytes.AddRange(BitConverter.GetBytes(hairSetting.LODSettings.EndDistance));
    }

    /// <summary>
    /// Reads back in the same order SerializeSetting writes, assigning straight into the setting
    /// fields through out parameters. Adding or reordering a field must change both methods the
    /// same way.
    /// </summary>
    void DeserializeSetting(byte[] bytes, int readIndex) {
        if (hairSetting == null || bytes == null) return;
        if (bytes.Length == 0) return;
        if (!settingEffective) return;
        //StandsSetting
        readIndex += Serialize<int>.ReadVec3(bytes, readIndex, out hairSetting.StandsSettings.HeadCenter);
        readIndex += Serialize<int>.ReadVec3(bytes, readIndex, out hairSetting.StandsSettings.BoundsSize);
        //Physics
        readIndex += Serialize<int>.ReadInt(bytes, readIndex, out hairSetting.PhysicsSettings.Iterations);
        readIndex += Serialize<int>.ReadVec3(bytes, readIndex, out hairSetting.PhysicsSettings.Gravity);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.PhysicsSettings.Drag);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.PhysicsSettings.StandRadius);
        readIndex += Serialize<int>.ReadAnimCurve(bytes, readIndex, out hairSetting.PhysicsSettings.ElasticityCurve);
        //Render
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.RenderSettings.PrimarySpecular);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.RenderSettings.SecondarySpecular);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.RenderSettings.Length1);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.RenderSettings.Length2);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.RenderSettings.Length3);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.RenderSettings.WavinessScale);
        readIndex += Serialize<int>.ReadAnimCurve(bytes, readIndex, out hairSetting.RenderSettings.WavinessScaleCurve);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.RenderSettings.WavinessFrequency);
        readIndex += Serialize<int>.ReadAnimCurve(bytes, readIndex, out hairSetting.RenderSettings.WavinessFrequencyCurve);
        readIndex += Serialize<int>.ReadVec3(bytes, readIndex, out hairSetting.RenderSettings.WavinessAxis);
        readIndex += Serialize<int>.ReadAnimCurve(bytes, readIndex, out hairSetting.RenderSettings.InterpolationCurve);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.RenderSettings.Volume);
        //LOD
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.LODSettings.DensityMin);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.LODSettings.DensityMax);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.LODSettings.DetailMin);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.LODSettings.DetailMax);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.LODSettings.WidthMin);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.LODSettings.WidthMax);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.LODSettings.StartDistance);
        readIndex += Serialize<int>.ReadFloat(bytes, readIndex, out hairSetting.LODSettings.EndDistance);
    }

    /// <summary>
    /// Appends without checking for duplicates, so adding the same object twice registers it twice.
    /// </summary>
    public void AddCollider(GameObject colliderProvider) {
        if (hairSetting == null || !settingEffective) return;
        hairSetting.PhysicsSettings.ColliderProviders.Add(colliderProvider);
    }

    /// <summary>
    /// Removes only the first provider whose name matches and returns right away, so the index
    /// shift from RemoveAt never affects the loop.
    /// </summary>
    public void RemoveCollider(string gameName) {
        if (hairSetting == null || !settingEffective) return;
        List<GameObject> listColliders = hairSetting.PhysicsSettings.ColliderProviders;
        for(int i = 0; i < listColliders.Count; i++) {
            if (gameName == listColliders[i].name) {
                listColliders.RemoveAt(i);
                return;
            }
        }
    }
}
