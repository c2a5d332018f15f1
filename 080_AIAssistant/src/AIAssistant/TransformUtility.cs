/*
 * Static Unity helpers for scene objects. They set a layer across a hierarchy, fit a box or
 * capsule collider to the renderers beneath an object, get or add components, find descendants by
 * name, and swap materials or shaders on a renderer. IsCursorOverPlayer raycasts from the role
 * camera against the role layer and uses GetCharacterRoot to climb from the hit object to the top
 * of its role-layer chain. Three static fields cache the last cursor test, so every call to that
 * method reads and overwrites state shared across the program.
 */
using System;
using System.Linq;
using UnityEngine;

namespace AIAssistant
{
    public class TransformUtility
    {
        /// <summary>
        /// Cache of the last IsCursorOverPlayer call: the frame number, the screen point and the
        /// character found. Further calls in the same frame within 0.1 pixels of that point reuse
        /// it instead of raycasting again.
        /// </summary>
        static int _clickFrame = 0;
        static Vector2 _clickPoint = Vector2.zero;
        static CharacterEx _clickCharacter;
        /// <summary>
        /// Depth-first walk that sets the layer on the target and, unless onlyTarget is true, on
        /// every descendant. A null target does nothing.
        /// </summary>
        public static void SetLayer(Transform target, int layerId, bool onlyTarget = false)
        {
            if (target != null)
            {
                target.gameObject.layer = layerId;

                if (onlyTarget)
                {
                    return;
                }

                for (int i = 0; i < target.childCount; i++)
                {
                    SetLayer(target.GetChild(i), layerId, onlyTarget);
                }
            }
        }

        /// <summary>
        /// The object is detached from its parent and reset to identity so that the world-space
        /// renderer bounds are measured in its own frame. Then it is put back. With a scaled parent
        /// still attached, identity local values would not give identity in world space. A
        /// ColliderType other than Box or Capsule adds nothing and returns null.
        /// </summary>
        public static Collider AddCollider2GObjRecursive(GameObject gobj, ColliderType type)
        {
            if (gobj == null)
            {
                return null;
            }

            Transform parent = gobj.transform.parent;
            gobj.transform.SetParent(null);

            Vector3 position = gobj.transform.position;
            Quaternion rotation = gobj.transform.rotation;
            Vector3 localScale = gobj.transform.localScale;

            IdentityGObjTRS(gobj);

            // Object.Destroy only takes effect after the current frame, so old colliders still
            // exist during this call. The bounds come from renderers only, so they are unaffected.
            RemoveGObjCollidersRecursive(gobj);

            Bounds bounds = ReEncapsulateObjBoundsRecursive(gobj);

            Collider collider = null;
            switch (type)
            {
                case ColliderType.Box:
                    collider = AddBoxColliderByBounds(gobj, bounds);
                    break;

                case ColliderType.Capsule:
                    collider = AddCapsuleColliderByBounds(gobj, bounds);
                    break;
            }

            // Position and rotation go back as world values. localScale is applied while the
            // object has no parent, and SetParent keeps the world pose, so the original placement
            // returns under the parent.
            gobj.transform.position = position;
            gobj.transform.rotation = rotation;
            gobj.transform.localScale = localScale;

            gobj.transform.SetParent(parent);

            return collider;
        }

        /// <summary>
        /// Sums renderer centres from the whole hierarchy, including the object itself, then grows
        /// a zero-sized box over each renderer's world bounds.
        /// </summary>
        static Bounds ReEncapsulateObjBoundsRecursive(GameObject gobj)
        {
            Bounds bounds = new Bounds();

            if (gobj == null)
            {
                return bounds;
            }

            Vector3 center = Vector3.zero;
            Renderer[] renderers = gobj.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                center += renderers[i].bounds.center;
            }
            // The mean of the renderer centres. With no renderers the box is zero-sized at the
            // origin.
            if (renderers.Length > 0)
            {
                center /= renderers.Length;
            }
            // Starting at the mean centre rather than a default Bounds keeps the world origin out
            // of the box. For example, renderers of size 1 centred at y=1 and y=3 seed y=2 and
            // give min 0.5 and max 3.5.
            bounds = new Bounds(center, Vector3.zero);

            for (int i = 0; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            return bounds;
        }

        public static void IdentityGObjTRS(GameObject gobj)
        {
            if (gobj == null)
            {
                return;
            }

            gobj.transform.position = Vector3.zero;
            gobj.transform.rotation = Quaternion.identity;
            gobj.transform.localScale = Vector3.one;
        }

        static void RemoveGObjCollidersRecursive(GameObject gobj)
        {
            if (gobj == null)
            {
                return;
            }

            Collider[] colliders = gobj.GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
            {
                UnityEngine.Object.Destroy(colliders[i]);
            }
        }

