/*
 * A lazily created singleton owns one disabled camera and renders it on demand into a temporary
 * render texture, reading the result back into a new RGB24 Texture2D. Every public entry ends in
 * Take. The deferred entries first go through Wait, which stores a coroutine under the target
 * object in _waiting, and then TakeLater, which removes that entry before taking. The camera, the
 * event handlers and RenderTexture.active are shared by all snapshots, so each Take runs to its
 * end on the main thread before the next one starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.Snapshot
{
    /// <summary>
    /// Takes snapshots (thumbnails) with a hidden camera set from a CameraInfo, into a texture of the
    /// asked size (the screen's when 0). Each snapshot raises OnSnapshotStart (listeners show what is
    /// to be taken), OnCameraReady (with the camera set), then OnSnapshotCompeleted with the texture.
    /// The Immediately and Syn ones are taken at once; the others at the end of the frame (after a
    /// delay for the Delay one), one per target: a new request for a target replaces its waiting one.
    /// </summary>
    public class SnapshotManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned only by the Instance getter, which is also the only place _camera is set.
        /// </summary>
        private static SnapshotManager s_Instance;

        private readonly Dictionary<object, Coroutine> _waiting = new Dictionary<object, Coroutine>();
        private Camera _camera;

        public event EventHandler<SnapshotEventArgs> OnSnapshotStart;
        public event EventHandler<SnapshotEventArgs> OnCameraReady;
        public event EventHandler<SnapshotEventArgs> OnSnapshotCompeleted;

        public static SnapshotManager Instance
        {
            get
            {
                // Unity's overloaded == also holds after the hidden object is destroyed, so a new
                // object and camera are made then.
                if (s_Instance == null)
                {
                    GameObject go = new GameObject("SnapshotCamera");
                    // HideAndDontSave keeps the object out of the hierarchy and scene saves, and
                    // DontDestroyOnLoad keeps it across scene loads.
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    Camera camera = go.AddComponent<Camera>();
                    // Disabled so the camera draws only when Take calls Render, not every frame.
                    camera.enabled = false;
                    s_Instance = go.AddComponent<SnapshotManager>();
                    s_Instance._camera = camera;
                }
                return s_Instance;
            }
        }

        public void SnapshotGameObject(GameObject target, CameraInfo info, int width, int height)
        {
            // Deferred to the end of the frame through SnapshotTarget, not taken at once.
            SnapshotTarget(target, info, width, height);
        }

        public void SnapshotGameObjectDelay(GameObject target, float delayTime, CameraInfo info, int width, int height)
        {
            Wait(target, TakeLater(target, delayTime, info, width, height));
        }

        public void SnapshotTarget(object target, CameraInfo info, int width, int height)
        {
            Wait(target, TakeLater(target, 0f, info, width, height));
        }

        public void SnapshotGameObjectImmediately(GameObject target, CameraInfo info, int width, int height)
        {
            // Drops a waiting deferred snapshot of the same target first, so that target is not
            // taken a second time later in the frame.
            StopCaptureSnapshot(target);
            Take(target, info, width, height, false);
        }

        /// <summary>
        /// The texture, taken at once; the events are raised when notify is set.
        /// </summary>
        public Texture2D SynSnapshotGameObject(GameObject target, CameraInfo info, int width, int height, bool notify)
        {
            // Takes at once without calling StopCaptureSnapshot, so a waiting deferred snapshot of
            // the target stays queued.
            return Take(target, info, width, height, true, notify);
        }

        /// <summary>
        /// Drops the target's waiting snapshot.
        /// </summary>
        public void StopCaptureSnapshot(object target)
        {
            Coroutine waiting;
            if (target != null && _waiting.TryGetValue(target, out waiting))
            {
                _waiting.Remove(target);
                StopCoroutine(waiting);
            }
        }

        private void Wait(object target, IEnumerator take)
        {
            if (target == null)
            {
                return;
            }
            // For example, two SnapshotTarget calls for one target in a frame: the first coroutine
            // is stopped, and only the second one produces a texture.
            StopCaptureSnapshot(target);
            _waiting[target] = StartCoroutine(take);
        }

        private IEnumerator TakeLater(object target, float delayTime, CameraInfo info, int width, int height)
        {
            if (delayTime > 0f)
            {
                yield return new WaitForSeconds(delayTime);
            }
            // Waiting for the end of the frame lets this frame's updates and rendering finish
            // before the shot.
            yield return new WaitForEndOfFrame();
            _waiting.Remove(target);
            UnityEngine.Object unityObject = target as UnityEngine.Object;
            // Holds only for a destroyed Unity object, whose == null is true although the
            // reference is set; plain objects and live targets go on.
            if (!ReferenceEquals(unityObject, null) && unityObject == null)
            {
                yield break;
            }
            Take(target, info, width, height, false);
        }

        private Texture2D Take(object target, CameraInfo info, int width, int height, bool isSync, bool notify = true)
        {
            // A zero or negative side uses the full screen for both sides; for example, (256, 0)
            // gives Screen.width by Screen.height.
            if (width <= 0 || height <= 0)
            {
                width = Screen.width;
                height = Screen.height;
            }
            SnapshotEventArgs args = new SnapshotEventArgs { Target = target, IsSyncSnap = isSync, Camera = _camera };
            if (notify && OnSnapshotStart != null)
            {
                OnSnapshotStart(this, args);
            }
            // Every one of these camera settings is overwritten on each call, so none of them
            // carries over from an earlier snapshot or from an OnCameraReady handler.
            Transform pose = _camera.transform;
            pose.position = info.position;
            pose.rotation = info.rotation;
            _camera.fieldOfView = info.fieldOfView;
            _camera.rect = info.rect;
            _camera.backgroundColor = info.backgroundColor;
            _camera.orthographic = info.orthographic;
            _camera.clearFlags = info.clearFlags;
            _camera.orthographicSize = info.orthographicSize;
            _camera.nearClipPlane = info.nearClipPlane;
            _camera.farClipPlane = info.farClipPlane;
            _camera.cullingMask = info.cullingMask;
            if (notify && OnCameraReady != null)
            {
                OnCameraReady(this, args);
            }
            // 24 is the depth buffer's bit count. The texture comes from Unity's temporary pool
            // and goes back to it below.
            RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 24);
            _camera.targetTexture = renderTexture;
            _camera.Render();
            // ReadPixels reads from RenderTexture.active, so the rendered texture is made active
            // first and reset afterwards.
            RenderTexture.active = renderTexture;
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            // Apply uploads the read pixels. Each call makes a new Texture2D that is never
            // destroyed here, so it belongs to the caller.
            texture.Apply();
            RenderTexture.active = null;
            _camera.targetTexture = null;
            RenderTexture.ReleaseTemporary(renderTexture);
            args.Texture = texture;
            if (notify && OnSnapshotCompeleted != null)
            {
                OnSnapshotCompeleted(this, args);
            }
            return texture;
        }
    }
}
