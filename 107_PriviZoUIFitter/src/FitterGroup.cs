/*
 * Holds fitters per axis, bucketed by Layer, and shares one size change among them. Each layer is
 * offered the full change again, so every layer absorbs it separately. Within a layer, fitters
 * take turns and each removes from the remainder the amount it actually applied. ItemCalculator is
 * handed to every fitter and decides how a request is clamped.
 */
using System.Collections.Generic;

namespace PriviZo.UIFitter
{
    public class FitterGroup
    {
        public IItemCalculator ItemCalculator { get; set; }
        /// <summary>
        /// Maps Layer to fitters; a list left empty by removal is dropped, so a layer key exists
        /// only while it has members.
        /// </summary>
        private readonly Dictionary<int, List<IFitterItem>> _horizontalFitters = new Dictionary<int, List<IFitterItem>>();

        private readonly Dictionary<int, List<IFitterItem>> _verticalFitters = new Dictionary<int, List<IFitterItem>>();

        public void AddHorizontalFitter(IFitterItem fitter)
        {
            if (fitter != null)
            {
                if (!_horizontalFitters.ContainsKey(fitter.Layer))
                {
                    _horizontalFitters[fitter.Layer] = new List<IFitterItem>();
                }
                _horizontalFitters[fitter.Layer].Add(fitter);
            }
        }

        public void RemoveHorizontalFitter(IFitterItem fitter)
        {
            if (fitter != null && _horizontalFitters.ContainsKey(fitter.Layer))
            {
                var list = _horizontalFitters[fitter.Layer];
                list.Remove(fitter);
                if (list.Count == 0)
                {
                    _horizontalFitters.Remove(fitter.Layer);
                }
            }
        }

        public void FitHorizontal(float value)
        {
            var itor = _horizontalFitters.GetEnumerator();
            while (itor.MoveNext())
            {
                // value is passed by value, so each layer starts from the full amount, not from
                // what an earlier layer left over.
                Fit(value, itor.Current.Value);
            }
        }

        public void AddVerticalFitter(IFitterItem fitter)
        {
            if (fitter != null)
            {
                if (!_verticalFitters.ContainsKey(fitter.Layer))
                {
                    _verticalFitters[fitter.Layer] = new List<IFitterItem>();
                }
                _verticalFitters[fitter.Layer].Add(fitter);
            }
        }

        public void RemoveVerticalFitter(IFitterItem fitter)
        {
            if (fitter != null && _verticalFitters.ContainsKey(fitter.Layer))
            {
                var list = _verticalFitters[fitter.Layer];
                list.Remove(fitter);
                if (list.Count == 0)
                {
                    _verticalFitters.Remove(fitter.Layer);
                }
            }
        }

        public void FitVertical(float value)
        {
            var itor = _verticalFitters.GetEnumerator();
            while (itor.MoveNext())
            {
                Fit(value, itor.Current.Value);
            }
        }

        private void Fit(float value, List<IFitterItem> fitters)
        {
            if (fitters != null && value != 0)
            {
                // Growing (value > 0) sorts by Order descending and shrinking sorts ascending, so
                // the highest Order grows first and the lowest shrinks first. Example: +30 with
                // Order 1 (10 headroom) and Order 2 (50 headroom) puts Order 2 first; it takes all
                // 30 and the loop stops.
                var reverse = value > 0;
                fitters.Sort((x, y) =>
                {
                    return (reverse ? -1 : 1) * x.Order.CompareTo(y.Order);
                });
                foreach (var fitter in fitters)
                {
                    // Each fitter returns the change it applied; the leftover goes to the next
                    // one, and an exact zero ends the pass.
                    value -= fitter.Fit(value, ItemCalculator);
                    if (value == 0)
                    {
                        break;
                    }
                }
            }
        }

        public void Clear()
        {
            _horizontalFitters.Clear();
            _verticalFitters.Clear();
        }
    }
}