        /// <summary>
        /// After IdentityGObjTRS the object sits at the origin, so the collider centre equals the
        /// bounds centre. The height is the full Y extent, and the radius is a quarter of the mean
        /// of the X and Z extents: X=2 and Z=1 give 3*0.5*0.25=0.375.
        /// </summary>
        static CapsuleCollider AddCapsuleColliderByBounds(GameObject gobj, Bounds bounds)
        {
            if (gobj == null)
            {
                return new CapsuleCollider();
            }

            CapsuleCollider collider = gobj.AddComponent<CapsuleCollider>();
            collider.center = bounds.center - gobj.transform.position;
            collider.height = bounds.size.y;
            collider.radius = (bounds.size.x + bounds.size.z) * 0.5f * 0.25f;

            return collider;
        }

        /// <summary>
        /// Box collider with the same centre offset as the capsule, sized to the full bounds.
        /// </summary>
        static BoxCollider AddBoxColliderByBounds(GameObject gobj, Bounds bounds)
        {
            if (gobj == null)
            {
                return new BoxCollider();
            }

            BoxCollider collider = gobj.AddComponent<BoxCollider>();
            collider.center = bounds.center - gobj.transform.position;
            collider.size = bounds.size;
            return collider;
        }

        /// <summary>
        /// Returns the existing component of type T, adding one if absent. Returns null only for a
        /// null object.
        /// </summary>
        public static T GetComponent<T>(GameObject obj) where T : Component
        {
            T t = null;

            if (obj == null)
            {
                return t;
            }

            t = obj.GetComponent<T>();
            if (t == null)
            {
                t = obj.AddComponent<T>();
            }

            return t;
        }

