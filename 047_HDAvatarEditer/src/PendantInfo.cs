/*
 * Spawns a copy of the prefab as a pendant, optionally parents it to an avatar and turns it to
 * match, then puts it on the Pendant layer with a pendant tag.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class PendantInfo : MonoBehaviour
    {
        public Transform prefab;

        public Transform LoadObject { get; set; }

        public Transform LoadPendant(Transform avatar=null)
        {
            LoadObject = Instantiate(prefab);
            // This drops the "(Clone)" suffix that Unity adds to instantiated copies.
            LoadObject.name = prefab.name;
            if (avatar != null)
                LoadObject.SetParent(avatar);
            if (LoadObject.GetComponent<AttachDoubleMesh>())
            {
                var projector = LoadObject.GetComponentInChildren<Projector>();
                var frontobj = LoadObject.GetComponent<AttachDoubleMesh>().FrontObject;
                float XSize = frontobj.transform.localScale.x;
                // A front-object x scale of 1 gives 1/10 − 0.005 = 0.095.
                projector.orthographicSize = XSize/10.0f - 0.005f;
            }

            if (avatar != null)
            {
                float fangle = avatar.localEulerAngles.y;
                // Rotates about the world up axis by the avatar's yaw.
                LoadObject.Rotate(Vector3.up, fangle, Space.World);
            }
            LoadObject.gameObject.layer = LayerMask.NameToLayer("Pendant");
            // The "pendant" tag must exist in the project's tag list or Unity throws.
            LoadObject.gameObject.tag = "pendant";
            return LoadObject;
        }
    }
}
