/*
 * Plays a two-stage camera move between a start and a destination pose with two effect cameras,
 * while a chosen set of objects is drawn separately. The scene camera renders everything except
 * layer 6; the item camera, parented to it, renders only layer 6 into a render texture handed to
 * TransitionCameraEffect. The items are moved to layer 6 for the run and their recorded layers are
 * put back in Release. Stage one tweens toward a midpoint; stage two raises OnEffectMiddle, tweens
 * to the destination and then raises OnEffectComplete, while FixedUpdate feeds overall progress to
 * TransitionCameraEffect. SetTrackTrans and SetItems supply the poses and items that
 * StartEffectAnim reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

namespace PriviZo.TransitionEffect
{
    public class Custom2DMove : EffectBase 
    {
        /// <summary>
        /// Distance the midpoint is pushed along the averaged facing of the two poses; a negative
        /// value moves it backwards.
        /// </summary>
        public float _distanceZ = -150f;
        /// <summary>
        /// Local z the item camera reaches behind the scene camera at the end of stage one.
        /// </summary>
        public float _distanceZ2 = -400f;
        public float _time1 = 1.2f;
        public float _time2 = 0.8f;
        private float _timer = 0;
        public Ease _ease1 = Ease.InCubic;
        public Ease _ease2 = Ease.OutSine;

        public List<Tweener> Tweeners { get; set; } = new List<Tweener>();

        private Dictionary<GameObject, int[]> _itemLayers = new Dictionary<GameObject, int[]>();
        /// <summary>
        /// Layer the items are moved to; the masks use 1 &lt;&lt; 6 = 64.
        /// </summary>
        public const int itemsLayer = 6;
        private Vector3 _startPos;
        private Vector3 _startRot;
        private Vector3 _destPos;
        private Vector3 _destRot;
        private Vector3 _midPot;
        private GameObject _sceneCamera;
        private GameObject _itemCamera;
        private TransitionCameraEffect _transitionCameraEffect;
        private bool _back = false;
        private List<GameObject> _items = new List<GameObject>();

        void FixedUpdate()
        {
            if (_bPlay)
            {
                _timer += _deltaTime;
                // Moving back uses 1.5 times the step, which matches tweens shortened by 1.5.
                // Example: stages of 1.2 and 0.8 s with a 0.02 s fixed step reach progress 1 after
                // 100 steps forward, or about 67 steps back.
                _transitionCameraEffect?.SetProgress(_timer / (_time1 + _time2));
            }
        }

        private float _deltaTime;
        public override void Play(bool back)
        {
            _deltaTime = back ? Time.fixedDeltaTime * 1.5f : Time.fixedDeltaTime;
            _timer = 0;
            _back = back;
            // Both effect cameras are switched on here and off again in Release.
            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.gameObject.SetActive(true);
            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.gameObject.SetActive(true);
            base.Play(back);
        }

        public override void SetTrackTrans(Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot)
        {
            _startPos = startPos;
            _destPos = destPos;
            _startRot = startRot;
            _destRot = destRot;
        }

        public override IEnumerator StartEffectAnim()
        {
            CreateCamera();
            _bPlay = true;
            // Screen-sized, with a 24-bit depth buffer and 8x multisampling; Release frees it.
            RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            renderTexture.antiAliasing = 8;
            if(_itemCamera != null)
            {
                _itemCamera.GetComponent<Camera>().targetTexture = renderTexture;
                _transitionCameraEffect.SetRenderTexture(renderTexture);
            }

            // Layers are recorded before they are overwritten so Release can put them back.
            RecordItemsLayers();

            SetItemMaskLayers();

            _midPot = (_startPos + _destPos) / 2;
            // The item camera is posed at each end only to read its forward vector from the Euler
            // angles; it is reattached below.
            _itemCamera.transform.position = _startPos;
            _itemCamera.transform.eulerAngles = _startRot;
            Vector3 startForward = _itemCamera.transform.forward;
            _itemCamera.transform.position = _destPos;
            _itemCamera.transform.eulerAngles = _destRot;
            Vector3 destForward = _itemCamera.transform.forward;
            // If the two facings are exactly opposite, their sum is zero, normalized gives zero,
            // and the midpoint gets no push.
            Vector3 h = (startForward + destForward).normalized;
            _midPot += h * _distanceZ;

            _sceneCamera.transform.position = _startPos;
            _sceneCamera.transform.eulerAngles = _startRot;
            // Child of the scene camera at zero offset, so it follows the scene camera and only
            // its local z is tweened.
            _itemCamera.transform.SetParent(_sceneCamera.transform);
            _itemCamera.transform.localPosition = Vector3.zero;
            _itemCamera.transform.localRotation = Quaternion.identity;
            // The rotation spans both stages, so it runs for the full time while the position
            // switches stages halfway.
            var rotTweener = _sceneCamera.transform.DORotate(_destRot, _back? (_time1 + _time2)/1.5f : (_time1 + _time2), RotateMode.Fast);
            rotTweener.Play();
            Tweeners.Add(rotTweener);

            var tweener = _sceneCamera.transform.DOMove(_midPot, _back ? _time1 / 1.5f : _time1);
            Tweeners.Add(tweener);
            tweener.SetEase(_ease1);
            tweener.OnComplete(OnTweenOneComplete);
            tweener.Play();

            tweener = _itemCamera.transform.DOLocalMove(Vector3.forward * _distanceZ2, _back ? _time1 / 1.5f : _time1);
            Tweeners.Add(tweener);
            tweener.SetEase(_ease1);
            tweener.Play();
            yield return null;
        }

        public void SetItems(List<GameObject> items)
        {
            // Keeps the caller's list itself, not a copy; its entries are read at start and again
            // in Release.
            _items = items;
        }

        void OnTweenOneComplete()
        {
            OnEffectMiddle?.Invoke();
            // Snaps to the exact midpoint before the second move starts.
            _sceneCamera.transform.position = _midPot;
            var tweener = _sceneCamera.transform.DOMove(_destPos, _back ? _time2 / 1.5f : _time2);
            Tweeners.Add(tweener);
            tweener.SetEase(_ease2);
            tweener.OnComplete(OnTweenTwoComplete);
            tweener.Play();

            tweener = _itemCamera.transform.DOLocalMove(Vector3.zero, _back ? _time2 / 1.5f : _time2);
            Tweeners.Add(tweener);
            tweener.SetEase(_ease2);
            tweener.Play();
        }

        void OnTweenTwoComplete()
        {
            // _bPlay is false once Release has run, so a run that is already released does not
            // raise completion again.
            if (_bPlay)
            {
                OnEffectComplete?.Invoke();
                Release();
            }
        }

        /// <summary>
        /// Shallow copy: the items themselves are shared. Returns null for a null list.
        /// </summary>
        public List<T> ListClone<T>(List<T> list)
        {
            if (list != null)
            {
                List<T> tmpList = new List<T>();
                for (int i = 0; i < list.Count; ++i)
                {
                    tmpList.Add(list[i]);
                }
                return tmpList;
            }
            return null;
        }

        public override void Stop()
        {
            base.Stop();
        }

        public override void Release()
        {
            //已经释放就不执行了
            if (_bPlay)
            {
                if (_transitionCameraEffect)
                {
                    _transitionCameraEffect.enabled = false;
                }
                // Cleared before the tweens are completed below, so OnTweenTwoComplete, if reached
                // from there, skips its work.
                _bPlay = false;
                Camera camera = _sceneCamera.GetComponent<Camera>();
                // Both cameras go back to the main camera's culling mask and to skybox clearing.
                camera.cullingMask = TransitionEffectComponent.Instance.MainCamCullingMask;
                camera.clearFlags = CameraClearFlags.Skybox;

                camera = _itemCamera.GetComponent<Camera>();
                camera.cullingMask = TransitionEffectComponent.Instance.MainCamCullingMask;
                camera.clearFlags = CameraClearFlags.Skybox;
                if (camera.targetTexture != null)
                {
                    camera.targetTexture.Release();
                }
                camera.targetTexture = null;

                // Moved to the scene camera's parent so the two cameras no longer move together.
                _itemCamera.transform.SetParent(_sceneCamera.transform.parent);

                SetItemsOriLayers();
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.gameObject.SetActive(false);
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.gameObject.SetActive(false);
                for (int i = 0; i < Tweeners.Count; i++)
                {
                    Tweeners[i].Complete();
                }
                Tweeners.Clear();
            }
        }

        private void CreateCamera()
        {
            Camera camera = TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00;
            _sceneCamera = camera.gameObject;
            _itemCamera = TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.gameObject;
            // Example: with layer 6 the scene camera keeps every main-camera layer except 64, and
            // the item camera sees only 64, clearing to a solid colour.
            camera.cullingMask = TransitionEffectComponent.Instance.MainCamCullingMask & (~(1 << itemsLayer));
            _itemCamera.GetComponent<Camera>().cullingMask = (1 << itemsLayer);
            _itemCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;

            _transitionCameraEffect = _sceneCamera.GetOrAddComponent<TransitionCameraEffect>();
            _transitionCameraEffect.enabled = true;
        }

        private void RecordItemsLayers()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _itemLayers[_items[i]] = GetGoLayers(_items[i]);
            }
        }

        private int[] GetGoLayers(GameObject go)
        {
            int[] rtLayers = null;
            try
            {
                // GetComponentsInChildren includes the root and skips inactive children, so the
                // array follows that order.
                var tranfs = go.GetComponentsInChildren<Transform>();
                int[] lys = new int[tranfs.Length];
                for (int i = 0; i < tranfs.Length; i++)
                {
                    lys[i] = tranfs[i].gameObject.layer;
                }

                rtLayers = lys;
            }
            catch (Exception e)
            {
                // A failure is logged and gives a null array.
                Debug.LogError(e);
            }
            return rtLayers;
        }

        private void SetItemsOriLayers()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i] != null)
                    SetGoLayers(_items[i], _itemLayers[_items[i]]);
            }
        }
        private void SetGoLayers(GameObject go, int[] layers)
        {
            try
            {
                var tranfs = go.GetComponentsInChildren<Transform>();

                for (int i = 0; i < tranfs.Length; i++)
                {
                    // Layers are restored by position in hierarchy order, so the hierarchy must
                    // match the one recorded; extra transforms keep their current layer.
                    if (layers.Length > i)
                    {
                        tranfs[i].gameObject.layer = layers[i];
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        private void SetItemMaskLayers()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i] != null)
                    _items[i].SetLayerForEntireHierarchy(itemsLayer);
            }
        }
    }
}