        /// <summary>
        /// Depth-first search by exact name. If nothing matches, it returns not null but the last
        /// child it visited, or trans itself when there are no children. For example, root A with
        /// children B and C and no match returns C, so callers must compare the name again.
        /// </summary>
        public static Transform FindChild(Transform trans, string name)
        {
            Transform result = trans;

            // 根节点为null或者根节点名字等于指定名字，则返回根节点
            if (trans == null || (trans != null && trans.name.Equals(name)))
            {
                return result;
            }

            // 查看当前节点是否包含子节点
            int childCount = trans.childCount;
            for (int i = 0; i < childCount; i++)
            {
                result = trans.GetChild(i);
                Transform child = FindChild(result, name);

                if (child.name.Equals(name))
                {
                    return child;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks only the object itself, not its children, and takes a MeshRenderer before a
        /// SkinnedMeshRenderer.
        /// </summary>
        public static Renderer GetRenderer(GameObject GObj)
        {
            Renderer r = null;
            if (GObj == null)
            {
                return r;
            }

            r = GObj.GetComponent<MeshRenderer>();
            if (r == null)
            {
                r = GObj.GetComponent<SkinnedMeshRenderer>();
            }
            return r;
        }

        public static void SetTexture(GameObject GObj, Texture2D tex2D)
        {
            if (GObj == null)
            {
                return;
            }
            var r = GetRenderer(GObj);
            if (r != null)
            {
                // Renderer.material gives this renderer its own material instance, so the texture
                // change does not reach other objects sharing the asset.
                r.material.mainTexture = tex2D;
            }
        }

        /// <summary>
        /// Finds the first material whose name contains mtName and assigns it the shader looked up
        /// by shaderName.
        /// </summary>
        public static void SetMaterialShader(GameObject GObj, Material mt, string mtName, string shaderName)
        {
            if (GObj == null)
            {
                return;
            }
            var r = GetRenderer(GObj);
            if (r != null)
            {
                var v = FindMaterial(GObj, mtName);
                if (v != null)
                {
                    v.shader = UnityEngine.Shader.Find(shaderName);
                }
            }
        }

        /// <summary>
        /// Uses a substring match and returns the first hit. Renderer.materials returns instanced
        /// copies whose names gain an " (Instance)" suffix, which a Contains test still matches.
        /// </summary>
        public static Material FindMaterial(GameObject GObj, string name)
        {
            Material m = null;
            if (GObj == null)
            {
                return m;
            }
            Renderer r = GetRenderer(GObj);
            if (r != null)
            {
                var ms = r.materials;
                if (ms != null)
                {
                    for (int i = 0; i < ms.Length; i++)
                    {
                        if (ms[i].name.Contains(name))
                        {
                            m = ms[i];
                            break;
                        }
                    }
                }
            }
            return m;
        }

        /// <summary>
        /// Copies the matched material's properties into mt, then puts mt in that slot. The whole
        /// array must be assigned back, because Renderer.materials returns a copy and editing one
        /// element alone would not reach the renderer.
        /// </summary>
        public static Material SetMaterial(GameObject GObj, string name, Material mt)
        {
            Material m = null;
            if (GObj == null)
            {
                return m;
            }
            Renderer r = GetRenderer(GObj);
            if (r != null)
            {
                Material[] materials = r.materials;
                int length = materials.Length;
                for (int i = 0; i < length; i++)
                {
                    if (materials[i].name.Contains(name))
                    {
                        mt.CopyPropertiesFromMaterial(materials[i]);
                        materials[i] = mt;
                        r.materials = materials;
                        break;
                    }
                }
            }
            return m;
        }

        /// <summary>
        /// The name is checked again after FindChild because that method returns a non-matching
        /// transform when the name is absent. Each listed material name is then replaced with mt.
        /// </summary>
        public static void ReplaceTransMaterial(Transform trans, string transName, string[] materialNames, Material mt)
        {
            if (string.IsNullOrEmpty(transName) || mt == null)
            {
                return;
            }
            Transform t = FindChild(trans, transName);
            if (t != null && t.name.Equals(transName))
            {
                for (int i = 0; i < materialNames.Length; i++)
                {
                    SetMaterial(t.gameObject, materialNames[i], mt);
                }
            }
        }

        /// <summary>
        /// Creates one material from the shader. For each listed name that is present, it copies
        /// that material's properties and sets the shader on the renderer's matching material. A
        /// missing shader is only logged.
        /// </summary>
        public static void ReplaceTransShader(Transform trans, string transName, string[] materialNames, string shaderName)
        {
            if (string.IsNullOrEmpty(transName) || materialNames == null || string.IsNullOrEmpty(shaderName))
            {
                return;
            }
            Transform t = FindChild(trans, transName);
            if (t != null && t.name.Equals(transName))
            {
                Shader s = UnityEngine.Shader.Find(shaderName);
                if (s != null)
                {
                    Material mt = new Material(s);
                    if (mt != null)
                    {
                        for (int i = 0; i < materialNames.Length; i++)
                        {
                            Material originM = FindMaterial(t.gameObject, materialNames[i]);
                            if (originM != null)
                            {
                                mt.CopyPropertiesFromMaterial(originM);
                                SetMaterialShader(t.gameObject, mt, originM.name, shaderName);
                            }
                        }
                    }
                }
                else
                {
                    Debug.Log("## Uni Output ## cls:TransformUtility func:ReplaceTransShader info: not find shader " + shaderName);
                }

            }
        }

        /// <summary>
        /// Uses the cache first. Otherwise it casts a ray from the role camera that only hits the
        /// role layer; the mask is 1 &lt;&lt; layer, so layer 8 gives 256. The cache is overwritten
        /// on every uncached call, including misses and calls where no role camera is set.
        /// </summary>
        public static bool IsCursorOverPlayer(Vector2 mousePos, out CharacterEx character)
        {
            if (Time.frameCount == _clickFrame && Vector2.Distance(mousePos, _clickPoint) < 0.1f)
            {
                character = _clickCharacter;
                return character != null;
            }

            character = null;
            bool result = false;

            RaycastHit hit;
            var roleCam = AIAssistantManager.Instance.LaunchParams.RoleCamera;
            if (roleCam != null)
            {
                Ray ray = roleCam.ScreenPointToRay(mousePos);
                int temp = 1 << AIAssistantManager.Instance.LaunchParams.roleLayerID;

                if (Physics.Raycast(ray, out hit, float.MaxValue, temp))
                {
                    // The mask only admits role-layer hits, so hit.transform is on that layer and
                    // GetCharacterRoot returns a transform here.
                    Transform parent = GetCharacterRoot(hit.transform);
                    character = CharacterModuleManager.Instance.GetCharacter(parent.gameObject);
                    result = true;
                }
            }

            _clickFrame = Time.frameCount;
            _clickPoint = mousePos;
            _clickCharacter = character;
            return result;
        }

        /// <summary>
        /// Climbs parents while they stay on the role layer and returns the highest one in that
        /// unbroken chain. For example, a hit on Root/Body/Mesh, all on the role layer, gives Root.
        /// A target not on the layer returns null.
        /// </summary>
        public static Transform GetCharacterRoot(Transform target)
        {
            Transform result = null;

            if (target != null)
            {
                int temp = AIAssistantManager.Instance.LaunchParams.roleLayerID;
                if (target.gameObject.layer == temp)
                {
                    result = target;
                    var parent = target.parent;
                    if (parent != null && parent.gameObject.layer == temp)
                    {
                        result = GetCharacterRoot(parent);
                    }
                }
            }

            return result;
        }
    }
}
