/*
 * Drives a particle-system background sized to the text block. InitState creates the node through
 * the base class and attaches a FireEffectScaleChangeListener to it. It then caches the particle
 * modules. UpdateBack fits a box-shaped emitter to the text and schedules a task that, one frame
 * later, sets emission and start size from the particle value and pushes the node forward in z.
 * The listener polls the node's lossy scale and position every frame and calls back here either to
 * retune the particles or to stop, clear, retune and replay them. The fields width, height, _depth
 * and _tempRoot are written by UpdateBack and read later by ChangeParticlesSlider and
 * UpdatePosition, so UpdateBack has to run first.
 */
using System.Collections;
using System;
using UnityEngine;
using PriviZo.FlyingText3D;
using System.Collections.Generic;

namespace EffectBackGround
{
    [EffectBackStyle(EffectBackTypeEnum.SloshingFire)]
    public class FireEffect : IEffectBackControl
    {
        /// <summary>
        /// These are Unity module structs; assigning through them changes the particle system they
        /// were taken from. They are re-fetched whenever UpdateBack finds a node.
        /// </summary>
        private UnityEngine.ParticleSystem _particleSystem;
        private UnityEngine.ParticleSystem.ShapeModule _shapeModule;
        private UnityEngine.ParticleSystem.EmissionModule _emissionModule;
        private UnityEngine.ParticleSystem.MainModule _mainModule;
        private UnityEngine.ParticleSystem.SizeOverLifetimeModule _sizeModule;
        private FireEffectScaleChangeListener _scaleChangeListener;
        /// <summary>
        /// These are 85% of text width and 75% of text height, set in UpdateBack. They size the
        /// emitter box and enter the emission-rate product.
        /// </summary>
        private float width;  
        private float height; 

        private GameObject _tempRoot;
        /// <summary>
        /// This is set only in InitState. Until then UpdatePosition counts the particle size as 0,
        /// so it adds no extra z offset.
        /// </summary>
        private bool _isGetParticle = false;
        private float _depth;

        private ND3DPPTCommon.Task _previewTask = null;//预览背景任务
        /// <summary>
        /// This stays false for every UpdateBack call made while InitState runs, so those calls
        /// stop and clear the system. The preview task then plays it again. Later updates leave a
        /// running system untouched.
        /// </summary>
        private bool isCreated = false;

        public override void EidteRemove()
        {
        }
        /// <summary>
        /// base.InitState creates the node and already calls this class's UpdateBack, because
        /// UpdateBack is virtual. The explicit UpdateBack below runs again after the listener is
        /// wired and cancels the preview task the first call scheduled. If no node could be
        /// created, no listener is added and null is returned.
        /// </summary>
        public override Transform InitState(EffectBackTypeEnum effectBackTypeEnum, EffectBackItem effectBackItem, ref TextInfo textInfo, GameObject root)
        {
            _tempRoot = root;
            _depth = textInfo.depth;
            var obj = base.InitState(effectBackTypeEnum, effectBackItem, ref textInfo, root);
            if (obj != null)
            {
                _scaleChangeListener = obj.gameObject.AddComponent<FireEffectScaleChangeListener>();
                _scaleChangeListener.particleValue = textInfo.particleValue;
                _scaleChangeListener.RecordData();
                _scaleChangeListener.onScaleChange += OnNodeScaleChange;
                _scaleChangeListener.onScaleAndPositionChange += OnScaleAndPositionChange;
                _scaleChangeListener.onEnableScaleChange += OnEnableNodeScaleChange;

                _particleSystem = obj.GetComponentInChildren<ParticleSystem>();
                _isGetParticle = true;
                _shapeModule = _particleSystem.shape;
                _emissionModule = _particleSystem.emission;
                _mainModule = _particleSystem.main;
                UpdateBack(effectBackTypeEnum, effectBackItem, ref textInfo, root);
                isCreated = true;
            }
            return obj;
        }

