/*
 * Unity component that owns a FitterGroup for one RectTransform and turns a window value into a
 * size change for it. Awake records the starting size, ensures there is a calculator, and
 * registers fitters on this object at layer -1, so the group's own rect resizes alongside any
 * fitters added later. FitHorizontal and FitVertical let an IGroupCalculator derive the delta from
 * the current and starting sizes, then spread that delta through the group.
 */
using UnityEngine;

namespace PriviZo.UIFitter
{
    [RequireComponent(typeof(RectTransform))]
    public class UIFitterGroup : MonoBehaviour
    {
        private readonly FitterGroup _group = new FitterGroup();

        private RectTransform _rectTransform;
        private Vector2 _originSize;

        void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            // The size at Awake is the origin for every later fit.
            _originSize = _rectTransform.rect.size;

            if (_group.ItemCalculator == null)
            {
                _group.ItemCalculator = new ItemCalculator();
            }

            var hFitter = gameObject.AddComponent<UIHorizontalFitter>();
            // Layer is set after AddComponent. On an active object, the fitter's own Awake has
            // already run by then and set MaxValue to the current width, so this rect cannot grow
            // past its starting size.
            hFitter.Layer = -1;
            _group.AddHorizontalFitter(hFitter);

            var vFitter = gameObject.AddComponent<UIVerticalFitter>();
            vFitter.Layer = -1;
            _group.AddVerticalFitter(vFitter);
        }

        public void SetFitterCalculator(IItemCalculator itemCalculator)
        {
            _group.ItemCalculator = itemCalculator;
        }

        public void AddHorizontalFitter(IFitterItem fitter)
        {
            _group.AddHorizontalFitter(fitter);
        }

        public void RemoveHorizontalFitter(IFitterItem fitter)
        {
            _group.RemoveHorizontalFitter(fitter);
        }

        public void AddVerticalFitter(IFitterItem fitter)
        {
            _group.AddVerticalFitter(fitter);
        }

        public void RemoveVerticalFitter(IFitterItem fitter)
        {
            _group.RemoveVerticalFitter(fitter);
        }

        public void FitHorizontal(float value, IGroupCalculator calculator)
        {
            if (calculator != null && _rectTransform != null)
            {
                var groupValue = calculator.CalculateGroupValue(value, _rectTransform.rect.width, _originSize.x);
                _group.FitHorizontal(groupValue);
            }
        }

        public void FitVertical(float value, IGroupCalculator calculator)
        {
            if (calculator != null && _rectTransform != null)
            {
                var groupValue = calculator.CalculateGroupValue(value, _rectTransform.rect.height, _originSize.y);
                _group.FitVertical(groupValue);
            }
        }

        void OnDestroy()
        {
            _group.Clear();
        }
    }
}
