/*
 * Manages a decoration backed by a real scene object: it instantiates the prefab as obj, makes
 * sure it has a MeshCollider, and adjusts its scale, roll and position on the skinned mesh.
 */
using DecoratorCore;
using UnityEngine;

namespace DecoratorCore
{
    public class Decorator_Mesh : Decorator
    {
        public override void FlushDecoratorPosition()
        {
            base.FlushDecoratorPosition();
            Vector3 retpos = CommonUtility.CommonUtility.CalculateTriangleWorldPositionInMesh(skinMeshRender, m_triangleIndex, skinMeshRender.GetComponent<MeshCollider>().sharedMesh);
            // A zero result is treated as "no position", which leaves obj where it is; the call
            // needs a MeshCollider on skinMeshRender.
            if (retpos != Vector3.zero)
                obj.position = retpos;
        }

        public override void CreateDecoObj(GameObject res)
        {
            base.CreateDecoObj(res);
            obj = GameObject.Instantiate(res).transform;
            if (obj.gameObject.GetComponent<MeshCollider>() == null)
                obj.gameObject.AddComponent<MeshCollider>();
        }

        public void OnChangeScale(float value)
        {
            obj.transform.localScale = new Vector3(value, value, value);
        }

        public void OnChangeRotation(float value)
        {
            // Keeps x and y and replaces only z: a value of 90 gives (x, y, 90).
            Vector3 angle = obj.eulerAngles;
            obj.rotation = Quaternion.Euler(new Vector3(angle.x, angle.y, value));
        }
    }
}
