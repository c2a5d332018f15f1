/*
 * Holds inspector references to a border quad, an angle quad and an extra layer parent, with no
 * behaviour of its own.
 */
using UnityEngine;

namespace _3DPPT_IMAGE
{
    public class UIBorderQuad2Layer : MonoBehaviour
    {
        public UIBorderQuad border;
        public UIBorderQuad angle;
        public RectTransform additionalLayerParent;
        // Use this for initialization
        void Start()
        {
        }

    }
}
