using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Follows the bounds of an animated model (Animation, Animator or particles under it) while
    /// its motion plays, so that its gizmo frames the whole motion rather than the bind pose.
    /// </summary>
    public class ModelBoundsRange : MonoBehaviour
    {
        private readonly List<IDynamicModel> _models = new List<IDynamicModel>();
        private DynamicModelBounds _bounds;

        /// <summary>
        /// The screen centre the gizmo frame was last anchored at (GizmoGeneral); zero when unset.
        /// </summary>
        public Vector2 LastBoundsCenter;

        public bool IsPauseCalcBounds { get; private set; }

        public bool IsDynamicModel
        {
            get { return _models.Exists(model => model.IsDynamicModel); }
        }

        /// <summary>
        /// The followed bounds in world space.
        /// </summary>
        public Bounds WordBounds
        {
            get { return BakeBounds(); }
        }

        private void Awake()
        {
            _bounds = new DynamicModelBounds() { root = transform };
        }

        private void Start()
        {
            _models.Add(new AnimationDynamicModel());
            _models.Add(new AnimatorDynamicModel());
            _models.Add(new ParticleDynamicModel());
            _models.ForEach(model => model.Init(_bounds));
        }

        private void Update()
        {
            if (IsPauseCalcBounds)
            {
                return;
            }
            for (int i = 0; i < _models.Count; i++)
            {
                _models[i].Update();
            }
        }

        public void PauseCalcBounds()
        {
            IsPauseCalcBounds = true;
            _models.ForEach(model => model.PauseCalcBounds());
        }

        public void UnPauseCalcBounds()
        {
            IsPauseCalcBounds = false;
            _models.ForEach(model => model.UnPauseCalcBounds());
        }

        /// <summary>
        /// The world bounds of the followed local box, or an empty bounds before any was measured.
        /// </summary>
        public Bounds BakeBounds()
        {
            if (_bounds == null || !_bounds.isSetData)
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            Vector3 min = _bounds.minLocalPoint;
            Vector3 max = _bounds.maxLocalPoint;
            Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                world.Encapsulate(transform.TransformPoint(corner));
            }
            return world;
        }
    }
}