        public override void UpdateBack(EffectBackTypeEnum effectBackTypeEnum, EffectBackItem effectBackItem, ref TextInfo textInfo, GameObject root)
        {
            _depth = textInfo.depth;
            _tempRoot = root;
            // Only the most recent preview should apply particle settings, so any pending one is
            // cancelled before base.UpdateBack and a new one is queued at the end.
            StopWaitPreviewTextBackground();
            base.UpdateBack(effectBackTypeEnum, effectBackItem, ref textInfo, root);
            width = textInfo.textWidth * 0.85f;
            height = textInfo.textHeight * 0.75f;
            if (_currentObj != null)
            {
                _particleSystem = _currentObj.GetComponentInChildren<ParticleSystem>();
                _shapeModule = _particleSystem.shape;
                _emissionModule = _particleSystem.emission;
                _mainModule = _particleSystem.main;
                _sizeModule = _particleSystem.sizeOverLifetime;
                // For example, text 200 × 100 gives an emitter box of 170 × 75 × 1.
                _shapeModule.shapeType = UnityEngine.ParticleSystemShapeType.Box;
                _shapeModule.scale = new Vector3(width, height, 1f);
                if (!isCreated)
                {
                    _particleSystem.Stop(true, UnityEngine.ParticleSystemStopBehavior.StopEmittingAndClear);
                }
            }
            _previewTask = ND3DPPTCommon.Task.CreateTask(WaitPreviewTextBackground(root, textInfo), true);
        }

        /// <summary>
        /// After one frame this applies the particle value at the root's lossy scale and recomputes
        /// the text's box collider. It asks for a render refresh if a handler is set. It also
        /// restarts the system if it is stopped, for instance by the clear done during creation.
        /// </summary>
        private IEnumerator WaitPreviewTextBackground(GameObject root, TextInfo textInfo)
        {
            yield return null;
            ChangeParticlesSlider(root.transform.lossyScale, textInfo.particleValue);
            FlyingText.CalcBoxCollider(root?.GetComponent<TextObjectInfo>());
            if (EffectCommon.UpdateRender != null)
            {
                EffectCommon.UpdateRender();
            }
            if (_particleSystem != null && _particleSystem.isStopped)
            {
                _particleSystem.Play();
            }
        }

        private void StopWaitPreviewTextBackground()
        {
            if (_previewTask != null)
            {
                _previewTask.Stop();
                _previewTask = null;
            }
        }
        /// <summary>
        /// Emission rate is width × height × (0.01 + value × 0.01) × size. Start size is (0.7 + 0.3
        /// × value) × mean lossy scale / 0.003. For example, width 170, height 75, value 1 and root
        /// scale 1 give a rate of 255. A mean lossy scale of 0.003 with value 1 gives a start size
        /// of 1.
        /// </summary>
        public override void ChangeParticlesSlider(Vector3 lossyScale, float value)
        {
            float size = 1f;
            if (_tempRoot != null)
            {
                // The absolute x and y local scales of the root are multiplied in so the rate
                // follows the root's area. A negative (mirrored) scale still counts as positive.
                size *= Mathf.Abs(_tempRoot.transform.localScale.x);
                size *= Mathf.Abs(_tempRoot.transform.localScale.y);
            }
            _emissionModule.rateOverTime = new ParticleSystem.MinMaxCurve(width * height * (0.01f + value * 0.01f) * size);
            float scale = (lossyScale.x + lossyScale.y + lossyScale.z) / 3;
            _mainModule.startSize = (0.7f + 0.3f * value) * (scale / 0.003f);
            if (_scaleChangeListener != null)
            {
                // The value is stored on the listener so its later scale callbacks pass the same
                // value back.
                _scaleChangeListener.particleValue = value;
            }
            UpdatePosition();
        }

        public override void Update2DBGPosition(TextInfo textInfo, Transform tran)
        {
            _depth = textInfo.depth;
            UpdatePosition();
        }

        /// <summary>
        /// This places the node at z = depth × 0.5 + offsetZ + 5, where offsetZ = 0.2 × particle
        /// size / node z lossy scale. For example, depth 10, size 1 and z scale 0.5 give 5 + 0.4 +
        /// 5 = 10.4.
        /// </summary>
        private void UpdatePosition()
        {
            if (_currentObj != null)
            {
                var size = 0f;
                if (_isGetParticle)
                {
                    size = GetConstant(_mainModule.startSize);
                    if (_sizeModule.enabled)
                    {
                        size *= GetConstant(_sizeModule.size);
                    }
                }
                var cScale = _currentObj.lossyScale;
                // A zero z scale would divide by zero, so the offset falls back to 0.
                var offsetZ = cScale.z == 0 ? 0 : (size / cScale.z) * 0.2f;
                _currentObj.transform.localPosition = Vector3.forward * (_depth * 0.5f + offsetZ + 5f);
            }
        }

        /// <summary>
        /// Constant mode returns the constant. TwoConstants returns the upper bound. Any other
        /// mode, such as curves, returns 1.
        /// </summary>
        private float GetConstant(ParticleSystem.MinMaxCurve cure)
        {
            var size = 1f;
            switch (cure.mode)
            {
                case ParticleSystemCurveMode.Constant:
                    size = cure.constant;
                    break;
                case ParticleSystemCurveMode.TwoConstants:
                    size = cure.constantMax;
                    break;
            }
            return size;
        }

