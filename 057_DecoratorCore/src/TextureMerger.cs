/*
 * Composites a background texture and a set of decal quads into a target texture, using one
 * offscreen camera per task. EnqueueTask queues a MergeTask. The next Update moves queued tasks
 * into processing and builds a RenderSceneProxy for each one. That proxy creates a camera object
 * under the merger with a TextureMergeTask marker, plus one RenderItemProxy per source entry, each
 * holding a quad mesh, a material and a matrix. When such a camera renders, the static
 * Camera.onPostRender handler draws the background and the quads into the target and marks the
 * proxy done. A later Update then runs the callback, destroys the camera, materials and meshes,
 * and clears the task's references.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System;

namespace DecoratorCore
{
    public delegate void OnTaskFinish(MergeTask task);
    /// <summary>
    /// Marker component: OnPostRender ignores cameras that lack it and uses its Merger to reach the
    /// proxy list.
    /// </summary>
    public class TextureMergeTask : MonoBehaviour
    {
        public TextureMerger Merger {
            get;
            set;
        }
    }

    public class SourceTextureInfo
    {
        /// <summary>
        /// xy is the centre in target UV space (0 to 1); size is a fraction of the target; uv and
        /// uvsize pick the source rectangle; eular is in degrees; scale is multiplied by 0.1 when
        /// drawn; flip holds ±1 UV multipliers.
        /// </summary>
        public Vector2  xy       = Vector2.zero;
        public Vector2  size     = Vector2.one;
        public Vector2  uv       = Vector2.zero;
        public Vector2  uvsize   = Vector2.one;
        public float    eular    = 0;
        public Vector3  scale    = new Vector3(1, 1, 1);
        public float    _TransVal = 1.0f;
        public Color    AdditiveColor = Color.white;
        public Texture  sourcetexture = null;
        public bool     useLerp = false;
        public Vector2  flip = new Vector2(1,1);

        public void ResetInfo()
        {
        }
    }

    public class MergeTask
    {
        public Texture BackgroundTexture;
        public SourceTextureInfo[] SourceTextures;
        public Texture TargetTexture;
        public bool isNormalTexture;
    }

    /// <summary>
    /// Resetinfo runs after the callback and nulls the caller's own MergeTask fields, so a callback
    /// must read TargetTexture before it returns.
    /// </summary>
    public class MergeTaskInfo
    {
        public MergeTask task;
        public RenderSceneProxy proxy;        
        public OnTaskFinish callback;

        public void Resetinfo()
        {
            if(task.SourceTextures != null)
            {
                foreach (SourceTextureInfo i in task.SourceTextures)
                {
                    if (i == null)
                    { continue; }

                    i.ResetInfo();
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
        public RenderItemProxy[] items;
        public RenderSceneProxy(MergeTaskInfo task, Material BackgroundMat, Material DecalMat, TextureMerger parent)
        {
            //create handle
            var go = new GameObject();
            // The camera object carries the target texture's name and is parented to the merger,
            // so destroying the merger also removes any cameras still pending.
            go.name = task.task.TargetTexture.name;
            go.transform.parent = parent.transform;

            //create render cam
            TargetCamera = go.AddComponent<Camera>();
            TargetCamera.orthographic = true;
            // The merged image is drawn in OnPostRender; the camera's own pass only triggers it.
            TargetCamera.cullingMask = 1 << 11;
            // A half-height equal to half the pixel height, with a width/height aspect, makes the
            // view span the target in pixels: 2048×1024 gives size 512, aspect 2 and a 2048×1024
            // view.
            TargetCamera.orthographicSize = task.task.TargetTexture.height * 0.5f;
            TargetCamera.aspect = (float)task.task.TargetTexture.width / task.task.TargetTexture.height;
            TargetCamera.clearFlags = CameraClearFlags.Color;
            TargetCamera.depth = -1000; // should be low enough
            TargetCamera.nearClipPlane = 0.0f; //do not clip anything

            //all cameras need a texture merge task to actually execute the image merging
            var mergeTask = go.AddComponent<TextureMergeTask>();
            // OnPostRender is static, so the marker carries the merger it must search.
            mergeTask.Merger = parent;


            Source = task.task.BackgroundTexture;
            TargetTexture = task.task.TargetTexture;
            // This copy lets keywords change per task without touching the shared BackgroundMat,
            // and Update destroys it when the task finishes.
            DrawBackgroundMat = GameObject.Instantiate(BackgroundMat);
            DrawBackgroundMat.name = BackgroundMat.name;
            // Each RenderItemProxy sets these keywords again from its own useLerp, so when items
            // exist the last item decides the background keywords.
            if (task.task.isNormalTexture)
            {
                DrawBackgroundMat.EnableKeyword("NORMAL_TYPE");
                DrawBackgroundMat.DisableKeyword("OTHER_TYPE");
            }
            else
            {
                DrawBackgroundMat.EnableKeyword("OTHER_TYPE");
                DrawBackgroundMat.DisableKeyword("NORMAL_TYPE");
            }

            List<RenderItemProxy> list = new List<RenderItemProxy>();
            // SourceTextures must be non-null, and each entry is dereferenced by RenderItemProxy.
            foreach (var ImageItem in task.task.SourceTextures)
            {
                RenderItemProxy renderItemProxy = new RenderItemProxy(ImageItem, this , DecalMat);
                list.Add(renderItemProxy);
            }
            items = list.ToArray();

            // Links the proxy back to its task; SetupSceneProxies assigns the same value again.
            task.proxy = this;
        }
    }

    public class RenderItemProxy
    {
        public Texture TextureItem;
        public Material ItemMaterial;
        public Mesh QuadMesh;
        public Matrix4x4 Transform;
        public RenderSceneProxy ownerSceneProxy;
        public GameObject MeshGO;

        public RenderItemProxy(SourceTextureInfo item,RenderSceneProxy OwnerSceneProxy,Material DecalMat)
        {
            //create material for this item, stick the item texture on it
            TextureItem = item.sourcetexture;
            // A material instance per item keeps each item's texture, alpha and colour separate,
            // and Update destroys it after the task.
            ItemMaterial = GameObject.Instantiate(DecalMat);
            ItemMaterial.mainTexture = TextureItem;

            QuadMesh = new Mesh();
            ownerSceneProxy = OwnerSceneProxy;

            // useLerp switches both the background material and this item's material to the
            // NORMAL_TYPE keyword; otherwise both use OTHER_TYPE.
            if (item.useLerp)
            {
                ownerSceneProxy.DrawBackgroundMat.EnableKeyword("NORMAL_TYPE");
                ownerSceneProxy.DrawBackgroundMat.DisableKeyword("OTHER_TYPE");
                //SourceTextureInfo ---> useLerp Only For Normal Map
                ItemMaterial.SetTexture("_BgTex", ownerSceneProxy.Source);
                ItemMaterial.EnableKeyword("NORMAL_TYPE");
                ItemMaterial.DisableKeyword("OTHER_TYPE");
                ItemMaterial.SetTexture("_MainTex", TextureItem);
            }
            else
            {
                ownerSceneProxy.DrawBackgroundMat.EnableKeyword("OTHER_TYPE");
                ownerSceneProxy.DrawBackgroundMat.DisableKeyword("NORMAL_TYPE");
                ItemMaterial.SetTexture("_BgTex", ownerSceneProxy.Source);
                ItemMaterial.EnableKeyword("OTHER_TYPE");
                ItemMaterial.DisableKeyword("NORMAL_TYPE");
            }

            //create the item mesh
            var size = new Vector2(item.size.x *ownerSceneProxy.TargetCamera.orthographicSize * ownerSceneProxy.TargetCamera.aspect * 2, item.size.y * OwnerSceneProxy.TargetCamera.orthographicSize * 2);
            // size is the full view size times item.size, so a 2048 target with size (1, 1) gives
            // a 2048×2048 quad centred on the origin.
            List<Vector3> vertices = new List<Vector3>();
            vertices.Add(new Vector3(-0.5f * size.x, -0.5f * size.y, 0.0f));
            vertices.Add(new Vector3(0.5f * size.x, -0.5f * size.y, 0.0f));
            vertices.Add(new Vector3(0.5f * size.x,  0.5f * size.y, 0.0f));
            vertices.Add(new Vector3(-0.5f * size.x, 0.5f * size.y, 0.0f));
            QuadMesh.SetVertices(vertices);
            List<int> indices = new List<int>();
            // Two triangles, (0, 2, 1) and (0, 3, 2), cover the quad.
            indices.Add(0);
            indices.Add(2);
            indices.Add(1);
            indices.Add(0);
            indices.Add(3);
            indices.Add(2);
            QuadMesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);

            List<Vector2> uvs = new List<Vector2>();
            // Corner UVs are multiplied by flip, so x = −1 maps u from 0..1 to 0..−1, and what is
            // sampled then depends on the source texture's wrap mode.
            uvs.Add(MirrorVector(item.uv.x, item.uv.y,item.flip));
            uvs.Add(MirrorVector(item.uv.x + item.uvsize.x, item.uv.y,item.flip));
            uvs.Add(MirrorVector(item.uv.x + item.uvsize.x, item.uv.y + item.uvsize.y ,item.flip));
            uvs.Add(MirrorVector(item.uv.x, item.uv.y + item.uvsize.y ,item.flip));

            QuadMesh.SetUVs(0, uvs);

            // The second UV set places the quad over the background in target UV space, over the
            // extent the quad is drawn at (size times scale times 0.1, see below). This is xy
            // minus half of that extent, so xy 0.5 with size 1 and scale 1 gives 0.45.
            Vector2 drawnSize = new Vector2(item.size.x * item.scale.x * 0.1f, item.size.y * item.scale.y * 0.1f);
            float x = (item.xy.x * 2 - drawnSize.x) / 2;
            float y = (item.xy.y * 2 - drawnSize.y) / 2;
            List<Vector2> uvs2 = new List<Vector2>();
            uvs2.Add(new Vector2(x, y));
            uvs2.Add(new Vector2(x + drawnSize.x, y));
            uvs2.Add(new Vector2(x + drawnSize.x, y + drawnSize.y));
            uvs2.Add(new Vector2(x, y + drawnSize.y));
            QuadMesh.SetUVs(1, uvs2);

            //calculate the transform matrix
            Camera cam = ownerSceneProxy.TargetCamera;
            // Maps xy from 0..1 to view coordinates centred on zero: xy (0.75, 0.5) on a 2048-wide
            // target gives x = 0.25 × 1024 × 2 = 512 and y = 0, at z = 1 in front of the camera.
            var position = new Vector3((item.xy.x - 0.5f) * cam.orthographicSize *2 * cam.aspect, (item.xy.y - 0.5f) * cam.orthographicSize*2, 1.0f);
            // A scale of 1 draws the quad at one tenth of its size; the second UV set above covers
            // the same extent.
            var scale = item.scale * 0.1f; //size of stickers
            var Rotation = Quaternion.AngleAxis(item.eular , new Vector3(0, 0, 1));

            //scale, rotate, then translate
            Transform = Matrix4x4.TRS(position, Rotation, scale) * cam.cameraToWorldMatrix; 

            // Alpha and additive colour are handed to the decal shader's _TransVal and _Color
            // properties.
            ItemMaterial.SetFloat("_TransVal", item._TransVal);
            ItemMaterial.SetColor("_Color", item.AdditiveColor);
        }

        private Vector2 MirrorVector(float x, float y, Vector2 Mirror)
        {
            // Component-wise product: (0.2, 0.3) with flip (−1, 1) gives (−0.2, 0.3).
            return new Vector2(x * Mirror.x, y * Mirror.y);
        }
    }

    public class TextureMerger : MonoBehaviour
    {
        /// <summary>
        /// Tasks holds work from EnqueueTask; _ProcessingTasks holds work that has proxies;
        /// _RenderingTask holds the proxies that OnPostRender scans.
        /// </summary>
        Queue<MergeTaskInfo> Tasks = new Queue<MergeTaskInfo>();
        LinkedList<MergeTaskInfo> _ProcessingTasks = new LinkedList<MergeTaskInfo>();
        LinkedList<RenderSceneProxy> _RenderingTask = new LinkedList<RenderSceneProxy>();

        Shader DecalShader = null;
        Material DecalMat = null;
        Material BackgroundMat = null;

        private bool bInit = false;
        private void SetupSceneProxies()
        {
            // Builds a proxy only for tasks that lack one, so repeated calls do not create extra
            // cameras.
            LinkedListNode<MergeTaskInfo> node = _ProcessingTasks.First;
            while (node != null)
            {
                MergeTaskInfo task = node.Value;
                if (task.proxy == null)
                {
                    var proxy = new RenderSceneProxy(task , BackgroundMat , DecalMat , this);
                    proxy.isDone = false;
                    task.proxy = proxy;
                    node.Value = task;
                    _RenderingTask.AddLast(proxy);
                }
                node = node.Next;
            }
        }

        private void Update()
        {
            // Finished tasks are completed first, then newly queued ones are moved over and given
            // proxies in the same frame.
            if(_ProcessingTasks.Count != 0)
            {
                for (LinkedListNode<MergeTaskInfo> node = _ProcessingTasks.First; node != null; node = node.Next)
                {
                    if (node == null)
                    {
                        Debug.Log("task is null");
                    }
                    if (node.Value == null)
                    {
                        Debug.Log("task.value is null");
                    }
                    if (node.Value.proxy == null)
                    {
                        Debug.Log("task.value.proxy is null");
                    }
                    if (node.Value.proxy.isDone)
                    {
                        // The camera is disabled at once, because Destroy takes effect later and
                        // the camera could otherwise render again.
                        node.Value.proxy.TargetCamera.enabled = false;
                        if (node.Value.callback != null)
                            node.Value.callback(node.Value.task);
                        _RenderingTask.Remove(node.Value.proxy);
                        _ProcessingTasks.Remove(node);
                        GameObject.Destroy(node.Value.proxy.TargetCamera.gameObject);
                        GameObject.Destroy(node.Value.proxy.DrawBackgroundMat);

                        foreach(var i in node.Value.proxy.items)
                        {
                            GameObject.Destroy(i.QuadMesh);
                            GameObject.Destroy(i.ItemMaterial);
                            i.TextureItem = null;
                        }
                        // Runs after the callback, so the callback still sees the task's textures.
                        node.Value.Resetinfo();
                    }
                }
            }
            if (Tasks.Count == 0)
                return;
            foreach (var task in Tasks)
                _ProcessingTasks.AddLast(task);
            Tasks.Clear();

            SetupSceneProxies();
        }

        public void Init()
        {
            // Init is idempotent per merger; each initialised merger adds the static handler once,
            // and the isDone check in OnPostRender keeps a proxy from being drawn twice.
            if (bInit)
                return;

            Camera.onPostRender += OnPostRender;

            // Both shaders are loaded from a Resources folder by path.
            DecalShader = Resources.Load<Shader>("DecalPainter/TestTransparent");
            DecalMat = new Material(DecalShader);
            DecalMat.name = "DecalMat";

            Shader BackgroundMatShader = Resources.Load<Shader>("DecalPainter/DrawBackground");
            BackgroundMat = new Material(BackgroundMatShader);
            BackgroundMat.name = "BackgroundMat";

            bInit = true;
        }

        //Data Finalize
        private static void OnPostRender(Camera camera)
        {
            // The handler fires for every rendering camera, so cameras without the marker are
            // skipped straight away.
            TextureMergeTask task = camera.GetComponent<TextureMergeTask>();
            if (task == null)
                return;

            TextureMerger merger = task.Merger;

            for (LinkedListNode<RenderSceneProxy> node = merger._RenderingTask.First; node != null; node = node.Next)
            {
                RenderSceneProxy renderSceneProxy = node.Value;

                // Only this camera's proxy is drawn, and only once.
                if (renderSceneProxy.isDone == false && renderSceneProxy.TargetCamera == camera)
                {
                    merger.RenderScene(renderSceneProxy, camera);
                    renderSceneProxy.isDone = true;

                    node.Value = renderSceneProxy;

                    camera.targetTexture = null;
                }
            }
        }

        public void EnqueueTask(MergeTask task, OnTaskFinish callback = null)
        {
            // Init is run on demand; the task is not processed before the merger's next Update, so
            // the component must be active.
            if(!bInit)
            {
                Debug.Log("You Should Init The TexMerger before You Use it!");
                Init();
            }

            MergeTaskInfo NewTask = new MergeTaskInfo();
            NewTask.task = task;
            NewTask.callback = callback;

            Tasks.Enqueue(NewTask);
        }

        private void RenderScene(RenderSceneProxy scene, Camera cam)
        {
            RenderTexture oldRt = null;
            // Subclasses of Texture2D or RenderTexture match their base type's branch.
            Type TargetTextureType = scene.TargetTexture.GetType();
            // A Texture2D target is drawn into a temporary render texture and copied across; a
            // RenderTexture target is drawn into directly.
            bool isRenderToRenderTexture = true;

            if (scene.TargetTexture is Texture2D)
            {
                // The temporary texture matches the target's size, in ARGB32 without sRGB, and
                // CopyTexture below needs a compatible size and format.
                oldRt = new RenderTexture(new RenderTextureDescriptor(scene.TargetTexture.width, scene.TargetTexture.height , RenderTextureFormat.ARGB32) { sRGB = false });
                isRenderToRenderTexture = false;
            }
            else if(scene.TargetTexture is RenderTexture)
            {
                oldRt = (scene.TargetTexture as RenderTexture);
                isRenderToRenderTexture = true;
            }

            Graphics.SetRenderTarget(oldRt);

            //Clear background with blank color
            GL.Clear(true, true, new Color(0, 0, 0, 0));

            GL.PushMatrix();
            // A pixel matrix with the origin at the top left makes the background rectangle cover
            // the whole target.
            GL.LoadPixelMatrix(0, oldRt.width, oldRt.height, 0);
            // The background material's keywords apply while the source is drawn.
            Graphics.DrawTexture(new Rect(0, 0, oldRt.width, oldRt.height), scene.Source, scene.DrawBackgroundMat);

            GL.PopMatrix();

            // Items are drawn after the background and in array order, so later entries cover
            // earlier ones.
            foreach (var item in scene.items)
                RenderItem(item);

            if (!isRenderToRenderTexture)
            {
                Graphics.CopyTexture(oldRt, scene.TargetTexture);
                // The temporary texture is destroyed once its content has been copied into the
                // Texture2D.
                GameObject.Destroy(oldRt);
            }

            // Resets the render target so later rendering is not drawn into the target.
            Graphics.SetRenderTarget(null);
            oldRt = null;
        }

        private void RenderItem(RenderItemProxy item)
        {
            // Binds the material's first pass, which DrawMeshNow uses together with the item
            // matrix.
            item.ItemMaterial.SetPass(0);
            Graphics.DrawMeshNow(item.QuadMesh, item.Transform);
        }

        private void OnDestroy()
        {
            // Removes one registration of the static handler added by Init.
            Camera.onPostRender -= OnPostRender;
        }
    }
}
