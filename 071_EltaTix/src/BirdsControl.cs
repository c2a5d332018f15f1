/*
 * Spawns a flock of birds under this object and keeps it at the track point of the current page.
 * Start loads the bird prefab from an asset bundle and instantiates it, sets its flock sizes,
 * hands it to BirdManager and hides it. A coroutine then moves it to the main camera after 0.1
 * seconds and shows it. On each page switch, BirdManager's current object moves to the point for
 * that page's track index.
 */
using System.Collections;
using BirdsComponent;
using SylaTec;
using UnityEngine;
using FileManager = GalroRo.FileManager;

namespace EltaTix
{
    internal sealed class BirdsControl : MonoBehaviour
    {
        private GameObject _DynamicBird;

        private void Start()
        {
            // The x scale of -1 mirrors the bird object. The result is null when the asset is not
            // found in the bundle.
            _DynamicBird = CreateObj("bird", this.transform, Vector3.zero, Vector3.zero, new Vector3(-1f, 1f, 1f));
            SetBirdInfo();
            BirdManager.Instance.CurObj = _DynamicBird;
            BirdManager.Instance.Init();
            BirdManager.Instance.SwitchBird();
            BirdManager.Instance.SetBirdActive(false);
            StartCoroutine(WaitFocsCamera());
            // Removing the handler before adding it keeps this handler subscribed only once.
            GalroRo.FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            GalroRo.FileManager.Instance.OnSwitchPage += OnSwitchPage;
        }

        private void OnSwitchPage(object sender, GalroRo.PageSwitchEventArgs e)
        {
            // With no open file or no current page, the object is not moved.
            if (FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    int pageTrackIndex = FileManager.Instance.CurrentFile.CurrentPage.TrackIndex;
                    //update pos.
                    var obj = BirdsComponent.BirdManager.Instance.CurObj;
                    // Unity's bool check also skips an object that has been destroyed.
                    if (obj)
                    {
                        var targetPos = SceneTrackController.Instance.GetPPTPointPos(pageTrackIndex);
                        obj.transform.position = targetPos;
                    }
                }
            }
        }

        private GameObject CreateObj(string name, Transform trs, Vector3 position, Vector3 rot, Vector3 scale)
        {

            // Returns null when the bundle has no asset of that name, and then no object is
            // instantiated.
            GameObject newobjAsset = AssetBundleLoader.Instance.LoadGObjFromAB(Application.streamingAssetsPath + "/ThirdPlugins/3DPPTEditor/birdsabasset", name, false);
            GameObject newobj = null;
            if (newobjAsset != null)
            {
                newobj = Instantiate(newobjAsset);
            }
            if (newobj != null)
            {
                // SetParent with false keeps local values, so the position, rotation and scale set
                // below are relative to the parent.
                newobj.transform.SetParent(trs, false);
                newobj.transform.localPosition = position;
                newobj.transform.localEulerAngles = rot;
                newobj.transform.localScale = scale;
            }
            return newobj;
        }

        private void SetBirdInfo()
        {
            if (_DynamicBird != null)
            {
                FlockController control = _DynamicBird.GetComponent<FlockController>();
                // These are fixed flock settings: 50 children, and position and spawn spheres with
                // size and depth 2.
                control._childAmount = 50;
                control._positionSphere = 2;
                control._positionSphereHeight = 0;
                control._positionSphereDepth = 2;
                control._spawnSphere = 2;
                control._spawnSphereDepth = 2;
                control._spawnSphereHeight = 1f;
            }
        }

        /// <summary>
        /// 重置一下鸟的位置
        /// </summary>
        private IEnumerator WaitFocsCamera()
        {
            yield return new WaitForSeconds(0.1f);
            SetGameObjWithCamera(_DynamicBird);
            BirdManager.Instance.SetBirdActive(true);
        }

        private void SetGameObjWithCamera(GameObject trs)
        {
            Camera MainCam = CameraManager.MainCamera;
            if (MainCam != null)
            {
                // Copies the camera's world position into the local position. Without a main
                // camera, the object is left where it is.
                trs.transform.localPosition = MainCam.transform.position;
            }
        }

        public void SetAllExternalObjActive(bool active)
        {
            // Deactivates this object and the bird with it, because the bird is parented here.
            gameObject.SetActive(active);
        }
    }
}
