/*
 * Renders texture-merge jobs offscreen: each job draws a background texture and then a set of
 * positioned, rotated and scaled decal quads into a target Texture2D or RenderTexture. EnqueueTask
 * only queues work. Update moves queued jobs into a processing list and builds a render proxy for
 * each, with its own orthographic camera, cloned materials and quad meshes. A static
 * Camera.onPostRender handler, hooked in Start, notices when a proxy's camera has rendered, draws
 * that proxy's scene and flags it done. A later Update then calls the job's callback and destroys
 * what the proxy created. Start must run before any proxy is built, because proxies clone its
 * template materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;


namespace HDAvatarEditer
{
    public class TextureMerger : MonoBehaviour
    {
        /// <summary>
        /// Intake queue filled by EnqueueTask; Update empties it each frame into _ProcessingTasks.
        /// </summary>
        public Queue<MergeTaskInfo> Tasks = new Queue<MergeTaskInfo>();
        /// <summary>
        /// Jobs whose proxies exist and are waiting to be drawn or retired; a job leaves this list
        /// only once its proxy is flagged done.
        /// </summary>
        public LinkedList<MergeTaskInfo> _ProcessingTasks = new LinkedList<MergeTaskInfo>();
        /// <summary>
        /// Proxies that OnPostRender scans; a proxy is added when its job gets one and removed when
        /// that job is retired.
        /// </summary>
        public LinkedList<RenderSceneProxy> _RenderingTask = new LinkedList<RenderSceneProxy>();
        /// <summary>
        /// These three are templates created in Start; each scene and item proxy works on its own
        /// clone, so keywords and textures set for one job don't carry over to another.
        /// </summary>
        private Shader DecalShader = null;
        private Material DecalMat = null;
        private Material BackgroundMat = null;
        private int TestIndex = 0;

        /// <summary>
        /// Gives every processing job that has no proxy yet a new one and registers that proxy for
        /// OnPostRender; jobs that already have a proxy are skipped, so jobs in flight are not
        /// rebuilt.
        /// </summary>
        public void SetupSceneProxies()
        {
            LinkedListNode<MergeTaskInfo> node = _ProcessingTasks.First;
            while (node != null)
            {
                MergeTaskInfo info = node.Value;
                if (info.proxy == null)
                {
                    RenderSceneProxy proxy = SetupSceneProxy(info);
                    // Cleared so the proxy isn't treated as rendered until its camera has gone
                    // through OnPostRender.
                    proxy.isDone = false;
                    info.proxy = proxy;
                    node.Value = info;
                    _RenderingTask.AddLast(proxy);
                }
                node = node.Next;
            }
        }
       
        /// <summary>
        /// Retires finished jobs first and only then admits new ones, so a job queued now gets its
        /// proxy in this call but is retired by a later Update, after its camera has rendered.
        /// </summary>
        public void Update()
        {
            
            if (_ProcessingTasks.Count > 0)
            {
                LinkedListNode<MergeTaskInfo> node = _ProcessingTasks.First;
                while (node != null)
                {
                    // Next is read before the node may be removed, so the walk continues past a
                    // retired job.
                    LinkedListNode<MergeTaskInfo> next = node.Next;
                    if (node == null) UnityEngine.Debug.Log($"task is null");
                    if (node.Value == null) UnityEngine.Debug.Log($"task.value is null");
                    if (node.Value.proxy == null) UnityEngine.Debug.Log($"task.value.proxy is null");
                    if (node.Value.proxy.isDone)
                    {
                        // The callback receives the original MergeTask, whose target texture now
                        // holds the merged result.
                        if (node.Value.callback != null) node.Value.callback(node.Value.task);

                        // Removing the proxy here stops OnPostRender from looking at it; the
                        // camera GameObject, the cloned background material and each item's mesh
                        // and material clone are then destroyed, because this merger created all
                        // of them.
                        _RenderingTask.Remove(node.Value.proxy);
                        _ProcessingTasks.Remove(node);
                        Destroy(node.Value.proxy.TargetCamera.gameObject);
                        Destroy(node.Value.proxy.DrawBackgroundMat);
                        foreach (RenderItemProxy item in node.Value.proxy.items)
                        {
                            Destroy(item.QuadMesh);
                            GameObject.Destroy(item.ItemMaterial);
                            // Only the reference to the caller's source texture is dropped; the
                            // texture itself isn't destroyed, as the merger doesn't own it.
                            item.TextureItem = null;
                        }
                        node.Value.Resetinfo();
                    }
                    node = next;
                }
            }
            if(Tasks.Count>0)
            {
                // Jobs are appended in the order EnqueueTask received them.
                foreach (MergeTaskInfo info in Tasks)
                {
                    _ProcessingTasks.AddLast(info);
                }
                Tasks.Clear();

                SetupSceneProxies();
            }
        }

        /// <summary>
        /// Subscribed to Camera.onPostRender in Start, so it runs after every camera renders;
        /// cameras without a TextureMergeTask are ignored. For a merge camera, each not-yet-done
        /// proxy that uses that camera is drawn and flagged done. Because it is static, it reaches
        /// the merger through the component's Merger property.
        /// </summary>
        private static void OnPostRender(Camera camera)
        {
            TextureMergeTask task = camera.gameObject.GetComponent<TextureMergeTask>();
            if (task == null) return;
            TextureMerger merger = task.Merger;

            LinkedListNode<RenderSceneProxy> proxyNode = merger._RenderingTask.First;
            while (proxyNode != null)
            {
                RenderSceneProxy proxy = proxyNode.Value;
                if (!proxy.isDone)
                {
                    if (proxy.TargetCamera == camera)
                    {
                        merger.RenderScene(proxy);
                        proxy.isDone = true;
                        proxyNode.Value = proxy;
                    }
                }
                proxyNode = proxyNode.Next;
            }
        }

        /// <summary>
        /// Builds one job's rendering state: a child GameObject with an orthographic camera sized
        /// so one world unit is one target pixel, a marker component pointing back to this merger,
        /// a clone of the background material, and one item proxy per source texture. Example: a
        /// 512×256 target gives orthographicSize 128 and aspect 2, so the view spans 512×256 units.
        /// </summary>
        public RenderSceneProxy SetupSceneProxy(MergeTaskInfo task)
        {
            RenderSceneProxy proxy = new RenderSceneProxy();
            //----setup camera for render this scene
            GameObject gameobject = new GameObject();
            gameobject.name = task.task.TargetTexture.name;
            gameobject.transform.parent = this.transform;
            proxy.TargetCamera = gameobject.AddComponent<Camera>();
            proxy.TargetCamera.orthographic = true;
            proxy.TargetCamera.cullingMask = 1 << 11;
            proxy.TargetCamera.orthographicSize = (task.task.TargetTexture.height) * 0.5f;
            proxy.TargetCamera.aspect =(float) task.task.TargetTexture.width / (float)task.task.TargetTexture.height;
            proxy.TargetCamera.clearFlags = CameraClearFlags.SolidColor;
            // A very low depth makes this camera render before cameras with a higher depth in the
            // same frame.
            proxy.TargetCamera.depth = -1000;

            // OnPostRender uses this component both to recognize merge cameras and to find this
            // merger.
            TextureMergeTask cb = gameobject.AddComponent<TextureMergeTask>();
            cb.Merger = this;

            proxy.Source = task.task.BackgroundTexture;
            proxy.TargetTexture = task.task.TargetTexture;
            proxy.DrawBackgroundMat = GameObject.Instantiate<Material>(BackgroundMat);
            proxy.DrawBackgroundMat.name = BackgroundMat.name;
            // Picks the background shader variant from isNormalTexture. SetupItemProxy sets the
            // same keywords on this material again for each item, so when there are items, the
            // last item's useLerp decides the variant that stays.
            if (task.task.isNormalTexture)
            {
                proxy.DrawBackgroundMat.EnableKeyword("NORMAL_TYPE");
                proxy.DrawBackgroundMat.DisableKeyword("OTHER_TYPE");
            }
            else
            {
                proxy.DrawBackgroundMat.EnableKeyword("OTHER_TYPE");
                proxy.DrawBackgroundMat.DisableKeyword("NORMAL_TYPE");
            }

            List<RenderItemProxy> itemlist = new List<RenderItemProxy>();
            // Items keep the order of SourceTextures, and RenderScene draws them in that order, so
            // later items are drawn after earlier ones.
            foreach (SourceTextureInfo item in task.task.SourceTextures)
            {
                RenderItemProxy itemproxy = SetupItemProxy(item, proxy);
                itemlist.Add(itemproxy);
            }

            proxy.items = itemlist.ToArray();

            task.proxy = proxy;
            return proxy;
        }

        /// <summary>
        /// Turns one source texture into a drawable quad. It gets a cloned decal material carrying
        /// the item's texture, tint and _TransVal, a quad mesh sized from item.size as fractions of
        /// the target, two UV channels, and a model matrix placing it at item.xy with rotation
        /// item.eular and uniform item.scale.
        /// </summary>
        public RenderItemProxy SetupItemProxy(SourceTextureInfo item, RenderSceneProxy OwnerSceneProxy)
        {
            RenderItemProxy itemproxy = new RenderItemProxy();
            itemproxy.TextureItem = item.sourcetexture;
            itemproxy.ItemMaterial = GameObject.Instantiate<Material>(DecalMat);
            itemproxy.ItemMaterial.mainTexture = itemproxy.TextureItem;
            itemproxy.QuadMesh = new Mesh();
            // With useLerp set, both this item's material and the scene's background material use
            // the NORMAL_TYPE variant; otherwise both use OTHER_TYPE. In both cases the item also
            // gets the scene's background texture as _BgTex.
            if (item.useLerp)
            {
                OwnerSceneProxy.DrawBackgroundMat.EnableKeyword("NORMAL_TYPE");
                OwnerSceneProxy.DrawBackgroundMat.DisableKeyword("OTHER_TYPE");
                itemproxy.ItemMaterial.SetTexture("_BgTex", OwnerSceneProxy.Source);
                itemproxy.ItemMaterial.EnableKeyword("NORMAL_TYPE");
                itemproxy.ItemMaterial.DisableKeyword("OTHER_TYPE");
                itemproxy.ItemMaterial.SetTexture("_MainTex", itemproxy.TextureItem);
            }
            else
            {
                OwnerSceneProxy.DrawBackgroundMat.EnableKeyword("OTHER_TYPE");
                OwnerSceneProxy.DrawBackgroundMat.DisableKeyword("NORMAL_TYPE");
                itemproxy.ItemMaterial.SetTexture("_BgTex", OwnerSceneProxy.Source);
                itemproxy.ItemMaterial.EnableKeyword("OTHER_TYPE");
                itemproxy.ItemMaterial.DisableKeyword("NORMAL_TYPE");
            }

            //------setup quad mesh(view space)
            Vector2 scale = new Vector2(item.size.x * OwnerSceneProxy.TargetCamera.orthographicSize * OwnerSceneProxy.TargetCamera.aspect * 2,
                                        item.size.y * OwnerSceneProxy.TargetCamera.orthographicSize * 2);
            // scale converts item.size from fractions of the target to world units:
            // orthographicSize*2 is the target height, and that times aspect is its width. So size
            // (0.25, 0.5) on a 512×256 target gives a 128×128 quad centered on the origin.
            List<Vector3> verts = new List<Vector3>();
            verts.Add(new Vector3(-0.5f * scale.x, -0.5f * scale.y, 0));
            verts.Add(new Vector3(0.5f * scale.x, -0.5f * scale.y, 0));
            verts.Add(new Vector3(0.5f * scale.x, 0.5f * scale.y, 0));
            verts.Add(new Vector3(-0.5f * scale.x, 0.5f * scale.y, 0));
            itemproxy.QuadMesh.SetVertices((List<Vector3>)verts);
            List<int> inds = new List<int>();
            // Corners are 0 bottom-left, 1 bottom-right, 2 top-right and 3 top-left; both
            // triangles list them with the same winding, so they face the same way.
            inds.Add(0);
            inds.Add(2);
            inds.Add(1);
            inds.Add(0);
            inds.Add(3);
            inds.Add(2);
            itemproxy.QuadMesh.SetIndices(inds.ToArray(), MeshTopology.Triangles, 0);
            List<Vector2> uvs = new List<Vector2>();
            // UV0 maps the source-texture rectangle that starts at item.uv and spans item.uvsize
            // corner for corner onto the quad.
            uvs.Add(new Vector2(item.uv.x, item.uv.y));
            uvs.Add(new Vector2(item.uv.x + item.uvsize.x, item.uv.y));
            uvs.Add(new Vector2(item.uv.x + item.uvsize.x, item.uv.y + item.uvsize.y));
            uvs.Add(new Vector2(item.uv.x, item.uv.y + item.uvsize.y));
            itemproxy.QuadMesh.SetUVs(0, uvs);

            // decalwidth and decalheight reduce to item.xy minus half of item.size, so UV1 holds
            // the quad's unrotated, unscaled footprint in 0..1 target coordinates. Example: xy
            // (0.75, 0.5) with size (0.25, 0.5) gives UV1 from (0.625, 0.25) to (0.875, 0.75).
            float decalwidth = (item.xy.x * 2 - item.size.x) / 2;
            float decalheight = (item.xy.y * 2 - item.size.y) / 2;
            List<Vector2> uvs1 = new List<Vector2>();
            uvs1.Add(new Vector2(decalwidth, decalheight));
            uvs1.Add(new Vector2(decalwidth + item.size.x, decalheight));
            uvs1.Add(new Vector2(decalwidth + item.size.x, decalheight + item.size.y));
            uvs1.Add(new Vector2(decalwidth, decalheight + item.size.y));
            itemproxy.QuadMesh.SetUVs(1, uvs1);
            //------setup final transform
            Camera cam = OwnerSceneProxy.TargetCamera;
            // world space
            Vector3 pos = new Vector3(
                (item.xy.x - 0.5f) * cam.orthographicSize * 2 * cam.aspect,
                (item.xy.y - 0.5f) * cam.orthographicSize * 2,
                1);
            // pos maps item.xy from 0..1 to world units, with 0.5 at the center: xy.x 0.75 on a
            // 512-wide target gives x = 128. The rotation is item.eular degrees about the z axis.
            // The stored matrix applies the camera's cameraToWorldMatrix first and this TRS
            // second, and it is captured once here, so later camera moves don't change it.
            Quaternion rot = Quaternion.AngleAxis(item.eular, Vector3.forward);
            Vector3 scl = Vector3.one * item.scale;
            //view space -> world space
            itemproxy.Transform = Matrix4x4.TRS(pos, rot, scl) * cam.cameraToWorldMatrix;

            itemproxy.ItemMaterial.SetFloat("_TransVal", item._TransVal);
            itemproxy.ItemMaterial.SetColor("_Color", item.AdditiveColor);

            return itemproxy;
        }
        // Start is called before the first frame update
        public void Start()
        {
            // Hooks the static handler that draws scenes; every later camera render passes through
            // it. The decal shader is found by name and the background shader is loaded from
            // Resources, and both materials only serve as templates that proxies clone.
            Camera.onPostRender += OnPostRender;
            DecalShader = Shader.Find("Unlit/TestTransparent");
            DecalMat = new Material(DecalShader);
            DecalMat.name = "DecalMat";

            Shader tempbackgroundshader = Resources.Load<Shader>("HDAvatarPlugin/Shader/DrawBackground");
            BackgroundMat = new Material(tempbackgroundshader);
            BackgroundMat.name = "BackgroundMat";
        }

        /// <summary>
        /// Only queues the job; nothing is built until the next Update. If a callback is given, it
        /// is called with this same MergeTask once the job has been drawn.
        /// </summary>
        public void EnqueueTask(MergeTask task, OnTaskFinish callback=null)
        {
            MergeTaskInfo info = new MergeTaskInfo();
            info.task = task;
            info.callback = callback;
            Tasks.Enqueue(info);
        }


        /// <summary>
        /// Runs inside the proxy camera's post-render: it clears the target to transparent black,
        /// draws the background across all of it, then draws each item quad in list order.
        /// </summary>
        private void RenderScene(RenderSceneProxy scene)
        {
            RenderTexture target = null;
            Type type = scene.TargetTexture.GetType();
            bool iORrender = true;
            // A Texture2D can't be a render target, so it is drawn through a temporary linear
            // (non-sRGB) ARGB32 RenderTexture; a RenderTexture target is drawn into directly and
            // needs no copy back.
            if (type == typeof(Texture2D))
            {
                target = new RenderTexture(new RenderTextureDescriptor(scene.TargetTexture.width, scene.TargetTexture.height, RenderTextureFormat.ARGB32) { sRGB=false});
                iORrender = false;
            }
            else if (type == typeof(RenderTexture))
            {
                target = scene.TargetTexture as RenderTexture;
                iORrender = true;
            }
            Graphics.SetRenderTarget(target);
            GL.Clear(true, true, new Color(0, 0, 0, 0));

            //draw background
            GL.PushMatrix();
            // Pixel coordinates for the background pass: bottom is the height and top is 0, so y
            // grows downward and the Rect (0, 0, w, h) covers the whole target.
            GL.LoadPixelMatrix(0, target.width, target.height, 0);
            Graphics.DrawTexture(new Rect(0, 0, target.width, target.height), scene.Source, scene.DrawBackgroundMat);
            // PopMatrix restores the camera's matrices before the items are drawn, so DrawMeshNow
            // projects the quads through the proxy camera.
            GL.PopMatrix();

            foreach (RenderItemProxy item in scene.items)
            {
                RenderItem(item);
            }
            // The temporary matches the target in size; its pixels are read back into the target
            // and applied, which also rebuilds the target's mip chain.
            if (!iORrender)
            {
                Texture2D targettex2d = scene.TargetTexture as Texture2D;
                RenderTexture.active = target;
                targettex2d.ReadPixels(new Rect(0, 0, target.width, target.height), 0, 0);
                targettex2d.Apply();
                UnityEngine.Object.Destroy(target);
            }

            // Resetting the render target afterwards keeps later rendering from going into the
            // merge target.
            Graphics.SetRenderTarget(null);
            target = null;
        }
        /// <summary>
        /// Binds the first pass of the item's cloned material and draws the quad at once with its
        /// stored model matrix; it relies on RenderScene having already set the target.
        /// </summary>
        private void RenderItem(RenderItemProxy item)
        {
            item.ItemMaterial.SetPass(0);
            Graphics.DrawMeshNow(item.QuadMesh, item.Transform);
        }
    }
}
