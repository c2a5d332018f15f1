/*
 * Keeps the object's BoxCollider matching the rendered SVG content bounds. ItemShape2D calls
 * ReCalculateBound after each refresh.
 */
using SVGImporter;
using UnityEngine;

namespace PriviZo.ShapeComponent
{
    public class ItemShapeBound : MonoBehaviour
    {
        private BoxCollider _boxCollider;
        private ISVGRenderer _render;
        private void Awake()
        {
            _boxCollider = GetComponent<BoxCollider>();
            _render = GetComponent<ISVGRenderer>();
        }

        /// <summary>
        /// Skipped when either component was missing at Awake, because both are looked up only
        /// once.
        /// </summary>
        public void ReCalculateBound()
        {
            if (_boxCollider != null && _render!=null)
            {
                _boxCollider.center = _render.ContentShapeBounds.center;
                _boxCollider.size = _render.ContentShapeBounds.size;
            }
        }
    }
}