        /// <summary>
        /// This is called when only the scale changed. It retunes the running particles without
        /// clearing them.
        /// </summary>
        private void OnNodeScaleChange(Vector3 lossyScale, float particleValue)
        {
            ChangeParticlesSlider(lossyScale, particleValue);
        }

        /// <summary>
        /// This is called when scale and position changed together. It goes through the full
        /// restart path.
        /// </summary>
        private void OnScaleAndPositionChange(Vector3 lossyScale, float particleValue)
        {
            RestartParticle(lossyScale, particleValue);
        }

        /// <summary>
        /// This is called when the node is re-enabled with a lossy scale different from the one
        /// before. It also restarts.
        /// </summary>
        private void OnEnableNodeScaleChange(Vector3 lossyScale, float particleValue)
        {
            RestartParticle(lossyScale, particleValue);
        }

        /// <summary>
        /// Existing particles are stopped and cleared so ones emitted at the old size do not stay
        /// on screen. The system is then retuned and played again.
        /// </summary>
        private void RestartParticle(Vector3 lossyScale, float particleValue)
        {
            _particleSystem?.Stop(true, UnityEngine.ParticleSystemStopBehavior.StopEmittingAndClear);
            ChangeParticlesSlider(lossyScale, particleValue);
            _particleSystem?.Play();
        }

    }
    /// <summary>
    /// Polls its own transform for changes in lossy scale and world position and reports them
    /// through three callbacks. Each callback receives the new scale and the stored particleValue.
    /// </summary>
    class FireEffectScaleChangeListener : MonoBehaviour
    {
        public Action<Vector3, float> onScaleChange;
        public Action<Vector3, float> onScaleAndPositionChange;
        public Action<Vector3, float> onEnableScaleChange;
        [NonSerialized]
        public float particleValue = 0f;
        private Transform _tran = null;
        private Vector3 _recordScale = Vector3.one;
        private Vector3 _recordPosition = Vector3.zero;
        private Vector3 _tempScale;
        private Vector3 _tempPosition;

        /// <summary>
        /// On the first enable the transform is cached and scale and position are baselined. On a
        /// later enable the current scale is compared with the one from before the disable, and
        /// onEnableScaleChange is raised if it differs.
        /// </summary>
        private void OnEnable()
        {
            if (_tran == null)
            {
                _tran = transform;
                RecordData();
            }
            else
            {
                if (IsScaleChange())
                {
                    onEnableScaleChange?.Invoke(_recordScale, particleValue);
                }
            }
        }

        /// <summary>
        /// Nothing is recorded until OnEnable has cached the transform.
        /// </summary>
        public void RecordData()
        {
            if (_tran != null)
            {
                _recordScale = _tran.lossyScale;
                _recordPosition = _tran.position;
            }
        }

        /// <summary>
        /// Position is compared only in frames where the scale changed. The position is re-recorded
        /// every frame, so a move is judged against the previous frame, not against the last scale
        /// change.
        /// </summary>
        private void Update()
        {
            if (IsScaleChange())
            {
                if (IsPositionChange())
                {
                    onScaleAndPositionChange?.Invoke(_recordScale, particleValue);
                }
                else
                {
                    onScaleChange?.Invoke(_recordScale, particleValue);
                }
            }
            _recordPosition = _tran.position;
        }

        /// <summary>
        /// A component counts as changed when Mathf.Approximately says it differs. On a change the
        /// baseline is overwritten, so each change is reported once and later frames compare
        /// against the new scale.
        /// </summary>
        private bool IsScaleChange()
        {
            if (_tran != null)
            {
                _tempScale = _tran.lossyScale;
                if (!Mathf.Approximately(_recordScale.x, _tempScale.x) || !Mathf.Approximately(_recordScale.y, _tempScale.y) || !Mathf.Approximately(_recordScale.z, _tempScale.z))
                {
                    _recordScale = _tempScale;
                    return true;
                }
            }
            return false;
        }

        private bool IsPositionChange()
        {
            if (_tran != null)
            {
                _tempPosition = _tran.position;
                if (!Mathf.Approximately(_recordPosition.x, _tempPosition.x) || !Mathf.Approximately(_recordPosition.y, _tempPosition.y) || !Mathf.Approximately(_recordPosition.z, _tempPosition.z))
                {
                    _recordPosition = _tempPosition;
                    return true;
                }
            }
            return false;
        }
    }
}
