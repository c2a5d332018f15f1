using System;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.TransitionEffect;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;

namespace SylaTec
{
    /// <summary>
    /// The smooth (matched items) transition's shared settings: its direction, its length, and the item types that
    /// pair or move their own way. CustomSmooth reads them from the container.
    /// </summary>
    [Autofac.Register(Singleton = true)]
    public class SmoothEffectManager
    {
        /// <summary>
        /// An item type's own move: returns -1 to leave the pair alone, 0 to hide the previous item only, any other
        /// value to hide it and move the current item from it.
        /// </summary>
        public Dictionary<Type, Func<BaseInstance, BaseInstance, SceneTrack, SceneTrack, int>> GetCustomItemSmoothDic { get; private set; }

        /// <summary>
        /// An item type's own pairing test, asked after the rawid matched.
        /// </summary>
        public Dictionary<Type, Func<BaseInstance, BaseInstance, bool>> CustomItemCompareDic { get; private set; }

        /// <summary>
        /// True while the transition plays backwards (to the previous page).
        /// </summary>
        public bool Back { get; set; }

        public SmoothEffectManager()
        {
            GetCustomItemSmoothDic = new Dictionary<Type, Func<BaseInstance, BaseInstance, SceneTrack, SceneTrack, int>>();
            CustomItemCompareDic = new Dictionary<Type, Func<BaseInstance, BaseInstance, bool>>();
        }

        public void Init()
        {
            Back = false;
        }

        public void Release()
        {
            GetCustomItemSmoothDic.Clear();
            CustomItemCompareDic.Clear();
            Back = false;
        }

        /// <summary>
        /// The effect's length in seconds: the page's switch time (the effect manager's speed is its inverse), shortened
        /// as the camera paths are when played backwards.
        /// </summary>
        public float GetEffectTime()
        {
            float speed = EffectManager.SpeedRate > 0f ? EffectManager.SpeedRate : 1f;
            float time = 1f / speed;
            return Back ? time / EffectManager.BackSpeedRate : time;
        }

        /// <summary>
        /// The pose, under the current page, at which an item of the previous page is seen from the current page's
        /// camera where it was seen from the previous page's camera: the item's pose relative to the previous camera,
        /// put in front of the current camera, then in the current page's space. Scale is the item's x scale times the
        /// ratio of the two pages' scales.
        /// </summary>
        public static void CalcTrackOffset(PageInstance lastPage, PageInstance currPage, Transform item, out Vector3 pos, out Vector3 rot, out float scale)
        {
            pos = item.localPosition;
            rot = item.localEulerAngles;
            scale = item.localScale.x;
            if (lastPage == null || currPage == null || lastPage.Root == null || currPage.Root == null)
            {
                return;
            }

            SceneTrack lastTrack = SceneTrackController.Instance.GetSceneTrackByPage(lastPage);
            SceneTrack currTrack = SceneTrackController.Instance.GetSceneTrackByPage(currPage);
            if (lastTrack == null || currTrack == null)
            {
                return;
            }

            Quaternion lastCamRot = Quaternion.Euler(lastTrack.GetCameraRot());
            Quaternion currCamRot = Quaternion.Euler(currTrack.GetCameraRot());
            Quaternion toCurrCam = currCamRot * Quaternion.Inverse(lastCamRot);

            Vector3 worldPos = currTrack.GetCameraPos() + toCurrCam * (item.position - lastTrack.GetCameraPos());
            Quaternion worldRot = toCurrCam * item.rotation;

            Transform currRoot = currPage.Root.transform;
            pos = currRoot.InverseTransformPoint(worldPos);
            rot = (Quaternion.Inverse(currRoot.rotation) * worldRot).eulerAngles;

            float lastPageScale = lastPage.Root.transform.lossyScale.x;
            float currPageScale = currRoot.lossyScale.x;
            if (currPageScale != 0f)
            {
                scale = item.localScale.x * lastPageScale / currPageScale;
            }
        }
    }
}
