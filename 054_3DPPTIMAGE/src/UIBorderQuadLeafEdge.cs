/*
 * Holds the Image of one tiled edge piece, found on Awake, and lets its sprite be set; a sprite
 * set before Awake is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

///<summary>
///6112 5113用来控制下方跳动的纸胶带
///</summary>
namespace _3DPPT_IMAGE
{
    public class UIBorderQuadLeafEdge : MonoBehaviour
    {
        [HideInInspector]
        public Image image;
        public Sprite edgeSprite
        {
            set
            {
                if (image != null)
                {
                    image.sprite = value;
                }
            }
        }

        void Awake()
        {
            image = GetComponent<Image>();
        }

    }
}
