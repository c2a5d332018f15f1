/*
 * A camera component that renders into a render texture it is given, reads the result into a
 * Texture2D and emits it through a UniRx observable. BeginCapture first lines the object and
 * camera up using PosOffset; BeginCaptureAuto assumes the caller has already placed them. Both
 * return an observable that emits nothing when objforCapture or renderRT is unset. ShotForObject
 * captures a list of prefabs or materials one after another at 256 pixels square.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using LitJson;

namespace Capture
{
	public class ShotForCapture : MonoBehaviour {

		/// <summary>
		/// Must be set before every capture: the Capture coroutine releases it and sets it back to
		/// null afterwards.
		/// </summary>
		public RenderTexture renderRT;
		public Transform objforCapture = null;

		/// <summary>
		/// Filled with a test.png path under the data folder when empty; this class only stores the
		/// path and never writes the file itself.
		/// </summary>
		public string savePath = "";
		public Vector3 PosOffset;
        public enum PosSetWay
        {
            ObjUseOffset, //物体使用偏移
            CamUseOffset, //相机使用偏移
        }
        /// <summary>
        /// ObjUseOffset moves the object to the camera position plus PosOffset; CamUseOffset moves
        /// the camera to the object position plus PosOffset.
        /// </summary>
        public PosSetWay setway = PosSetWay.ObjUseOffset;

		// Use this for initialization
		void Start () {
			
		}

        public System.IObservable<Texture2D> BeginCapture()
        {
            if (objforCapture == null)
            {
                Debug.LogError("Capture obj need set");
                // The observable calls no observer method, so subscribers never receive a texture
                // or a completion.
                return Observable.CreateSafe<Texture2D>(observer => observer as System.IDisposable ?? Disposable.Empty);
            }
            else if (renderRT == null)
            {
                Debug.LogError("renderRT need set");
                return Observable.CreateSafe<Texture2D>(observer => observer as System.IDisposable ?? Disposable.Empty);
            }
            else
            {
                if (savePath == "")
                {
                    savePath = Application.dataPath + "/test.png";
                }

                if (setway == PosSetWay.ObjUseOffset)
                    objforCapture.transform.position = transform.position + PosOffset;
                else
                    transform.position = objforCapture.transform.position + PosOffset;



                return Observable.FromCoroutine<Texture2D>(Capture);
            }
        }

        public System.IObservable<Texture2D> BeginCaptureAuto()
        {
            if (objforCapture == null)
            {
                Debug.LogError("Capture obj need set");
                return Observable.CreateSafe<Texture2D>(observer => observer as System.IDisposable ?? Disposable.Empty);
            }
            else if (renderRT == null)
            {
                Debug.LogError("renderRT need set");
                return Observable.CreateSafe<Texture2D>(observer => observer as System.IDisposable ?? Disposable.Empty);
            }
            else
            {
                if (savePath == "")
                {
                    savePath = Application.dataPath + "/test.png";
                }

                // Leaves camera and object where the caller placed them, unlike BeginCapture.
                return Observable.FromCoroutine<Texture2D>(Capture);
            }
        }

        /// <summary>
        /// One thumbnail per object, in the list's order: a GameObject is shot as a copy, a Material on a sphere.
        /// </summary>
        public System.IObservable<Texture2D> ShotForObject<T>(System.Collections.Generic.List<T> objs) where T : class
        {
            return Observable.FromCoroutine<Texture2D>(observer => ShotForObjects(objs, observer));
        }

        /// <summary>
        /// Each object is captured only after the previous texture arrives, so the shared
        /// objforCapture and renderRT fields are never used by two captures at once.
        /// </summary>
        IEnumerator ShotForObjects<T>(System.Collections.Generic.List<T> objs, System.IObserver<Texture2D> observer) where T : class
        {
            foreach (T obj in objs)
            {
                GameObject target;
                if (obj is GameObject)
                {
                    target = Instantiate(obj as GameObject);
                }
                else
                {
                    // Any item that is not a GameObject is treated as a Material and shown on a
                    // fresh sphere.
                    target = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    target.GetComponent<Renderer>().sharedMaterial = obj as Material;
                }
                objforCapture = target.transform;
                renderRT = RenderTexture.GetTemporary(256, 256, 24);
                Texture2D shot = null;
                BeginCapture().Subscribe(texture => shot = texture);
                // Polls once per frame until the subscription delivers the texture.
                while (shot == null)
                {
                    yield return null;
                }
                Destroy(target);
                observer.OnNext(shot);
            }
            observer.OnCompleted();
        }

        IEnumerator Capture(System.IObserver<Texture2D> observer)
        {
            GetComponent<Camera>().targetTexture = renderRT;

            // Waits until the frame has been rendered so the target texture holds the camera's
            // image before it is read.
            yield return new WaitForEndOfFrame();

            RenderTexture rt = GetComponent<Camera>().targetTexture;


            // ReadPixels copies from the active render texture, so the target must be made active
            // first.
            RenderTexture.active = rt;
            var dstTexture = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
            dstTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            dstTexture.Apply();
            GetComponent<Camera>().targetTexture = null;
            // The temporary texture is released here, so each renderRT from GetTemporary serves
            // exactly one capture.
            RenderTexture.ReleaseTemporary(renderRT);
            renderRT = null;
            observer.OnNext(dstTexture);
            observer.OnCompleted();
        }
	}
}
