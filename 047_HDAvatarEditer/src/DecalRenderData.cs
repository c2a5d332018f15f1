/*
 * Plain data describing one decal for DecalRender and the decal camera: its name, one texture per
 * channel, panel placement in pixels, transform, colour, alpha, highlight attenuation and the
 * channel it draws into. The defaults describe a 1024 x 128 rectangle in a 4096 panel with unit
 * scale and opaque white. CopyData overwrites this instance from another one.
 */
using UnityEngine;
namespace HDAvatarEditer
{
    public class DecalRenderData
    {
        /// <summary>
        /// 贴图名字
        /// </summary>
        public string DecalName = "";
        /// <summary>
        /// Decal的贴图及其路径
        /// </summary>
        public UnityEngine.Texture2D DecalMeshTex;
        public string DecalMeshTexPath;
        public UnityEngine.Texture2D DecalSpecularTex;
        public string DecalSpecularTexPath;
        public UnityEngine.Texture2D DecalOldTex;
        public string DecalOldTexPath;
        public UnityEngine.Texture2D DecalNormalTex;
        public string DecalNormalTexPath;
       
        
        /// <summary>
        /// DecalRender applies this texture only when decaltype is Gloss, and the depth texture
        /// below only when it is Depth.
        /// </summary>
        public UnityEngine.Texture2D DecalGlossTex;
        public UnityEngine.Texture2D DecalDepthTex;
        /// <summary>
        /// 相对位移
        /// </summary>
        public Vector3 MoveDeltaPos = new Vector3();
        /// <summary>
        /// decal缩放 
        /// </summary>
        public Vector3 DecalScale = new Vector3(1, 1, 1);
        /// <summary>
        /// 旋转欧拉角
        /// </summary>
        public Vector3 RotateElurAngle = new Vector3();
        /// <summary>
        /// GH面板初始位置
        /// </summary>
        public Vector3 DecalOrginPos = new Vector3();
        /// <summary>
        /// decal宽度
        /// </summary>
        public float DecalWidth = 1024f;
        /// <summary>
        /// decal高度
        /// </summary>
        public float DecalHeigth = 128f;
        /// <summary>
        /// decal分辨率倍数
        /// </summary>
        public float DecalResolutionRadio = 4096f;
        /// <summary>
        /// 颜色值
        /// </summary>
        public Color DecalColor = new Color(1f, 1f, 1f, 1f);
        /// <summary>
        /// Alpha值域
        /// </summary>
        public float AlphaValue = 1;
        /// <summary>
        /// 高光衰减值
        /// </summary>
        public float HightLightColorAtten = 0;
        /// <summary>
        /// 旋转中心
        /// </summary>
        public UnityEngine.Vector2 RotationPivot = new Vector2();
        public int Layer;
        /// <summary>
        /// Selects which texture field DecalRender.InitDecal applies; the other textures are not
        /// used for that decal.
        /// </summary>
        public DecalRender.DECALTYPE decaltype;       

        /// <summary>
        /// Field-by-field copy in which textures are shared references, while the Vector3, Vector2
        /// and Color values are copied because they are structs. The path strings are not copied
        /// and keep this instance's values.
        /// </summary>
        public void CopyData(DecalRenderData data)
        {
            this.DecalName = data.DecalName;
            this.decaltype = data.decaltype;
            this.DecalMeshTex = data.DecalMeshTex;
            this.DecalSpecularTex = data.DecalSpecularTex;
            this.HightLightColorAtten = data.HightLightColorAtten;
            this.DecalOldTex = data.DecalOldTex;
            this.DecalNormalTex = data.DecalNormalTex;
            this.DecalOrginPos = data.DecalOrginPos;
            this.DecalHeigth = data.DecalHeigth;
            this.MoveDeltaPos = data.MoveDeltaPos;
            this.DecalScale = data.DecalScale;
            this.RotateElurAngle = data.RotateElurAngle;
            this.DecalResolutionRadio = data.DecalResolutionRadio;
            this.DecalColor = data.DecalColor;
            this.AlphaValue = data.AlphaValue;
            this.DecalWidth = data.DecalWidth;
            this.RotationPivot = data.RotationPivot;
            this.Layer = data.Layer;
            this.DecalDepthTex = data.DecalDepthTex;
            this.DecalGlossTex =    data.DecalGlossTex;
        }
    }
}
