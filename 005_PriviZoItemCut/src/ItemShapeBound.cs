/*
 * Fits the BoxCollider on this GameObject to the ISVGRenderer's ContentShapeBounds. Both
 * components are looked up once in Awake. ReCalculateBound does nothing if either one is missing.
 */
using UnityEngine;
using SVGImporter;

namespace PriviZo.ItemCut
{
    public class ItemShapeBound : MonoBehaviour
    {
        BoxCollider _boxCollider;
        private ISVGRenderer _render;
        void Awake()
        {
            _boxCollider = GetComponent<BoxCollider>();
            _render = GetComponent<ISVGRenderer>();
        }
        public void ReCalculateBound()
        {
            if (_boxCollider != null && _render != null)
            {
                _boxCollider.center = _render.ContentShapeBounds.center;
                _boxCollider.size = _render.ContentShapeBounds.size;
            }

        }
    }
}
