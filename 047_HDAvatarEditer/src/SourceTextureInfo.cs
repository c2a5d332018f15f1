/*
 * Data for merging textures. A MergeTask names a background, a target and source layers with
 * placement, UV, rotation, scale, colour and lerp fields. MergeTaskInfo pairs a task with a render
 * proxy and a callback, and can drop its texture references. RenderSceneProxy and RenderItemProxy
 * group a camera, textures and materials with per-item quad meshes and matrices.
 */
using UnityEngine;


namespace HDAvatarEditer
{
    public class SetDecalCameraInfo:MonoBehaviour
    {
    }

    public class SourceTextureInfo
    {
        public Vector2 xy = Vector2.zero;
        public Vector2 size = Vector2.one;
        public Vector2 uv = Vector2.zero;
        public Vector2 uvsize = Vector2.one;
        public float eular = 0f;
        public float scale = 1f;

        public float _TransVal = 1f;
        
        public Color  AdditiveColor = Color.white;

        public Texture sourcetexture = null;
        public bool useLerp = false;

        /// <summary>
        /// Clears only the texture reference; placement, colour and flags keep their values.
        /// </summary>
        public void ResetInfo()
        {
            sourcetexture = null;
            
        }
    }

    public class MergeTask
    {
       public Texture BackgroundTexture;
       public SourceTextureInfo[] SourceTextures;
       public Texture TargetTexture;
       public bool isNormalTexture;
    }


    public class MergeTaskInfo
    {
        public MergeTask task;
        public RenderSceneProxy proxy;
        public OnTaskFinish callback;

        /// <summary>
        /// Needs task to be non-null. Clears each non-null layer's texture, then drops the task's
        /// array and texture references; proxy and callback are left unchanged.
        /// </summary>
        public void Resetinfo()
        {
            if (task.SourceTextures != null)
            {
                foreach (var item in task.SourceTextures)
                {
                    if (item == null)
                        continue;
                    item.ResetInfo();
                }
            }
                
            task.SourceTextures = null;
            task.TargetTexture = null;
            task.BackgroundTexture = null;
        }
    }

    public class RenderSceneProxy
    {
        public bool isDone;
        public Camera TargetCamera;
        public Texture Source;
        public Texture TargetTexture;
        public Material DrawBackgroundMat;
        /// <summary>
        /// One entry per drawn item, each with its own texture, material, quad mesh and matrix.
        /// </summary>
        public RenderItemProxy[] items;
    }

   
    public class RenderItemProxy
    {
        public Texture TextureItem;
        public Material ItemMaterial;
        public Mesh QuadMesh;
        public Matrix4x4 Transform;
    }

}
