/*
 * Builds and places one decal quad in the decal camera's view and holds the material settings it
 * is drawn with. InitDecal creates the quad, maps the panel rectangle from DecalRenderData (pixels
 * in a resolution-sized square) into a -1..1 range, and stores those vertices as InitVertexes.
 * ChangeDecalTransform, MoveDecal and RotateDecal each start again from InitVertexes and write a
 * fresh vertex array, so each call replaces the previous placement instead of adding to it. The
 * colour, alpha, highlight and texture setters edit the renderer's first material, which is the
 * copy InitDecal made for this decal.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class DecalRender : MonoBehaviour
    {
        /// <summary>
        /// Chooses which texture of DecalRenderData InitDecal puts on the quad; Specu decals also
        /// ignore colour changes.
        /// </summary>
        public enum DECALTYPE
        {
            Decal = 0,     //DiffuseMap
            Specu = 1,
            Normal = 2,
            Gloss = 3,     //roughness map
            Depth = 4
        }
        public Mesh mesh;
        public Material mat;
        #region 属性值
        /// <summary>
        /// GH中面的宽度  
        /// </summary>
        public float DecalWidth { get; set; }
        /// <summary>
        /// GH中面的高度  
        /// </summary>
        public float DecalHeigth { get; set; }
        /// <summary>
        /// decal分辨率 4096
        /// </summary>
        public float DecalResolutionRadio { get; set; }     //think the camera size   
        /// <summary>
        /// 旋转轴 0,1,  默认为xy中心轴
        /// </summary>
        public Vector2 RotationPiovt
        {
            get; set;
        }
         /// <summary>
        /// Decal移位向量
        /// </summary>
        public Vector3 MoveDeltaPos { get; set; }
        /// <summary>
        /// decal缩放
        /// </summary>
        public Vector3 DecalScale { get; set; }
        /// <summary>
        /// 旋转欧拉角
        /// </summary>
        public Vector3 RotateElurAngle { get; set; }
        /// <summary>
        /// Decal的名字 直接渲染在相机前面的一个pagulamesh
        /// </summary>
        public string DecalName { get; set; }

        //for cs test
        public float width = 100;
        public float height = 100;
        /// <summary>
        /// Decal 3D 模型左下角 在面板上的初始位置，二维坐标【0,0 1,1】--默认面板分辨率为宽4096
        /// </summary>
        public Vector3 DecalOrginPos = new Vector3();
        //实例化出来
        public GameObject MeshObj = null;
        public MeshRenderer BGQuadRender = null;
        /// <summary>
        /// Becomes true once CaculateVertexesInClipsByOrginPos has stored InitVertexes; RotateDecal
        /// does nothing before that.
        /// </summary>
        private bool IsInitMesh = false;
        /// <summary>
        /// 贴图渲染器组件了
        /// </summary>
        private MeshRenderer MeshRender = null;
        private MeshFilter filter = null;
        public DECALTYPE DecalType;
        private Mesh DecalMesh;
        /// <summary>
        /// 初始顶点
        /// </summary>
        private Vector3[] InitVertexes;
        #endregion
        /// <summary>
        /// Builds a two-triangle quad from the width and height fields, with normals along -z and
        /// uvs 0..1, and also stores it in the public mesh field. The positions are replaced
        /// straight away by CaculateVertexesInClipsByOrginPos, while the triangles and uvs stay.
        /// </summary>
        private Mesh CreateMeshObj(string Objname)
        {
            mesh = new Mesh();
            Vector3[] vertices = new Vector3[4];
            vertices[0] = new Vector3(0, 0, 0);
            vertices[1] = new Vector3(width, 0, 0);
            vertices[2] = new Vector3(0, height, 0);
            vertices[3] = new Vector3(width, height, 0);
            int[] triangles = new int[6];
            triangles[0] = 0;
            triangles[1] = 2;
            triangles[2] = 1;
            triangles[3] = 2;
            triangles[4] = 3;
            triangles[5] = 1;
            Vector3[] normals = new Vector3[4];
            normals[0] = -Vector3.forward;
            normals[1] = -Vector3.forward;
            normals[2] = -Vector3.forward;
            normals[3] = -Vector3.forward;
            Vector2[] uv = new Vector2[4];
            uv[0] = new Vector2(0, 0);
            uv[1] = new Vector2(1, 0);
            uv[2] = new Vector2(0, 1);
            uv[3] = new Vector2(1, 1);
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.normals = normals;
            mesh.uv = uv;
            return mesh;
        }
        /// <summary>
        /// layer是指GH专用层
        /// </summary>
        /// <param name="data">Decal数据</param>
        public void InitDecal(DecalRenderData data)
        {
            DecalName = data.DecalName;
            //初始值
            MoveDeltaPos = Vector3.zero;
            DecalScale = Vector3.one;
            RotateElurAngle = Vector3.one;
            DecalOrginPos = data.DecalOrginPos;
            //重置一下orgin
            DecalOrginPos.x = Mathf.Clamp(data.DecalResolutionRadio - DecalOrginPos.x - data.DecalWidth, 0, data.DecalResolutionRadio);
            DecalResolutionRadio = data.DecalResolutionRadio;

            DecalWidth = data.DecalWidth;
            DecalHeigth = data.DecalHeigth;
            RotationPiovt = data.RotationPivot;
            //rotationpoint 永远是0.5,永远不让用户输入，保持0.5不动！！！！！！！！！！！
            RotationPiovt = new Vector2(0.5f, 0.5f);
            DecalMesh = CreateMeshObj(DecalName);
            if (MeshRender == null)
            {
                MeshRender = gameObject.AddComponent<MeshRenderer>();
            }
            if (filter == null)
            {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            filter.mesh = DecalMesh;
            Material[] mats = new Material[1];
            if (mat == null)
            {
                mat = new Material(Shader.Find("Unlit/DecalTextureShader"));
            }
            // Each decal gets its own material copy, so the setters below change this decal only.
            Material m = Instantiate(mat);//后面会修改具体参数的
            mats[0] = m;
            MeshRender.materials = mats;
            // Must follow the filter assignment: it overwrites DecalMesh's vertices and records
            // InitVertexes, which every later transform starts from.
            CaculateVertexesInClipsByOrginPos(ref DecalMesh);//转换完成，直接修改DecalMesh的vertexes
            //Texture param
            switch (data.decaltype)
            {
                case DECALTYPE.Decal:
                    SetDecalTexture(data.DecalMeshTex);
                    break;
                case DECALTYPE.Depth:
                    SetDecalTexture(data.DecalDepthTex);
                    break;
                case DECALTYPE.Gloss:
                    SetDecalTexture(data.DecalGlossTex);
                    break;
                case DECALTYPE.Normal:
                    SetDecalTexture(data.DecalNormalTex);
                    break;
                case DECALTYPE.Specu:
                    SetDecalTexture(data.DecalSpecularTex);
                    break;
            }            
            // DecalType is set before SetDecalColor because that method returns early for Specu.
            DecalType = data.decaltype;
            SetDecalColor(data.DecalColor);
            SetDecalAlpha(data.AlphaValue);
            SetHightlightColor(data.HightLightColorAtten);
        }
        public void DoRenderDecal(DecalRenderData data)
        {
            //一次性做下缩放-旋转-移动
            ChangeDecalTransform(data.DecalScale, data.RotateElurAngle, data.RotationPivot, data.MoveDeltaPos);
        }
        #region 旋转移动缩放【缩放和旋转时有疑问，如果是基于初始顶点坐标来做，那么移动的offset永远不变了，所有在】
        /// <summary>
        /// 矩阵方式实现，绕原点旋转 弧度值
        /// </summary>
        private Matrix4x4 GetRotationMatrixToDecal(Vector3 pos)
        {
            Matrix4x4 RotationMatrix = new Matrix4x4();

            // Only pos.x is used, in degrees, as a rotation about z. For example, 90 gives cos 0
            // and sin 1, so (1,0) maps to (0,1), a counter-clockwise turn in the x/y plane.
            float angle = pos.x / 180f * Mathf.PI;
            RotationMatrix.SetColumn(0, new Vector4(Mathf.Cos(angle), Mathf.Sin(angle), 0, 0));
            RotationMatrix.SetColumn(1, new Vector4(-Mathf.Sin(angle), Mathf.Cos(angle), 0, 0));
            RotationMatrix.SetColumn(2, new Vector4(0, 0, 1, 0));
            RotationMatrix.SetColumn(3, new Vector4(0, 0, 0, 1));
            return RotationMatrix;

        }
        private Matrix4x4 GetScaleMatrixTODecal(Vector3 DecalScale)
        {
            Matrix4x4 ScaleMatrix = new Matrix4x4();
            // Diagonal scale matrix; its x and y entries scale the quad within its plane.
            ScaleMatrix.SetColumn(0, new Vector4(DecalScale.x, 0, 0, 0));
            ScaleMatrix.SetColumn(1, new Vector4(0, DecalScale.y, 0, 0));
            ScaleMatrix.SetColumn(2, new Vector4(0, 0, DecalScale.y, 0));
            ScaleMatrix.SetColumn(3, new Vector4(0, 0, 0, 1));
            return ScaleMatrix;

        }
        /// <summary>
        /// w旋转以原点旋转，默认缩放也是以原点。
        /// 先移到原点，缩放-旋转-移回来
        /// </summary>
        /// 默认旋转中心为 0,1值，[0,0]-[1,1]
        /// <param name="Elurangle"></param>
        /// <param name="Pivot"></param>
        public void RotateDecal(Vector3 Elurangle, Vector2 Pivot)
        {
            // The Pivot argument is overwritten, so the rotation is always about the centre, the
            // midpoint of initial vertices 0 and 3, which sit at opposite corners.
            Pivot = new Vector2(0.5f, 0.5f);//不可变因素，先声明一个比较靠谱的点
            if (!IsInitMesh)
            {
                return;
            }
            // Works from InitVertexes, so any scale or move applied earlier is dropped and only
            // this rotation remains.
            Vector3[] initVertexes = InitVertexes;
            Vector3[] vertexcopy = new Vector3[initVertexes.Length];
            Vector3[] exitVertes = DecalMesh.vertices;
            Vector3 pivot = new Vector3();
            //找到pivot点
            if (Pivot == Vector2.zero)
            {
                pivot.x = initVertexes[0].x;
                pivot.y = initVertexes[0].y;
                pivot.z = vertexcopy[1].z;
            }
            else
            {
                pivot.x = Mathf.Lerp(initVertexes[0].x, initVertexes[3].x, Pivot.x);
                pivot.y = Mathf.Lerp(initVertexes[0].y, initVertexes[3].y, Pivot.y);
                pivot.z = vertexcopy[1].z;
            }
            //移动法ok
            Vector3[] destVertexes = new Vector3[initVertexes.Length];
            for (int i = 0; i < initVertexes.Length; i++)
            {
                Vector3 result = initVertexes[i];
                // Shift so the pivot is at the origin, rotate, then shift back; without the shifts
                // the quad would swing about (0,0) instead of about its centre.
                result = GetMoveMatrixTo(-pivot).MultiplyPoint(result);
                destVertexes[i] = result;
            }
            //旋转，OK
            Vector3[] ohrotation = new Vector3[initVertexes.Length];
            var RotaionMat = GetRotationMatrixToDecal(Elurangle);
            for (int i = 0; i < destVertexes.Length; i++)
            {
                Vector3 result = destVertexes[i];
                result = RotaionMat.MultiplyPoint(result);
                ohrotation[i] = result;
            }
            //移动回去，OK
            for (int i = 0; i < ohrotation.Length; i++)
            {
                Vector3 result = ohrotation[i];
                result = GetMoveMatrixTo(pivot).MultiplyPoint(result);
                vertexcopy[i] = result;
            }
            DecalMesh.vertices = vertexcopy;
            RotateElurAngle = Elurangle;
        }
        /// <summary>
        /// movepos 是世界坐标点  OK
        /// </summary>
        /// <param name="movepos"></param>
        public void MoveDecal(Vector3 movepos)
        {
            // Panel y is inverted when InitVertexes are built, so y is negated here to move the
            // quad the same way a larger panel y would.
            movepos.y = -movepos.y;
            var mat = GetMoveMatrixTo(movepos);
            // Translation only, from the initial vertices, so any scale or rotation set earlier is
            // lost.
            Vector3[] initVertexes = InitVertexes;//这个会变，先固定原始的
            Vector3[] MiddelVertes = new Vector3[initVertexes.Length];   //段
            for (int i = 0; i < MiddelVertes.Length; i++)
            {
                MiddelVertes[i] = mat.MultiplyPoint(initVertexes[i]);
            }
            DecalMesh.vertices = MiddelVertes;
            MoveDeltaPos = movepos;
        }
        /// <summary>
        /// scale --先移动到中心点位置，放下，再scale ,再旋转，再移动-看看行不行，应该没问题
        /// </summary>
        /// <param name="scale"></param>
        public void ChangeDecalTransform(Vector3 scale, Vector3 Elurangle, Vector2 RotationPivot, Vector3 MovePos)
        {
            // Rebuilds from InitVertexes in the order: shift centre to origin, scale, rotate,
            // shift back plus MovePos. Example: a point (0.25, 0.03) from the centre with scale
            // (2,2,1) and angle 90 becomes (0.5, 0.06), then (-0.06, 0.5), then centre plus that
            // plus MovePos.
            Vector3[] initVertexes = InitVertexes;
            Vector3[] vertexcopy = new Vector3[initVertexes.Length];
            Vector3 offset;
            // The centre is the midpoint of vertices 0 and 3, which are diagonal corners.
            offset.x = (initVertexes[0].x + initVertexes[3].x) / 2;
            offset.y = (initVertexes[0].y + initVertexes[3].y) / 2;
            offset.z = initVertexes[0].z;
            //移到中心点
            Vector3[] DestVertexes = new Vector3[initVertexes.Length];
            for (int i = 0; i < initVertexes.Length; i++)
            {
                Vector3 result = initVertexes[i];
                result = GetMoveMatrixTo(-offset).MultiplyPoint(result);
                DestVertexes[i] = result;
            }
            //缩放
            Vector3[] scaleVerte = new Vector3[initVertexes.Length];
            Matrix4x4 sMat = GetScaleMatrixTODecal(scale);
            for (int i = 0; i < DestVertexes.Length; i++)
            {
                scaleVerte[i] = sMat.MultiplyPoint(DestVertexes[i]);
            }
            //旋转
            Vector3[] ohrotation = new Vector3[initVertexes.Length];
            Matrix4x4 RotaionMat = GetRotationMatrixToDecal(Elurangle);
            for (int i = 0; i < DestVertexes.Length; i++)
            {
                Vector3 result = scaleVerte[i];
                result = RotaionMat.MultiplyPoint(scaleVerte[i]);
                ohrotation[i] = result;
            }
            // Same y inversion as in MoveDecal.
            MovePos.y = -MovePos.y;
            for (int i = 0; i < scaleVerte.Length; i++)
            {
                Vector3 result = ohrotation[i];
                vertexcopy[i] = GetMoveMatrixTo(offset + MovePos).MultiplyPoint(result);//世界坐标信息
            }
            DecalMesh.vertices = vertexcopy;
            // Only DecalScale is recorded here; RotateElurAngle and MoveDeltaPos keep their
            // previous values.
            DecalScale = scale;
        }
        #endregion
        /// <summary>
        /// 根据靠左下角的二维近似坐标来求出在camera内部应生成的顶点位置  
        /// </summary>
        /// <param name="mesh"></param>
        private void CaculateVertexesInClipsByOrginPos(ref Mesh mesh)
        {
            // Turns the panel rectangle into mesh positions: divide by the resolution for 0..1,
            // flip x and y with 1 - v, then map to -1..1 with v * 2 - 1, all at z = 1. Example
            // with resolution 4096, stored x 2972 and width 1024: vertex 1 goes 0.7256, then
            // 0.2744, then -0.451, and vertex 0 goes 0.9756, then 0.0244, then -0.951. The corner
            // labels below hold for the values before the flips.
            Vector3[] temppos = new Vector3[4];
            Vector3 OrinionPos = DecalOrginPos / DecalResolutionRadio; //0-1
            float width = DecalWidth / DecalResolutionRadio;
            float height = DecalHeigth / DecalResolutionRadio;
            //初始位置
            temppos[1].x = OrinionPos.x; temppos[1].y = OrinionPos.y; temppos[1].z = 1;  //左下角
            temppos[0].x = OrinionPos.x + width; temppos[0].y = OrinionPos.y; temppos[0].z = 1;  //右下角
            temppos[3].x = OrinionPos.x; temppos[3].y = OrinionPos.y + height; temppos[3].z = 1;  //左上角
            temppos[2].x = OrinionPos.x + width; temppos[2].y = OrinionPos.y + height; temppos[2].z = 1;  //右上角   
            //Vertexes  init  终点
            Vector3[] edit = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                Vector3 pos = temppos[i];
                pos.x = 1f - pos.x;//固定作法，测试证明的
                pos.y = 1f - pos.y;
                pos.x = pos.x * 2f - 1f;  // 0 - 1 ---> [-1,1]
                pos.y = pos.y * 2f - 1f;
                edit[i] = pos;
            }
            mesh.vertices = edit;
            IsInitMesh = true;   //表示Mesh 开始参与计算 是已经经过顶点优化的Mesh做的旋转移动
            // InitVertexes refers to the array just given to the mesh. Unity copies vertex data on
            // assignment, and the transform methods only read this array, so it keeps the initial
            // placement.
            InitVertexes = new Vector3[edit.Length];
            InitVertexes = edit;
        }
        /// <summary>
        /// 获取坐标点放置矩阵
        /// </summary>
        /// <param name="movePos"></param>
        /// <returns></returns>
        private Matrix4x4 GetMoveMatrixTo(Vector3 movePos)
        {
            // Translation matrix with movePos in the last column, so MultiplyPoint adds movePos to
            // a point.
            Matrix4x4 RotationMatrix = new Matrix4x4();
            float angle = RotateElurAngle.x / 180f * Mathf.PI;
            RotationMatrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            RotationMatrix.SetColumn(1, new Vector4(0, 1, 0, 0));
            RotationMatrix.SetColumn(2, new Vector4(0, 0, 1, 0));
            RotationMatrix.SetColumn(3, new Vector4(movePos.x, movePos.y, movePos.z, 1));
            return RotationMatrix;
        }
        public void SetDecalColor(Color color)
        {
            // Specu decals keep their colour. The renderer is fetched on demand in case InitDecal
            // has not set it on this instance.
            if (DecalType == DECALTYPE.Specu)    //高光不改变颜色
            {
                return;
            }
            if (MeshRender == null)
            {
                MeshRender = gameObject.GetComponent<MeshRenderer>();
            }
            Material[] mats = MeshRender.sharedMaterials;
            Material mat = mats[0];
            mat.SetColor("_Color", color);
        }
        /// <summary>
        /// Writes _AlphaValue on the decal's own material copy, fetching the renderer first if
        /// needed, as the colour setter does.
        /// </summary>
        public void SetDecalAlpha(float alpha)
        {
            if (MeshRender == null)
            {
                MeshRender = gameObject.GetComponent<MeshRenderer>();
            }
            Material[] mats = MeshRender.sharedMaterials;
            Material mat = mats[0];
            mat.SetFloat("_AlphaValue", alpha);
        }
        public void SetHightlightColor(float hightlightColor)
        {
            if (MeshRender == null)
            {
                MeshRender = gameObject.GetComponent<MeshRenderer>();
            }
            Material[] mats = MeshRender.sharedMaterials;
            Material mat = mats[0];
            mat.SetFloat("_HighLightAtten", hightlightColor);
        }
        //默认的tex是白色图片,不是null ,因此如果这里没有做条件判断的话，那么就出现白色图片了。
        public void SetDecalTexture(Texture2D tex)
        {
            if (tex == null)
                return;
            MeshRenderer render = this.GetComponent<MeshRenderer>();
            Material[] mats = render.sharedMaterials;
            Material mat = mats[0];
            mat.SetTexture("_MainTex", tex);
        }
        /// <summary>
        /// Same pattern as SetDecalTexture, but for _HighLightTex; a null texture leaves the
        /// material unchanged.
        /// </summary>
        public void SetDecalSpecularTex(Texture2D tex)
        {
            if (tex == null)
            {
                return;
            }
            MeshRenderer render = this.GetComponent<MeshRenderer>();
            Material[] mats = render.sharedMaterials;
            Material mat = mats[0];
            mat.SetTexture("_HighLightTex", tex);
        }
        public void ClearDecalMesh()
        {
            // Destroys the generated quad mesh, which the mesh field also references; the
            // GameObject and its material copy stay.
            if (DecalMesh != null)
            {
                Destroy(DecalMesh);
            }
        }
    }
}
