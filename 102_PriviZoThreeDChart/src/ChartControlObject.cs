/*
 * Lights one of two arrow meshes at a time by giving its material an amber emission colour and
 * turning the _EMISSION keyword on. The other arrow is set back to black, which turns the keyword
 * off.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class ChartControlObject : MonoBehaviour {


        [SerializeField]
        private GameObject _upArrow;
        [SerializeField]
        private GameObject _downArrow;



        public void HighlightUpArrow()
        {
            Hightlight(_upArrow);
            ClearHighlight(_downArrow);

        }

        public void HighlightDownArrow()
        {
            Hightlight(_downArrow);
            ClearHighlight(_upArrow);
        }

        public void ClearAll()
        {
            ClearHighlight(_upArrow);
            ClearHighlight(_downArrow);
        }

        private void Hightlight(GameObject obj)
        {
            // Reading MeshRenderer.material gives this renderer its own material instance, so the
            // highlight never changes other objects that share the material.
            MeshRenderer mr = obj.GetComponent<MeshRenderer>();

            mr.material.SetColor("_EmissionColor", new Color32(191,144,0,255));

            bool isSet = ShouldEmissionBeEnabled(mr.material.GetColor("_EmissionColor"));

            if (isSet)
            {
                mr.material.EnableKeyword("_EMISSION");
            }
            else
            {
                mr.material.DisableKeyword("_EMISSION");
            }
        }

        /// <summary>
        /// The keyword is turned on only above a near-zero threshold. The highlight's red channel,
        /// 191/255 ≈ 0.75, passes; black gives 0 and turns emission off.
        /// </summary>
        static bool ShouldEmissionBeEnabled(Color color)
        {
            return color.maxColorComponent > 0.1f / 255.0f;
        }

        private void ClearHighlight(GameObject obj)
        {
            MeshRenderer mr = obj.GetComponent<MeshRenderer>();

            mr.material.SetColor("_EmissionColor", Color.black);

            bool isSet = ShouldEmissionBeEnabled(mr.material.GetColor("_EmissionColor"));

            if (isSet)
            {
                mr.material.EnableKeyword("_EMISSION");
            }
            else
            {
                mr.material.DisableKeyword("_EMISSION");
            }
        }
    }
}
