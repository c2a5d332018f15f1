/*
 * Relays this camera's OnPostRender to the assigned Target as a RenderFinished call; nothing
 * happens while Target is null.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class DecalCamera : MonoBehaviour
    {
        public CreateMeshInDecalCamera Target
        {
            get;
            set;
        }

        public void OnPostRender()
        {
            if (Target != null)
            {
                Target.RenderFinished();
            }
        }
    }
}
