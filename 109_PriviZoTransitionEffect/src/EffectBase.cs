/*
 * Base MonoBehaviour for transition effects: it holds a progress value, a play flag and a material
 * built on demand from _effectShader, and exposes middle and complete delegates for subclasses to
 * raise. Play starts the StartEffectAnim coroutine once per run. Stop resets progress, stops that
 * coroutine and, if a run was active, calls Release, which clears the play flag so Play is
 * accepted again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class EffectBase : MonoBehaviour
    {
        public Shader _effectShader;

        [SerializeField]
        protected Material _effectMt;

        public delegate void EffectMiddleDelegate();

        public delegate void EffectCompleteDelegate();

        protected float _progress;

        public float Progress
        {
            get
            {
                return this._progress;
            }
            set
            {
                this._progress = value;
            }
        }

        public virtual Material material
        {
            get
            {
                // The material is created on first access and hidden from saving. OnDisable
                // destroys it, so Unity's overloaded null check sees it as null and the next
                // access after re-enabling builds a fresh one.
                if (this._effectMt == null)
                {
                    this._effectMt = new Material(this._effectShader);
                    this._effectMt.hideFlags = HideFlags.HideAndDontSave;
                }
                return this._effectMt;
            }
        }

        protected bool _bPlay = false;

        public EffectMiddleDelegate OnEffectMiddle;

        public EffectCompleteDelegate OnEffectComplete;

        protected float _prevProgress;

        protected bool _bBack;

        private Coroutine _animCoroutine;

        /// <summary>
        /// Progress time of one fixed step, scaled by EffectManager.BackSpeedRate when played back.
        /// </summary>
        protected float fixedDeltaTime;

        private void Awake()
        {
            if (!SystemInfo.supportsImageEffects)
            {
                base.enabled = false;
            }
        }

        private void OnDestroy()
        {
        }

        public virtual void OnDisable()
        {
            if (this._effectMt)
            {
                DestroyImmediate(this._effectMt);
            }
        }

        public virtual void SetTrackTrans(Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot)
        {
        }

        public virtual void Play(bool back = false)
        {
            // A second Play during a run is ignored, as is Play on a GameObject whose own active
            // flag is off.
            if (this._bPlay || !base.gameObject.activeSelf)
            {
                return;
            }
            this._bBack = back;
            this._bPlay = true;
            base.enabled = true;
            // Every coroutine on this component is stopped first, so only the new animation keeps
            // driving progress.
            base.StopAllCoroutines();
            this._animCoroutine = base.StartCoroutine(this.StartEffectAnim());
        }

        public virtual void Stop()
        {
            this._progress = 0f;
            // StopCoroutine is given the running animation coroutine started by Play.
            if (this._animCoroutine != null)
            {
                base.StopCoroutine(this._animCoroutine);
                this._animCoroutine = null;
            }
            // Release runs only for an active run, so Stop on an idle effect merely resets
            // progress.
            if (this._bPlay)
            {
                base.enabled = false;
                this.Release();
            }
        }

        /// <summary>
        /// Subclasses override this animation; the base version only zeroes progress and waits one
        /// frame while playing.
        /// </summary>
        public virtual IEnumerator StartEffectAnim()
        {
            this._progress = 0f;
            if (this._bPlay)
            {
                yield return null;
            }
        }

        public virtual void Release()
        {
            this._bPlay = false;
        }
    }
}
