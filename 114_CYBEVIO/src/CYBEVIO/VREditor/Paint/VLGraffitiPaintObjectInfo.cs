/*
 * A MonoBehaviour storing a serialized GUID string, which the graffiti manager uses as the key for
 * an object's board and follow button.
 */
using UnityEngine;

namespace CYBEVIO.VREditor.Paint
{
    public class VLGraffitiPaintObjectInfo : MonoBehaviour
    {
        public string GUID
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }

        [SerializeField]
        string guid;

    }

}
